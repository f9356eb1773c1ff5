/*
 * Describes one SDK license as eight string fields, identified by SdkLicenseId, which carries the
 * primary-property marker. Version bounds, the build version prefix, the validity date and the
 * status are all text, so ordering versions or checking dates requires parsing them first.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class SDKLicensing : RestApi.TableDefinition.ClassDef
    {

        [JsonProperty("uniqueNumber")]
        public string UniqueNumber { get; set; }

        [PrimaryProperty(true)]
        [JsonProperty("SdkLicenseId")]
        public string SdkLicenseId { get; set; }

        [JsonProperty("identificationOfPurchaseOrder")]
        public string IdentificationOfPurchaseOrder { get; set; }

        [JsonProperty("targetSdkVersion")]
        public string TargetSdkVersion { get; set; }

        [JsonProperty("minimumRequiredSdkVersion")]
        public string MinimumRequiredSdkVersion { get; set; }

        [JsonProperty("buildVersionPrefix")]
        public string BuildVersionPrefix { get; set; }

        [JsonProperty("sdkLicenseValidUntil")]
        public string SdkLicenseValidUntil { get; set; }

        [JsonProperty("actualSdkLicenseStatus")]
        public string ActualSdkLicenseStatus { get; set; }
    }
}
