/*
 * Checks the RestApi client and RestHelperFunc end to end: rows are posted, read, searched and
 * updated; files are uploaded, listed and downloaded; triggers, mail, release notes and CSV export
 * are exercised; and pure helpers that sort users and relate fleet managers, users and license
 * pools are checked on in-memory lists. Server-backed tests share one data store, so every key,
 * fleet, version and subject is made unique per run. Results are checked through return values
 * and, for uploads and mail, by reading files under ApiStandIn.DataFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using RestApi;
using RestApi.TableDefinition;
using Xunit;

#pragma warning disable CS0618 // the obsolete dongle id calls are tested too

namespace Security.Tests
{
    public class RestApiTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes its input and download
        /// files into its own fresh temporary folder.
        /// </summary>
        private readonly string folder = UserDataCollection.NewTempFolder();

        /// <summary>
        /// Runs before every test, so ApiStandIn.EnsureStarted is called before any request is
        /// made.
        /// </summary>
        public RestApiTests()
        {
            ApiStandIn.EnsureStarted();
        }

        private static RestDataProvider Client => RestDataProvider.Client;

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so keys are unique across runs and
        /// the 12-character prefix used by GetLike still matches only the new row.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString("N");

        /// <summary>
        /// Writes the text into this test's folder and returns the full path, ready to pass to the
        /// upload helpers.
        /// </summary>
        private string NewFile(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void RowsArePostedReadAndUpdated()
        {
            var id = NewId();
            Assert.True(Client.Post(new BuildIndex { BuildID = id, ProjectName = "Alpha", ClientName = "C1" }));

            Assert.Contains(Client.Get<BuildIndex>(), row => row.BuildID == id);
            Assert.Equal("Alpha", Client.Get<BuildIndex>("Build_ID", id).ProjectName);
            // GetLike finds a row from a partial value, here the first 12 characters of the key.
            Assert.Equal(id, Client.GetLike<BuildIndex>("Build_ID", id.Substring(0, 12)).BuildID);

            // Update is given the full stored row, so the unchanged ClientName "C1" must survive
            // alongside the new ProjectName.
            var stored = Client.GetFromDatabase<BuildIndex>(id);
            stored.ProjectName = "Beta";
            Assert.True(Client.Update(stored));
            var updated = Client.GetFromDatabase<BuildIndex>(id);
            Assert.Equal("Beta", updated.ProjectName);
            Assert.Equal("C1", updated.ClientName);

            // The key carries '&', '=' and '+', so posting, reading and updating by it only pass
            // if the key keeps those signs through each request.
            var keyWithSigns = NewId() + "&x=1+2";
            Assert.True(Client.Post(new BuildIndex { BuildID = keyWithSigns, ProjectName = "Gamma" }));
            Assert.Equal("Gamma", Client.Get<BuildIndex>("Build_ID", keyWithSigns).ProjectName);
            // This update sends only the key and ProjectName, and must still replace the stored
            // value with "Delta".
            Assert.True(Client.Update(new BuildIndex { BuildID = keyWithSigns, ProjectName = "Delta" }));
            Assert.Equal("Delta", Client.GetFromDatabase<BuildIndex>(keyWithSigns).ProjectName);
        }

        [Fact]
        public void RowRules()
        {
            // Updating a key that was never posted reports false instead of creating the row.
            Assert.False(Client.Update(new BuildIndex { BuildID = NewId(), ProjectName = "None" }));
            // An unknown key still yields an object, with an empty (null) BuildID rather than a
            // null result.
            Assert.Null(Client.GetFromDatabase<BuildIndex>(NewId()).BuildID);
            Assert.Null(Client.Get<BuildIndex>("Build_ID", ""));
            // An empty key value is rejected with ArgumentException before any update is
            // attempted.
            Assert.Throws<ArgumentException>(() => Client.Update("Build_ID", "", new BuildIndex()));
            Assert.Equal("Build_ID", new BuildIndex().GetNameOfPrimaryProperty());
            // Users exposes no primary property, and asking for one throws.
            Assert.Throws<Exception>(() => new Users().GetNameOfPrimaryProperty());
        }

        [Fact]
        public void SoftwareDescriptionFileIsUploadedAndDownloaded()
        {
            // A six-digit random minor, for example "7.123456", keeps this description file apart
            // from files left by other runs.
            var version = "7." + new Random().Next(100000, 999999);
            var file = NewFile("Description_V" + version + ".xml", "<release version=\"" + version + "\"/>");
            var target = Path.Combine(folder, "download");
            Directory.CreateDirectory(target);

            Assert.True(RestHelperFunc.UploadSoftwareDescriptionFile(file, ""));
            Assert.Contains(RestHelperFunc.GetListOfAllSoftwareDescriptionFiles(), path => path.EndsWith("/Description_V" + version + ".xml"));
            // The download is chosen by version alone, and the file then lands in the target
            // folder.
            Assert.True(RestHelperFunc.DownloadSoftwareDescriptionFile(version, target));

            // DownloadFileList joins the folder and the file name with a Windows separator
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(target + @"\" + "Description_V" + version + ".xml"));
        }

        [Fact]
        public void FileListsUploadsAndDownloads()
        {
            // The fleet name contains a space and is unique per run, so its two versions hold only
            // this test's files.
            var fleet = "Fleet " + NewId();
            Assert.True(RestHelperFunc.UploadFileToSoftwareReleasePackage(new List<string> { NewFile("a.bin", "a") }, fleet, "1.0"));
            Assert.True(RestHelperFunc.UploadFileToSoftwareReleasePackage(new List<string> { NewFile("b.bin", "b") }, fleet, "2.0"));
            var listed = RestHelperFunc.GetListOfSoftwareReleasePackageFiles(fleet, "1.0");
            Assert.Single(listed);
            Assert.EndsWith("/a.bin", listed[0]);
            // Listing by version returns only the 1.0 file, while listing the whole fleet counts
            // the files of both versions, here 2.
            Assert.Equal(2, RestHelperFunc.GetListOfFleetnameFiles(fleet).Count);

            // A list naming a file that does not exist makes the whole download report false.
            Assert.False(RestHelperFunc.DownloadFileList(new List<string> { "public/SoftwareReleases/" + fleet + "/missing.bin" }, folder));

            var logFileId = NewId();
            Assert.True(RestHelperFunc.UploadFileToSdkErrorReportsLogs(NewFile("error.log", "stack trace"), logFileId));
            // The log is stored under the given id with a ".log" extension, below
            // public/Uploads/SDK_ErrorReport_Logs in the data folder.
            Assert.Equal("stack trace", File.ReadAllText(Path.Combine(ApiStandIn.DataFolder, "public", "Uploads", "SDK_ErrorReport_Logs", logFileId + ".log")));
        }

        [Fact]
        public void TriggersUpdateTheServer()
        {
            Assert.True(Client.Trigger<ForceCacheUpdate>());

            var fleet = NewId();
            Assert.True(RestHelperFunc.UploadFileToFleetFolder(new List<string> { NewFile("upload.txt", "u") }, fleet));
            // The uploaded file is looked up by its fleet directory; Single requires exactly one
            // entry, which the unique fleet name ensures.
            var stored = RestHelperFunc.GetListOfDirectoryFiles<FileUploads>("/" + fleet + "/").Single();
            Assert.True(Client.TriggerPost<ForceFileUpdate>(stored));
            // Triggering an update for a path with no file reports false.
            Assert.False(Client.TriggerPost<ForceFileUpdate>("public/Uploads/" + fleet + "/missing.txt"));
        }

        [Fact]
        public void MailIsSentToEveryAddressGiven()
        {
            var subject = "Licence " + NewId();
            // Several recipients are given in one string separated by "; ", and both must appear
            // in the single stored mail.
            Assert.True(RestHelperFunc.SendMail("first@mail.example; second@mail.example", subject, "Hello", "Body", "Bye"));
            // The mail is found among every stored mail by its unique subject, since other runs
            // may leave mail in the same folder.
            var kept = Directory.GetFiles(Path.Combine(ApiStandIn.DataFolder, "mail")).Select(File.ReadAllText).Single(text => text.Contains(subject));
            Assert.Contains("first@mail.example", kept);
            Assert.Contains("second@mail.example", kept);

            // A recipient string holding only separators and spaces gives no address, so sending
            // reports false.
            Assert.False(RestHelperFunc.SendMail(" ; , ", subject, "Hello", "Body", "Bye"));
        }

        [Fact]
        public void ReleaseNotesAreReadByVersion()
        {
            var version = "3." + NewId();
            Assert.True(Client.Post(new ReleaseNotesEnableTool { ETVersion = version, ReleaseDate = "2026-11-30", EN = "Faster start" }));
            // The notes are formatted as "V", the version, the release date in parentheses, a
            // colon, a newline and then the EN text.
            Assert.Equal("V" + version + " (2026-11-30):\nFaster start", RestHelperFunc.GetReleaseNotesEnableTool(version));

            // When no notes exist, a fixed sentence naming the requested version or package is
            // returned, ending in a newline.
            Assert.Equal("No release notes were found for SDK V9.9\n", RestHelperFunc.GetReleaseNotesSdk("9.9"));
            Assert.Equal("No release notes were found for software release package none\n", RestHelperFunc.GetReleaseNotesSoftwareReleasePackage("none"));
        }

        [Fact]
        public void RowsAreExportedToCsv()
        {
            var rows = new List<ReleaseNotesEnableTool>
            {
                new ReleaseNotesEnableTool { ETVersion = "1.0", EN = "a;b" },
                new ReleaseNotesEnableTool { ETVersion = "2.0", EN = "say \"hi\"\nbye" }
            };
            Assert.True(RestHelperFunc.StoreToCsvFile(rows, folder, "notes"));

            var lines = File.ReadAllLines(Path.Combine(folder, "notes.csv"));
            // The header must hold every column name, ET_Version plus the language and date
            // columns; sorting makes the test independent of column order.
            Assert.Equal(new[] { "ET_Version", "de", "en", "es", "fr", "releaseDate" }, lines[0].Trim().Split(';').OrderBy(name => name, StringComparer.Ordinal));
            // The quoted field "a;b" is swapped for a marker first, because its inner ';' would
            // otherwise split it into two values.
            var values = lines[1].Replace("\"a;b\"", "A_B").Trim().Split(';');
            // Properties left unset are written as the text NULL.
            Assert.Equal(new[] { "1.0", "A_B", "NULL", "NULL", "NULL", "NULL" }, values.OrderBy(value => value, StringComparer.Ordinal));
            // A value with quotes and a newline is wrapped in quotes, with each inner quote
            // doubled and the newline kept inside the field.
            Assert.Contains("\"say \"\"hi\"\"\nbye\"", File.ReadAllText(Path.Combine(folder, "notes.csv")));
        }

        [Fact]
        public void UsersAreSortedEarliestDateFirst()
        {
            var users = new List<SessionSetup>
            {
                new SessionSetup { Dongle_ID = "b", LicenseValidUntil = "2027-05-01", LastLicenseRefresh = "2026-03-01" },
                new SessionSetup { Dongle_ID = "a", LicenseValidUntil = "2026-12-24", LastLicenseRefresh = "2026-09-01" },
                new SessionSetup { Dongle_ID = "c", LicenseValidUntil = "2028-01-01", LastLicenseRefresh = "2026-01-15" }
            };

            // Both sorts put the earliest date first: a, b, c by validity date, but c, b, a by
            // refresh date.
            Assert.Equal(new[] { "a", "b", "c" }, RestHelperFunc.SortUsersByLicenseValitiyDate(users).Select(user => user.Dongle_ID));
            Assert.Equal(new[] { "c", "b", "a" }, RestHelperFunc.SortUsersByLicenseRefreshDate(users).Select(user => user.Dongle_ID));
        }

        [Fact]
        public void FleetManagersUsersAndLicensePoolsAreRelated()
        {
            var pools = new List<AccessControl>
            {
                new AccessControl { ProjectCode = "P1", FleetName = "F", FleetManagerProjectCode = "P1,P2" },
                new AccessControl { ProjectCode = "P2", FleetName = "F", FleetManagerProjectCode = "" },
                new AccessControl { ProjectCode = "P3", FleetName = "F", FleetManagerProjectCode = "" }
            };
            var manager = new SessionSetup { Dongle_ID = "fm", ProjectCode = "P1", FleetName = "F", IsFleetManager = "1" };
            var member = new SessionSetup { Dongle_ID = "u2", ProjectCode = "P2", FleetName = "F", IsFleetManager = "0" };
            var outsider = new SessionSetup { Dongle_ID = "u3", ProjectCode = "P3", FleetName = "F", IsFleetManager = "0" };
            var users = new List<SessionSetup> { manager, member, outsider };

            // The manager's pool lists project codes P1 and P2, so users in those projects are
            // returned, and the P3 user is not.
            Assert.Equal(new[] { "fm", "u2" }, RestHelperFunc.GetAssociatedUsersToFleetmanager(manager, users, pools).Select(user => user.Dongle_ID));
            Assert.Equal(new[] { "P1", "P2" }, RestHelperFunc.GetAssociatedLicensePoolsToFleetmanager(manager, pools).Select(pool => pool.ProjectCode));
            // A user in P2 leads back to the manager whose pool lists P2.
            Assert.Equal(new[] { "fm" }, RestHelperFunc.GetAssociatedFleetmanagersToUsers(new List<SessionSetup> { member }, users, pools).Select(user => user.Dongle_ID));
            // No pool lists P3, so the P3 pool has no fleet managers.
            Assert.Empty(RestHelperFunc.GetAssociatedFleetmanagersToLicensePool(pools[2], users, pools));

            // Users who are not fleet managers get no associated users or pools.
            Assert.Empty(RestHelperFunc.GetAssociatedUsersToFleetmanager(member, users, pools));
            Assert.Empty(RestHelperFunc.GetAssociatedLicensePoolsToFleetmanager(member, pools));

            var managerWithoutPool = new SessionSetup { Dongle_ID = "fm9", ProjectCode = "P9", FleetName = "F", IsFleetManager = "1" };
            users.Add(managerWithoutPool);
            // A manager with no matching pool is still associated with themself, but with no
            // pools.
            Assert.Equal(new[] { "fm9" }, RestHelperFunc.GetAssociatedUsersToFleetmanager(managerWithoutPool, users, pools).Select(user => user.Dongle_ID));
            Assert.Empty(RestHelperFunc.GetAssociatedLicensePoolsToFleetmanager(managerWithoutPool, pools));
        }

        [Fact]
        public void LicenceRequestsAreRefused()
        {
            Assert.False(RestHelperFunc.CheckRestApiConnection());
            Assert.Null(RestHelperFunc.GetListOfUserSoftwareReleasePackageFiles("device"));
            Assert.Null(RestHelperFunc.GetListOfSoftwareReleasePackageFiles("dongle;"));
            Assert.Null(RestHelperFunc.GetListOfEnableToolTargetVersionFiles("dongle;"));
            Assert.Null(RestHelperFunc.GetReleaseNotesEnableToolTargetVersion("dongle;"));
            Assert.False(RestHelperFunc.UploadUserFile(new List<string> { NewFile("user.txt", "u") }, "dongle;"));
            // The one-argument overload, given a manager with no user or pool lists, throws.
            Assert.Throws<Exception>(() => RestHelperFunc.GetAssociatedUsersToFleetmanager(new SessionSetup { IsFleetManager = "1" }));

            var template = new EcuLicenseTemplate { EcuType = "BMS" };
            Assert.Null(RestHelperFunc.GenerateEcuLicense("dongle;", "ecu-1", template));
            Assert.Null(RestHelperFunc.GenerateEcuLicense("ecu-1", template, "device"));
            Assert.Throws<Exception>(() => RestHelperFunc.GetEcuLicense("ecu-1"));
            Assert.Throws<Exception>(() => Client.GetEcuLicensingTemplates(template));
            // An empty EcuType is rejected with ArgumentException, a narrower type than the
            // Exception expected for a filled template.
            Assert.Throws<ArgumentException>(() => Client.GetEcuLicensingTemplates(new EcuLicenseTemplate { EcuType = "" }));
        }

        [Fact]
        public void AuthorizationHeaderIsReplaced()
        {
            Client.SetAuthorization("Bearer first");
            Client.SetAuthorization("Bearer second");

            // Reads the private HttpClient field named "client" by reflection, so renaming that
            // field breaks this test.
            var http = (HttpClient)typeof(RestDataProvider).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Client);
            // Only the second value remains, so SetAuthorization replaces the header rather than
            // adding a second one.
            Assert.Equal(new[] { "Bearer second" }, http.DefaultRequestHeaders.GetValues("Authorization"));
            Assert.True(Client.Trigger<ForceCacheUpdate>());
        }
    }
}
