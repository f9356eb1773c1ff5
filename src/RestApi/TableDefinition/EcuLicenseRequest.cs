/*
 * Request payload for an ECU license: the shared production data plus device ID, user, password,
 * ECU type and the ID of the creating user.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class EcuLicenseRequest : EcuLicenseProdInfoClassDef
    {
        #region PROPERTIES
        /// <summary>
        /// Tagged here because the base class has no primary property, which keeps the count at
        /// exactly one.
        /// </summary>
        [PrimaryProperty(true), JsonProperty("DEVICE_ID")]
        public string DeviceID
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

        [JsonProperty("PASSWORD")]
        public string Password
        {
            get;
            set;
        }

        [JsonProperty("ecuType")]
        public string EcuType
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
