/*
 * One configuration element holding a required name and an optional value, both kept in the
 * ConfigurationElement property bag. The property descriptors are built once in the static
 * constructor and shared by all instances. ConfigBaseSection creates, finds and updates these
 * elements in its settings collection.
 */
using System.Configuration;

namespace SolriTro.Configuration
{
    /// <summary>
    /// One single setting element with a name and a value
    /// </summary>
    public class SettingElement : ConfigurationElement
    {
        private static ConfigurationPropertyCollection s_properties;
        private static ConfigurationProperty s_propName;
        private static ConfigurationProperty s_propValue;


        /// <summary>
        /// Static initializer which initializes one time access
        /// properties "name" and "value"
        /// </summary>
        static SettingElement()
        {
            // IsRequired makes the configuration system reject an element without a name attribute
            // when it reads the file.
            s_propName = new ConfigurationProperty("name",
                                                typeof(string), null,
                                                ConfigurationPropertyOptions.IsRequired);

            // The value attribute is optional, so an element that has only a name still loads.
            s_propValue = new ConfigurationProperty("value",
                                                    typeof(string), null,
                                                    ConfigurationPropertyOptions.None);

            s_properties = new ConfigurationPropertyCollection();
            s_properties.Add(s_propName);
            s_properties.Add(s_propValue);
        }


        /// <summary>
        /// Creates a new SettingElement
        /// </summary>
        public SettingElement()
        {
        }


        /// <summary>
        /// Creates a new SettingElement with the given name and value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public SettingElement(string name, string value)
        {
            // Both values go through the setters into the base property bag, the storage the
            // configuration system reads and writes.
            Name = name;
            Value = value;
        }


        public string Name
        {
            get { return (string)base[s_propName]; }
            set { base[s_propName] = value; }
        }


        public string Value
        {
            get { return (string)base[s_propValue]; }
            set { base[s_propValue] = value; }
        }


        /// <summary>
        /// Limits the element to exactly the name and value descriptors from the static
        /// constructor.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return s_properties; }
        }
    }
}
