/*
 * Example: imports an export file of a version 7 or 8 server and its media folder into a central
 * server (such as the stand-in, stubs/CentralServer) through SolriTro's importers, and prints what
 * the export holds and the result of the import.
 * Usage: mono ImportExample.exe <export.xml> <mediaFolder> [serverUrl, default http://127.0.0.1:8090/]
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Xml;
using LorvoDex.Entities;
using LorvoDex.Entities.Import;
using LorvoDex.Services;
using SolriTro.Export.Import;

namespace ImportExample
{
    public static class Program
    {
        private static T Channel<T>(string url, string path, TransferMode mode = TransferMode.Buffered)
        {
            BasicHttpBinding binding = new BasicHttpBinding { TransferMode = mode, MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
            return new ChannelFactory<T>(binding, new EndpointAddress(url + path)).CreateChannel();
        }

        public static void Main(string[] args)
        {
            string url = args.Length > 2 ? args[2] : "http://127.0.0.1:8090/";
            XmlDocument export = new XmlDocument();
            export.Load(args[0]);
            string token = Channel<ICoreServices>(url, "CoreServices").Login("admin", "", LoginMode.Standard).UserToken;
            ImportConfigurationDTO configuration = new ImportConfigurationDTO(Channel<ICoreServices>(url, "CoreServices"),
                Channel<IPublisherAdminServices>(url, "PublisherAdminServices"), Channel<IPublisherServices>(url, "PublisherServices"),
                Channel<IFileServices>(url, "FileServices", TransferMode.Streamed), null) { MediaFolder = new DirectoryInfo(args[1]) };
            // A version 7 export holds the data contracts of the old SS7Contracts assembly
            ValvavelImporterBase importer = export.DocumentElement.FirstChild.NamespaceURI.Contains("SS7Contracts")
                ? (ValvavelImporterBase)new Valvavel7Importer(token, export, configuration)
                : new Valvavel8Importer(token, export, configuration);
            foreach (ImportContentDTO item in importer.GetImportResult())
            {
                Console.WriteLine(item.ItemType + "\t" + item.Identifier + "\t" + item.Name);
            }
            ResultDTO result = importer.Import();
            Console.WriteLine(result.Success ? "Imported." : "Import failed: " + result.Name);
        }
    }
}
