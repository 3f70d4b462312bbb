using System;
using System.Collections.Generic;
using System.IO;
using LorvoDex.Entities;

namespace SolriTro.Zwf
{
    using System.Linq;
    using Feed;

    public interface IZwfHandler : IDisposable
    {
        FileInfo GetStartupFile();
        FileInfo GetEditFile();
        FileInfo GetSettingsFile();

        void PrepareForStartup(FileInfo sxmlFile);

        void PrepareForEdit();

        FileInfo CreateSxmlFile();

        /// <summary>
        /// Gets the default duration.
        /// </summary>
        /// <param name="sxmlFile">The .xml file from which the zwf file will be played</param>
        /// <returns>TimeSpan: the default duration</returns>
        TimeSpan GetDefaultDuration(FileInfo sxmlFile);

        string GetDefaultTags();

        bool IsUserEditableTime();

        /// <summary>
        /// Gets the feed.
        /// </summary>
        /// <returns></returns>
        List<IZwfFeed> GetFeeds(FileInfo sxmlFile);

        bool IsPreviewEnabled();
        bool IsPreloadEnabled();
        string Version();

        /// <summary>
        /// Apply the settings to the zwf file, that is write missing settings to the sxml file and adds feed credentials.
        /// </summary>
        /// <param name="sxmlFile">The sxml file to write the settings to.</param>
        /// <param name="settings">The settings to apply.</param>
        void ApplyDefaultSettings(FileInfo sxmlFile, BaseSettings settings);


        /// <summary>
        /// The Display name -> Settings/DisplayName 
        /// </summary>
        /// <returns></returns>
        String GetDisplayName();
    }
}
