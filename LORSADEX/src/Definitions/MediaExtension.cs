/*
 * Serializable wrapper for a file extension string such as ".png". The value is fixed at
 * construction with no setter, and it is kept exactly as passed, with no change to case or leading
 * dot.
 */
using System;

using LORSADEX.Plugins;
using LORSADEX.IPComm;
using LorvoDex.Entities;

namespace LORSADEX.Definitions
{
    [Serializable()]
    public class MediaExtension : IMediaExtension
    {
        private string extension;

        public string Extension
        {
            get
            {
                return this.extension;
            }
        }

        public MediaExtension(String extension)
        {
            this.extension = extension;
        }
    }
}
