/*
 * Base for importers that turn an XML export document into imported content. CreateImporter picks
 * the concrete importer from the namespace of the document's first content element, and subclasses
 * name the contracts assembly used to deserialize DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoDex.Entities.Import;
using System.Xml;
using LorvoDex.Entities;
using System.Reflection;
using System.Runtime.Serialization;
using System.IO;
using System.Xml.Serialization;

namespace SolriTro.Export.Import
{
    public abstract class ValvavelImporterBase
    {
        protected ValvavelImporterBase() { }

        public abstract string ContractsNameSpace { get; }

        public abstract ResultDTO Import();
        public abstract List<ImportContentDTO> GetImportResult();

        /// <summary>
        /// Finds the loaded assembly whose simple name equals ContractsNameSpace, resolves typeName
        /// in it and reads one data-contract object from the XML. First throws when no such
        /// assembly is loaded, and the reader refuses DTDs.
        /// </summary>
        public object ImportDTOFromXmlString(string xmlString, string typeName)
        {
            Assembly[] currentAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            Assembly contractsAssembly = currentAssemblies.First(a => a.GetName().Name == ContractsNameSpace);
            DataContractSerializer serializer = new DataContractSerializer(contractsAssembly.GetType(typeName));
            using (StringReader stringReader = new StringReader(xmlString))
            {
                using (XmlTextReader xmlTextReader = new XmlTextReader(stringReader))
                {
                    xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
                    return serializer.ReadObject(xmlTextReader);
                }
            }
        }

        internal static ValvavelImporterBase CreateImporter(string userToken, XmlDocument xdoc, ImportConfigurationDTO ImportConfiguration)
        {
            // The document element must have a child. A namespace containing SS7Contracts selects
            // Valvavel7Importer, and any other namespace selects Valvavel8Importer.
            if (xdoc.DocumentElement.FirstChild.NamespaceURI.Contains("SS7Contracts"))
            {
                return new Valvavel7Importer(userToken, xdoc, ImportConfiguration);
            }
            else
            {
                return new Valvavel8Importer(userToken, xdoc, ImportConfiguration);
            }
        }
    }
}
