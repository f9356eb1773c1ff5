// Stand-in for Windows' WMI (System.Management), which Mono does not implement: only what HostSystemInfo calls.
// "SELECT * FROM <Class>" is answered with the instances of that class in the JSON file named by the environment
// variable WMI_REPOSITORY, e.g. {"Win32_ComputerSystemProduct":[{"UUID":"..."}]}; a class the file lacks, or no
// file, has no instances. wmi-repository.json beside this file is a sample. Nothing native is held, so Dispose has nothing to release.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Only the class after FROM is read here, unlike WMI, which also applies the WHERE
            // clause and column list.
            var className = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            var repositoryPath = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            var instances = string.IsNullOrEmpty(repositoryPath) || !File.Exists(repositoryPath)
                ? null
                : JObject.Parse(File.ReadAllText(repositoryPath))[className] as JArray;
            return new ManagementObjectCollection((instances ?? new JArray()).OfType<JObject>()
                .Select(instance => new ManagementObject(instance)).ToList());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> managementObjects)
        {
            objects = managementObjects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : IDisposable
    {
        internal ManagementObject(JObject instance)
        {
            Properties = new PropertyDataCollection(instance.Properties()
                .Select(property => new PropertyData(property.Name, (property.Value as JValue)?.Value)).ToList());
        }

        public PropertyDataCollection Properties { get; }

        /// <summary>
        /// An unknown property gives null in this stub, unlike System.Management, which throws
        /// ManagementException.
        /// </summary>
        public object this[string propertyName] => Properties.FirstOrDefault(property => property.Name == propertyName)?.Value;

        public void Dispose()
        {
        }
    }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly List<PropertyData> properties;

        internal PropertyDataCollection(List<PropertyData> propertyData)
        {
            properties = propertyData;
        }

        public IEnumerator<PropertyData> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
