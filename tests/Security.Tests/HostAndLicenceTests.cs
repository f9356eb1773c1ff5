using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RestApi.TableDefinition;
using UserDataManagement;
using Xunit;
using LicenseResponse = UserDataManagement.UserData.LicenseResponse;

namespace Security.Tests
{
    [Collection("UserData")]
    public class HostAndLicenceTests
    {
        private const string Uuid = "4C4C4544-0042-3510-8052-B4C04F4E5331";
        /// <summary>
        /// One empty and one real disk serial, so that the tests can see empty serials being
        /// skipped.
        /// </summary>
        private const string Disks = "\"Win32_DiskDrive\":[{\"SerialNumber\":\"\"},{\"SerialNumber\":\"S3Z8NB0K512345A\"}]";
        /// <summary>
        /// Field initializers run for each test instance, so each test gets its own folder.
        /// </summary>
        private readonly string folder = UserDataCollection.NewTempFolder();

        public HostAndLicenceTests()
        {
            ApiStandIn.EnsureStarted();
            UserDataCollection.ClearEncryptedUserData();
            // Default host: a mainboard UUID and the two disks, with no processor entries.
            UseWmiRepository("{\"Win32_ComputerSystemProduct\":[{\"UUID\":\"" + Uuid + "\"}]," + Disks + "}");
        }

        private void UseWmiRepository(string json)
        {
            var path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, json);
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", path);
        }

        private static string MachineGuid =>
            (string)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography").GetValue("MachineGuid");

        private string WriteLocalSessionSetup(SessionSetup sessionSetup)
        {
            var path = Path.Combine(folder, "Session_Setup.xml");
            EncryptedUserData.SetSessionSetup(sessionSetup);
            EncryptedUserData.SaveToFile(path);
            // Clearing after the save means that a later InitModule can only get the licence from
            // this file.
            UserDataCollection.ClearEncryptedUserData();
            return path;
        }

        /// <summary>
        /// A licence for this device that is deactivated, was refreshed today and requires tool
        /// version 2,5; two malformed project permissions (bad, x-OEM-CL-P) sit between two valid
        /// ones.
        /// </summary>
        private static SessionSetup DeactivatedLicence() => new SessionSetup
        {
            UniqueDeviceId = UserData.GetUniqueDeviceId(),
            UniqueUserId = "4711",
            FleetName = "FleetA",
            UserEmail = "jane.doe@mail.example",
            ActualLicenseStatus = "deactivated",
            IsActiveLicense = "0",
            LicenseValidUntil = "2030-12-31",
            LastLicenseRefresh = DateTime.Now.ToString("yyyy-MM-dd"),
            SessionSetupVersion = "3",
            MinimumRequiredEnableToolVersion = "2,5",
            SdkLicenseId = "SDK-1",
            ProjectPermission = "3-OEM1-CL1-P1;bad;x-OEM-CL-P;5-OEM2-CL2-P2",
            HwidAccess = "hw1;hw2"
        };

        [Fact]
        public void HostIsReadFromWmiAndTheScreen()
        {
            UseWmiRepository("{\"Win32_ComputerSystemProduct\":[{\"UUID\":\"" + Uuid + "\"}]," + Disks + "," +
                             "\"Win32_Processor\":[{\"Name\":\"Test CPU\",\"ProcessorId\":\"BFEBFBFF000806EA\",\"CurrentClockSpeed\":2112}]}");

            Assert.Equal(Uuid, HostSystemInfo.GetMainboardUuid());
            Assert.Equal("Test CPU", HostSystemInfo.GetCpuName());
            Assert.Equal("BFEBFBFF000806EA", HostSystemInfo.GetCpuId());
            Assert.Equal("2112", HostSystemInfo.GetCpuClockSpeed());
            // The repository has no Manufacturer property, so the expected value is an empty
            // string, not null.
            Assert.Equal("", HostSystemInfo.GetCpuManufacturer());
            // The empty serial of the first disk is left out.
            Assert.Equal(new[] { "S3Z8NB0K512345A" }, HostSystemInfo.GetHarddriveSerialNumbers());
            Assert.Matches("^[1-9][0-9]*x[1-9][0-9]*$", HostSystemInfo.GetScreenResolutionString());
        }

        [Fact]
        public void DeviceIsIdentifiedByMainboardAndMachineGuidAndByDisk()
        {
            Assert.False(string.IsNullOrEmpty(MachineGuid));
            Assert.Equal(MachineGuid, HostSystemInfo.GetWindowsUuid());
            // The device id joins the mainboard UUID and MachineGuid with '~'.
            Assert.Equal(Uuid + "~" + MachineGuid, UserData.GetUniqueDeviceId());
            // Each accepted serial is followed by ';'.
            Assert.Equal("S3Z8NB0K512345A;", UserData.GetPartOfDongleID());

            foreach (var invalidSerial in new[] { "1234567", "000000000820" })
            {
                UseWmiRepository("{\"Win32_ComputerSystemProduct\":[{\"UUID\":\"" + Uuid + "\"}],\"Win32_DiskDrive\":[{\"SerialNumber\":\"" + invalidSerial + "\"}]}");
                // Both serials are rejected, so the dongle part falls back to the device id
                // followed by ';'.
                Assert.Equal(Uuid + "~" + MachineGuid + ";", UserData.GetPartOfDongleID());
            }

            UseWmiRepository("{" + Disks + "}");
            // Without a Win32_ComputerSystemProduct entry there is no mainboard UUID;
            // Assert.Throws demands exactly System.Exception, not a subclass.
            Assert.Throws<Exception>(() => UserData.GetUniqueDeviceId());
        }

