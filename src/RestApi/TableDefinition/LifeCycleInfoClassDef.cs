/*
 * Holds the header that both life-cycle snapshot types share: hardware ID, upload user, date and
 * time, hardware and snapshot type, tool version, client project, base software version, dataset
 * IDs and error-memory traces. BcmLifeCycleData and BmsLifeCycleData add their own counters on
 * top. HW_ID is the single primary property, so both derived types keep "HW_ID" as their key.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class LifeCycleInfoClassDef : ClassDef
    {
        #region PROPERTIES
        /// <summary>
        /// If a derived class tags another property primary, the ClassDef lookups throw with a
        /// count of 2.
        /// </summary>
        [PrimaryProperty(true), JsonProperty("HW_ID")]
        public string HWID
        {
            get;
            set;
        }

        [JsonProperty("Upload_User")]
        public string UploadUser
        {
            get;
            set;
        }

        /// <summary>
        /// Upload date and time are separate strings, and no combined timestamp is built here.
        /// </summary>
        [JsonProperty("Upload_Date")]
        public string UploadDate
        {
            get;
            set;
        }

        [JsonProperty("Upload_Time")]
        public string UploadTime
        {
            get;
            set;
        }

        [JsonProperty("Hardware_Type")]
        public string HardwareType
        {
            get;
            set;
        }

        [JsonProperty("Snapshot_Time")]
        public string SnapshotTime
        {
            get;
            set;
        }

        [JsonProperty("Snapshot_Type")]
        public string SnapshotType
        {
            get;
            set;
        }

        [JsonProperty("ET_Version")]
        public string ETVersion
        {
            get;
            set;
        }

        [JsonProperty("OEM_Client_Project_ID")]
        public string OemClientProjectID
        {
            get;
            set;
        }

        [JsonProperty("PROD_M_BSW_Ver_Release")]
        public string BswVerRelease
        {
            get;
            set;
        }

        /// <summary>
        /// There are four dataset ID slots, numbered 1 to 4, followed by the dataset user and date;
        /// each is independent text.
        /// </summary>
        [JsonProperty("BSW_C_BSW_ET_Dataset_ID1")]
        public string ETDatasetID1
        {
            get;
            set;
        }

        [JsonProperty("BSW_C_BSW_ET_Dataset_ID2")]
        public string ETDatasetID2
        {
            get;
            set;
        }

        [JsonProperty("BSW_C_BSW_ET_Dataset_ID3")]
        public string ETDatasetID3
        {
            get;
            set;
        }

        [JsonProperty("BSW_C_BSW_ET_Dataset_ID4")]
        public string ETDatasetID4
        {
            get;
            set;
        }

        [JsonProperty("BSW_C_BSW_ET_Dataset_User")]
        public string ETDatasetUser
        {
            get;
            set;
        }

        [JsonProperty("BSW_C_BSW_ET_Dataset_Date")]
        public string ETDatasetDate
        {
            get;
            set;
        }

        /// <summary>
        /// Three error-memory trace entries, a to c, kept as raw text.
        /// </summary>
        [JsonProperty("ERR_MEM_Trace1_a")]
        public string ErrMemTrace1a
        {
            get;
            set;
        }

        [JsonProperty("ERR_MEM_Trace1_b")]
        public string ErrMemTrace1b
        {
            get;
            set;
        }

        [JsonProperty("ERR_MEM_Trace1_c")]
        public string ErrMemTrace1c
        {
            get;
            set;
        }
        #endregion PROPERTIES
    }


}
