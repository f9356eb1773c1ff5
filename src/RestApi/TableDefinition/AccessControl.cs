/*
 * Describes a project's access-control record as JSON. AccessControl_TemplateInfo holds the
 * project code, permission switches, snapshot options, minimum tool versions and licensing
 * credentials, and AccessControl adds license-pool counts, dates and fleet-manager data.
 * Newtonsoft.Json writes inherited and declared properties together, so an AccessControl becomes
 * one flat object under the keys given in the JsonProperty attributes. ProjectCode is the single
 * primary property for both types, so ClassDef's lookups return "projectCode" and its value. Every
 * value, including flags and counts, is a string and is not parsed here.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    /// <summary>
    /// Adds pool, usage and fleet-manager fields to the template. None of them is tagged primary,
    /// so the key stays the inherited ProjectCode.
    /// </summary>
    class AccessControl : AccessControl_TemplateInfo
    {
        [JsonProperty("projectDescription")]
        public string ProjectDescription
        {
            get;
            set;
        }

        [JsonProperty("autoAccept")]
        public string AutoAccept
        {
            get;
            set;
        }

        [JsonProperty("fleetManagerProjectCode")]
        public string FleetManagerProjectCode
        {
            get;
            set;
        }

        /// <summary>
        /// Counts here and in the three properties below are strings, so callers must parse them
        /// before comparing or summing. A key missing from the JSON leaves the property null, not
        /// zero.
        /// </summary>
        [JsonProperty("amountOfPoolLicensesToday")]
        public string AmountOfPoolLicensesToday
        {
            get;
            set;
        }

        [JsonProperty("amountOfPoolLicensesIn14Days")]
        public string AmountOfPoolLicensesIn14Days
        {
            get;
            set;
        }

        [JsonProperty("amountOfActiveUserToday")]
        public string AmountOfActiveUserToday
        {
            get;
            set;
        }

        [JsonProperty("amountOfActiveUserIn14Days")]
        public string AmountOfActiveUserIn14Days
        {
            get;
            set;
        }

        [JsonProperty("licenseType")]
        public string LicenseType
        {
            get;
            set;
        }

        [JsonProperty("licenseExpiryDate")]
        public string LicenseExpiryDate
        {
            get;
            set;
        }

        /// <summary>
        /// This date and LicenseExpiryDate are text in whatever format the JSON carries; this class
        /// does not validate or convert them.
        /// </summary>
        [JsonProperty("creationDateOfLicensePool")]
        public string CreationDateOfLicensePool
        {
            get;
            set;
        }

        [JsonProperty("lastTimeInformedAboutExpiringLicenses")]
        public string LastTimeInformedAboutExpiringLicenses
        {
            get;
            set;
        }
    }


    /// <summary>
    /// Base record without pool data. Deriving from ClassDef gives it, and AccessControl, the
    /// primary-property lookups.
    /// </summary>
    class AccessControl_TemplateInfo : ClassDef
    {
        /// <summary>
        /// This is the only tagged property in this hierarchy. Tagging a second property
        /// PrimaryProperty(true) in either class would make both ClassDef lookups throw with a
        /// count of 2.
        /// </summary>
        [PrimaryProperty(true), JsonProperty("projectCode")]
        public string ProjectCode
        {
            get;
            set;
        }

        [JsonProperty("projectPermission")]
        public string ProjectPermission
        {
            get;
            set;
        }

        [JsonProperty("requiredEnableToolVersion")]
        public string RequiredEnableToolVersion
        {
            get;
            set;
        }

        [JsonProperty("fleetName")]
        public string FleetName
        {
            get;
            set;
        }

        [JsonProperty("softwareReleasePackage")]
        public string SoftwareReleasePackage
        {
            get;
            set;
        }

        [JsonProperty("sessionSetupVersion")]
        public string SessionSetupVersion
        {
            get;
            set;
        }

        /// <summary>
        /// The switches from here to UploadInstantSnapshotToFTP are strings, so "true", "True" and
        /// "1" are distinct values unless the reader normalizes them.
        /// </summary>
        [JsonProperty("allowFileDecryption")]
        public string AllowFileDecryption
        {
            get;
            set;
        }

        [JsonProperty("allowDllUsage")]
        public string AllowDllUsage
        {
            get;
            set;
        }

        [JsonProperty("allowEolTesting")]
        public string AllowEolTesting
        {
            get;
            set;
        }

        [JsonProperty("allowBuildToolUsage")]
        public string AllowBuildToolUsage
        {
            get;
            set;
        }

        [JsonProperty("allowEcuLicensing")]
        public string AllowEcuLicensing
        {
            get;
            set;
        }

        [JsonProperty("createInstantSnapshot")]
        public string CreateInstantSnapshot
        {
            get;
            set;
        }

        [JsonProperty("uploadInstantSnapshotToDB")]
        public string UploadInstantSnapshotToDB
        {
            get;
            set;
        }

        [JsonProperty("uploadInstantSnapshotToFTP")]
        public string UploadInstantSnapshotToFTP
        {
            get;
            set;
        }

        /// <summary>
        /// Versions are stored as text. A plain string comparison orders "1.10" before "1.9", so
        /// comparing them needs parsing into version numbers.
        /// </summary>
        [JsonProperty("minimumRequiredEnableToolVersion")]
        public string MinimumRequiredEnableToolVersion
        {
            get;
            set;
        }

        [JsonProperty("minimumRequiredEnableToolUpdaterVersion")]
        public string MinimumRequiredEnableToolUpdaterVersion
        {
            get;
            set;
        }

        [JsonProperty("minimumRequiredBuildToolVersion")]
        public string MinimumRequiredBuildToolVersion
        {
            get;
            set;
        }

        [JsonProperty("minimumRequiredDllVersion")]
        public string MinimumRequiredDllVersion
        {
            get;
            set;
        }

        [JsonProperty("licensingUsername")]
        public string LicensingUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized like every other property, under "licensingPassword", next to
        /// LicensingUsername.
        /// </summary>
        [JsonProperty("licensingPassword")]
        public string LicensingPassword
        {
            get;
            set;
        }

    }



}
