/*
 * Extends ServiceInfoClassDef, so a serialized record carries the inherited HW_ID primary property
 * and service fields plus the four string fields added here.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class PEService : ServiceInfoClassDef
    {
        [JsonProperty("SYS_INFO_MEM_Num_Rotor_Incr_Total")]
        public string SysInfoMemNumRotorIncrTotal { get; set; }

        [JsonProperty("SYS_INFO_MEM_ODO_Total_Meters")]
        public string SysInfoMemOdoTotalMeters { get; set; }

        [JsonProperty("EOL_Test_AirPressure")]
        public string EOLTestAirPressure { get; set; }

        [JsonProperty("EOL_Test_AirFlow")]
        public string EOLTestAirFlow { get; set; }
    }
}
