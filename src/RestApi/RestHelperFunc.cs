/*
 * Static helpers built on RestDataProvider.Client that move files between local disk and remote
 * storage folders, read release notes, send mail, request ECU licenses, export records to CSV, and
 * relate fleet-manager users to license pools. Remote folders start from the root path that
 * Client.Paths maps to a record type, with fleet, version or other segments appended, and
 * directory listings are filtered by that prefix. The transfer overloads chain down to one full
 * overload per direction, which resets the caller's cancel flag and counter and then reports
 * progress through its ref parameters. Most methods catch every exception, write it to the debug
 * output and return false, null or a fallback text; GetEcuLicense, the sorts and the fleet-manager
 * lookups let exceptions pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Http;
using RestApi.TableDefinition;
using RestApi;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Reflection;
using System.Xml.Linq;
using System.Net.Mail;

namespace RestApi
{
    /// <summary>
    /// All members are static and reach the server only through RestDataProvider.Client.
    /// </summary>
    static class RestHelperFunc
    {

        #region Download

        /// <summary>
        /// Shortest download overload: the caller cannot cancel or see progress, and each step down
        /// the chain supplies fresh locals for the parameters it lacks.
        /// </summary>
        internal static bool DownloadFileList(List<string> filesToDownload, string localDestinationPath)
        {
            bool dummy = false;
            return DownloadFileList(filesToDownload, localDestinationPath, ref dummy);
        }

        /// <summary>
        /// Adds cancellation, but the full overload clears the flag to false on entry, so only a
        /// cancel set after the call starts has an effect.
        /// </summary>
        internal static bool DownloadFileList(List<string> filesToDownload, string localDestinationPath, ref bool cancelDownload)
        {
            int dummy = 0;
            return DownloadFileList(filesToDownload, localDestinationPath, ref cancelDownload, ref dummy);

        }

        /// <summary>
        /// Adds a count of completed files, which after a cancel or failure tells the caller how
        /// many arrived.
        /// </summary>
        internal static bool DownloadFileList(List<string> filesToDownload, string localDestinationPath, ref bool cancelDownload, ref int counterFilesDownloaded)
        {
            string dummy = "";
            return DownloadFileList(filesToDownload, localDestinationPath, ref cancelDownload, ref counterFilesDownloaded, ref dummy);
        }

        /// <summary>
        /// Downloads each remote path into localDestinationPath in list order and returns true only
        /// when every file arrived; an empty list returns true because zero equals zero.
        /// </summary>
        internal static bool DownloadFileList(List<string> filesToDownload, string localDestinationPath, ref bool cancelDownload, ref int counterFilesDownloaded, ref string actualFileNameDownloaded)
        {
            // Both ref values are reset here, so a cancel requested before the call is discarded.
            cancelDownload = false;
            counterFilesDownloaded = 0;

            try
            {
                foreach (string filePath in filesToDownload)
                {
                    // Takes the text after the last '/', e.g. "rel/V1/tool.cfg.xml" gives
                    // "tool.cfg.xml"; with no '/' LastIndexOf yields -1, so the whole string is
                    // used.
                    string actualFilename = filePath.Substring(filePath.LastIndexOf("/") + 1);
                    // The reported name is cut at the first dot, so the example above reports
                    // "tool".
                    actualFileNameDownloaded = actualFilename.Split('.')[0];
                    // Joined with a backslash, so the local path uses the Windows separator form.
                    string localPath = localDestinationPath + @"\" + actualFilename;

                    RestDataProvider.Client.DownloadFile(filePath, localPath);
                    // Checked only after a download returns, so the file in progress still
                    // completes; a missing local file also stops the loop, leaving the count short
                    // and the result false.
                    if (cancelDownload || !File.Exists(localPath)) break;

                    counterFilesDownloaded++;
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in DownloadFileList: " + ex);
                // The counter keeps the number of files finished before the exception.
                return false;
            }

            if (filesToDownload.Count() == counterFilesDownloaded) return true; else return false;
        }

        #endregion


        #region GetList

        /// <summary>
        /// Returns the entries of T's content listing that start with T's root path plus
        /// addionalPath, or null if any step throws. The filter is a plain prefix test, so files in
        /// nested subfolders under the prefix are included.
        /// </summary>
        internal static List<string> GetListOfDirectoryFiles<T>(string addionalPath = "") where T : DirectoryInfoDef, new()
        {
            T DirectoryContentList;
            List<string> result;

            try
            {
                string remotePath;
                // If T has no entry in Paths, remotePath stays null and the concatenation below
                // treats it as empty, so the filter becomes the suffix alone.
                RestDataProvider.Client.Paths.TryGetValue(typeof(T), out remotePath);

                DirectoryContentList = RestDataProvider.Client.GetContentList<T>("");
                // No match gives an empty list, not null; null is returned only on exceptions.
                result = DirectoryContentList.directoryContent.FindAll(x => x.StartsWith(remotePath + addionalPath));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in GetListOfDirectoryFiles: " + ex);
                result = null;
            }
            return result;
        }

        internal static List<string> GetListOfAllSoftwareDescriptionFiles()
        {
            // Description XML files sit under "<root>/XML/" of the software release store, in any
            // subfolder, such as those UploadSoftwareDescriptionFile creates.
            return GetListOfDirectoryFiles<FileSoftwareReleases>("/XML/");
        }

        internal static List<string> GetListOfSoftwareReleasePackageFiles(string fleetName, string softwareReleasePackageVersion)
        {
            // The trailing slash keeps version "1.2" from also matching a folder named "1.20".
            return GetListOfDirectoryFiles<FileSoftwareReleases>("/" + fleetName + "/" + softwareReleasePackageVersion + "/");
        }

        /// <summary>
        /// Resolves fleet and package version from the session record whose Dongle_ID matches, then
        /// lists that package folder; any lookup failure returns null.
        /// </summary>
        [Obsolete("Will be replaced with uniqueDeviceId parameter in future relase")]
        internal static List<string> GetListOfSoftwareReleasePackageFiles(string exactDongleID)
        {
            try
            {
                SessionSetup userData = RestDataProvider.Client.Get<SessionSetup>("Dongle_ID", exactDongleID);

                return GetListOfSoftwareReleasePackageFiles(userData.FleetName, userData.SoftwareReleasePackageVersion);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in GetListOfSoftwareReleasePackageFiles: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Same as the Dongle_ID variant, but the session record is read by uniqueDeviceId.
        /// </summary>
        internal static List<string> GetListOfUserSoftwareReleasePackageFiles(string uniqueDeviceId)
        {
            try
            {
                SessionSetup userData = RestDataProvider.Client.GetFromDatabase<SessionSetup>(uniqueDeviceId);
                // A user with no fleet gets an empty list, which callers can tell apart from the
                // null returned on errors.
                if (string.IsNullOrWhiteSpace(userData.FleetName)) return new List<string>();

                return GetListOfSoftwareReleasePackageFiles(userData.FleetName, userData.SoftwareReleasePackageVersion);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in GetListOfUserSoftwareReleasePackageFiles: " + ex);
                return null;
            }
        }

        internal static List<string> GetListOfAllEnableToolReleaseFiles()
        {
            // No suffix, so every entry under the Enable-Tool root is returned.
            return GetListOfDirectoryFiles<FileEnableToolReleases>();
        }

        internal static List<string> GetListOfEnableToolVersionFiles(string swVersion)
        {
            // Lists the folder of one Enable-Tool version; the trailing slash limits the match to
            // that exact version folder.
            return GetListOfDirectoryFiles<FileEnableToolReleases>("/" + swVersion + "/");
        }

        internal static List<string> GetListOfSdkVersionFiles(string swVersion)
        {
            // Same exact-folder prefix as above, applied to the SDK release store.
            return GetListOfDirectoryFiles<FileSdkReleases>("/" + swVersion + "/");
        }
        internal static List<string> GetListOfFleetnameFiles(string Fleetname)
        {
            // The prefix stops at the fleet folder, so files from all package versions of that
            // fleet are returned.
            return GetListOfDirectoryFiles<FileSoftwareReleases>("/" + Fleetname + "/");
        }

        /// <summary>
        /// Lists the files of the Enable-Tool version stored as the target for the matching
        /// Dongle_ID; errors return null.
        /// </summary>
        [Obsolete("Will be replaced with uniqueDeviceId parameter in future relase. Use GetListOfEnableToolVersionFiles(string swVersion) instead!")]
        internal static List<string> GetListOfEnableToolTargetVersionFiles(string exactDongleID)
        {
            try
            {
                SessionSetup userData = RestDataProvider.Client.Get<SessionSetup>("Dongle_ID", exactDongleID);


                return GetListOfEnableToolVersionFiles(userData.EnableToolTargetVersion);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in GetListOfEnableToolTargetVersionFiles: " + ex);
                return null;
            }
        }

        #endregion

        #region Software release download

        /// <summary>
        /// Downloads every description file whose name contains "V&lt;swVersion&gt;.xml", e.g.
        /// swVersion "1.2" matches "PkgV1.2.xml" in any XML subfolder. Returns false when the
        /// listing failed, nothing matched, or any download failed.
        /// </summary>
        internal static bool DownloadSoftwareDescriptionFile(string swVersion, string localDestinationPath)
        {
            List<string> listOfDescriptionFiles = GetListOfAllSoftwareDescriptionFiles();
            List<string> listOfSameSwVersionFiles = new List<string>();

            if (listOfDescriptionFiles == null) return false;

            foreach (string file in (listOfDescriptionFiles.FindAll(x => x.Contains("V" + swVersion + ".xml"))))
            {
                listOfSameSwVersionFiles.Add(file);
            }

            if (listOfSameSwVersionFiles.Count() > 0)
            {
                return DownloadFileList(listOfSameSwVersionFiles, localDestinationPath);
            }
            return false;
        }

        /// <summary>
        /// Uploads one local file to "&lt;root&gt;/XML/&lt;additionalPath&gt;", or to
        /// "&lt;root&gt;/XML/UNSORTED" when no subfolder is given; the file keeps its local name.
        /// </summary>
        internal static bool UploadSoftwareDescriptionFile(string softwareDescriptionFilePath, string additionalPath)
        {
            try
            {
                List<string> fileToUpload = new List<string>();
                string folder = "XML";

                string remoteDestinationPath;
                // A missing root leaves null here, so the path starts with "/XML", and
                // UploadFileList strips that leading slash.
                RestDataProvider.Client.Paths.TryGetValue(typeof(FileSoftwareReleases), out remoteDestinationPath);

                if (!string.IsNullOrEmpty(additionalPath))
                    remoteDestinationPath = remoteDestinationPath + "/" + folder + "/" + additionalPath;
                else
                    remoteDestinationPath = remoteDestinationPath + "/" + folder + "/UNSORTED";

                fileToUpload.Add(softwareDescriptionFilePath);

                return UploadFileList(fileToUpload, remoteDestinationPath);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in UploadFileToFleetFolder: " + ex);
                return false;
            }
        }

        #endregion

        #region File Upload

        /// <summary>
        /// Uploads files into the SDK build folder root, or into a subfolder when addtionalPath is
        /// non-empty.
        /// </summary>
        internal static bool UploadFileBuildFolder(List<string> filesToUpload, string addtionalPath)
        {
            try
            {
				string remoteDestinationPath;
				RestDataProvider.Client.Paths.TryGetValue (typeof(FileSdkBuildFolder), out remoteDestinationPath);

				if (!string.IsNullOrEmpty(addtionalPath))
                    remoteDestinationPath = remoteDestinationPath + "/" + addtionalPath;

				return UploadFileList (filesToUpload, remoteDestinationPath);
			}
			catch (Exception ex) {
				Debug.WriteLine ("Catched in UploadFileToFleetFolder: " + ex);
				return false;
			}
        }


        /// <summary>
        /// Uploads into the fleet folder of the session matching Dongle_ID; unlike
        /// UploadFileToFleetFolder, an empty fleet name returns false instead of falling back to
        /// the upload root.
        /// </summary>
        [Obsolete("Will be replaced with uniqueDeviceId parameter in future relase")]
        internal static bool UploadUserFile(List<string> filesToUpload, string exactDongleID)
        {
            SessionSetup userData;
            try
            {
                userData = RestDataProvider.Client.Get<SessionSetup>("Dongle_ID", exactDongleID);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in UploadUserFile: " + ex);
                return false;
            }

            if (userData.FleetName == null || userData.FleetName == "") return false;

            return UploadFileToFleetFolder(filesToUpload, userData.FleetName);
        }

        /// <summary>
        /// Files go to "&lt;uploads root&gt;/&lt;fleetName&gt;"; a null or empty fleet name uploads
        /// directly into the uploads root.
        /// </summary>
        internal static bool UploadFileToFleetFolder(List<string> filesToUpload, string fleetName)
        {
            try
            {
                string remoteDestinationPath;
				RestDataProvider.Client.Paths.TryGetValue (typeof(FileUploads), out remoteDestinationPath);

                if (fleetName != null && !fleetName.Equals(""))
                    remoteDestinationPath = remoteDestinationPath + "/" + fleetName;

                return UploadFileList(filesToUpload, remoteDestinationPath);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in UploadFileToFleetFolder: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Uploads a single log under a new name built from logFileId plus the local extension,
        /// e.g. local "run.txt" with id "42" becomes "&lt;root&gt;/42.txt". Returns true when
        /// UploadFile does not throw.
        /// </summary>
        internal static bool UploadFileToSdkErrorReportsLogs(string logToUpload, string logFileId)
        {
            try
            {
                string remoteDestinationPath;
                RestDataProvider.Client.Paths.TryGetValue(typeof(FileSdkErrorReportLogs), out remoteDestinationPath);
                remoteDestinationPath = remoteDestinationPath + "/" + logFileId + System.IO.Path.GetExtension(logToUpload);

                RestDataProvider.Client.UploadFile(remoteDestinationPath, logToUpload);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in UploadFileToSdkErrorReports: " + ex);
                return false;
            }
        }


        /// <summary>
        /// Convenience overload with no cancel or progress reporting for the caller.
        /// </summary>
        internal static bool UploadFileToSoftwareReleasePackage(List<string> filesToUpload, string fleetName, string softwareReleasePackageVersion)
        {
            bool dummy = false;
            int dummyCounter = 0;
            string dummyString = "";
            return UploadFileToSoftwareReleasePackage(filesToUpload, fleetName, softwareReleasePackageVersion,
                ref dummy, ref dummyCounter, ref dummyString);
        }

        /// <summary>
        /// Uploads into "&lt;root&gt;/&lt;fleet&gt;/&lt;version&gt;". The version segment is
        /// appended only together with a non-empty fleet, so an empty fleet sends the files to the
        /// release root itself.
        /// </summary>
        internal static bool UploadFileToSoftwareReleasePackage(List<string> filesToUpload, string fleetName, string softwareReleasePackageVersion,
            ref bool cancelUpload, ref int counterFilesUploaded, ref string actualFileNameUploaded)
        {
            try
            {
                string remoteDestinationPath;
                RestDataProvider.Client.Paths.TryGetValue(typeof(FileSoftwareReleases), out remoteDestinationPath);

                if (fleetName != null && !fleetName.Equals(""))
                    remoteDestinationPath = remoteDestinationPath + "/" + fleetName + "/" + softwareReleasePackageVersion;

                return UploadFileList(filesToUpload, remoteDestinationPath, ref cancelUpload, ref counterFilesUploaded, ref actualFileNameUploaded);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in UploadFileToFleetFolder: " + ex);
                return false;
            }
        }


        /// <summary>
        /// Each shorter upload overload supplies fresh locals to the next one, ending at the
        /// five-parameter version that does the work.
        /// </summary>
        internal static bool UploadFileList(List<string> filesToUpload, string remoteDestinationPath)
        {
            bool dummy = false;
            return UploadFileList(filesToUpload, remoteDestinationPath, ref dummy);
        }

        internal static bool UploadFileList(List<string> filesToUpload, string remoteDestinationPath, ref bool cancelUpload)
        {
            int dummy = 0;
            return UploadFileList(filesToUpload, remoteDestinationPath, ref cancelUpload, ref dummy);
        }

        internal static bool UploadFileList(List<string> filesToUpload, string remoteDestinationPath, ref bool cancelUpload, ref int counterFilesUploaded)
        {
            string dummy = "";
            return UploadFileList(filesToUpload, remoteDestinationPath, ref cancelUpload, ref counterFilesUploaded, ref dummy);
        }

        /// <summary>
        /// Uploads local files in list order and returns true only when all were sent. Unlike
        /// DownloadFileList, it splits names on backslashes and makes no existence check after each
        /// file.
        /// </summary>
        internal static bool UploadFileList(List<string> filesToUpload, string remoteDestinationPath, ref bool cancelUpload, ref int counterFilesUploaded, ref string actualFileNameUploaded)
        {
            cancelUpload = false;
            counterFilesUploaded = 0;

            try
            {
                foreach (string file in filesToUpload)
                {
                    // Keeps the name after the last backslash, e.g. C:\out\app.bin gives
                    // "app.bin"; a path that uses only '/' is kept whole, slashes included.
                    string actualFilename = file.Substring(file.LastIndexOf("\\") + 1);
                    actualFileNameUploaded = actualFilename.Split('.')[0];
                    string remotePath = remoteDestinationPath + "/" + actualFilename;
                    // A null or empty remoteDestinationPath produces "/name"; one leading slash is
                    // removed so the remote path is relative.
                    if (remotePath.StartsWith("/")) remotePath = remotePath.Remove(0, 1);
                    RestDataProvider.Client.UploadFile(remotePath, file);

                    // The file just uploaded is not counted when a cancel is seen, so a cancel
                    // after any file, even the last one, makes the result false.
                    if (cancelUpload) break;

                    counterFilesUploaded++;
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in DownloadFileList: " + ex);
                return false;
            }

            if (filesToUpload.Count() == counterFilesUploaded) return true; else return false;
        }

        #endregion

        #region Release Notes

        /// <summary>
        /// Returns null when the matching session has no Enable-Tool target version or the lookup
        /// fails; otherwise returns the formatted notes for that version.
        /// </summary>
        [Obsolete("Will be replaced with uniqueDeviceId parameter in future relase")]
        internal static string GetReleaseNotesEnableToolTargetVersion(string exactDongleID)
        {
            try
            {
                SessionSetup userData = RestDataProvider.Client.Get<SessionSetup>("Dongle_ID", exactDongleID);

                if (userData.EnableToolTargetVersion == null || userData.EnableToolTargetVersion == "") return null;

                return GetReleaseNotesEnableTool(userData.EnableToolTargetVersion);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in GetReleaseNotesEnableToolTargetVersion: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Reads the release-note record keyed by version and formats it as "V&lt;version&gt;
        /// (&lt;date&gt;):" with the English notes on the next line.
        /// </summary>
        internal static string GetReleaseNotesEnableTool(string _etVersion)
        {
            try
            {
                var etReleaseNote = RestDataProvider.Client.GetFromDatabase<ReleaseNotesEnableTool>(_etVersion);
                string _etNotes = etReleaseNote.EN;
                string _etReleaseDate = etReleaseNote.ReleaseDate;

                // An empty text or date gives the fallback message; a null one throws here and
                // reaches the same message through the catch below.
                if (_etNotes.Equals("") || _etReleaseDate.Equals(""))
                    return "No release notes were found for Enable-Tool V" + _etVersion + "\n";

                return "V" + _etVersion + " (" + _etReleaseDate + "):\n" + _etNotes;

            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catching in getReleaseNotesEnableTool(): " + ex);
            }

            return "No release notes were found for Enable-Tool V" + _etVersion + "\n";
        }

        /// <summary>
        /// Same lookup and format as GetReleaseNotesEnableTool, using the SDK release-note records.
        /// </summary>
        internal static string GetReleaseNotesSdk(string _sdkVersion)
        {
            try
            {
                var sdkReleaseNote = RestDataProvider.Client.GetFromDatabase<ReleaseNotesSdk>(_sdkVersion);
                string _sdkNotes = sdkReleaseNote.EN;
                string _sdkReleaseDate = sdkReleaseNote.ReleaseDate;

                if (_sdkNotes.Equals("") || _sdkReleaseDate.Equals(""))
                    return "No release notes were found for SDK V" + _sdkVersion + "\n";

                return "V" + _sdkVersion + " (" + _sdkReleaseDate + "):\n" + _sdkNotes;

            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catching in getReleaseNotesSdk(): " + ex);
            }

            return "No release notes were found for SDK V" + _sdkVersion + "\n";
        }

        /// <summary>
        /// Same pattern for package notes; the fallback text names the package without the "V"
        /// prefix that the success text adds.
        /// </summary>
        internal static string GetReleaseNotesSoftwareReleasePackage(string _softwareReleasePackage)
        {
            try
            {
                var swReleaseNote = RestDataProvider.Client.GetFromDatabase<ReleaseNotesSoftware>(_softwareReleasePackage);
                string _swNotes = swReleaseNote.EN;
                string _swReleaseDate = swReleaseNote.ReleaseDate;

                if (_swNotes.Equals("") || _swReleaseDate.Equals(""))
                    return "No release notes were found for software release package " + _softwareReleasePackage + "\n";

                return "V" + _softwareReleasePackage + " (" + _swReleaseDate + "):\n" + _swNotes;

            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catching in getReleaseNotesSoftware(): " + ex);
            }

            return "No release notes were found for software release package " + _softwareReleasePackage + "\n";
        }
        #endregion


        #region Mail

        /// <summary>
        /// Builds a plain-text message and hands it to Client.SendMail; returns that call's result,
        /// or false if building or sending throws.
        /// </summary>
        internal static bool SendMail(string address, string subject, string headline, string body, string salutation)
        {
            bool isMailSent = false;
            try
            {
                using (var mailSender = new MailMessage())
                {

                    // Commas and semicolons both separate recipients; blank pieces, such as after
                    // a trailing separator, are skipped and spaces around each address are
                    // trimmed.
                    string addresses_semicolon = address.Replace(',', ';');
                    string[] splittertedMailAddr = addresses_semicolon.Split(';');
                    foreach (string singleMailAddr in splittertedMailAddr)
                    {
                        if (!String.IsNullOrWhiteSpace(singleMailAddr))
                            mailSender.To.Add(singleMailAddr.Trim(' '));
                    }

                    mailSender.Subject = subject;
                    // Body layout: headline, blank line, body, blank line, salutation.
                    mailSender.Body = headline + "\n\n" + body + "\n\n" + salutation;
                    // The inner catch covers the send; the outer one covers recipient parsing,
                    // where a malformed address makes To.Add throw.
                    try
                    {
                        isMailSent = RestDataProvider.Client.SendMail(mailSender);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("In SendMail(): " + ex);
                        isMailSent = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("In SendMail(): " + ex);
                isMailSent = false;
            }
            return isMailSent;
        }
        #endregion


        #region ECU License

        /// <summary>
        /// Has no exception handling, so errors from Get reach the caller; GenerateEcuLicense wraps
        /// this call in its own catch.
        /// </summary>
        internal static EcuLicenseInfo GetEcuLicense(string deviceID)
        {
            return RestDataProvider.Client.Get<EcuLicenseInfo>(deviceID);
        }

        /// <summary>
        /// Resolves the session by Dongle_ID and delegates; lookup errors return null.
        /// </summary>
        [Obsolete("Will be replaced with uniqueDeviceId parameter in future relase")]
        internal static EcuLicenseInfo GenerateEcuLicense(string exactDongleID, string deviceID, EcuLicenseTemplate licenseInfo)
        {
            try
            {
                SessionSetup userData = RestDataProvider.Client.Get<SessionSetup>("Dongle_ID", exactDongleID);

                return GenerateEcuLicense(userData, deviceID, licenseInfo);

            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in GenerateEcuLicense: " + ex);
                return null;
            }
        }

        
        /// <summary>
        /// Resolves the session by uniqueDeviceId and delegates; lookup errors return null. The
        /// parameter order differs from the Dongle_ID overload.
        /// </summary>
        internal static EcuLicenseInfo GenerateEcuLicense(string deviceID, EcuLicenseTemplate licenseInfo, string uniqueDeviceId)
        {
            try
            {
                SessionSetup userData = RestDataProvider.Client.GetFromDatabase<SessionSetup>(uniqueDeviceId);

                return GenerateEcuLicense(userData, deviceID, licenseInfo);
            }

            catch (Exception ex)
            {
                Debug.WriteLine("Catched in GenerateEcuLicense: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Posts a license request built from the template and the user's licensing credentials,
        /// then reads the license back by device id. Returns the entry only when its DeviceID
        /// matches and its License is non-empty; a failed post, a mismatch, or any exception gives
        /// null.
        /// </summary>
        private static EcuLicenseInfo GenerateEcuLicense(SessionSetup userData, string deviceID, EcuLicenseTemplate licenseInfo)
        {
            try
            {
                EcuLicenseRequest reqLicenseInfo = new EcuLicenseRequest();

                // The JSON round trip copies into a new request object every template value whose
                // JSON name also exists on EcuLicenseRequest.
                reqLicenseInfo = JsonConvert.DeserializeObject<EcuLicenseRequest>(JsonConvert.SerializeObject(licenseInfo));

                // Credentials and creator id come from the session record, and deviceID overrides
                // any device id the template held.
                reqLicenseInfo.User = userData.LicensingDatabaseUsername;
                reqLicenseInfo.Password = userData.LicensingDatabasePassword;
                reqLicenseInfo.CreatedFromUniqueUserId = userData.UniqueUserId;
                reqLicenseInfo.DeviceID = deviceID;

                bool isCreated = RestDataProvider.Client.Post(reqLicenseInfo);

                if (isCreated)
                {
                    // The read-back confirms that the server stored a license for this device.
                    EcuLicenseInfo licenseEntry = GetEcuLicense(reqLicenseInfo.DeviceID);

                    if (licenseEntry.DeviceID == reqLicenseInfo.DeviceID && licenseEntry.License != "" && licenseEntry.License != null)
                    {
                        return licenseEntry;
                    }
                    else return null;
                }
                else return null;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Catched in GenerateEcuLicense: " + ex);
                return null;
            }
        }
        
        /// <summary>
        /// Writes the list as a semicolon-separated file "&lt;full
        /// directoryPath&gt;/&lt;fileName&gt;.csv" in UTF-8, creating the directory and overwriting
        /// any existing file. Returns false on any exception, including a public property of T that
        /// has no JsonProperty attribute.
        /// </summary>
        internal static bool StoreToCsvFile<T>(List<T> ListToStore, string directoryPath, string fileName) where T : ClassDef
        {
            try
            {

                // delimiter is the quote character used to wrap fields that need it.
                var delimiter = "\"";
                var separator = ";";

                StringBuilder sb = new StringBuilder();
                Type type = typeof(T);
                PropertyInfo[] properties = type.GetProperties();
                // The header and every row start with a single space before the first field.
                string header = " ";
                foreach (PropertyInfo property in properties)
                {
                    // Column names are the JSON property names, not the C# names.
                    JsonPropertyAttribute prop = (JsonPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(JsonPropertyAttribute));
                    var jsonParamName = prop.PropertyName;

                    header += jsonParamName;
                    // The separator goes only between columns, detected by comparing against the
                    // last property.
                    if (!property.Equals(properties.Last()))
                    {
                        header += separator;
                    }

                }
                sb.AppendLine(header);
                foreach (T item in ListToStore)
                {
                    string viewsRowString = " ";
                    foreach (PropertyInfo property in properties)
                    {

                        JsonPropertyAttribute prop = (JsonPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(JsonPropertyAttribute));
                        var jsonParamName = prop.PropertyName;

                        // Null values are written as the text NULL, so null and an empty string
                        // stay distinguishable.
                        if (property.GetValue(item) != null)
                        {
                            string rowValue = property.GetValue(item).ToString();
                            // Quoting doubles inner quotes, e.g. a"b becomes "a""b".
                            if (rowValue.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0)         // " used to differentiate where to split the couloumn
                            {
                                viewsRowString = viewsRowString + delimiter + rowValue.Replace(delimiter, delimiter + delimiter) + delimiter;
                            }
                            else
                            {
                                viewsRowString += rowValue;
                            }

                        }
                        else
                            viewsRowString += "NULL";
                        if (!property.Equals(properties.Last()))
                            viewsRowString += separator;
                    }
                    sb.AppendLine(viewsRowString);
                }
                // An empty list still produces a file holding only the header line.
                string filepath = System.IO.Path.Combine(Path.GetFullPath(directoryPath), fileName + ".csv");
                Directory.CreateDirectory(Path.GetFullPath(directoryPath));
                File.WriteAllText(filepath, sb.ToString(), Encoding.UTF8);

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion


        #region UserDataHandling
        
        /// <summary>
        /// Returns a new list ordered by LicenseValidUntil ascending using selection. Each pass
        /// finds the earliest remaining date, appends that entry and removes it, so the input list
        /// is unchanged and the cost grows with the square of the count.
        /// </summary>
        internal static List<SessionSetup> SortUsersByLicenseValitiyDate(List<SessionSetup> ListToSort)
        {
            List<SessionSetup> ListToWorkOn = new List<SessionSetup>();
            ListToWorkOn.AddRange(ListToSort);
            List<SessionSetup> SortedList = new List<SessionSetup>();

            while (ListToWorkOn.Count() > 0)
            {
                DateTime lowestDate;
                // Dates must match "yyyy-MM-dd" exactly; a null or unparseable value leaves
                // DateTime.MinValue, so such entries sort first.
                DateTime.TryParseExact(ListToWorkOn.Last().LicenseValidUntil, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out lowestDate);
                // Each pass starts from the last entry and switches only to a strictly earlier
                // date, so for two entries with the same date the later one in the list is taken
                // first.
                SessionSetup LowestRowSetup = ListToWorkOn.Last();

                foreach (SessionSetup item in ListToWorkOn)
                {
                    DateTime currentDate;
                    DateTime.TryParseExact(item.LicenseValidUntil, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out currentDate);

                    if (lowestDate.CompareTo(currentDate) > 0)
                    {
                        lowestDate = currentDate;
                        LowestRowSetup = item;
                    }
                }
                SortedList.Add(LowestRowSetup);
                ListToWorkOn.Remove(LowestRowSetup);
            }
            return SortedList;
        }
        
        /// <summary>
        /// Same selection sort as SortUsersByLicenseValitiyDate, keyed on LastLicenseRefresh with
        /// the same date format and tie rule.
        /// </summary>
        internal static List<SessionSetup> SortUsersByLicenseRefreshDate(List<SessionSetup> ListToSort)
        {
            List<SessionSetup> ListToWorkOn = new List<SessionSetup>();
            ListToWorkOn.AddRange(ListToSort);
            List<SessionSetup> SortedList = new List<SessionSetup>();

            while (ListToWorkOn.Count() > 0)
            {
                DateTime lowestDate;
                DateTime.TryParseExact(ListToWorkOn.Last().LastLicenseRefresh, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out lowestDate);
                SessionSetup LowestRowSetup = ListToWorkOn.Last();

                foreach (SessionSetup item in ListToWorkOn)
                {
                    DateTime currentDate;
                    DateTime.TryParseExact(item.LastLicenseRefresh, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out currentDate);

                    if (lowestDate.CompareTo(currentDate) > 0)
                    {
                        lowestDate = currentDate;
                        LowestRowSetup = item;
                    }
                }
                SortedList.Add(LowestRowSetup);
                ListToWorkOn.Remove(LowestRowSetup);
            }
            return SortedList;
        }

        #endregion

        #region FleetmanagerUsers

        /// <summary>
        /// Loads all users and license pools from the server, then resolves the fleet managers for
        /// the given users.
        /// </summary>
        internal static List<SessionSetup> GetAssociatedFleetmanagersToUsers(List<SessionSetup> ListOfUsers)
        {
            List<SessionSetup> AllUsers = RestDataProvider.Client.Get<SessionSetup>();
            List<AccessControl> AllLicensePools = RestDataProvider.Client.Get<AccessControl>();
            return GetAssociatedFleetmanagersToUsers(ListOfUsers, AllUsers, AllLicensePools);
        }

        /// <summary>
        /// For each user, finds the first pool with the user's ProjectCode and gathers that pool's
        /// fleet managers. Results are unique by Dongle_ID, keeping the first one found; users
        /// without a matching pool add nothing.
        /// </summary>
        internal static List<SessionSetup> GetAssociatedFleetmanagersToUsers(List<SessionSetup> ListOfUsers, List<SessionSetup> AllUsers, List<AccessControl> AllLicensePools)
        {
            List<SessionSetup> AssociatedFleetmanagers = new List<SessionSetup>();
            foreach (var User in ListOfUsers)
            {
                AccessControl tmpAccessControl = AllLicensePools.Find(item => item.ProjectCode == User.ProjectCode);
                if (tmpAccessControl != null)
                {
                    List<SessionSetup> LicensePoolFleetmanagers = GetAssociatedFleetmanagersToLicensePool(tmpAccessControl, AllUsers, AllLicensePools);
                    foreach (SessionSetup Fleetmanager in LicensePoolFleetmanagers)
                    {
                        if(!AssociatedFleetmanagers.Exists(item => item.Dongle_ID == Fleetmanager.Dongle_ID))
                        {
                            AssociatedFleetmanagers.Add(Fleetmanager);
                        }
                    }
                }
            }

            return AssociatedFleetmanagers;
        }

        /// <summary>
        /// A user counts as fleet manager of the pool when IsFleetManager is "1", its FleetName
        /// equals the pool's, and either its own ProjectCode is the pool's or the pool's code
        /// appears in FleetManagerProjectCode of the manager's own pool.
        /// </summary>
        internal static List<SessionSetup> GetAssociatedFleetmanagersToLicensePool(AccessControl LicensePool, List<SessionSetup> AllUsers, List<AccessControl> AllLicensePools)
        {
            List<SessionSetup> AssociatedFleetmanagers = new List<SessionSetup>();
            // A user with a null FleetName makes Equals throw, and nothing here catches it.
            List<SessionSetup> AvailableFleetmanagers = AllUsers.FindAll(item => item.FleetName.Equals(LicensePool.FleetName) && item.IsFleetManager == "1");
            foreach (SessionSetup Fleetmanager in AvailableFleetmanagers)
            {
                AccessControl tmpAccessControl = AllLicensePools.Find(item => item.ProjectCode == Fleetmanager.ProjectCode);
                if(tmpAccessControl != null)
                {
                    // Split on commas without trimming, so "P1, P2" yields " P2", which does not
                    // equal "P2".
                    List<string> ListOfSecondaryFleetManagerPrjCodes = tmpAccessControl.FleetManagerProjectCode.Split(',').ToList();

                    if (Fleetmanager.ProjectCode == LicensePool.ProjectCode || ListOfSecondaryFleetManagerPrjCodes.Exists(item => item == LicensePool.ProjectCode))
                    {
                        AssociatedFleetmanagers.Add(Fleetmanager);
                    }
                }
            }
            return AssociatedFleetmanagers;
        }

        /// <summary>
        /// These overloads fetch from the server whatever lists the caller did not supply, then
        /// delegate.
        /// </summary>
        internal static List<SessionSetup> GetAssociatedUsersToFleetmanager(SessionSetup Fleetmanager)
        {

            List<AccessControl> AllLicensePools = RestDataProvider.Client.Get<AccessControl>();
            List<SessionSetup> AllUsers = RestDataProvider.Client.Get<SessionSetup>();

            return GetAssociatedUsersToFleetmanager(Fleetmanager, AllUsers, AllLicensePools);
        }

        internal static List<SessionSetup> GetAssociatedUsersToFleetmanager(SessionSetup Fleetmanager, List<SessionSetup> ListOfUsers)
        {
            List<AccessControl> AllLicensePools = RestDataProvider.Client.Get<AccessControl>();

            return GetAssociatedUsersToFleetmanager(Fleetmanager, ListOfUsers, AllLicensePools);
        }

        /// <summary>
        /// Returns an empty list unless the given user is a fleet manager. Otherwise collects users
        /// of the manager's own ProjectCode, then users of every other code in its pool's
        /// FleetManagerProjectCode list; e.g. own "P1" with list "P1,P2" yields the P1 users
        /// followed by the P2 users.
        /// </summary>
        internal static List<SessionSetup> GetAssociatedUsersToFleetmanager(SessionSetup Fleetmanager, List<SessionSetup> ListOfUsers, List<AccessControl> AllLicensePools)
        {
            List<SessionSetup> AssociatedUsers = new List<SessionSetup>();

            if (Fleetmanager.IsFleetManager == "1")
            {
                AssociatedUsers.AddRange(ListOfUsers.FindAll(item => item.ProjectCode.Equals(Fleetmanager.ProjectCode)));

                AccessControl tmpAccessControl = AllLicensePools.Find(item => item.ProjectCode.Equals(Fleetmanager.ProjectCode));
                // Without a pool for the manager's code, only the users of its own project are
                // returned.
                if (tmpAccessControl == null) return AssociatedUsers;

                string[] listOfAdditionalPrjCodesFM = tmpAccessControl.FleetManagerProjectCode.Split(',');

                foreach (var PrjCode in listOfAdditionalPrjCodesFM)
                {
                    // The own code is skipped so its users are not added twice; a code listed
                    // twice adds its users twice.
                    if (PrjCode != Fleetmanager.ProjectCode)
                    {
                        AssociatedUsers.AddRange(ListOfUsers.FindAll(item => item.ProjectCode.Equals(PrjCode)));
                    }
                }

            }

            return AssociatedUsers;
        }

        #endregion FleetmanagerUsers

        #region FleetmanagerLicensePools

        /// <summary>
        /// Fetches all pools from the server before delegating.
        /// </summary>
        internal static List<AccessControl> GetAssociatedLicensePoolsToFleetmanager(SessionSetup Fleetmanager)
        {
            List<AccessControl> AllLicensePools = RestDataProvider.Client.Get<AccessControl>();

            return GetAssociatedLicensePoolsToFleetmanager(Fleetmanager, AllLicensePools);
        }

        /// <summary>
        /// Returns the manager's own pool first, then the pool of each code listed in its
        /// FleetManagerProjectCode, each at most once. Codes with no pool are ignored, and
        /// non-managers get an empty list.
        /// </summary>
        internal static List<AccessControl> GetAssociatedLicensePoolsToFleetmanager(SessionSetup Fleetmanager, List<AccessControl> AllLicensePools)
        {
            List<AccessControl> AssociatedPools = new List<AccessControl>();

            if (Fleetmanager.IsFleetManager == "1")
            {

                AccessControl tmpAccessControl = AllLicensePools.Find(item => item.ProjectCode.Equals(Fleetmanager.ProjectCode));
                if (tmpAccessControl == null) return AssociatedPools;

                string[] listOfAdditionalPrjCodesFM = tmpAccessControl.FleetManagerProjectCode.Split(',');

                AssociatedPools.Add(tmpAccessControl);

                foreach (var PrjCode in listOfAdditionalPrjCodesFM)
                {
                    AccessControl tmpAccessControlAdditional = AllLicensePools.Find(item => item.ProjectCode.Equals(PrjCode));
                    if (tmpAccessControlAdditional != null)
                    {
                        // This check also keeps the own pool from being added again when its code
                        // appears in the list.
                        if (!AssociatedPools.Exists(item => item.ProjectCode.Equals(PrjCode)))
                        {
                            AssociatedPools.Add(tmpAccessControlAdditional);
                        }
                    }
                }

            }

            return AssociatedPools;
        }

        #endregion

        #region RestApi 

        /// <summary>
        /// Probes the server by requesting the session record with uniqueUserId "11111" and returns
        /// true only when a record comes back with that same id; any exception or other result
        /// prints a failure message and returns false.
        /// </summary>
        internal static bool CheckRestApiConnection()
        {
            try
            {
                SessionSetup userData = RestDataProvider.Client.Get<SessionSetup>("uniqueUserId", "11111");
                if (userData != null && userData.UniqueUserId == "11111")
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            Debug.Print("CheckRestApiConnection() failed to reach server.");
            return false;
        }
        #endregion

    }

}
