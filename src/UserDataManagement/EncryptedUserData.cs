using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using CryptoModule;
using Newtonsoft.Json;
using RestApi.TableDefinition;

// ReSharper restore once CheckNamespace
namespace UserDataManagement
{
    /// <summary>
    /// Manages an entry/value DataSet that can be persisted in the file system encrypted.
    /// No syncronisation, this must be done by the user!
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    static internal class EncryptedUserData
    {
        // ReSharper disable once InconsistentNaming
        private const int Keysize = 256;

        /// <summary>
        /// Stores each non-null SessionSetup property under its JSON name. Every public property
        /// must be a string with a JsonProperty attribute, or the attribute access or the cast
        /// throws.
        /// </summary>
        internal static void SetSessionSetup(SessionSetup sessionSetup)
        {
            var properties = sessionSetup.GetType().GetProperties();
            foreach (var property in properties)
            {
                var attribute =
                    (JsonPropertyAttribute) Attribute.GetCustomAttribute(property, typeof(JsonPropertyAttribute));
                var propertyName = attribute.PropertyName;
                var propertyValue = (string)property.GetValue(sessionSetup, null);
                if (propertyValue == null)
                {
                    continue;
                }
                // A value without ';' is stored under the plain name. Indexed entries left by an
                // earlier list are dropped so GetList cannot return them instead.
                if (propertyValue.Split(';').Length == 1)
                {
                    Set(propertyName, propertyValue);
                    RemoveMultiValueInDbHelperFunction(propertyName, 0);
                }
                else
                {
                    // Example: "a;b" is stored as name0 = a and name1 = b. A plain-name entry
                    // stays in place, but GetList prefers indexed entries.
                    SetMultiValueInDbHelperFunction(propertyName, propertyValue);
                }
            }
        }

        /// <summary>
        /// Rebuilds a SessionSetup from the dataset. A property whose name has no entry stays null,
        /// and list values come back joined with ';'.
        /// </summary>
        internal static SessionSetup GetSessionSetup()
        {
            var sessionSetup = new SessionSetup();
            var properties = sessionSetup.GetType().GetProperties();
            foreach (var property in properties)
            {
                var attribute =
                    (JsonPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(JsonPropertyAttribute));
                var propertyName = attribute.PropertyName;
                var propertyValue = string.Empty;
                try
                {
                    propertyValue = GetMultiValueFromDbHelperFunction(propertyName);
                }
                catch (ArgumentException)
                {
                    // GetList throws ArgumentException when neither name0 nor the plain name
                    // exists.
                    propertyValue = null;
                }
                property.SetValue(sessionSetup, propertyValue, null);
            }

            return sessionSetup;
        }


        /// <summary>
        /// Writes the parts as keyName0, keyName1, ... and then removes higher indexes left by a
        /// longer earlier list. Example: storing "a;b" over "x;y;z" removes keyName2.
        /// </summary>
        private static void SetMultiValueInDbHelperFunction(string keyName, string keyValues)
        {
            var values = keyValues.Split(';');

            var index = 0;
            for (index = 0; index < values.Length; index++)
            {
                Set(keyName + index, values[index]);
            }
            RemoveMultiValueInDbHelperFunction(keyName, values.Length);
        }

        /// <summary>
        /// Deletes keyName + firstIndex, keyName + (firstIndex + 1), ... and stops at the first
        /// index with no entry, so a gap ends the removal.
        /// </summary>
        private static void RemoveMultiValueInDbHelperFunction(string keyName, int firstIndex)
        {
            lock (_lockobj)
            {
                for (var index = firstIndex; ; index++)
                {
                    var name = keyName + index;
                    // Applies the same first-letter lowering as Set, so the encrypted name matches
                    // the stored key.
                    if (!name.Contains("Dongle_ID"))
                    {
                        name = name.First().ToString().ToLower() + name.Substring(1);
                    }
                    var entryName = CryptFunctions.EncryptText(name, InitVectorBytes, Keysize);
                    if (_entries.RemoveAll(entry => entry.Key.Equals(entryName)) == 0)
                    {
                        return; // no more list entries
                    }
                }
            }
        }

        /// <summary>
        /// Joins the GetList results with ';', e.g. [a, b] becomes "a;b". GetList never returns an
        /// empty list, so there is always a trailing separator to drop.
        /// </summary>
        private static string GetMultiValueFromDbHelperFunction(string keyName)
        {
            var values = string.Empty;
            var valuesList = GetList(keyName);
            foreach (var value in valuesList)
            {
                values = values + value + ";";
            }
            values = values.Remove(values.Length - 1);
            return values;
        }


        /// <summary>
        ///     Inserts a string entry/value pair in the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <param name="_value">Value of entry</param>
        /// <returns>Returns the result</returns>
        /// <exception cref="ArgumentException">On invalid parameter values</exception>
        internal static Result Set(string _name, string _value)
        {
            lock (_lockobj)
            {
                return Set(_name, _value, _entries);
            }
        }


        /// <summary>
        ///     Inserts a double entry/value pair in the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <param name="_number">Value of entry</param>
        /// <returns>Returns the result</returns>
        /// <exception cref="ArgumentException">On invalid parameter values</exception>
        internal static Result Set(string _name, double _number)
        {
            lock (_lockobj)
            {
                return Set(_name, _number, _entries);
            }
        }


        /// <summary>
        ///     Inserts a bool entry/value pair in the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <param name="_state">Value of entry</param>
        /// <returns>Returns the result</returns>
        /// <exception cref="ArgumentException">On invalid parameter values</exception>
        internal static Result Set(string _name, bool _state)
        {
            lock (_lockobj)
            {
                return Set(_name, _state, _entries);
            }
        }


        /// <summary>
        ///     Gets a double value out of the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <returns>Returns double value</returns>
        /// <exception cref="ArgumentException">Thrown, if parameter is invalid</exception>
        internal static double GetDouble(string _name)
        {
            lock (_lockobj)
            {
                return GetDouble(_name, _entries);
            }
        }


        /// <summary>
        ///     Gets a list of string values out of the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <returns><see cref="List{T}" /> as list of string</returns>
        /// <exception cref="ArgumentException">Thrown, if parameter is invalid</exception>
        internal static List<string> GetList(string _name)
        {
            lock (_lockobj)
            {
                return GetList(_name, _entries);
            }
        }


        /// <summary>
        ///     Gets a string out of the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <returns>Returns string</returns>
        /// <exception cref="ArgumentException">Thrown, if parameter is invalid</exception>
        internal static string GetString(string _name)
        {
            lock (_lockobj)
            {
                return GetString(_name, _entries);
            }
        }


        /// <summary>
        ///     Gets a bool out of the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <returns>Returns bool</returns>
        /// <exception cref="ArgumentException">Thrown, if parameter is invalid</exception>
        internal static bool GetBool(string _name)
        {
            lock (_lockobj)
            {
                return GetBool(_name, _entries);
            }
        }
        

        /// <summary>
        ///     Creates a string entry/value pair in the local dataset.
        /// </summary>
        /// <param name="_name">Name</param>
        /// <param name="_value">Value</param>
        /// <param name="_entries"></param>
        /// <returns>Result>The result</returns>
        /// <exception cref="ArgumentException">On invalid parameter values</exception>
        private static Result Set(string _name, string _value,
                                  List<KeyValuePair<string, string>> _entries)
        {
            // Names and values are both stored encrypted. Lookups compare encrypted names, so they
            // rely on EncryptText giving the same output for the same text and vector.
            try
            {
                string entryName;
                var entryValue = CryptFunctions.EncryptText(_value, InitVectorBytes, Keysize);
                // Names containing "Dongle_ID" keep their case. All others get a lower-case first
                // letter, e.g. "LoginUsername" becomes "loginUsername".
                if (_name.Contains("Dongle_ID"))
                { 
                    entryName = CryptFunctions.EncryptText(_name, InitVectorBytes, Keysize);
                }
                else
                {
                    entryName = CryptFunctions.EncryptText(_name.First().ToString().ToLower() + _name.Substring(1), InitVectorBytes, Keysize);
                }

                foreach (var entry in _entries)
                {
                    if (!entry.Key.Equals(entryName))
                    {
                        // no match, next loop
                        continue;
                    }
                    // match, Key and Value found
                    var newEntry = new KeyValuePair<string, string>(entryName, entryValue);
                    // The list can be changed inside the foreach only because the method returns
                    // right after. The updated entry moves to the end, which changes the order
                    // SaveToFile writes.
                    _entries.Remove(entry);
                    _entries.Add(newEntry);
                    return Result.UPDATED; // finished!
                } // foreach
                var keyValue = new KeyValuePair<string, string>(entryName, entryValue);
                _entries.Add(keyValue);
                return Result.NEW;
            }
            catch (Exception e)
            {
                // Any failure, e.g. a null or empty name on which First() throws, reaches the
                // caller as ArgumentException.
                throw new ArgumentException("Error in parameter:", e.Message, e);
            }
        }


        /// <summary>
        ///     Creates a double entry/value pair in the local dataset.
        /// </summary>
        /// <param name="_name">Name</param>
        /// <param name="_number">Value</param>
        /// <param name="_entries"></param>
        /// <returns>Result of parameter input</returns>
        /// <exception cref="ArgumentException">On invalid parameter values</exception>
        private static Result Set(string _name, double _number,
                                  List<KeyValuePair<string, string>> _entries)
        {
            try
            {
                // Uses the invariant culture so 2.5 is always stored as "2.5", the form GetDouble
                // parses.
                var tmp = _number.ToString(CultureInfo.InvariantCulture);
                var first = _name.First();
                var name = first.ToString().ToLower() + _name.Substring(1);
                return Set(name, tmp, _entries);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Error in parameter:", e.Message, e);
            }
        }


        /// <summary>
        ///     Creates a bool entry/value pair in the local dataset.
        /// </summary>
        /// <param name="_name">Name</param>
        /// <param name="_state">Value</param>
        /// <param name="_entries"></param>
        /// <returns>Result of parameter input</returns>
        /// <exception cref="ArgumentException">On invalid parameter values</exception>
        private static Result Set(string _name, bool _state, List<KeyValuePair<string, string>> _entries)
        {
            try
            {
                var first = _name.First();
                
                var name = first.ToString().ToLower() + _name.Substring(1);

                var tmp = "";
                // Stored as "true" or "false". GetBool also accepts "1" and "0".
                if (_state)
                {
                    tmp = "true";
                }
                else
                {
                    tmp = "false";
                }

                return Set(name, tmp, _entries);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Error in parameter:", e.Message, e);
            }
        }


        /// <summary>
        ///     Gets a double out of the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <param name="_entries"></param>
        /// <returns>Returns a double value</returns>
        /// <exception cref="ArgumentException">Thrown if server return no entry name</exception>
        private static double GetDouble(string _name, List<KeyValuePair<string, string>> _entries)
        {
            const NumberStyles style = NumberStyles.Float;
            try
            {
                var first = _name.First();
                var name = CryptFunctions.EncryptText(first.ToString().ToLower() + _name.Substring(1), InitVectorBytes, Keysize);

                foreach (var entry in _entries)
                {
                    if (!entry.Key.Equals(name))
                    {
                        // no match, next loop
                        continue;
                    }
                    // match, Key and Value found
                    double number;
                    var solution =
                        CryptFunctions.DecryptText(entry.Value, InitVectorBytes, Keysize);
                    // A comma is turned into a dot first, so a stored "2,5" reads back as 2.5. A
                    // value that does not parse is skipped and ends in the not-found exception.
                    if (double.TryParse(solution.Replace(',', '.'), style, CultureInfo.InvariantCulture, out number))
                    {
                        return number;
                    }
                }
                throw new ArgumentException("did not find " + _name);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        ///     Gets a list out of the local dataset.
        /// </summary>
        /// <remarks>Beginning from index 0 it calls the entry until no more entry is found</remarks>
        /// <param name="_name">Entry name</param>
        /// <param name="_entries"></param>
        /// <returns>Returns the list of values</returns>
        /// <exception cref="ArgumentException">Thrown if server return no entry name</exception>
        private static List<string> GetList(string _name, List<KeyValuePair<string, string>> _entries)
        {
            // Reads name0, name1, ... up to the first missing index. Example: with x0 = a and x1 =
            // b it returns [a, b]; with only x = c it returns [c].
            var i = 0;
            var data = new List<string>(); // result list

            var first = _name.First();
            var name = first.ToString().ToLower() + _name.Substring(1) + i.ToString();

            var result = "";

            if (_name.Contains("Dongle_ID"))
            {
                name = _name + i.ToString();
            }
            else
            {
                first = _name.First();
                name = first.ToString().ToLower() + _name.Substring(1) + i.ToString();
            }

            // Looping over _entries only bounds the number of attempts. A list cannot have more
            // items than the dataset has entries.
            foreach (var entry in _entries)
            {
                try
                {
                    result = GetString(name, _entries);
                    data.Add(result);

                    i++;
                    if (_name.Contains("Dongle_ID"))
                    {
                        name = _name + i.ToString();
                    }
                    else
                    {
                        first = _name.First();

                        name = first.ToString().ToLower() + _name.Substring(1) + i.ToString();
                    }
                }
                catch (ArgumentException)
                {
                    if (data.Count != 0)
                    {
                        return data;
                    }
                    // No indexed entry exists at all, so fall back to the plain name.
                    break; // continue to default search
                }
            }

            if (data.Count != 0)
            {
                return data;
            }

            if (_name.Contains("Dongle_ID"))
            {
                name = _name;
            }
            else
            {
                first = _name.First();
                name = first.ToString().ToLower() + _name.Substring(1);
            }

            // Throws ArgumentException if the plain name is missing too. GetSessionSetup relies on
            // that exception type to detect an absent value.
            result = GetString(name, _entries);

            // no dataset with [name...] found, assuming default
            data.Add(result);

            return data;
        }


        /// <summary>
        ///     Gets a string out of the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <param name="_entries"></param>
        /// <returns>Returns a string</returns>
        /// <exception cref="ArgumentException">Thrown if parameter is not found</exception>
        private static string GetString(string _name, List<KeyValuePair<string, string>> _entries)
        {
            var entryName = "";
            if (_name.Contains("Dongle_ID"))
            {
                entryName = CryptFunctions.EncryptText(_name, InitVectorBytes, Keysize);
            }
            else
            {
                entryName = CryptFunctions.EncryptText(_name.First().ToString().ToLower() + _name.Substring(1), InitVectorBytes, Keysize);
            }

            foreach (var entry in _entries)
            {
                if (!entry.Key.Equals(entryName))
                {
                    continue;
                }
                // match, Key and Value found
                return CryptFunctions.DecryptText(entry.Value, InitVectorBytes, Keysize);
            }
            throw new ArgumentException("did not find: " + _name);
        }


        /// <summary>
        ///     Gets a bool out of the local dataset.
        /// </summary>
        /// <param name="_name">Entry name</param>
        /// <param name="_entries"></param>
        /// <returns>Returns a bool</returns>
        /// <exception cref="ArgumentException">Thrown if server return no entry name</exception>
        private static bool GetBool(string _name, List<KeyValuePair<string, string>> _entries)
        {
            var first = _name.First();

            var name =
                CryptFunctions.EncryptText(first.ToString().ToLower() + _name.Substring(1), InitVectorBytes, Keysize);

            foreach (var entry in _entries)
            {
                if (!entry.Key.Equals(name))
                {
                    // no match, next loop
                    continue;
                }
                // match, Key and Value found
                var solution =
                    CryptFunctions.DecryptText(entry.Value, InitVectorBytes, Keysize);

                // Only the words are compared without regard to case, so "TRUE" is true. Any other
                // text is skipped and ends in the not-found exception.
                if (solution.Equals("1") || solution.ToLower().Equals("true"))
                {
                    return true;
                }
                if (solution.Equals("0") || solution.ToLower().Equals("false"))
                {
                    return false;
                }
            }
            throw new ArgumentException("did not find: " + _name);
        }


        /// <summary>
        ///     Writes the local encrypted dataset to the filesystem.
        /// </summary>
        /// <param name="_filename">Filename to Save</param>
        /// <returns>Indicates success</returns>
        /// <exception cref="ArgumentException">Thrown on parameter errors</exception>
        /// <exception cref="InvalidDataException">Thrown on write errors</exception>
        internal static bool SaveToFile(string _filename)
        {
            try
            {
                // Names and values are decrypted and written as plain XML elements, and the whole
                // text is then encrypted into the file. A name that is not a valid XML element
                // name makes the write fail.
                var xmlSettings = new XmlWriterSettings
                                  {
                                      Indent = true,
                                      Encoding = Encoding.Default
                                  };
                
                var xmlStringBuilder = new StringBuilder();

                using (var xmlWriter = XmlWriter.Create(xmlStringBuilder, xmlSettings))
                {
                    // Write the XML declaration and the element
                    xmlWriter.WriteStartDocument();

                    xmlWriter.WriteStartElement("sessionSetup");

                    // The lock covers only the read of _entries. XML building and file output run
                    // outside it.
                    lock (_lockobj)
                    {
                        foreach (var entry in _entries)
                        {
                            xmlWriter.WriteElementString(
                                CryptFunctions.DecryptText(entry.Key, InitVectorBytes, Keysize),
                                CryptFunctions.DecryptText(entry.Value, InitVectorBytes, Keysize));
                        }
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();
                }

                CryptFunctions.EncryptPFileFromString(xmlStringBuilder.ToString(), _filename);
            }
            catch (Exception)
            {
                // Every failure becomes InvalidDataException, so the method either returns true or
                // throws and never returns false.
                throw new InvalidDataException("Could not write file!");
            }
            return true;
        }


        /// <summary>
        ///     Reads an encrypted dataset from a file and inserts into the local dataset.
        /// </summary>
        /// <param name="_filename">Filename</param>
        /// <returns>Indicates success</returns>
        /// <exception cref="FileNotFoundException">Thrown if file was not found</exception>
        /// <exception cref="InvalidDataException">Thrown on read errors</exception>
        internal static bool LoadFromFile(string _filename)
        {
            // Merges the file into the current dataset: names found in the file overwrite existing
            // entries, and all other entries are kept.
            if (!File.Exists(_filename))
            {
                throw new FileNotFoundException("Could not find file: " + _filename);
            }
            try
            {
                var fi = new FileInfo(_filename);
                var fileName = fi.FullName;

                var xmlDocument = CryptFunctions.DecryptXmlFile(fileName);
                using (var reader = new XmlNodeReader(xmlDocument))
                {
                    var elem = XElement.Load(reader);
                    var entries = elem.Elements();
                    foreach (var xElement in entries)
                    {
                        var name = "";
                        var value = "";
                        var elements = xElement.Descendants();
                        // Children are flattened: <ids><a>1</a><b>2</b></ids> gives "idsa" = 1,
                        // "idsb" = 2 and "ids" = "2 elements in list". Descendants also counts
                        // nested grandchildren.
                        if (!elements.Any())
                            {// single value (not in a list)
                                name = xElement.Name.ToString();
                                value = xElement.Value;
                                Set(name, value);
                            }
                        else
                            {   // list or enum entry
                                var i = 0;
                                foreach (var xElement1 in elements)
                                {
                                    name = xElement.Name.ToString() + xElement1.Name.ToString();
                                    value = xElement1.Value;
                                    Set(name, value);
                                    i++;
                                }
                                name = xElement.Name.ToString();
                                value = i.ToString() + " elements in list";
                                Set(name, value);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // The caught exception's text is appended to the message rather than attached as
                // InnerException.
                throw new InvalidDataException("Could not read file!" + ex);
            }
            return true;
        }

        /// <summary>
        /// Encrypted name/value pairs. Set keeps names unique by replacing an existing pair instead
        /// of adding a second one.
        /// </summary>
        private static volatile List<KeyValuePair<string, string>> _entries = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Every internal accessor locks on this object. The private overloads expect the caller to
        /// hold the lock already.
        /// </summary>
        private static readonly object _lockobj = new object();

        /// <summary>
        /// Fixed once per process from the start time, so encrypted keys match only names encrypted
        /// in the same run. SaveToFile writes decrypted names, and LoadFromFile encrypts them
        /// again.
        /// </summary>
        private static readonly byte[] InitVectorBytes = Encoding.ASCII
            .GetBytes(DateTime.Now.ToString("yyyyMMdd_HHmmss!"));

        /// <summary>
        /// Result of UDM Set calls
        /// </summary>
        internal enum Result
        {
            /// <summary>
            /// UPDATED means the name already had an entry; NEW means a pair was added.
            /// </summary>
            UPDATED,
            NEW
        }
    }
}
