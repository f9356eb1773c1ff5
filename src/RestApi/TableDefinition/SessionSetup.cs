/*
 * Holds the whole session setup as one flat JSON object. It covers license and user state, company
 * and contact details, feature switches, SFTP and database connection settings, minimum and
 * current tool versions, host hardware details and an SDK license id. Every field is a string,
 * including flags such as isActiveLicense and numbers such as hostCpuCores. The record is
 * identified by uniqueDeviceId, the one property in this class marked as primary.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class SessionSetup : RestApi.TableDefinition.ClassDef
    {

        /// <summary>
        /// Flags such as isActiveLicense and isFleetManager are typed string, so whatever the JSON
        /// sends lands here as text and must be compared or parsed as text.
        /// </summary>
        [JsonProperty("isActiveLicense")]
        public string IsActiveLicense { get; set; }

        [JsonProperty("isFleetManager")]
        public string IsFleetManager { get; set; }

        [JsonProperty("userEmail")]
        public string UserEmail { get; set; }

        [JsonProperty("lastLicenseRefresh")]
        public string LastLicenseRefresh { get; set; }

        [JsonProperty("fleetName")]
        public string FleetName { get; set; }

        /// <summary>
        /// The enable-tool version appears in three keys: target, current and minimum required.
        /// Because they are strings, comparing them character by character misorders versions; for
        /// example, "10.0" sorts before "9.0" because '1' precedes '9'. Parse them as versions
        /// before comparing.
        /// </summary>
        [JsonProperty("enableToolTargetVersion")]
        public string EnableToolTargetVersion { get; set; }

        [JsonProperty("currentEnableToolVersion")]
        public string CurrentEnableToolVersion { get; set; }

        [JsonProperty("softwareReleasePackageVersion")]
        public string SoftwareReleasePackageVersion { get; set; }

        [JsonProperty("softwareReleasePackageInstalled")]
        public string SoftwareReleasePackageInstalled { get; set; }

        [JsonProperty("projectPermission")]
        public string ProjectPermission { get; set; }

        [JsonProperty("uniqueUserId")]
        public string UniqueUserId { get; set; }

        [JsonProperty("minimumRequiredEnableToolVersion")]
        public string MinimumRequiredEnableToolVersion { get; set; }

        [JsonProperty("sessionSetupVersion")]
        public string SessionSetupVersion { get; set; }

        /// <summary>
        /// The C# name Dongle_ID keeps the underscore of its key, unlike the other properties,
        /// whose names are converted to PascalCase.
        /// </summary>
        [JsonProperty("Dongle_ID")]
        public string Dongle_ID { get; set; }

        [JsonProperty("licenseValidUntil")]
        public string LicenseValidUntil { get; set; }

        /// <summary>
        /// The company address fields follow. companyZipCode is a string, so a code such as 01234
        /// keeps its leading zero, which an integer field would lose.
        /// </summary>
        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        [JsonProperty("companyStreet")]
        public string CompanyStreet { get; set; }

        [JsonProperty("companyCity")]
        public string CompanyCity { get; set; }

        [JsonProperty("companyZipCode")]
        public string CompanyZipCode { get; set; }

        [JsonProperty("companyCountry")]
        public string CompanyCountry { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("userSurname")]
        public string UserSurname { get; set; }

        [JsonProperty("userPhone")]
        public string UserPhone { get; set; }

        [JsonProperty("projectCode")]
        public string ProjectCode { get; set; }

        [JsonProperty("showLicensingTab")]
        public string ShowLicensingTab { get; set; }

        [JsonProperty("allowFileDecryption")]
        public string AllowFileDecryption { get; set; }

        [JsonProperty("allowDllUsage")]
        public string AllowDllUsage { get; set; }

        [JsonProperty("showEolTab")]
        public string ShowEolTab { get; set; }

        /// <summary>
        /// The SFTP block and the licensing-database block each hold a server, a user name and a
        /// password as strings. sftpSshFingerprint belongs with the SFTP settings.
        /// </summary>
        [JsonProperty("sftpServer")]
        public string SftpServer { get; set; }

        [JsonProperty("sftpSshFingerprint")]
        public string SftpSshFingerprint { get; set; }

        [JsonProperty("sftpUsername")]
        public string SftpUsername { get; set; }

        [JsonProperty("sftpPassword")]
        public string SftpPassword { get; set; }

        [JsonProperty("webServerLicensing")]
        public string WebServerLicensing { get; set; }

        [JsonProperty("licensingDatabaseServer")]
        public string LicensingDatabaseServer { get; set; }

        [JsonProperty("licensingDatabaseUsername")]
        public string LicensingDatabaseUsername { get; set; }

        [JsonProperty("licensingDatabasePassword")]
        public string LicensingDatabasePassword { get; set; }

        [JsonProperty("hwidAccess")]
        public string HwidAccess { get; set; }

        [JsonProperty("ignoreComPort")]
        public string IgnoreComPort { get; set; }

        [JsonProperty("createInstantSnapshot")]
        public string CreateInstantSnapshot { get; set; }

        [JsonProperty("uploadInstantSnapshotDB")]
        public string UploadInstantSnapshotDB { get; set; }

        [JsonProperty("uploadInstantSnapshotFtp")]
        public string UploadInstantSnapshotFtp { get; set; }

        [JsonProperty("ftpBaseSoftwareReleases")]
        public string FtpBaseSoftwareReleases { get; set; }

        [JsonProperty("ftpBaseEnableToolReleases")]
        public string FtpBaseEnableToolReleases { get; set; }

        [JsonProperty("ftpBaseUploads")]
        public string FtpBaseUploads { get; set; }

        /// <summary>
        /// The minimum versions for the updater, the build tool and, further down, the DLL share
        /// the string-comparison caveat described for the enable-tool versions.
        /// </summary>
        [JsonProperty("minimumRequiredEnableToolUpdaterVersion")]
        public string MinimumRequiredEnableToolUpdaterVersion { get; set; }

        [JsonProperty("minimumRequiredBuildToolVersion")]
        public string MinimumRequiredBuildToolVersion { get; set; }

        /// <summary>
        /// Host hardware and OS details start here. hostCpuSpeed and hostCpuCores are numbers
        /// carried as text and must be parsed before any arithmetic.
        /// </summary>
        [JsonProperty("hostCpuId")]
        public string HostCpuId { get; set; }

        [JsonProperty("hostCpuSpeed")]
        public string HostCpuSpeed { get; set; }

        [JsonProperty("hostCpuCores")]
        public string HostCpuCores { get; set; }

        [JsonProperty("hostCpuManufacturer")]
        public string HostCpuManufacturer { get; set; }

        [JsonProperty("hostCpuName")]
        public string HostCpuName { get; set; }

        [JsonProperty("hostCpuVersion")]
        public string HostCpuVersion { get; set; }

        [JsonProperty("hostOsVersion")]
        public string HostOsVersion { get; set; }

        [JsonProperty("hostScreenSize")]
        public string HostScreenSize { get; set; }

        [JsonProperty("hostWindowsUuid")]
        public string HostWindowsUuid { get; set; }

        [JsonProperty("hostMainboardUuid")]
        public string HostMainboardUuid { get; set; }

        [JsonProperty("minimumRequiredDllVersion")]
        public string MinimumRequiredDllVersion { get; set; }

        [JsonProperty("currentDllVersion")]
        public string CurrentDllVersion { get; set; }

        [JsonProperty("allowBuildToolUsage")]
        public string AllowBuildToolUsage { get; set; }

        /// <summary>
        /// Status changes are paired with timeOfChange keys for the license status, the
        /// active-license flag and the SDK license id, each holding a timestamp as text.
        /// </summary>
        [JsonProperty("actualLicenseStatus")]
        public string ActualLicenseStatus { get; set; }

        [JsonProperty("timeOfChangeLicenseStatus")]
        public string TimeOfChangeLicenseStatus { get; set; }

        [JsonProperty("timeOfChangeIsActiveLicense")]
        public string TimeOfChangeIsActiveLicense { get; set; }

        [JsonProperty("identificationOfLicensePurchaseOrder")]
        public string IdentificationOfLicensePurchaseOrder { get; set; }

        [JsonProperty("creationDateOfUserEntry")]
        public string CreationDateOfUserEntry { get; set; }

        [JsonProperty("SdkLicenseId")]
        public string SdkLicenseId { get; set; }

        [JsonProperty("currentSdkVersion")]
        public string CurrentSdkVersion { get; set; }

        /// <summary>
        /// This is the primary property. SdkLicenseId above uses the same key name that
        /// SDKLicensing marks as its primary property.
        /// </summary>
        [PrimaryProperty(true)]
        [JsonProperty("uniqueDeviceId")]
        public string UniqueDeviceId { get; set; }

        [JsonProperty("timeOfChangeSdkLicenseId")]
        public string TimeOfChangeSdkLicenseId { get; set; }
    }
}
