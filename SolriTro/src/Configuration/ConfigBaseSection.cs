/*
 * Base for configuration sections that keep free-form name/value settings in one default
 * collection, so setting elements sit directly inside the section element. Typed properties in
 * subclasses read through GetValue, which adds the given default to the collection when the name
 * is missing. SaveAll runs every public getter by reflection, so a later save of the owning
 * Configuration writes all those defaults out. SetValue and HasValue work on the same collection.
 */
using System.Configuration;

namespace SolriTro.Configuration
{
    /// <summary>
    /// All sections should implement this
    /// </summary>
    public abstract class ConfigBaseSection : ConfigurationSection
    {
        /// <summary>
        /// All defined properties for the section including the Settings
        /// </summary>
        private static ConfigurationPropertyCollection s_properties;


        /// <summary>
        /// Base property that lets you use the section as a Collection
        /// </summary>
        private static ConfigurationProperty s_propArticles;


        /// <summary>
        /// Each section should have a unique name
        /// </summary>
        public abstract string SectionName { get; }


        /// <summary>
        /// Create the static collection the first time the class is referenced
        /// </summary>
        static ConfigBaseSection()
        {
            //This is the critical part of the class
            s_propArticles =
                new ConfigurationProperty("",
                                          typeof(SettingElementCollection), null,
                                          ConfigurationPropertyOptions.IsDefaultCollection
                                          | ConfigurationPropertyOptions.IsRequired);

            // The property collection is static and so shared by every subclass; its single
            // property has an empty name and IsDefaultCollection, which lets the setting elements
            // appear without a named wrapper element.
            s_properties = new ConfigurationPropertyCollection();
            s_properties.Add(s_propArticles);
        }


        /// <summary>
        /// Return all Articles (Settings) doing it in a type safe way
        /// </summary>
        public SettingElementCollection Settings
        {
            // Reads through the base property bag, so this is the collection the configuration
            // system filled from the file; the code treats a null from its indexer as a missing
            // name.
            get { return (SettingElementCollection)base[s_propArticles]; }
        }


        /// <summary>
        /// Need to return the Index and the Base properties
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            // Returning the static collection limits the section to the one settings collection
            // defined in the static constructor.
            get { return s_properties; }
        }


        /// <summary>
        /// Loads a given setting. Uses the defaultValue if the
        /// setting could not be found. If the setting had to be loaded
        /// from the defaultValue it's created for next time
        /// </summary>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public string GetValue(string name, string defaultValue)
        {
            // Example: on an empty section, GetValue("Log_Level", "INFO") adds Log_Level=INFO and
            // returns "INFO"; a later call with default "DEBUG" finds the stored entry and still
            // returns "INFO".
            if (Settings[name] == null)
            {
                Settings.Add(new SettingElement(name, defaultValue));
            }

            return Settings[name].Value;
        }


        /// <summary>
        /// Loads a given setting. If the setting cannot be
        /// found an empty string is returned
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetValue(string name)
        {
            // A missing name is added with an empty value, so after this call HasValue reports
            // true for it.
            return GetValue(name, "");
        }


        /// <summary>
        /// Sets the value for the given setting.
        /// Creates the setting if it doesn't already exists
        /// </summary>
        /// <param name="name"></param>
        /// <param name="newValue"></param>
        public void SetValue(string name, string newValue)
        {
            // Updates the existing element rather than adding a second one with the same name.
            if (Settings[name] != null)
            {
                Settings[name].Value = newValue;
            }
            else
            {
                Settings.Add(new SettingElement(name, newValue));
            }
        }


        /// <summary>
        /// Returns if the given setting is available in the section
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool HasValue(string name)
        {
            // Unlike GetValue, this only looks the name up and never adds it.
            return (Settings[name] != null);
        }


        /// <summary>
        /// Saves all properties in the section
        /// </summary>
        public void SaveAll()
        {

            // Running each public getter is the saving step: getters that call GetValue with a
            // default add missing settings, and the caller's Configuration.Save then writes them;
            // nothing reaches disk here.
            System.Reflection.PropertyInfo[] properties = GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo pi in properties)
            {
                try
                {
                    // Exceptions are swallowed so one failing getter does not stop the rest, e.g.
                    // an indexer, which needs an index argument, or int.Parse on non-numeric
                    // stored text.
                    pi.GetValue(this, null);
                }
                catch { }
            }
        }
    }
}
