/*
 * Holds the settings for one import run. The map of identifier-to-match decisions and the
 * media-moving flag are serialized; the temporary directory, media folder and service handles are
 * not.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;
using LorvoDex.Services;

namespace LorvoDex.Entities.Import
{
    [DataContract]
    public class ImportConfigurationDTO
    {
        /// <summary>
        /// A string-keyed Dictionary: adding a second entry under the same key with Add throws,
        /// while the indexer overwrites.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public Dictionary<String, ImportMatchDTO> Matches { get; set; }
        [DataMember(Order = 2, IsRequired = false)]
        public Boolean MoveMedia { get; set; }

        /// <summary>
        /// Members without DataMember are skipped by the serializer, so after a round trip they are
        /// null and must be set again in code.
        /// </summary>
        public DirectoryInfo TempDir { get; set; }
        public DirectoryInfo MediaFolder { get; set; }
        public ICoreServices CoreServices { get; set; }
        public IPublisherAdminServices PublisherAdminServices { get; set; }
        public IPublisherServices PublisherServices { get; set; }
        public IFileServices FileServices { get; set; }

        /// <summary>
        /// With no parameterless constructor, code must supply the services and temp directory
        /// here; MediaFolder stays null until it is set separately.
        /// </summary>
        public ImportConfigurationDTO(ICoreServices CoreServices, IPublisherAdminServices PublisherAdminServices, IPublisherServices PublisherServices, IFileServices FileServices, DirectoryInfo TempDir)
        {
            this.Matches = new Dictionary<String, ImportMatchDTO>();
            this.CoreServices = CoreServices;
            this.PublisherAdminServices = PublisherAdminServices;
            this.PublisherServices = PublisherServices;
            this.FileServices = FileServices;
            this.TempDir = TempDir;
        }
    }
}
