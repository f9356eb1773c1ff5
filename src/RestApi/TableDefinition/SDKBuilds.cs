/*
 * Describes one build as five string fields bound to camel-case JSON keys. The primary-property
 * marker sits on buildFirmwareVersion, not on uniqueBuildNumber.
 */
using Newtonsoft.Json;


namespace RestApi.TableDefinition
{
    class SDKBuilds : ClassDef
    {

        [JsonProperty("uniqueBuildNumber")]
        public string UniqueBuildNumber { get; set; }

        [JsonProperty("buildFromUniqueUserId")]
        public string BuildFromUniqueUserId { get; set; }

        [JsonProperty("buildDateTime")]
        public string BuildDateTime { get; set; }

        [PrimaryProperty(true)]
        [JsonProperty("buildFirmwareVersion")]
        public string BuildFirmwareVersion { get; set; }

        [JsonProperty("buildWithSdkLicenseId")]
        public string BuildWithSdkLicenseId { get; set; }
    }
}
