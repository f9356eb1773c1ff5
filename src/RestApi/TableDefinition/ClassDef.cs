/*
 * Lets each record type tag one property as its primary key and finds that property by reflection.
 * PrimaryPropertyAttribute tags a property, and ClassDef, the base the table types derive from,
 * scans the runtime type's public properties, inherited ones included. One method returns the JSON
 * key of the tagged property and the other returns its current value. Both throw unless exactly
 * one property carries the attribute set to true.
 */
using System;
using System.Reflection;

using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    /// <summary>
    /// Primary property attribute (allows to identify primary IDs)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    sealed class PrimaryPropertyAttribute : Attribute
    {
        /// <summary>
        /// True if the property is primary, otherwise false
        /// </summary>
        public bool IsPrimaryAttribute;

        /// <summary>
        /// Primary property constructor
        /// </summary>
        /// <param name="isPrimaryAttribute">True if the property is primary, otherwise false</param>
        public PrimaryPropertyAttribute(bool isPrimaryAttribute)
        {
            IsPrimaryAttribute = isPrimaryAttribute;
        }
    }

    /// <summary>
    /// GetType() returns the runtime type, so the lookups see properties declared on the derived
    /// class and on all its bases.
    /// </summary>
    abstract class ClassDef
    {
        public ClassDef() { }

        /// <summary>
        /// This method returns the JsonName of the property that is encapsulated with PrimaryPropertyAttribute(true)
        /// </summary>
        public string GetNameOfPrimaryProperty()
        {
            // Counting every match, instead of stopping at the first, lets the method reject both
            // zero and several primary properties.
            UInt32 foundNumberOfProperties = 0;
            string nameOfPrimaryProperty = "";

            // GetProperties() returns public properties only. A public field such as
            // DirectoryInfoDef.directoryContent is never considered, and a type with no tagged
            // property ends with a count of 0.
            PropertyInfo[] properties = this.GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                // AllowMultiple is false, so a property carries at most one such attribute, and
                // this call returns it or null.
                var attributes = (PrimaryPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(PrimaryPropertyAttribute));
                if (attributes != null)
                {
                    // A property tagged PrimaryProperty(false) is skipped and not counted.
                    if (attributes.IsPrimaryAttribute == true)
                    {
                        var jsonAttributes = (JsonPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(JsonPropertyAttribute));

                        foundNumberOfProperties++;
                        // The result is the JsonProperty name, not the C# name: for
                        // EcuLicenseInfoClassDef.DeviceID it is "DEVICE_ID".
                        nameOfPrimaryProperty = jsonAttributes.PropertyName;
                    }
                }
            }
            // Example: for Bcm the scan finds only DeviceID, so the count is 1 and "DEVICE_ID" is
            // returned. For EcuLicenseTemplate no property is tagged, so the count is 0 and the
            // method throws.
            if (foundNumberOfProperties == 1)
            {
                return nameOfPrimaryProperty;
            }
            else
            {
                // Callers get this exception whenever a type has no primary property or more than
                // one.
                throw new Exception("Error in GetNameOfPrimaryProperty: The object has an invalid number of properties with PrimaryPropertyAttribute set to true! Number of found properties: " + foundNumberOfProperties);
            }
        }

        /// <summary>
        /// This method returns the value of the property that is encapsulated with PrimaryPropertyAttribute(true)
        /// </summary>
        public string GetValueOfPrimaryProperty()
        {
            // Runs the same scan as GetNameOfPrimaryProperty but returns the property's value
            // instead of its JSON key.
            UInt32 foundNumberOfProperties = 0;
            string valueOfPrimaryProperty = "";

            PropertyInfo[] properties = this.GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                var attributes = (PrimaryPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(PrimaryPropertyAttribute));
                if (attributes != null)
                {
                    if (attributes.IsPrimaryAttribute == true)
                    {
                        foundNumberOfProperties++;
                        // The tagged property must be a string for this cast. An unset one yields
                        // null, which still passes the count check below.
                        valueOfPrimaryProperty = (string)property.GetValue(this);
                    }
                }
            }
            if (foundNumberOfProperties == 1)
            {
                return valueOfPrimaryProperty;
            }
            else
            {
                throw new Exception("Error in GetNameOfPrimaryProperty: The object has an invalid number of properties with PrimaryPropertyAttribute set to true! Number of found properties: " + foundNumberOfProperties);
            }
        }
    }
}
