/*
 * Ties a source file to an identifier, a site identifier, an extension and a category, with a
 * settable retry time, a read-only Action, and Publish and Stop calls.
 */
using System;
using System.IO;

using LorvoDex.Services;

namespace LorvoDex.Server
{
    public interface IWebEntry
    {
        FileSystemInfo OrgFile { get; set; }

        DateTime RetryTime { get; set; }

        string Identifier { get; set; }

        string SiteIdentifier { get; set; }

        string Extension { get; set; }

        MediaStorageCategories Category { get; }

        Action Action { get; }

        void Publish();

        void Stop();
    }
}