        [Fact]
        public void LicenceIsMissingWithoutLocalFileAndServer()
        {
            // none.xml does not exist and the server refuses the licence table, so the result
            // combines the flags LIC_MISSING and NO_SERVER_CONNECTION.
            Assert.False(UserData.Data.InitModule(2.0, 1.0, UserData.SoftwareType.EnableTool, Path.Combine(folder, "none.xml"), out var response));
            Assert.Equal(LicenseResponse.LIC_MISSING | LicenseResponse.NO_SERVER_CONNECTION, response);

            // With no licence loaded, the licence properties throw instead of giving defaults.
            Assert.Throws<InvalidOperationException>(() => UserData.Data.FleetName);
            Assert.Throws<InvalidOperationException>(() => UserData.Data.RemainingDays);
            Assert.Throws<InvalidOperationException>(() => UserData.Data.GetHighestUserRole());
            Assert.False(UserData.Data.UpdateLicenseData());
            Assert.False(UserData.HandleOldSessionSetupEntry(out var oldEntryFound));
            Assert.False(oldEntryFound);
        }

        [Fact]
        public void LicenceFromLocalFileIsReadAndStaysRefused()
        {
            var path = WriteLocalSessionSetup(DeactivatedLicence());

            Assert.False(UserData.Data.InitModule(2.0, 1.0, UserData.SoftwareType.EnableTool, path, out var response));
            // With the deactivated file, InitModule called with 2.0 while the file requires 2,5
            // reports TOOL_OUTDATED among the other flags.
            Assert.Equal(LicenseResponse.FAIL | LicenseResponse.DEACTIVATED | LicenseResponse.EXPIRED |
                         LicenseResponse.ONLINE_REFRESH_REQUIRED | LicenseResponse.TOOL_OUTDATED | LicenseResponse.USAGE_DENIED, response);

            Assert.Equal("FleetA", UserData.Data.FleetName);
            Assert.Equal("jane.doe@mail.example", UserData.Data.UserEmail);
            // The stored texts are converted: 4711 to a double, and 2,5 with its comma to 2.5.
            Assert.Equal(4711.0, UserData.Data.UniqueUserId);
            Assert.Equal(2.5, UserData.Data.MinimumRequiredEnableToolVersion);
            Assert.False(UserData.Data.IsActiveLicense);
            // Remaining days come out as zero for this licence, even though LicenseValidUntil lies
            // in 2030.
            Assert.Equal(0.0, UserData.Data.RemainingDays);
            Assert.False(UserData.Data.CheckLicensedSession(out response));
            Assert.False(UserData.Data.GetSdkLicenseEntry(out _));

            // Started as SDK, the same file gives only LIC_MISSING, without any of the other
            // flags.
            Assert.False(UserData.Data.InitModule(2.0, 1.0, UserData.SoftwareType.SDK, path, out response));
            Assert.Equal(LicenseResponse.LIC_MISSING, response);
        }

        [Fact]
        public void ProjectPermissionsAreParsed()
        {
            var path = WriteLocalSessionSetup(DeactivatedLicence());
            UserData.Data.InitModule(2.0, 1.0, UserData.SoftwareType.EnableTool, path, out _);

            var permissions = UserData.Data.GetPermissionValues();
            // Of the four entries only 3-OEM1-CL1-P1 and 5-OEM2-CL2-P2 parse, giving roles 3 and
            // 5; bad and x-OEM-CL-P are dropped.
            Assert.Equal(new[] { 3, 5 }, permissions.Select(permission => permission.UserRole));
            Assert.Equal(new[] { "OEM2", "CL2", "P2" }, new[] { permissions[1].OemID, permissions[1].ClientID, permissions[1].ProjectID });
            Assert.Equal(5, UserData.Data.GetHighestUserRole());
            // The raw list keeps all four entries split at ';', the malformed ones included.
            Assert.Equal(4, UserData.Data.ProjectPermissions.Count);
            Assert.Equal(new[] { "hw1", "hw2" }, UserData.Data.HwidAccessList);
        }

        [Fact]
        public void ModuleVersionsAreMajorDotMinor()
        {
            // Versions are expected as major.minor only.
            Assert.Equal("1.9", RestApi.Version.VersionString);
            Assert.Equal("2.5", UserDataManagement.Version.VersionString);
        }
    }
}
