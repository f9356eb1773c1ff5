/*
 * Base record for service information. HW_ID is marked as the primary property, and the other ten
 * keys cover EOL test data, the service history log, a control command with its description, and
 * client identifiers. PEService extends this class, so adding or renaming a key here also changes
 * what PEService reads and writes.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class ServiceInfoClassDef : ClassDef
    {
        [PrimaryProperty(true)]
        [JsonProperty("HW_ID")]
        public string HWID { get; set; }

        [JsonProperty("EOL_Test_User")]
        public string EolTestUser { get; set; }

        [JsonProperty("EOL_Test_DateTime")]
        public string EolTestDateTime { get; set; }

        [JsonProperty("EOL_Test_Zeitmessung")]
        public string EolTestZeitmessung { get; set; }

        [JsonProperty("EOL_Test_Log")]
        public string EolTestLog { get; set; }

        [JsonProperty("Service_History_log")]
        public string ServiceHistoryLog { get; set; }

        [JsonProperty("Control_Command")]
        public string ControlCommand { get; set; }

        [JsonProperty("Command_Description")]
        public string CommandDescription { get; set; }

        [JsonProperty("PROD_C_Client_OEM_ID")]
        public string ClientOemID { get; set; }

        [JsonProperty("PROD_C_Client_Sub_ID")]
        public string ClientSubID { get; set; }

        [JsonProperty("PROD_C_Client_Project_ID")]
        public string ClientProjectID { get; set; }

    }
}
