/*
 * Production data plus ecuType. With no primary property, both ClassDef lookups throw on it.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class EcuLicenseTemplate : EcuLicenseProdInfoClassDef
    {
        #region PROPERTIES
        [JsonProperty("ecuType")]
        public string EcuType
        {
            get;
            set;
        }

        #endregion PROPERTIES
    }
}
