/*
 * Tests the encrypted key-value store of the user data. The tests cover saving a session setup to
 * an encrypted file and loading it back, typed reads, key lookup that ignores the case of the
 * first letter, and rejection of missing or unencrypted files. Because the store is static, the
 * constructor clears its private entry list through reflection before each test. The collection
 * definition keeps every class in the UserData collection from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RestApi.TableDefinition;
using UserDataManagement;
using Xunit;

namespace Security.Tests
{
    /// <summary>EncryptedUserData and UserData are static state: these tests run one after another.</summary>
    [CollectionDefinition("UserData", DisableParallelization = true)]
    public class UserDataCollection
    {
        /// <summary>
        /// Reaches the private static _entries list by reflection; if the field is renamed or
        /// changes type, this throws, and every test that calls it fails in its constructor.
        /// </summary>
        internal static void ClearEncryptedUserData()
        {
            var entries = (List<KeyValuePair<string, string>>)typeof(EncryptedUserData)
                .GetField("_entries", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            entries.Clear();
        }

        /// <summary>
        /// A new GUID-named folder on each call keeps tests and runs apart; the folders are not
        /// deleted.
        /// </summary>
        internal static string NewTempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    [Collection("UserData")]
    public class EncryptedUserDataTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the store is empty at the start of each
        /// one.
        /// </summary>
        public EncryptedUserDataTests()
        {
            UserDataCollection.ClearEncryptedUserData();
        }

        [Fact]
        public void SessionSetupRoundTripsThroughAnEncryptedFileOutsideTheWorkingFolder()
        {
            var path = Path.Combine(UserDataCollection.NewTempFolder(), "Session_Setup.xml");
            EncryptedUserData.SetSessionSetup(new SessionSetup
            {
                UserEmail = "jane.doe@mail.example",
                FleetName = "FleetA",
                LicenseValidUntil = "2030-01-31",
                ProjectPermission = "3-OEM1-CL1-P1;1-OEM2-CL2-P2;2-OEM3-CL3-P3"
            });

            Assert.True(EncryptedUserData.SaveToFile(path));
            // The e-mail must not appear in plain text, which shows that the file is written
            // encrypted.
            Assert.DoesNotContain("jane.doe", File.ReadAllText(path));
            // Clearing before the load proves that the values come from the file and not from
            // memory.
            UserDataCollection.ClearEncryptedUserData();
            Assert.True(EncryptedUserData.LoadFromFile(path));

            var loaded = EncryptedUserData.GetSessionSetup();
            Assert.Equal("jane.doe@mail.example", loaded.UserEmail);
            Assert.Equal("FleetA", loaded.FleetName);
            Assert.Equal("2030-01-31", loaded.LicenseValidUntil);
            Assert.Equal("3-OEM1-CL1-P1;1-OEM2-CL2-P2;2-OEM3-CL3-P3", loaded.ProjectPermission);
            // A property that was never set reads back as null, not as an empty string.
            Assert.Null(loaded.UserPhone);

            // a list saved again with fewer items, then as a single value, keeps no stale items
            EncryptedUserData.SetSessionSetup(new SessionSetup { ProjectPermission = "1-OEM2-CL2-P2;2-OEM3-CL3-P3" });
            Assert.Equal("1-OEM2-CL2-P2;2-OEM3-CL3-P3", EncryptedUserData.GetSessionSetup().ProjectPermission);
            EncryptedUserData.SetSessionSetup(new SessionSetup { ProjectPermission = "2-OEM3-CL3-P3" });
            Assert.Equal("2-OEM3-CL3-P3", EncryptedUserData.GetSessionSetup().ProjectPermission);

            // an element with child elements is stored with the count of its children
            CryptoModule.CryptFunctions.EncryptPFileFromString("<sessionSetup><fleets><a>F1</a><b>F2</b></fleets></sessionSetup>", path);
            // The file is written directly in the encrypted format, bypassing SetSessionSetup, to
            // feed in a nested element. The child b of fleets is stored under the joined key
            // fleets + b = fleetsb. The key fleets itself holds the count of its two children.
            Assert.True(EncryptedUserData.LoadFromFile(path));
            Assert.Equal("F2", EncryptedUserData.GetString("fleetsb"));
            Assert.Equal("2 elements in list", EncryptedUserData.GetString("fleets"));
        }

        [Fact]
        public void ValuesAreReadByTypeAndFoundWhateverTheCaseOfTheFirstLetter()
        {
            // Reading a key that was never set throws rather than returning a default.
            Assert.Throws<ArgumentException>(() => EncryptedUserData.GetString("neverSet"));

            EncryptedUserData.Set("flagOne", "1");
            EncryptedUserData.Set("flagTrue", "true");
            EncryptedUserData.Set("flagZero", "0");
            EncryptedUserData.Set("flagFalse", false);
            Assert.True(EncryptedUserData.GetBool("flagOne"));
            Assert.True(EncryptedUserData.GetBool("flagTrue"));
            Assert.False(EncryptedUserData.GetBool("flagZero"));
            Assert.False(EncryptedUserData.GetBool("flagFalse"));

            // A comma as the decimal separator is read as 2.5.
            EncryptedUserData.Set("ratio", "2,5");
            Assert.Equal(2.5, EncryptedUserData.GetDouble("ratio"));

            // UserName and userName differ only in the first letter, so the second Set finds the
            // first entry and reports UPDATED.
            Assert.Equal(EncryptedUserData.Result.NEW, EncryptedUserData.Set("UserName", "Jane"));
            Assert.Equal(EncryptedUserData.Result.UPDATED, EncryptedUserData.Set("userName", "Joan"));
            Assert.Equal("Joan", EncryptedUserData.GetString("UserName"));
        }

        [Fact]
        public void LoadFromFileRejectsAMissingFileAndAFileThatIsNotEncryptedXml()
        {
            var folder = UserDataCollection.NewTempFolder();
            Assert.Throws<FileNotFoundException>(() => EncryptedUserData.LoadFromFile(Path.Combine(folder, "missing.xml")));

            var plain = Path.Combine(folder, "plain.xml");
            File.WriteAllText(plain, "<sessionSetup><userName>Jane</userName></sessionSetup>");
            // Plain XML fails decryption; the test expects LoadFromFile to report that as
            // InvalidDataException.
            Assert.Throws<InvalidDataException>(() => EncryptedUserData.LoadFromFile(plain));
        }
    }
}
