/*
 * Adds per-device license fields, keyed by DEVICE_ID, to the production data of
 * EcuLicenseProdInfoClassDef; Bcm, Bms, PE and EcuLicenseInfo derive from it. Keys mix upper-case
 * names with spaced ones such as "Emerge Serial Number", and Newtonsoft.Json writes each key
 * exactly as given.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class EcuLicenseInfoClassDef : EcuLicenseProdInfoClassDef
    {
        #region PROPERTIES
        /// <summary>
        /// This is the one primary property in this chain. Derived classes inherit it and must not
        /// tag another.
        /// </summary>
        [PrimaryProperty(true), JsonProperty("DEVICE_ID")]
        public string DeviceID
        {
            get;
            set;
        }

        [JsonProperty("CREATION_DATE")]
        public string CreationDate
        {
            get;
            set;
        }

        [JsonProperty("LICENSE")]
        public string License
        {
            get;
            set;
        }

        [JsonProperty("LICENSE_DATE")]
        public string LicenseDate
        {
            get;
            set;
        }

        [JsonProperty("USER")]
        public string User
        {
            get;
            set;
        }

        [JsonProperty("VALID")]
        public string Valid
        {
            get;
            set;
        }

        [JsonProperty("Emerge Serial Number")]
        public string EmergeSerialnumber
        {
            get;
            set;
        }

        [JsonProperty("CreatedFromUniqueUserId")]
        public string CreatedFromUniqueUserId
        {
            get;
            set;
        }
        #endregion PROPERTIES
    }
}
