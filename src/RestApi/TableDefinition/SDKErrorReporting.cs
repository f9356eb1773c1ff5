/*
 * Carries one error report as nine string fields: a sequential number and the occurrence time, the
 * error type, code and detail, then the upload time, a log file reference, a device id and an SDK
 * license id.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class SDKErrorReporting : ClassDef
    {

        [JsonProperty("sequentialNumber")]
        public string SequentialNumber { get; set; }

        [JsonProperty("errorOccurrenceTime")]
        public string ErrorOccurrenceTime { get; set; }

        [JsonProperty("errorType")]
        public string ErrorType { get; set; }

        [JsonProperty("errorCode")]
        public string ErrorCode { get; set; }

        [JsonProperty("errorExplicit")]
        public string ErrorExplicit { get; set; }

        [JsonProperty("uploadReportTime")]
        public string UploadReportTime { get; set; }

        [JsonProperty("logFileId")]
        public string LogFileId { get; set; }

        [JsonProperty("uniqueDeviceId")]
        public string UniqueDeviceId { get; set; }

        /// <summary>
        /// This key is capitalized SdkLicenseId, matching SDKLicensing and SessionSetup, unlike the
        /// camel-case keys above it.
        /// </summary>
        [JsonProperty("SdkLicenseId")]
        public string SdkLicenseId { get; set; }
 
    }
}
