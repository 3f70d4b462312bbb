/*
 * Section type whose name is chosen at construction, with a string indexer that reads and writes
 * settings by name through the base class.
 */
using System;

namespace SolriTro.Configuration
{
    /// <summary>
    /// Holds basic config sections
    /// Provides an easy way to create a new config section based on
    /// the ConfigBaseSection
    /// </summary>
    public class BasicConfigSection : ConfigBaseSection
    {
        private string sectionName = "BasicSection";

        /// <summary>
        /// Creates a new BasicConfigSection with the given name
        /// </summary>
        /// <param name="name"></param>
        public BasicConfigSection(string name)
        {
            // The only public constructor overwrites the "BasicSection" field default; the private
            // parameterless one means a lookup for a public parameterless constructor, as
            // LoadSection does, finds none.
            sectionName = name;
        }


        /// <summary>
        /// Don't allow use of default constructor
        /// </summary>
        private BasicConfigSection()
        {

        }


        /// <summary>
        /// Proxy for accessing Settings in the SectionName
        /// </summary>
        public String this[string name]
        {
            // Reading a missing name adds it with an empty value, so a read alone changes the
            // section.
            get { return GetValue(name); }
            set { SetValue(name, value); }
        }


        /// <summary>
        /// Returns the name of the section
        /// </summary>
        public override String SectionName { get { return sectionName; } }
    }
}
