/*
 * Service record that adds the BCM rotor-increment total and odometer meters, as strings, to the
 * fields inherited from ServiceInfoClassDef.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class BcmService : ServiceInfoClassDef
    {
        #region PROPERTIES

        [JsonProperty("SYS_INFO_MEM_Num_Rotor_Incr_Total")]
        public string SysInfoMemNumRotorIncrTotal
        {
            get;
            set;
        }

        [JsonProperty("SYS_INFO_MEM_ODO_Total_Meters")]
        public string SysInfoMemOdoTotalMeters
        {
            get;
            set;
        }
        #endregion PROPERTIES
    }
}
