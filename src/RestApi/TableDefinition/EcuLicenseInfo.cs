/*
 * License record that adds an ecuType string to EcuLicenseInfoClassDef's fields and its DEVICE_ID
 * key.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class EcuLicenseInfo : EcuLicenseInfoClassDef
    {
        #region PROPERTIES
        [JsonProperty("ecuType")]
        public string EcuType { get; set; }
        #endregion PROPERTIES
    }
}
