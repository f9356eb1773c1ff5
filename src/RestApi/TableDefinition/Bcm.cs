/*
 * License record that adds a REMARKS text to EcuLicenseInfoClassDef and keeps the inherited
 * DEVICE_ID key.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class Bcm : EcuLicenseInfoClassDef
    {
        #region PROPERTIES
        [JsonProperty("REMARKS")]
        public string Remarks
        {
            get;
            set;
        }
        #endregion PROPERTIES
    }
}
