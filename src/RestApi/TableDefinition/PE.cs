/*
 * License record that adds a REMARKS text to EcuLicenseInfoClassDef and keeps its DEVICE_ID
 * primary key.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class PE : EcuLicenseInfoClassDef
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
