/*
 * Gathers facts about the host machine: processor details, disk and USB serial numbers, mainboard
 * and Windows identifiers, screen size, OS version and MAC addresses. Most hardware values come
 * from a WMI query through GetWmiPropertyValues, which collects the non-empty values of one named
 * property across all returned objects. GetFirstElementOfWmiPropertyValue narrows that list to its
 * first item, or an empty string. USB serials take a longer path: ready drive letters are mapped
 * through Win32_LogicalDiskToPartition to a physical disk number, matched to a USB entry in
 * Win32_DiskDrive, and the serial is cut from that drive's PNP device id. The class keeps no
 * state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace UserDataManagement
{
    static internal class HostSystemInfo
    {

        /// <summary>
        /// Runs the query and walks every property of each returned object, keeping the value of
        /// the property named propertyValueName only when it is non-null and its string form is
        /// non-empty. An object adds at most one value, and the list follows the order in which the
        /// query returns objects. If nothing matches, the list is empty. Any failure, including a
        /// malformed query, is rethrown as ArgumentException with the original exception inside it.
        /// </summary>
        [NotNull]
        [Pure]
        private static List<string> GetWmiPropertyValues([NotNull] string objectSearcherString, [NotNull] string propertyValueName)
        {
            // THANK YOU https://msdn.microsoft.com/en-us/library/aa394372(v=vs.85).aspx

            var resultValues = new List<string>();
            var resultvalue = "";
            try
            {
                using var wmiObjectSearcher = new ManagementObjectSearcher(objectSearcherString);
                using var collection = wmiObjectSearcher.Get();

                foreach (var o in collection)
                {
                    // Each object is disposed at the end of its own iteration, once its properties
                    // have been read.
                    using var wmiObj = (ManagementObject)o;
                    var propertyCollection = wmiObj.Properties;
                    foreach (var property in propertyCollection)
                    {
                        if (property.Name == propertyValueName)
                        {
                            if (property.Value != null)
                            {
                                resultvalue = property.Value.ToString();
                                if (resultvalue != "")
                                {
                                    resultValues.Add(resultvalue);
                                }
                            }
                        }
                    }
                    resultvalue = "";
                }
                return resultValues;
            }
            catch (Exception ex)
            {
                throw new ArgumentException(ex.Message, ex);
            }
        }


        /// <summary>
        ///     trys to read queried PropertyValue First Element Of Wmi Property Value
        /// </summary>
        /// <param name="objectSearcherString">property Source</param>
        /// <param name="propertyValueNam">property Name</param>
        /// <returns>property Content</returns>
        /// <remarks>https://msdn.microsoft.com/en-us/library/aa394582(v=vs.85).aspx</remarks>
        [NotNull]
        [Pure]
        private static string GetFirstElementOfWmiPropertyValue([NotNull] string objectSearcherString, [NotNull] string propertyValueNam)
        {
            // If two processor objects each report a Name, only the first one's value is returned.
            var wmiResult = GetWmiPropertyValues(objectSearcherString, propertyValueNam);

            var resultValue = "";
            // An empty string stands for "no object had a non-empty value", so callers cannot tell
            // a missing value from a failed lookup.
            if (wmiResult.Count > 0)
            {
                resultValue = wmiResult[0];
            }
            return resultValue;
        }


        /// <summary>
        /// Builds the list of drive letters that serial lookups use. Drives that report not ready
        /// are skipped.
        /// </summary>
        [NotNull]
        [Pure]
        static private List<string> GetAttachedDriveLetters()
        {
            // get drive letters
            var attachedDriveLetters = new List<string>();
            var driveInfo = DriveInfo.GetDrives();
            foreach (var t in driveInfo)
            {
                if (!t.IsReady)
                    continue;
                // Remove(1) keeps only the first character of the root name, so "E:\" becomes "E".
                var temp = t.Name.Remove(1);
                if (!string.IsNullOrWhiteSpace(temp))
                {
                    attachedDriveLetters.Add(temp);
                }
            }
            return attachedDriveLetters;
        }


        /// <summary>
        /// Asks for a USB serial for each ready drive letter and drops letters that return an empty
        /// or blank string, such as non-USB drives. Distinct then collapses repeats, because
        /// several partitions on one USB disk resolve to the same serial.
        /// </summary>
        [NotNull]
        [Pure]
        static internal List<string> GetConnectedUsbSerialNumbers()
        {
            var ConnectedDriveLetters = GetAttachedDriveLetters();

            var connectedUsbSerialNumbers = new List<string>();

            foreach (var driveLetter in ConnectedDriveLetters)
            {
                var temp = GetSerialNumberFromDriveLetter(driveLetter);
                if (!string.IsNullOrWhiteSpace(temp))
                {
                    connectedUsbSerialNumbers.Add(temp);
                }
            }
            // remove multiple entries
            // http://stackoverflow.com/questions/9043326/how-do-i-remove-duplicates-from-a-c-sharp-array
            connectedUsbSerialNumbers = connectedUsbSerialNumbers.Distinct().ToList();

            return connectedUsbSerialNumbers;
        }


        /// <summary>
        /// Returns the SerialNumber of every disk that has a non-empty one, unchanged, so any
        /// trailing characters described in the notes above are kept as they are.
        /// </summary>
        [NotNull]
        [Pure]
        static internal List<string> GetHarddriveSerialNumbers()
        {
            // Select Name, SerialNumber From Win32_DiskDrive
            // IS WMI query: "SELECT * FROM Win32_DiskDrive" SerialNumber -> May contain a forward slask at the end!
            // https://msdn.microsoft.com/en-us/library/aa394132(v=vs.85).aspx

            // note: some HDD serial numbers may have trailing forward slashes -> / needs to be removed
            // https://social.msdn.microsoft.com/Forums/vstudio/en-US/abb0a4f9-0848-4a5c-a04f-7d526a90d4c7/win32diskdrive-serialnumber-issue-drive-numbers-are-different-on-every-computer?forum=netfxbcl

            return GetWmiPropertyValues("SELECT * FROM Win32_DiskDrive", "SerialNumber");

        }


        /// <summary>
        /// Returns the first non-empty UUID from Win32_ComputerSystemProduct, or an empty string.
        /// </summary>
        [NotNull]
        [Pure]
        static internal string GetMainboardUuid()
        {
            // Select * From Win32_ComputerSystemProduct 
            // WMI query: "SELECT * FROM Win32_ComputerSystemProduct" UUID
            // https://msdn.microsoft.com/en-us/library/aa394105(v=vs.85).aspx
            return GetFirstElementOfWmiPropertyValue("SELECT * FROM Win32_ComputerSystemProduct", "UUID");
        }


        /// <summary>
        /// Reads MachineGuid from both the 64-bit and the 32-bit registry views of the same key and
        /// prefers the 64-bit value. The string "default" is the fallback handed to GetValue, so it
        /// marks a missing value rather than a real GUID.
        /// </summary>
        [NotNull]
        [Pure]
        static internal string GetWindowsUuid()
        {
            var resultvalue = "";
            try
            {
                using var x64SubKeyRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                                                   RegistryView.Registry64);
                using var x64Cryptography = x64SubKeyRegistryKey.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography",
                                                                      RegistryKeyPermissionCheck.ReadSubTree);
                var x64Guid = x64Cryptography.GetValue("MachineGuid", "default");

                using var x32SubKeyRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                                                   RegistryView.Registry32);
                using var x32Cryptography = x32SubKeyRegistryKey.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography",
                                                                      RegistryKeyPermissionCheck.ReadSubTree);
                var x32Guid = x32Cryptography.GetValue("MachineGuid", "default");

                // Both views have already been read at this point, so an exception in either read
                // sends control to the catch, which returns an empty string.
                if (x64Guid != null && x64Guid.ToString() != "default")
                {
                    resultvalue = x64Guid.ToString();
                }
                else if (x32Guid != null && x32Guid.ToString() != "default")
                {
                    resultvalue = x32Guid.ToString();
                }

                return resultvalue;
            }
                // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
                return "";
            }
        }


        [Pure]
        [NotNull]
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        [SuppressMessage("ReSharper", "InheritdocConsiderUsage")]
        static internal Rectangle GetScreenResolution()
        {
            // Only the primary screen is measured, and Bounds gives its full size in pixels.
            var resolution = Screen.PrimaryScreen.Bounds;
            return resolution;
        }


        [Pure]
        [NotNull]
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        [SuppressMessage("ReSharper", "InheritdocConsiderUsage")]
        static internal string GetScreenResolutionString()
        {
            var resolution = GetScreenResolution();
            // A width of 1920 and a height of 1080 give "1920x1080".
            var resolutionString = resolution.Width + "x" + resolution.Height;
            return resolutionString;
        }


        /// <summary>
        /// Returns the CurrentClockSpeed of the first processor object as a string, or an empty
        /// string.
        /// </summary>
        [NotNull]
        [Pure]
        static internal string GetCpuClockSpeed()
        {
            // Win32_Processor
            // WMI query: "SELECT * FROM Win32_Processor" CurrentClockSpeed
            // https://msdn.microsoft.com/en-us/library/aa394373(v=vs.85).aspx
            return GetFirstElementOfWmiPropertyValue("SELECT * FROM Win32_Processor", "CurrentClockSpeed");
        }

        [NotNull]
        [Pure]
        static internal string GetCpuName()
        {
            // Win32_Processor
            // WMI query: "SELECT * FROM Win32_Processor" Name
            // https://msdn.microsoft.com/en-us/library/aa394373(v=vs.85).aspx
            return GetFirstElementOfWmiPropertyValue("SELECT * FROM Win32_Processor", "Name");
        }

        [NotNull]
        [Pure]
        static internal string GetCpuManufacturer()
        {
            // Win32_Processor
            // WMI query: "SELECT * FROM Win32_Processor" Manufacturer
            // https://msdn.microsoft.com/en-us/library/aa394373(v=vs.85).aspx
            return GetFirstElementOfWmiPropertyValue("SELECT * FROM Win32_Processor", "Manufacturer");
        }

        [NotNull]
        [Pure]
        static internal string GetCpuVersion()
        {
            // Win32_Processor
            // WMI query: "SELECT * FROM Win32_Processor" Version
            // https://msdn.microsoft.com/en-us/library/aa394373(v=vs.85).aspx
            return GetFirstElementOfWmiPropertyValue("SELECT * FROM Win32_Processor", "Version");
        }

        /// <summary>
        /// Returns the ProcessorId of the first processor object, or an empty string if none is
        /// reported.
        /// </summary>
        [NotNull]
        [Pure]
        static internal string GetCpuId()
        {
            // Win32_Processor
            // WMI query: "SELECT * FROM Win32_Processor" ProcessorID
            // https://msdn.microsoft.com/en-us/library/aa394373(v=vs.85).aspx
            return GetFirstElementOfWmiPropertyValue("SELECT * FROM Win32_Processor", "ProcessorId");
        }


        /// <summary>
        /// Counts the subkeys under HARDWARE\DESCRIPTION\System\CentralProcessor and treats each
        /// subkey as one core.
        /// </summary>
        [Pure]
        static internal int GetCpuNumberOfCores()
        {
            RegistryKey localMachineKey = Registry.LocalMachine;
            string[] result;

            try
            {
                result =
                    localMachineKey.OpenSubKey("HARDWARE")
                                   .OpenSubKey("DESCRIPTION")
                                   .OpenSubKey("System")
                                   .OpenSubKey("CentralProcessor")
                                   .GetSubKeyNames();
            }
            catch
            {
                // Any failure falls back to 1, for example a missing key that makes a chained
                // OpenSubKey return null.
                return 1;
            }

            return result.Length;
        }


        static internal string GetOsVersionInfo()
        {
            // Joins Platform, ServicePack, Version and VersionString with semicolons. An empty
            // service pack leaves two semicolons side by side.
            return Environment.OSVersion.Platform + ";" + Environment.OSVersion.ServicePack + ";" + Environment.OSVersion.Version + ";" + Environment.OSVersion.VersionString;
        }


        /// <returns>List of MAC address from all interfaces.</returns>
        /// <exception cref="ArgumentException">Thrown on read errors</exception>
        [Pure]
        static internal List<string> GetMacAdressList()
        {
            var macAddress = new List<string>();
            var nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var nic in nics)
            {
                // Only interfaces with an Unknown status are skipped, so interfaces that are down
                // still add their address.
                if (nic.OperationalStatus == OperationalStatus.Unknown)
                {
                    continue;
                }
                // PhysicalAddress.ToString gives hex digits without separators. An interface with
                // no hardware address adds an empty string.
                macAddress.Add(nic.GetPhysicalAddress().ToString());
            }
            return macAddress;
        }


        [Pure]
        static internal string GetMacAdressActive()
        {
            var activeMac = "";
            var nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var nic in nics)
            {
                // The first interface that is Up in enumeration order wins. If none is Up, the
                // result is an empty string.
                if (nic.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                return nic.GetPhysicalAddress().ToString();
            }
            return activeMac;
        }

        [Pure]
        static internal string GetSerialNumberFromDriveLetter(string driveLetter)
        {
            // Normalises input so that "e" and "E:" both become "E:", the form compared against
            // the quoted logical disk id.
            driveLetter = driveLetter.ToUpper();
            if (!driveLetter.Contains(":"))
            {
                driveLetter = driveLetter + ":";
            }
            return GetMatchedDriveLetterWithSerial(driveLetter);
        }


        /// <summary>
        /// Maps a drive letter such as "E:" to the serial of the USB disk that holds it, or returns
        /// an empty string when no USB disk matches.
        /// </summary>
        [Pure]
        private static string GetMatchedDriveLetterWithSerial(string driveLetter)
        {
            // WMI object query
            using var wmiObject = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition");
            using var collection1 = wmiObject.Get();

            foreach (ManagementObject o in collection1)
            {
                using var partitionObject = o;
                string[] inArray = null;
                // Both references are parsed before the letter check, so every link's Antecedent
                // is parsed even when it is not used.
                var deviceId = GetValueInQuotes(o["Dependent"].ToString());
                inArray = GetValueInQuotes(o["Antecedent"].ToString()).Split(',');
                // For a partition id of "Disk #1, Partition #0", the split keeps "Disk #1", and
                // Remove(0, 6) strips "Disk #", leaving "1".
                var diskNumber = inArray[0].Remove(0, 6).Trim();
                if (deviceId != driveLetter)
                    continue;

                // The disk drive query runs again for each partition link whose logical disk
                // matches the letter.
                using var wmiObjSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                using var collection2 = wmiObjSearcher.Get();
                foreach (ManagementObject o1 in collection2)
                {
                    using var diskObject = o1;
                    // The single & evaluates both comparisons, so Name and InterfaceType are read
                    // for every disk. The disk name "\\.\PHYSICALDRIVE1" pairs with disk number
                    // "1".
                    if ((o1["Name"].ToString() == (@"\\.\PHYSICALDRIVE" + diskNumber)) &
                        (o1["InterfaceType"].ToString() == "USB"))
                    {
                        return GetParsedSerialFromDeviceId(o1["PNPDeviceID"].ToString());
                    }
                }
            }
            return "";
        }


        [Pure]
        private static string GetParsedSerialFromDeviceId(string deviceId)
        {
            // Takes the segment after the last backslash and returns its part before the first
            // '&', so "USBSTOR\DISK&VEN_A&PROD_B\XYZ789&0" gives "XYZ789". A segment without '&'
            // is returned whole.
            var startOff = deviceId.Split('\\');
            var lastOff = startOff.Length - 1;
            var subDeviceId = startOff[lastOff].Split('&');
            var serial = subDeviceId[0];
            return serial;
        }

        [Pure]
        private static string GetValueInQuotes(string inValue)
        {
            var result = "";
            if (inValue == null)
            {
                return result;
            }
            // Returns the text between the first two double quotes, so
            // Win32_LogicalDisk.DeviceID="E:" gives "E:". Null input gives an empty string.
            var startIdx = inValue.IndexOf("\"", StringComparison.Ordinal);
            var stopIdx = inValue.IndexOf("\"", startIdx + 1, StringComparison.Ordinal);
            result = inValue.Substring(startIdx + 1, stopIdx - startIdx - 1);
            return result;
        }
    }
}
