/*
 * Keeps one process-wide license record for this device and checks it. The record is loaded from
 * an encrypted local file, refreshed from a REST database keyed by a device id built from the
 * mainboard and Windows UUIDs, and checked against expiry, refresh age, versions and usage rights.
 * InitModule must run first: it sets the version limits and software type, loads the file, tries a
 * server refresh (falling back to migrating a record found by a hard-drive-based id), then runs
 * CheckLicensedSession. The properties read the cached SessionSetup and throw
 * InvalidOperationException while DataAvailable is false. A passed check is reused for thirty
 * minutes through LastValidLicenseCheck, and the clock check result is kept for the whole process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using RestApi;
using RestApi.TableDefinition;

namespace UserDataManagement
{
    /// <summary>
    /// Reached through the static Data instance; the constructor is protected, so code outside
    /// derived types shares that one object and its cached record.
    /// </summary>
    internal class UserData
    {
        /// <summary>
        /// Minutes a passed CheckLicensedSession is reused: inside this window after
        /// LastValidLicenseCheck the method returns OK without re-evaluating the record.
        /// </summary>
        private const double LicenseCheckIntervalMinutes = 30.0;

        /// <summary>
        /// Length of the online-refresh window in days; GetRemaindaysUntilNextOnlineRefresh counts
        /// down from it, starting at the LastLicenseRefresh date.
        /// </summary>
        private const int DaysUntilNextOnlineRefresh = 45;
        internal static UserData Data => _data;
        private static UserData _data = new UserData();
        /// <summary>
        /// Time of the last passed check. DateTime.MinValue forces the next CheckLicensedSession to
        /// evaluate fully, which is why UpdateLicenseData and a failed check reset it.
        /// </summary>
        private DateTime LastValidLicenseCheck;
        /// <summary>
        /// Gate for every property and permission method; set true only after a file load or a
        /// matching server fetch.
        /// </summary>
        private bool DataAvailable;
        private SessionSetup UserLicenseData;
        /// <summary>
        /// Starts at double.MaxValue, so before InitModule no record's SessionSetupVersion can pass
        /// the version check.
        /// </summary>
        private double MinRequiredSessionSetupVersion;
        private double ToolVersionDouble;
        private SoftwareType UserSoftwareType;
        private string SessionSetupPath;
        /// <summary>
        /// Once set, VerifySystemDateAndTime returns _verificationResult without scanning again;
        /// volatile makes the flag and result visible across threads, though two threads may both
        /// run the first scan.
        /// </summary>
        private volatile bool _verifiedSystemDateAndTimeThisSession;
        private volatile bool _verificationResult;
        /// <summary>
        /// One parsed entry of the form "role-oem-client-project", as produced by
        /// GetPermissionValues.
        /// </summary>
        internal struct ProjectPermission
        {
            internal readonly int UserRole;
            internal readonly string OemID;
            internal readonly string ClientID;
            internal readonly string ProjectID;

            internal ProjectPermission(int userRole, string oemID, string clientID, string projectID)
            {
                this.UserRole = userRole;
                this.OemID = oemID;
                this.ClientID = clientID;
                this.ProjectID = projectID;
            }
        }
        /// <summary>
        /// Bit flags, so CheckLicensedSession can OR several reasons onto FAIL. OK is zero, so test
        /// reasons with masks rather than equality; for example FAIL|EXPIRED|TOOL_OUTDATED is
        /// 1+2+32 = 35.
        /// </summary>
        [Flags]
        internal enum LicenseResponse
        {
            OK = 0,
            FAIL = 1,
            EXPIRED = 2,
            ONLINE_REFRESH_REQUIRED = 4,
            HW_ID_NOTFOUND = 8,
            SESSIONSETUP_VERSION_OUTDATED = 16,
            TOOL_OUTDATED = 32,
            USAGE_DENIED = 64,
            DEACTIVATED = 128,
            LIC_MISSING = 256,
            NO_SERVER_CONNECTION = 512,
            UPDATE_LICENSE_ERROR = 1024 
        };

        #region properties
        /// <summary>
        /// Parsed with GetDouble, which throws ArgumentException on unparsable text; unlike the
        /// bool properties below, that exception is not caught here.
        /// </summary>
        internal double UniqueUserId
        {
            get
            {
                if (DataAvailable)
                {
                    return GetDouble(UserLicenseData.UniqueUserId);
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal double EnableToolTargetVersion
        {
            get
            {
                if (DataAvailable)
                {
                    return GetDouble(UserLicenseData.EnableToolTargetVersion);
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal double MinimumRequiredEnableToolVersion
        {
            get
            {
                if (DataAvailable)
                {
                    return GetDouble(UserLicenseData.MinimumRequiredEnableToolVersion);
                }
                throw new InvalidOperationException("No data available");
            }
        }

        /// <summary>
        /// Whole days until LicenseValidUntil plus one, or zero when the system clock check failed;
        /// see GetRemainingDays for the rounding.
        /// </summary>
        internal double RemainingDays
        {
            get
            {
                if (DataAvailable)
                {
                    return GetRemainingDays(UserLicenseData.LicenseValidUntil);
                }
                throw new InvalidOperationException("No data available");
            }
        }

        /// <summary>
        /// Days left in the 45-day refresh window; zero when the window is overdue, the date is
        /// unparsable or in the future, or the clock check failed.
        /// </summary>
        internal int RemainingDaysUntilRefresh
        {
            get
            {
                if (DataAvailable)
                {
                    return GetRemaindaysUntilNextOnlineRefresh(UserLicenseData.LastLicenseRefresh);
                }
                throw new InvalidOperationException("No data available");
            }
        }

        /// <summary>
        /// The bool flags map "1"/"true" to true and "0"/"false" to false through GetBool; any
        /// other text, or null, throws inside GetBool and is caught here as false.
        /// </summary>
        internal bool ShowLicensingTab
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetBool(UserLicenseData.ShowLicensingTab);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal bool ShowEolTab
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetBool(UserLicenseData.ShowEolTab);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal bool CreateInstantSnapshot
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetBool(UserLicenseData.CreateInstantSnapshot);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal bool AllowFileDecryption
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetBool(UserLicenseData.AllowFileDecryption);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal bool UploadInstantSnapshotFtp
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetBool(UserLicenseData.UploadInstantSnapshotFtp);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal bool IsActiveLicense
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetBool(UserLicenseData.IsActiveLicense);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal bool IsFleetManager
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetBool(UserLicenseData.IsFleetManager);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal string SoftwareReleasePackageVersion
        {
            get
            {
                if (DataAvailable)
                {
                    return UserLicenseData.SoftwareReleasePackageVersion;
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal string SoftwareReleasePackageInstalled
        {
            get
            {
                if (DataAvailable)
                {
                    return UserLicenseData.SoftwareReleasePackageInstalled;
                }
                throw new InvalidOperationException("No data available");
            }

            // Fetches the server record first through UpdateLicenseData, so the new value is
            // written onto the latest copy. Its result is not checked, so when the fetch fails the
            // previously cached record is changed and sent instead.
            set
            {
                if (DataAvailable)
                {
                    // Synchronize
                    UpdateLicenseData();
                    UserLicenseData.SoftwareReleasePackageInstalled = value;
                    RestDataProvider.Client.Update(UserLicenseData);
                }
                else
                    throw new InvalidOperationException("No data available");
            }
        }

        internal string FleetName
        {
            get
            {
                if (DataAvailable)
                {
                    return UserLicenseData.FleetName;
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal string UserName
        {
            get
            {
                if (DataAvailable)
                {
                    return UserLicenseData.UserName;
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal string UserSurName
        {
            get
            {
                if (DataAvailable)
                {
                    return UserLicenseData.UserSurname;
                }
                throw new InvalidOperationException("No data available");
            }
        }
        
        internal string UserEmail
        {
            get
            {
                if (DataAvailable)
                {
                    return UserLicenseData.UserEmail;
                }
                throw new InvalidOperationException("No data available");
            }
        }

        internal string ProjectPermissionString
        {
            get
            {
                if (DataAvailable)
                {
                    return UserLicenseData.ProjectPermission;
                }
                throw new InvalidOperationException("No data available");
            }
        }

        /// <summary>
        /// Splits the raw permission text on ';' without parsing the entries; null or empty gives
        /// an empty list, and "3-a-b-c;1-d-e-f" gives two strings.
        /// </summary>
        internal List<string> ProjectPermissions
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetList(UserLicenseData.ProjectPermission);
                    }
                    catch (Exception)
                    {
                        return new List<string>();
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }

        /// <summary>
        /// Same ';' split as ProjectPermissions, applied to the hardware-id access text.
        /// </summary>
        internal List<string> HwidAccessList
        {
            get
            {
                if (DataAvailable)
                {
                    try
                    {
                        return GetList(UserLicenseData.HwidAccess);
                    }
                    catch (Exception)
                    {
                        return new List<string>();
                    }
                }
                throw new InvalidOperationException("No data available");
            }
        }
        #endregion

        /// <summary>
        /// These defaults leave the instance unusable until InitModule runs: no data, a MaxValue
        /// version limit, tool version 0 and a relative file name.
        /// </summary>
        protected UserData()
        {
            LastValidLicenseCheck = DateTime.MinValue;

            DataAvailable = false;
            UserLicenseData = new SessionSetup();
            MinRequiredSessionSetupVersion = double.MaxValue;
            ToolVersionDouble = 0;
            UserSoftwareType = SoftwareType.EnableTool;
            this.SessionSetupPath = "Session_Setup.xml";
        }

        // Must be called at program start
        internal bool InitModule(double minRequiredSessionSetupVersion, double toolVersionDouble, SoftwareType softwareType, string sessionSetupPath, out LicenseResponse response)
        {
            // The settings are stored before any load because UpdateLicenseData, SaveToFile and
            // CheckLicensedSession all read them.
            MinRequiredSessionSetupVersion = minRequiredSessionSetupVersion;
            ToolVersionDouble = toolVersionDouble;
            UserSoftwareType = softwareType;
            SessionSetupPath = sessionSetupPath;
            // Reset so that a failed or skipped load leaves the instance empty; LoadFromFile sets
            // it true on success.
            DataAvailable = false;

            // A missing file is not an error here: the server refresh below can still supply the
            // record.
            if (File.Exists(SessionSetupPath))
            {
                    LoadFromFile(SessionSetupPath);
            }

            try
            {
                // Update userLicense file from server. Or if no UniqueDeviceId entry exits, check old license key
                if (!UpdateLicenseData())
                {
                    // Migration runs only when neither the file nor the server gave data. If the
                    // file loaded but the refresh failed, the cached record is checked as it is,
                    // which allows offline use.
                    if (!DataAvailable)
                    {
                        bool updateSuccess = false;
                        bool oldLicenseEntryFound = false;
                        // HandleOldSessionSetupEntry writes this device's id into a legacy record.
                        // The fetch is retried only when that update succeeds, because only then
                        // can the server match by device id.
                        bool oldLicenseEntryUpdated = HandleOldSessionSetupEntry(out oldLicenseEntryFound);
                        if(oldLicenseEntryUpdated)
                        {
                            updateSuccess = UpdateLicenseData();
                        }
                        else
                            updateSuccess = false;

                        // A legacy record that exists but did not yield usable data ends
                        // initialization with UPDATE_LICENSE_ERROR. When no legacy record exists,
                        // flow continues and the check reports LIC_MISSING.
                        if (!updateSuccess && oldLicenseEntryFound)
                        {
                            Debug.Print("Old license entry found but could not update license data from sever!");
                            response = LicenseResponse.UPDATE_LICENSE_ERROR;
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the refresh or migration, such as GetUniqueDeviceId throwing on
                // an empty UUID, are only logged, so the license check below still runs.
                Debug.Print("Exception while gettings user license from server: " + e.ToString());
            }

            // CheckLicensedSession can throw, for example when GetDouble or GetBool meet bad text;
            // this handler maps that to FAIL.
            try
            {
                // Check license data and hadle response
                return CheckLicensedSession(out response);
            }
            catch(Exception)
            {
                response = LicenseResponse.FAIL;
                return false;
            }
        }

        /// <summary>
        /// Fetches the record whose key is this device's id. On a match it caches the record,
        /// resets the 30-minute cache, pushes host and version details, and returns whether the
        /// encrypted file was written. It returns false on no match or on any fetch error.
        /// </summary>
        internal bool UpdateLicenseData()
        {
            // GetUniqueDeviceId throws when either UUID is empty; that exception is raised outside
            // the try below and reaches the caller.
            string id = GetUniqueDeviceId();
            // DataAvailable is cleared only when the server probe succeeds, so an offline run
            // keeps any data loaded from the file.
            if(CheckServerConnection())
            {
                DataAvailable = false;
            }

            try
            {
                // Check UniqueDeviceId
                SessionSetup getSessionSetup = RestDataProvider.Client.GetFromDatabase<SessionSetup>(id);

                // The returned id is compared again, so only an exact match for this device is
                // accepted, not merely a non-null reply.
                if (getSessionSetup != null && getSessionSetup.UniqueDeviceId != null && getSessionSetup.UniqueDeviceId == id)
                {
                    LastValidLicenseCheck = DateTime.MinValue;
                    UserLicenseData = getSessionSetup;
                    DataAvailable = true;
                    // The return value is ignored; a failed server update does not change the
                    // result of UpdateLicenseData.
                    UpdateServerLicenseEntry(getSessionSetup, UserSoftwareType);
                    return SaveToFile(SessionSetupPath);
                }
            }
            catch (System.Exception)
            {
                Debug.Print("UserData failed to get SessionSetup from server");
            }

            return false;
        }

        /// <summary>
        /// Starts at 0, so an empty or fully invalid permission list yields 0; for example
        /// "2-a-b-c;5-d-e-f" yields 5.
        /// </summary>
        internal int GetHighestUserRole()
        {
            if (!DataAvailable)
            {
                throw new InvalidOperationException("No data available");
            }

            List<ProjectPermission> projectPermissions = GetPermissionValues();
            int maxRole = 0;

            foreach (var permission in projectPermissions)
            {
                if (permission.UserRole > maxRole)
                {
                    maxRole = permission.UserRole;
                }
            }

            return maxRole;
        }

        internal List<ProjectPermission> GetPermissionValues()
        {
            if (!DataAvailable)
            {
                throw new InvalidOperationException("No data available");
            }

            // A null ProjectPermission throws NullReferenceException here. An empty string gives
            // one empty entry, which the part-count test below skips.
            List<string> permissions = UserLicenseData.ProjectPermission.Split(';').ToList();
            List<ProjectPermission> returnList = new List<ProjectPermission>();

            foreach (var p in permissions)
            {
                // Each entry must split into exactly four '-' parts. "3-oem-client-proj" is kept,
                // while "3-oem-cl-ient-proj" has five parts and is dropped.
                if(p.Split('-').ToList().Count != 4)
                {
                    Debug.Print("Invalid entry in user ProjectPermission entry: " + p);
                    continue;
                }

                List<string> split = p.Split('-').ToList();

                try
                {
                    // A non-numeric role is logged and skipped. Only FormatException is caught, so
                    // a role beyond the int range raises OverflowException to the caller.
                    int role = Convert.ToInt32(split[0]);
                    returnList.Add(new ProjectPermission(role, split[1], split[2], split[3]));
                }
                catch(System.FormatException e)
                {
                    Debug.Print("Invalid entry in user ProjectPermission entry: " + p + e);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns the SDK license record only when an SdkLicenseId is set and the session check
        /// passes. In every other case, including a failed or empty lookup, license is a fresh
        /// SDKLicensing and the result is false.
        /// </summary>
        internal bool GetSdkLicenseEntry(out SDKLicensing license)
        {
            license = new SDKLicensing();
            LicenseResponse response;
            // CheckLicensedSession uses its 30-minute cache, so a recent pass skips re-evaluation
            // here.
            if (String.IsNullOrWhiteSpace(UserLicenseData.SdkLicenseId) || !CheckLicensedSession(out response))
            {
                return false;
            }

            try
            {
                license = RestDataProvider.Client.GetFromDatabase<SDKLicensing>(UserLicenseData.SdkLicenseId);

                if (license != null && !string.IsNullOrWhiteSpace(license.SdkLicenseId))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            license = new SDKLicensing();
            return false;
        }

        /// <summary>
        /// Looks up a record whose Dongle_ID starts with the prefix from GetPartOfDongleID. If that
        /// record has no UniqueDeviceId yet, this device's id is assigned, a notice mail is sent,
        /// and the record is updated by its Dongle_ID. OldLicenseEntryFound reports whether such an
        /// unmigrated record existed; the return reports whether the update succeeded.
        /// </summary>
        internal static bool HandleOldSessionSetupEntry(out bool OldLicenseEntryFound)
        {
            SessionSetup oldEntry = null;
            string partOfDongleId = GetPartOfDongleID();

            try
            {
                oldEntry = RestDataProvider.Client.GetLike<SessionSetup>("Dongle_ID", partOfDongleId);
            }
            catch (Exception e)
            {
                Debug.Print("RestAPI GetLike request for DongleId threw exception: " + e);
            }

            // The server's GetLike match is not relied on alone; the prefix is checked again with
            // StartsWith.
            bool isOldEntry = oldEntry != null && oldEntry.Dongle_ID != null && oldEntry.Dongle_ID.StartsWith(partOfDongleId);
            // A record that already carries a UniqueDeviceId counts as not found, so each record
            // is migrated at most once.
            if (!isOldEntry || !string.IsNullOrWhiteSpace(oldEntry.UniqueDeviceId))
            {
                OldLicenseEntryFound = false;
                return false;
            }

            OldLicenseEntryFound = true;
            try
            {
                oldEntry.UniqueDeviceId = GetUniqueDeviceId();
                string mailBody = string.Format("A user with old dongle id was updated to use the new id. \nE-Mail of User: {0}\nUnique User ID: {1}\nFleet of User: {2}\nProject Code of User: {3}\nOld DongleId: {4}\nNew UniqueUserId: {5}",
                    oldEntry.UserEmail, oldEntry.UniqueUserId, oldEntry.FleetName, oldEntry.ProjectCode, oldEntry.Dongle_ID, oldEntry.UniqueDeviceId);
                // The mail is sent before Update, so it goes out even when the update then fails
                // or returns false.
                RestHelperFunc.SendMail("licencemanager@mail.example", "UserDataManagementModule: Changed UniqueUserId entry", "Manually changed user to new UniqueDeviceId", mailBody, " ");
                return RestDataProvider.Client.Update<SessionSetup>("Dongle_ID", oldEntry.Dongle_ID, oldEntry);
            }
            catch (Exception e)
            {
                Debug.Print("error updating old SessionSetup entry with new uniqueUserId: " + e);
                return false;
            }
        }

        #region Type convert helper functions
        /// <summary>
        /// "1" and "0" must match exactly, while "true" and "false" match in any letter case. Other
        /// text throws ArgumentException and null throws NullReferenceException; the flag
        /// properties catch both as false.
        /// </summary>
        private bool GetBool(string entry)
        {
            if (entry.Equals("1") || entry.ToLower().Equals("true"))
            {
                return true;
            }
            if (entry.Equals("0") || entry.ToLower().Equals("false"))
            {
                return false;
            }
            throw new ArgumentException("Cannot convert entry to bool:" + entry);
        }

        /// <summary>
        /// Commas become dots before an invariant-culture parse, so "1,5" and "1.5" both give 1.5,
        /// while "1,000.5" becomes "1.000.5" and throws. A null entry throws
        /// NullReferenceException.
        /// </summary>
        private double GetDouble(string entry)
        {
            double value = -9999;
            if (double.TryParse(entry.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            throw new ArgumentException("Cannot convert entry to double:" + entry);
        }

        private List<string> GetList(string entry)
        {
            if (string.IsNullOrEmpty(entry)) return new List<string>();

            string[] split = entry.Split(';');
            return split.ToList();
        }

        /// <summary>
        /// Joins the mainboard UUID and the Windows UUID with '~'. It throws when either is null or
        /// empty, so callers without a try receive the exception.
        /// </summary>
        internal static string GetUniqueDeviceId()
        {
            string mainboardUuid = HostSystemInfo.GetMainboardUuid();
            string windowsUuid = HostSystemInfo.GetWindowsUuid();
            if (mainboardUuid == null || mainboardUuid == "" || windowsUuid == null || windowsUuid == "")
            {
                Debug.WriteLine("Unexpected error: UniqueDeviceId returned null or empty");
                throw new System.Exception("Invalid UniqueDeviceId");
            }

            string combined = mainboardUuid + "~" + windowsUuid;

            return combined;
        }

        /// <summary>
        /// Uses the first hard drive serial, or the device id when that serial fails
        /// IsHarddriveIdValid, then appends ';'. The ';' makes the later StartsWith test require
        /// the whole serial rather than a prefix of a longer one. An empty serial list throws at
        /// the index, which InitModule's handler catches.
        /// </summary>
        internal static string GetPartOfDongleID()
        {
            string harddriveId = HostSystemInfo.GetHarddriveSerialNumbers()[0];
            if (!IsHarddriveIdValid(harddriveId))
                harddriveId = GetUniqueDeviceId();

            return harddriveId + ";";
        }

        /// <summary>
        /// Rejects null, empty and values shorter than 8 characters, as well as the listed serials.
        /// </summary>
        private static bool IsHarddriveIdValid(string harddriveId)
        {
            string[] invalidIds = {"000000000820", "0000_0000_0000_0000."};
            if(harddriveId == null || harddriveId == "" || harddriveId.Length < 8)
                return false;

            foreach (var id in invalidIds)
            {
                if(harddriveId.Equals(id))
                    return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Hands the cached record to EncryptedUserData and writes it to path; any exception
        /// becomes false.
        /// </summary>
        private bool SaveToFile(string path)
        {
            try
            {
                EncryptedUserData.SetSessionSetup(UserLicenseData);
                return EncryptedUserData.SaveToFile(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// On any failure it clears the data flag and installs an empty SessionSetup, so the
        /// properties throw "No data available" instead of reading a partial record.
        /// </summary>
        private bool LoadFromFile(string path)
        {
            try
            {
                EncryptedUserData.LoadFromFile(path);
                UserLicenseData = EncryptedUserData.GetSessionSetup();
                DataAvailable = true;
                return true;
            }
            catch (Exception)
            {
                DataAvailable = false;
                UserLicenseData = new SessionSetup();
                return false;
            }
        }

        /// <summary>
        /// Stamps the tool version, refresh date and host hardware details onto entry, then sends
        /// it. UpdateLicenseData passes the same object it just cached, so these changes also reach
        /// the file saved right after.
        /// </summary>
        private bool UpdateServerLicenseEntry(SessionSetup entry, SoftwareType type)
        {
            // Prevent multiple updates on the same day. Maximum update interval is day accuracy
            if (entry.LastLicenseRefresh == DateTime.Now.ToString("yyy-MM-dd"))
                return true;

            // Only the version field for the running software type is written; the invariant
            // culture formats 2.5 as "2.5".
            switch (type)
            {
                case SoftwareType.EnableTool:
                    entry.CurrentEnableToolVersion = ToolVersionDouble.ToString(CultureInfo.InvariantCulture).Replace(',', '.');
                    break;
                case SoftwareType.EnableToolDll:
                    entry.CurrentDllVersion = ToolVersionDouble.ToString(CultureInfo.InvariantCulture).Replace(',', '.');
                    break;
                case SoftwareType.SDK:
                    entry.CurrentSdkVersion = ToolVersionDouble.ToString(CultureInfo.InvariantCulture).Replace(',', '.');
                    break;
            }

            try
            {
                // Update date
                entry.LastLicenseRefresh = DateTime.Now.ToString("yyyy-MM-dd");

                // Update Hardware information of this device
                entry.HostCpuId = HostSystemInfo.GetCpuId();
                entry.HostCpuSpeed = HostSystemInfo.GetCpuClockSpeed();
                entry.HostCpuCores = HostSystemInfo.GetCpuNumberOfCores().ToString(CultureInfo.InvariantCulture).Replace(',', '.');
                entry.HostCpuManufacturer = HostSystemInfo.GetCpuManufacturer();
                entry.HostCpuName = HostSystemInfo.GetCpuName();
                entry.HostCpuVersion = HostSystemInfo.GetCpuVersion();
                entry.HostOsVersion = HostSystemInfo.GetOsVersionInfo();
                entry.HostScreenSize = HostSystemInfo.GetScreenResolutionString();
                entry.HostWindowsUuid = HostSystemInfo.GetWindowsUuid();
                entry.HostMainboardUuid = HostSystemInfo.GetMainboardUuid();

                // Send to database
                return RestDataProvider.Client.Update(entry);
            }
            catch (Exception e)
            {
                Debug.Print("Exception while trying to update sessionSetup server entry: " + e.ToString());
                return false;
            }

        }

        /// <summary>
        /// Within 30 minutes of a pass, returns OK at once. Without data, it returns LIC_MISSING,
        /// plus NO_SERVER_CONNECTION when the probe fails. With data, seven conditions must all
        /// hold. On failure, FAIL is OR-ed with one flag per failing condition, and the cache is
        /// reset.
        /// </summary>
        internal bool CheckLicensedSession(out LicenseResponse licenseResponse)
        {
            // While LastValidLicenseCheck is MinValue, the span is far above 30 minutes, so a full
            // check follows.
            TimeSpan licenseCheckTime = DateTime.Now - LastValidLicenseCheck;
            double timeFromLastValidLicenseCheck = licenseCheckTime.TotalMinutes;
            if (timeFromLastValidLicenseCheck < LicenseCheckIntervalMinutes)
            {
                licenseResponse = LicenseResponse.OK;
                return true;
            }

            if (!DataAvailable)
            {
                licenseResponse = LicenseResponse.LIC_MISSING;
                if (!CheckServerConnection())
                    licenseResponse |= LicenseResponse.NO_SERVER_CONNECTION;
                return false;
            }

            SessionSetup sessionSetup = UserLicenseData;
            string minToolVersion = "";
            bool actualStatusActive = sessionSetup.ActualLicenseStatus == "active";
            // This affects only the reported reason: DEACTIVATED is added when the status is not
            // "active" and IsActiveLicense is "0".
            bool licenseDeactivated = sessionSetup.IsActiveLicense == "0";
            bool remainingDaysNotZero = this.GetRemainingDays(sessionSetup.LicenseValidUntil) > 0.0;
            // Both day counts return 0 when the clock check fails, so a failed clock check also
            // reports EXPIRED and ONLINE_REFRESH_REQUIRED.
            bool remainingDaysUntilRefreshNotZero = this.GetRemaindaysUntilNextOnlineRefresh(sessionSetup.LastLicenseRefresh) > 0;
            bool isValidHwId = this.CheckValidDeviceUuid(sessionSetup.UniqueDeviceId);
            // An unparsable SessionSetupVersion throws here; InitModule catches that as FAIL.
            bool sessionSetupVersionOk = this.GetDouble(sessionSetup.SessionSetupVersion) >= this.MinRequiredSessionSetupVersion;
            bool minimumRequiredToolVersion = false;
            bool rightsForAccessedFileOk = false;
            // Defaults to true, so only the SDK branch can produce the early LIC_MISSING return
            // below.
            bool sdkLicenseFound = true;

            switch (UserSoftwareType)
            {
                case SoftwareType.EnableTool:
                    minToolVersion = sessionSetup.MinimumRequiredEnableToolVersion;
                    rightsForAccessedFileOk = actualStatusActive;
                    break;

                case SoftwareType.EnableToolDll:
                    minToolVersion = sessionSetup.MinimumRequiredDllVersion;
                    // DLL use also needs AllowDllUsage. Unlike in the properties, GetBool is not
                    // caught here, so bad text throws.
                    rightsForAccessedFileOk = actualStatusActive && this.GetBool(sessionSetup.AllowDllUsage);
                    break;

                case SoftwareType.SDK:
                    bool licenseFound;
                    bool licenseIsActive;
                    bool licenseNotExpired;
                    // For the SDK, expiry, usage right and minimum version come from the separate
                    // SDKLicensing record and replace the values taken from the session record.
                    CheckSdkLicenseActive(out licenseFound, out licenseIsActive, out licenseNotExpired, out minToolVersion);
                    
                    sdkLicenseFound = licenseFound;
                    remainingDaysNotZero = licenseNotExpired;
                    rightsForAccessedFileOk = licenseIsActive;
                    break;
            }

            if (!sdkLicenseFound)
            {
                licenseResponse = LicenseResponse.LIC_MISSING;
                return false;
            }

            // minToolVersion must parse, so an empty value throws. For example, tool 2.5 against
            // "2,4" compares 2.5 >= 2.4 and passes.
            minimumRequiredToolVersion = (this.ToolVersionDouble >= this.GetDouble(minToolVersion));
             
            if (actualStatusActive && remainingDaysNotZero && remainingDaysUntilRefreshNotZero &&
                isValidHwId && sessionSetupVersionOk && minimumRequiredToolVersion && rightsForAccessedFileOk)
            {
                licenseResponse = LicenseResponse.OK;
                // Only a full pass starts the 30-minute cache window.
                LastValidLicenseCheck = DateTime.Now;
                Debug.WriteLine("checkLicensedSession(): true");
            }
            else
            {
                licenseResponse = LicenseResponse.FAIL;
                LastValidLicenseCheck = DateTime.MinValue;
                Debug.WriteLine("checkLicensedSession failed because: ");
                if (!actualStatusActive && licenseDeactivated)
                {
                    Debug.WriteLine("License is set deactivated by Fleetmanager! Actual License Status:" + sessionSetup.ActualLicenseStatus);
                    licenseResponse |= LicenseResponse.DEACTIVATED;
                }

                if (!remainingDaysNotZero)
                {
                    Debug.WriteLine("No remaining days left on license");
                    licenseResponse |= LicenseResponse.EXPIRED;
                }
                
                if (!remainingDaysUntilRefreshNotZero)
                {
                    Debug.WriteLine("No remaining days left until online refresh required");
                    licenseResponse |= LicenseResponse.ONLINE_REFRESH_REQUIRED;
                }
                
                if (!isValidHwId)
                {
                    Debug.WriteLine("HW-IDs do no match registered HW-IDs of session setup");
                    licenseResponse |= LicenseResponse.HW_ID_NOTFOUND;
                }

                if (!sessionSetupVersionOk)
                {
                    Debug.WriteLine("sessionSetupVersion < MIN_REQUIRED_SESSION_SETUP_VERSION " + EncryptedUserData.GetString("SessionSetupVersion") + " vs. " + MinRequiredSessionSetupVersion);
                    licenseResponse |= LicenseResponse.SESSIONSETUP_VERSION_OUTDATED;
                }
                
                if (!minimumRequiredToolVersion)
                {
                    Debug.WriteLine("minimumRequiredToolVersion > CurrentVersion " + minToolVersion + " vs. " + this.ToolVersionDouble.ToString("F1", CultureInfo.InvariantCulture).Replace(',', '.'));
                    licenseResponse |= LicenseResponse.TOOL_OUTDATED;
                }

                if (!rightsForAccessedFileOk)
                {
                    Debug.WriteLine("Access for selected tool not allowed for this user. Tool: " + UserSoftwareType.ToString());
                    licenseResponse |= LicenseResponse.USAGE_DENIED;
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Probes the server with a fixed-id lookup and counts it as connected only when the reply
        /// echoes that id; an exception or mismatch gives false.
        /// </summary>
        private bool CheckServerConnection()
        {
            try
            {
                SessionSetup serverReply = RestDataProvider.Client.Get<SessionSetup>("uniqueUserId", "11111");
                if(serverReply != null && serverReply.UniqueUserId == "11111")
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            Debug.Print("CheckServerConnection() failed to reach server.");
            return false;
        }

        /// <summary>
        /// All four outputs are set first, so the early returns report "not found".
        /// </summary>
        private void CheckSdkLicenseActive(out bool licFound, out bool licStatusIsActive, out bool licenseNotExpired, out string requiredToolVersion)
        {
            licStatusIsActive = false;
            licenseNotExpired = false;
            requiredToolVersion = "";
            licFound = false;

            string sdkLicenceId = UserLicenseData.SdkLicenseId;
            if(sdkLicenceId == null || sdkLicenceId == "")
                return;

            try
            {
                SDKLicensing sdkLicence = RestDataProvider.Client.GetFromDatabase<SDKLicensing>(sdkLicenceId);
                if(sdkLicence == null || sdkLicence.SdkLicenseId == null || sdkLicence.SdkLicenseId == "")
                    return;
                
                licFound = true;
                licenseNotExpired = this.GetRemainingDays(sdkLicence.SdkLicenseValidUntil) > 0.0;
                licStatusIsActive = sdkLicence.ActualSdkLicenseStatus == "active";
                requiredToolVersion = sdkLicence.MinimumRequiredSdkVersion;
            }
            catch (Exception)
            {
                // On a lookup error it reports "100000" as the required version, which fails the
                // tool-version comparison for any lower ToolVersionDouble.
                licStatusIsActive = false;
                licenseNotExpired = false;
                requiredToolVersion = "100000";
            }
        }

        /// <summary>
        /// True only when the stored id equals this machine's current id exactly; an exception
        /// while building the current id counts as a mismatch.
        /// </summary>
        private bool CheckValidDeviceUuid(string deviceId)
        {
            if (deviceId == null || deviceId == "")
                return false;

            bool correctUniqueDeviceId = false;
            try
            {
                string uniqueDeviceId = GetUniqueDeviceId();
                correctUniqueDeviceId = String.Equals(uniqueDeviceId,deviceId);
            }
            catch (Exception)
            {
                correctUniqueDeviceId = false;
            }
            return correctUniqueDeviceId;
        }

        /// <summary>
        /// Uses TimeSpan.Days, which truncates toward zero, plus one. A license ending in 10 hours
        /// gives 1 and one ending in 36 hours gives 2; one that ended 10 hours ago also truncates
        /// to 0 and gives 1. Null uses TimeSpan.MinValue, and an unparsable date throws from
        /// Convert.ToDateTime.
        /// </summary>
        private double GetRemainingDays(string licenseValidUntil)
        {
            TimeSpan timeLeft;
            if (licenseValidUntil != null)
            { 
                timeLeft = Convert.ToDateTime(licenseValidUntil) - DateTime.Now;
            }
            else
            {
                timeLeft = TimeSpan.MinValue;
            }
            double remainingDays = 0;
            if (VerifySystemDateAndTime())
            {
                Debug.WriteLine("Verify_SystemDateAndTime: Okay");
                // When the clock check fails, the result is forced to 0 whatever the date says.
                remainingDays = timeLeft.Days + 1.0;
            }
            else
            {
                Debug.WriteLine("Verify_SystemDataAndTime: Not Okay");
                remainingDays = 0;
            }
            Debug.WriteLine("getRemainingDays() " + remainingDays.ToString(CultureInfo.InvariantCulture));
            return remainingDays;
        }

        /// <summary>
        /// Counts down from 45 days since LastLicenseRefresh: refreshed today gives 45, ten days
        /// ago gives 35, and 45 or more days, an unparsable date or a future date gives 0.
        /// </summary>
        private int GetRemaindaysUntilNextOnlineRefresh(string lastLicenseRefreshEntry)
        {
            int remainingDays = 0;
            if (VerifySystemDateAndTime())
            {
                int dateDifference = int.MaxValue;
                // Try to read last refresh entry. Catch bad format exceptions
                try
                {
                    dateDifference = (DateTime.Now - Convert.ToDateTime(lastLicenseRefreshEntry)).Days;
                }
                catch
                {
                    dateDifference = int.MaxValue;
                }

                if ((dateDifference < DaysUntilNextOnlineRefresh) && !(dateDifference < 0))
                {
                    remainingDays = DaysUntilNextOnlineRefresh - dateDifference;
                }
            }
            else
            {
                remainingDays = 0;
            }
            Debug.WriteLine("getRemaindaysUntilNextOnlineRefresh() " + remainingDays);
            return remainingDays;
        }

        /// <summary>
        /// Compares the clock against the newest write time among files listed at the root of C:.
        /// The result, including failure by exception, is computed once and reused for the rest of
        /// the process.
        /// </summary>
        internal bool VerifySystemDateAndTime()
        {
            if (_verifiedSystemDateAndTimeThisSession)
            {
                return _verificationResult;
            }

            try
            {
                // scan the files in c:\ and search the file with the most recent write time
                DateTime dateRef = DateTime.MinValue;
                DirectoryInfo root = new DirectoryInfo("c:\\");
                int allFiles = 0;
                // Loop over all dirs
                foreach (DirectoryInfo dir in root.GetDirectories())
                {
                    //Loop over all files
                    FileInfo[] allFilesOfDir = root.GetFiles();
                    foreach (FileInfo doc in allFilesOfDir)
                    {
                        allFiles++;
                        if (doc.LastWriteTime > dateRef)
                        {
                            dateRef = doc.LastWriteTime;
                        }
                    }
                }
                Debug.WriteLine(allFiles + " files scanned in c:\\ -> Most recent file found: " + dateRef.ToString(CultureInfo.InvariantCulture));
                // Positive when the newest file is dated after now. The check passes while that
                // lead stays under 24 hours, so a file written 30 hours "ahead" of the clock fails
                // it.
                TimeSpan timeToNow = dateRef - DateTime.Now;
                Debug.WriteLine("Timespan between DateTime.Now and most recent file: " + timeToNow.TotalHours.ToString(CultureInfo.InvariantCulture) + " hours");
                // assume system time is correct if 24h time diff only
                if (timeToNow.TotalHours < 24)
                {
                    _verifiedSystemDateAndTimeThisSession = true;
                    _verificationResult = true;
                    return _verificationResult;
                }
                else
                {
                    _verifiedSystemDateAndTimeThisSession = true;
                    _verificationResult = false;
                    return _verificationResult;
                }
            }
            catch (Exception e)
            {
                // Any IO or permission exception caches false for the process, which zeroes both
                // day counts and so fails later license checks.
                Debug.WriteLine("Catching Verify_SystemDateAndTime!" + e);
                _verifiedSystemDateAndTimeThisSession = true;
                _verificationResult = false;
                return false;
            }
        }

        /// <summary>
        /// Selects which version field and which usage rule CheckLicensedSession and
        /// UpdateServerLicenseEntry use.
        /// </summary>
        internal enum SoftwareType
        {
            EnableTool = 0,
            EnableToolDll = 1,
            SDK = 2
        }
    }
}
