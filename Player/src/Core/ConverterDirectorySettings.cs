/*
 * Holds the converter's folder and URL settings as plain settable properties with no defaults or
 * checks.
 */
using System.IO;
using Valvavel.Contracts.Server;

    namespace Player.src.Core
    {
        /// <summary>
        /// Every property is null until a caller assigns it. Nothing here creates or validates the
        /// folders, so callers must set each value they read.
        /// </summary>
        public class ConverterDirectorySettings : IDirectorySettings
        {
            public ConverterDirectorySettings()
            {

            }

            public DirectoryInfo DestinationFolder
            {
                get;
                set;
            }

            public DirectoryInfo OriginalFolder
            {
                get;
                set; 
            }

            public DirectoryInfo TemplatesFolder
            {
                get;
                set;
            }

            /// <summary>
            /// This one and the two Local URL properties are plain strings rather than
            /// DirectoryInfo, so their format is up to whoever assigns them.
            /// </summary>
            public string WwwTemplateFolder
            {
                get;
                set;
            }

            public DirectoryInfo TempFolder
            {
                get;
                set;
            }

            public DirectoryInfo ToolsFolder
            {
                get;
                set;
            }

            public string LocalWwwTemplatesUrl
            {
                get;
                set;
            }

            public string LocalWwwMediaUrl
            {
                get;
                set;
            }
        }
    }
