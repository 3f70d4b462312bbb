/*
 * Read-only folder locations for tools, temporary, destination, original and template files, plus
 * local web URLs for templates and media.
 */
using LorvoDex;
using System.IO;

namespace Valvavel.Contracts.Server {
	public interface IDirectorySettings {
		System.IO.DirectoryInfo ToolsFolder { get; }
		System.IO.DirectoryInfo TempFolder { get; }
		System.IO.DirectoryInfo DestinationFolder { get; }
		System.IO.DirectoryInfo OriginalFolder { get; }
		System.IO.DirectoryInfo TemplatesFolder { get; }

		string LocalWwwTemplatesUrl { get; }
		string LocalWwwMediaUrl { get; }
	}
}
