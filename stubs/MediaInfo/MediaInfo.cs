/*
 * Stand-in for the MediaInfo .NET wrapper (MediaUtils.MediaInfo) that VideoViewer (021) calls, with
 * only the members it uses: the length, aspect ratio, size and codecs of a media file, read through
 * the MediaInfo library (Debian's libmediainfo0v5, its UTF-8 "MediaInfoA" entry points).
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace MediaUtils.MediaInfo
{
    public class MediaInfoLibrary : IDisposable
    {
        private const string Library = "libmediainfo.so.0";
        [DllImport(Library)] private static extern IntPtr MediaInfoA_New();
        [DllImport(Library)] private static extern IntPtr MediaInfoA_Open(IntPtr handle, string file);
        [DllImport(Library)] private static extern IntPtr MediaInfoA_Get(IntPtr handle, IntPtr streamKind, IntPtr streamNumber, string parameter, IntPtr infoKind, IntPtr searchKind);
        [DllImport(Library)] private static extern void MediaInfoA_Close(IntPtr handle);
        [DllImport(Library)] private static extern void MediaInfoA_Delete(IntPtr handle);

        public const int General = 0, Video = 1, Audio = 2;
        private IntPtr handle = MediaInfoA_New();

        internal void Open(string file)
        {
            MediaInfoA_Close(handle);
            if (MediaInfoA_Open(handle, file) == IntPtr.Zero)
            {
                throw new ArgumentException("MediaInfo cannot read " + file);
            }
        }

        /// <summary>The parameter's text of the first stream of that kind; "" when there is none</summary>
        internal string Get(int streamKind, string parameter)
        {
            return Marshal.PtrToStringAnsi(MediaInfoA_Get(handle, (IntPtr)streamKind, IntPtr.Zero, parameter, (IntPtr)1, IntPtr.Zero));
        }

        internal double Number(int streamKind, string parameter)
        {
            double value;
            return double.TryParse(Get(streamKind, parameter), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                MediaInfoA_Delete(handle);
                handle = IntPtr.Zero;
            }
        }
    }

    public class BasicSoundInformation
    {
        public string FileName, AudioCodec, Bitrate;
        public long FileSize;
        public double DurationMilliseconds;
    }

    public class BasicVideoInformation
    {
        public string FileName, AudioCodec, VideoCodec, VideoFormat;
        public long FileSize;
        public int Width, Height;
        public double DurationMilliseconds;
        /// <summary>Display width / height as an en-US decimal ("1.333"), null without a video stream</summary>
        public string AspectRatio;
    }

    public static class MediaInfoHelper
    {
        public static BasicSoundInformation GetBasicSoundInfo(MediaInfoLibrary mim, string file)
        {
            mim.Open(file);
            return new BasicSoundInformation
            {
                FileName = file,
                AudioCodec = mim.Get(MediaInfoLibrary.Audio, "Format"),
                Bitrate = mim.Get(MediaInfoLibrary.Audio, "BitRate"),
                FileSize = (long)mim.Number(MediaInfoLibrary.General, "FileSize"),
                DurationMilliseconds = mim.Number(MediaInfoLibrary.General, "Duration")
            };
        }

        public static BasicVideoInformation GetBasicVideoInfo(MediaInfoLibrary mim, string file)
        {
            mim.Open(file);
            string ratio = mim.Get(MediaInfoLibrary.Video, "DisplayAspectRatio");
            return new BasicVideoInformation
            {
                FileName = file,
                AudioCodec = mim.Get(MediaInfoLibrary.Audio, "Format"),
                VideoCodec = mim.Get(MediaInfoLibrary.Video, "CodecID"),
                VideoFormat = mim.Get(MediaInfoLibrary.Video, "Format"),
                FileSize = (long)mim.Number(MediaInfoLibrary.General, "FileSize"),
                Width = (int)mim.Number(MediaInfoLibrary.Video, "Width"),
                Height = (int)mim.Number(MediaInfoLibrary.Video, "Height"),
                DurationMilliseconds = mim.Number(MediaInfoLibrary.General, "Duration"),
                AspectRatio = ratio == "" ? null : ratio
            };
        }
    }
}
