/*
 * The collection of SettingElements behind every ConfigBaseSection, keyed by the setting's name
 * (case-sensitive). The indexer returns null for a missing name.
 */
using System.Configuration;

namespace SolriTro.Configuration
{
    public class SettingElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new SettingElement();
        }


        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SettingElement)element).Name;
        }


        public new SettingElement this[string name]
        {
            get { return (SettingElement)BaseGet(name); }
        }


        public void Add(SettingElement element)
        {
            BaseAdd(element);
        }
    }
}
