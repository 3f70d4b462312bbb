/*
 * Abstracts media storage in which most operations key an item by the same four values:
 * identifier, extension, site identifier and MediaStorageCategories. A caller reaches a file
 * stored through the four-part AddFile only by passing that same tuple to GetFile, Exist,
 * DeleteFile, GetMediaUrl or GetLastWriteTime. Folder URLs are resolved per category or from the
 * root, with a relative-path flag.
 */
using System;
using System.IO;

using LorvoDex.Entities;

namespace LorvoDex.Services
{
    public interface ICoreMediaStorage
    {
        void AddFile(string identifier, string extension, string siteIdentifier, MediaStorageCategories category, FileInfo sourceFile);
        void AddFolder(string identifier, string extension, string siteIdentifier, MediaStorageCategories category, DirectoryInfo sourceFolder);
        /// <summary>
        /// This overload takes a target folder string instead of the four-part key.
        /// </summary>
        void AddFile(FileInfo sourceFile, string folder);

        void DeleteFile(string identifier, string extension, string siteIdentifier, MediaStorageCategories category);

        Stream GetFile(string identifier, string extension, string siteIdentifier, MediaStorageCategories category);

        string GetMediaUrl(string identifier, string extension, string siteIdentifier, MediaStorageCategories category);

        DateTime GetLastWriteTime(string identifier, string extension, string siteIdentifier, MediaStorageCategories category);

        bool Exist(string identifier, string extension, string siteIdentifier, MediaStorageCategories category);

        string GetFolderUrl(MediaStorageCategories category);
        string GetRootFolderUrl(bool relativePath);

        /// <summary>
        /// MoveMedia takes no category and reports success as a bool, while RenameMedia returns a
        /// SaveResultDTO.
        /// </summary>
        bool MoveMedia(string identifier, string extension, string siteIdentifier, string oldSiteIdentifier);
        SaveResultDTO RenameMedia(string identifier, string extension, string siteIdentifier, MediaItemDTO newMediaItem);
        /// <summary>
        /// The thumbnail key here has a category but no site identifier.
        /// </summary>
        bool RenameThumbnail(string identifier, string extension, MediaStorageCategories category, string newIdentifier);
    }
}
