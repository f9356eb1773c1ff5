/*
 * Describes one build entry as JSON, keyed by Build_ID, with project, client, ECU type, branch and
 * software version as plain strings. List-like fields such as the client and project ID lists
 * arrive as single strings, so this class does no splitting.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class BuildIndex : ClassDef
    {
        /// <summary>
        /// This is the only tagged property here, so the ClassDef lookups return "Build_ID" and
        /// this property's value.
        /// </summary>
        [PrimaryProperty(true), JsonProperty("Build_ID")]
        public string BuildID
        {
            get;
            set;
        }

        [JsonProperty("ProjectName")]
        public string ProjectName
        {
            get;
            set;
        }

        [JsonProperty("ClientName")]
        public string ClientName
        {
            get;
            set;
        }

        [JsonProperty("Infos")]
        public string Infos
        {
            get;
            set;
        }

        [JsonProperty("OEM_Client_ID")]
        public string OemClientID
        {
            get;
            set;
        }

        /// <summary>
        /// The key and the property name differ. Newtonsoft.Json uses the key, so only the key has
        /// to match the incoming field.
        /// </summary>
        [JsonProperty("Sub_Client_OD_List")]
        public string SubClientIDList
        {
            get;
            set;
        }

        [JsonProperty("Project_ID_List")]
        public string ProjectIDList
        {
            get;
            set;
        }

        [JsonProperty("EmergeUser")]
        public string EmergeUser
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as text; no date format is enforced.
        /// </summary>
        [JsonProperty("Last_Refresh_Date")]
        public string LastRefreshDate
        {
            get;
            set;
        }

        [JsonProperty("Session_Setup_Version")]
        public string SessionSetupVersion
        {
            get;
            set;
        }

        [JsonProperty("ECU_Type")]
        public string EcuType
        {
            get;
            set;
        }

        [JsonProperty("Branch")]
        public string Branch
        {
            get;
            set;
        }

        [JsonProperty("SW_Version")]
        public string SWVersion
        {
            get;
            set;
        }
    }


}
