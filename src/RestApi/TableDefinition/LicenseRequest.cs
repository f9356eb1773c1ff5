/*
 * Describes a license request as JSON: host identifiers, user and company contact details, project
 * code, processing status and license IDs, all as strings. The host disk ID is the primary
 * property, so the ClassDef lookups return "hostHddId" and its value.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class LicenseRequest : ClassDef
    {
        #region PROPERTIES
        [PrimaryProperty(true), JsonProperty("hostHddId")]
        public string HostHddID
        {
            get;
            set;
        }

        /// <summary>
        /// The JSON key is "hostMacAdress" while the property is HostMacAddress; only the key
        /// decides what is read and written.
        /// </summary>
        [JsonProperty("hostMacAdress")]
        public string HostMacAddress
        {
            get;
            set;
        }

        /// <summary>
        /// The key "userName" maps to FirstName and "userSurname" to LastName, so the JSON's user
        /// name lands in the first-name property.
        /// </summary>
        [JsonProperty("userName")]
        public string FirstName
        {
            get;
            set;
        }

        [JsonProperty("userSurname")]
        public string LastName
        {
            get;
            set;
        }

        [JsonProperty("companyName")]
        public string CompanyName
        {
            get;
            set;
        }

        [JsonProperty("companyStreet")]
        public string CompanyStreet
        {
            get;
            set;
        }

        [JsonProperty("companyZipCode")]
        public string CompanyZipCode
        {
            get;
            set;
        }

        [JsonProperty("companyCity")]
        public string CompanyCity
        {
            get;
            set;
        }

        [JsonProperty("companyCountry")]
        public string CompanyCountry
        {
            get;
            set;
        }

        [JsonProperty("userEmail")]
        public string UserEmail
        {
            get;
            set;
        }

        [JsonProperty("userPhone")]
        public string UserPhone
        {
            get;
            set;
        }

        [JsonProperty("projectCode")]
        public string ProjectCode
        {
            get;
            set;
        }

        [JsonProperty("userLanguage")]
        public string UserLanguage
        {
            get;
            set;
        }

        /// <summary>
        /// The Windows and mainboard UUIDs sit beside the disk ID and MAC address, but only the
        /// disk ID is the primary key.
        /// </summary>
        [JsonProperty("hostWindowsUuid")]
        public string HostWindowsUuid
        {
            get; set;
        }

        [JsonProperty("hostMainboardUuid")]
        public string HostMainboardUuid
        {
            get; set;
        }

        [JsonProperty("sequentialNumber")]
        public string SequentialNumber
        {
            get; set;
        }

        /// <summary>
        /// The processing status and its hash are both text; nothing here computes or checks the
        /// hash.
        /// </summary>
        [JsonProperty("statusOfProcessing")]
        public string StatusOfProcessing
        {
            get;
            set;
        }

        [JsonProperty("statusHash")]
        public string StatusHash
        {
            get; set;
        }

        /// <summary>
        /// A license or user ID key missing from the JSON deserializes to null.
        /// </summary>
        [JsonProperty("sdkLicenseId")]
        public string SdkLicenseId
        {
            get; set;
        }

        [JsonProperty("existingUniqueUserId")]
        public string ExistingUniqueUserId
        {
            get; set;
        }
        #endregion PROPERTIES
    }
}
