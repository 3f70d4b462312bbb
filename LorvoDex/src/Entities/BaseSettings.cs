/*
 * Stores settings as SmartSettings entries in one dictionary and converts that dictionary to and
 * from XML of the form root/param. The key is the bare name, or category + "#" + name when a
 * category is given. Getters create a missing entry from the default they are passed, so reading a
 * setting can add it, and it then appears in ToXmlString. The SetValue overloads all end in the
 * SmartSettings overload, which replaces any entry under the same key. Derived classes can
 * override CategoryName to change the category used by the name-only overloads, and they wrap
 * typed properties around GetValue and SetValue.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using LorvoDex.Entities.Booking.Settings;

namespace LorvoDex.Entities
{
    [DataContract]
    public class BaseSettings : IBaseSettings
    {
        /// <summary>
        /// The only serialized member, so the dictionary holds all state. An entry for Width in
        /// category Video sits under "Video#Width"; with no category it sits under "Width".
        /// </summary>
        [DataMember(IsRequired = true, Order = 1)]
        private Dictionary<string, SmartSettings> _settings = new Dictionary<string, SmartSettings>();

        public BaseSettings() { }

        public BaseSettings(string xml)
        {
            ParseXml(xml);
        }
        

        /// <summary>
        /// Shares the other object's dictionary instance rather than copying it, so changes through
        /// either object are seen by both.
        /// </summary>
        public BaseSettings(BaseSettings settings)
        {
            _settings = settings.InternalSettings;
        }

        /// <summary>
        /// Returns the live dictionary; callers that change it change this object's settings.
        /// </summary>
        public Dictionary<string, SmartSettings> InternalSettings
        {
            get { return _settings; }
        }

        /// <summary>
        /// The empty string means the name-only overloads use bare keys with no "#" prefix.
        /// </summary>
        public virtual string CategoryName
        {
            get
            {
                return "";
            }
        }

        public bool HasValue(string name)
        {
            return HasValue(name, CategoryName);
        }

        /// <summary>
        /// A null category and an empty category both resolve to the bare name.
        /// </summary>
        public bool HasValue(string name, string category)
        {
            string dictionaryName = name;
            if (!string.IsNullOrEmpty(category))
            {
                dictionaryName = category + "#" + name;
            }
            return _settings.ContainsKey(dictionaryName);
        }

        public string GetValue(string name)
        {
            return GetValueWithDefaultCategory(name, "");
        }

        public string GetValue(string name, string category)
        {
            return GetValue(name, category, "");
        }

        public string GetValueWithDefaultCategory(string name, string defaultValue)
        {
            return GetValue(name, CategoryName, defaultValue);
        }

        public string GetValue(string name, string category, string defaultValue)
        {
            // typeof(string).ToString() yields "System.String", so entries created through this
            // path record that type name.
            return GetValue(name, category, defaultValue, typeof(string).ToString());
        }

        /// <summary>
        /// When the key is missing, this getter adds an entry with the default value, the given
        /// type and both flags false, then returns the stored value. For example, GetValue("Fps",
        /// "", "30") on an empty store adds "Fps" = "30". A later call with a different default
        /// still returns "30".
        /// </summary>
        public string GetValue(string name, string category, string defaultValue, string type)
        {
            string dictionaryName = name;
            if (!string.IsNullOrEmpty(category))
            {
                dictionaryName = category + "#" + name;
            }

            if (!_settings.ContainsKey(dictionaryName))
            {
                _settings.Add(dictionaryName, new SmartSettings(name, defaultValue, category, type, false, false));
            }

            return _settings[dictionaryName].Value;
        }

        /// <summary>
        /// Unlike GetValue, this never creates an entry. It returns the stored object itself, or
        /// null when the key is missing.
        /// </summary>
        public SmartSettings GetSetting(string name, string category)
        {
            if (HasValue(name, category))
            {
                string key = name;
                if (!string.IsNullOrEmpty(category))
                {
                    key = category + "#" + name;
                }
                return _settings[key];
            }
            return null;
        }

        /// <summary>
        /// The flags pass through as nullable values, so the overloads that omit them leave an
        /// existing entry's flags unchanged.
        /// </summary>
        public void SetValue(string name, string newValue, string category, bool forceSetting, bool lockSetting)
        {
            SetValue(name, newValue, category, null, forceSetting, lockSetting);
        }

        public void SetValue(string name, string newValue, string category, bool forceSetting)
        {
            SetValue(name, newValue, category, null, forceSetting, null);
        }

        public void SetValue(string name, string newValue, string category)
        {
            SetValue(name, newValue, category, null, null, null);
        }

        /// <summary>
        /// Sets settings for the indicated settingsObject
        /// </summary>
        /// <param name="name">Name of the SmartSettings entry</param>
        /// <param name="newValue">new value</param>
        /// <param name="category">category name</param>
        /// <param name="type">Is usually "string" or a .net type name like "System.Boolean"</param>
        public void SetValue(string name, string newValue, string category, string type)
        {
            SetValue(name, newValue, category, type, null, null);
        }

        public void SetValue(string name, string newValue)
        {
            SetValue(name, newValue, CategoryName, null, null, null);
        }

        /// <summary>
        /// Sets settings for the indicated settingsObject. All parameters are optional except the first two.
        /// </summary>
        /// <param name="name">Name of the SmartSettings entry</param>
        /// <param name="newValue">new value</param>
        /// <param name="category">category name</param>
        /// <param name="type">Type of the parameter, ususally "string", but can be a .net type name like "System.Boolean" or "System.DateTime"</param>
        /// <param name="forceSetting">Optional boolean. True if setting is inherited</param>
        /// <param name="lockSetting">Optional boolean. True if setting is locked</param>
        public void SetValue(string name, string newValue, string category, string type, bool? forceSetting, bool? lockSetting)
        {
            // An existing entry is changed in place and then stored again under the same key.
            SmartSettings setting = GetSetting(name, category);
            if (setting == null)
            {
                // New entries start with type "string" and both flags false; any type or flag
                // passed in is applied below.
                setting = new SmartSettings(name, newValue, category, "string", false, false);
            }
            else
            {
                setting.Value = newValue;
            }
            if (type != null)
            {
                setting.Type = type;
            }
            // A null forceSetting keeps the current IsInherited value. The same holds for
            // lockSetting and IsLocked.
            if (forceSetting != null)
            {
                setting.IsInherited = (bool)forceSetting;
            }
            if (lockSetting != null)
            {
                setting.IsLocked = (bool)lockSetting;
            }
            SetValue(setting);
        }

        /// <summary>
        /// Builds the key from the entry's own Name and Category. An existing key is removed and
        /// added again, so the passed object becomes the stored one.
        /// </summary>
        public void SetValue(SmartSettings smartSettings)
        {
            string key = smartSettings.Name;
            if (!string.IsNullOrEmpty(smartSettings.Category))
            {
                key = smartSettings.Category + "#" + smartSettings.Name;
            }

            if (!_settings.ContainsKey(key))
            {
                _settings.Add(key, smartSettings);
            }
            else
            {
                _settings.Remove(key);
                _settings.Add(key, smartSettings);
            }
        }

        /// <summary>
        /// The key is built from CategoryName like the name-only getters build it. If newValue equals
        /// defaultValue, the entry is left absent, so ToXmlString omits it. For example,
        /// ("Bitrate", "800kb", "800kb") only removes the entry.
        /// </summary>
        public void SetValueIfNotDefault(string name, string newValue, string defaultValue)
        {
            string key = string.IsNullOrEmpty(CategoryName) ? name : CategoryName + "#" + name;
            if (_settings.ContainsKey(key))
            {
                _settings.Remove(key);
            }
            if (newValue != defaultValue)
            {
                _settings.Add(key, new SmartSettings(name, newValue, CategoryName, typeof(string).ToString(), false, false));
            }
           
        }

        /// <summary>
        /// Relies on doc.ChildNodes[1] being the root element, which holds because ToXmlString
        /// appends the XML declaration first. The name, value and category attributes are always
        /// written.
        /// </summary>
        private void AddXmlParameter(SmartSettings smartSettings, XmlDocument doc)
        {
            XmlNode rootNode = doc.ChildNodes[1];
            XmlNode param = doc.CreateElement("param");

            //Name = attribute name 
            XmlAttribute nameAttrib = doc.CreateAttribute("name");
            nameAttrib.Value = smartSettings.Name;
            param.Attributes.Append(nameAttrib);

            //Value = attribute data
            XmlAttribute valueAttrib = doc.CreateAttribute("value");
            valueAttrib.Value = smartSettings.Value;
            param.Attributes.Append(valueAttrib);

            //Category = category
            XmlAttribute categoryAttrib = doc.CreateAttribute("category");
            categoryAttrib.Value = smartSettings.Category;
            param.Attributes.Append(categoryAttrib);

            //Type = type
            if (smartSettings.Type != "string")
            {
                XmlAttribute typeAttrib = doc.CreateAttribute("type");
                typeAttrib.Value = smartSettings.Type;
                param.Attributes.Append(typeAttrib);
            }

            //IsInherited = inherited
            if (smartSettings.IsInherited == true)
            {
                // Written only when true, as "True" from bool.ToString; ParseXml treats an absent
                // attribute as false.
                XmlAttribute inheritedAttrib = doc.CreateAttribute("inherited");
                inheritedAttrib.Value = smartSettings.IsInherited.ToString();
                param.Attributes.Append(inheritedAttrib);
            }

            //IsLocked = locked
            if (smartSettings.IsLocked == true)
            {
                XmlAttribute lockedAttrib = doc.CreateAttribute("locked");
                lockedAttrib.Value = smartSettings.IsLocked.ToString();
                param.Attributes.Append(lockedAttrib);
            }

            rootNode.AppendChild(param);
        }
        
        /// <summary>
        /// Reads settings from XML of the form root/param, where each param has a name and value
        /// and optional category, type, inherited and locked attributes.
        /// </summary>
        /// <param name="infoXml">the settings xml in string form</param>
        public IBaseSettings ParseXml(string infoXml)
        {
            try
            {
                if (!string.IsNullOrEmpty(infoXml))
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities
                    // referenced by the input.
                    doc.XmlResolver = null;
                    doc.LoadXml(infoXml);

                    // The relative XPath matches only param children of a top-level element named
                    // root. Other layouts yield no entries.
                    foreach (XmlNode node in doc.SelectNodes("root/param"))
                    {
                        //Category is optional
                        string category = "";
                        if (node.Attributes["category"] != null)
                        {
                            category = node.Attributes["category"].Value;
                        }

                        //Type is optional
                        string type = "";
                        if (node.Attributes["type"] != null)
                        {
                            type = node.Attributes["type"].Value;
                        }

                        //IsInherited
                        bool inherited = false;
                        if (node.Attributes["inherited"] != null)
                        {
                            // Boolean.Parse accepts "true" or "false" in any case, ignoring
                            // surrounding spaces. Any other text is swallowed here, and the flag
                            // stays false.
                            try
                            {
                                inherited = Boolean.Parse(node.Attributes["inherited"].Value);
                            }
                            catch { }
                        }

                        //IsLocked
                        bool locked = false;
                        if (node.Attributes["locked"] != null)
                        {
                            try
                            {
                                locked = Boolean.Parse(node.Attributes["locked"].Value);
                            }
                            catch { }
                        }

                        // A param without a name or value attribute throws, and the outer catch
                        // then ends the whole parse. Entries already added from earlier params
                        // remain. A missing type attribute gives the type "".
                        SetValue(new SmartSettings(
                            node.Attributes["name"].Value,   //name
                            node.Attributes["value"].Value,  //value
                            category,   //category
                            type,                            //type (optional)
                            inherited,                       //isInherited
                            locked)                         //isLocked
                            );
                    }
                }
            }
            catch (Exception)
            {
            }
            // Returns this even when parsing stopped on an error, so the call can be chained.
            return this;
        }

        /// <summary>
        /// Returns an XML string representation of the current settings
        /// </summary>
        /// <returns>A string containing the XML data.</returns>
        public string ToXmlString()
        {
            // The declaration must be added before the root element, because AddXmlParameter finds
            // the root at index 1. OuterXml includes the declaration.
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            doc.AppendChild(doc.CreateElement("root"));
            foreach (string name in _settings.Keys)
            {
                AddXmlParameter(_settings[name], doc);
            }

            return doc.OuterXml;
        }

        public override string ToString()
        {
            return ToXmlString();
        }
        /// <summary>
        /// Reads every public property through reflection. Typed getters call GetValue, which adds
        /// missing keys, so this fills the dictionary with default entries. For example, on
        /// BookingEffectSettingsDTO it adds Width 1280, Height 720 and Fps 30. Getters that throw
        /// are skipped.
        /// </summary>
        public virtual void SetAllDefault()
        {
            System.Reflection.PropertyInfo[] lstProperties = this.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo derivPropInfo in lstProperties)
            {
                try
                {
                    derivPropInfo.GetValue(this, null);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds the key the same way as HasValue. Removing a key that is not present has no
        /// effect.
        /// </summary>
        public void RemoveValue(string name, string category)
        {
            string key = name;
            if (!string.IsNullOrEmpty(category))
            {
                key = category + "#" + name;
            }
            this.InternalSettings.Remove(key);
        }
    }
}
