using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using log4net;

namespace Player.src
{
    public class Utils
    {
        private static ILog log = LogManager.GetLogger(typeof(Utils));

        /// <summary>
        /// Downloads uri into target when it changed since lastUpdated. Returns true when new data was
        /// written; false when the source has not changed or the download failed.
        /// </summary>
        public static bool LoadDataFromUri(Uri uri, FileInfo target, DirectoryInfo temp, DateTime lastUpdated, string authLevel,
                                           string credentials, TimeSpan timeout, bool forceNoCache, string userAgent)
        {
            FileInfo download = new FileInfo(Path.Combine(temp.FullName, Guid.NewGuid().ToString() + ".part"));
            try
            {
                WebRequest request = WebRequest.Create(uri);
                request.Timeout = (int)timeout.TotalMilliseconds;
                request.AuthenticationLevel = (System.Net.Security.AuthenticationLevel)Enum.Parse(typeof(System.Net.Security.AuthenticationLevel), authLevel);
                if (credentials == "DefaultNetworkCredentials")
                {
                    request.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else if (!string.IsNullOrEmpty(credentials))
                {
                    // user:password
                    string[] parts = credentials.Split(new char[] { ':' }, 2);
                    request.Credentials = new NetworkCredential(parts[0], parts.Length > 1 ? parts[1] : "");
                }
                if (forceNoCache)
                {
                    request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                }
                HttpWebRequest httpRequest = request as HttpWebRequest;
                if (httpRequest != null)
                {
                    httpRequest.UserAgent = userAgent;
                    if (lastUpdated > DateTime.MinValue)
                    {
                        httpRequest.IfModifiedSince = lastUpdated;
                    }
                }

                using (WebResponse response = request.GetResponse())
                using (Stream source = response.GetResponseStream())
                using (FileStream destination = download.Create())
                {
                    source.CopyTo(destination);
                }
                if (target.Exists)
                {
                    target.Delete();
                }
                download.MoveTo(target.FullName);
                return true;
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.NotModified)
                {
                    log.Debug(uri + " is not modified since " + lastUpdated);
                }
                else
                {
                    log.Warn("Failed to download " + uri + ": " + e.Message);
                }
                return false;
            }
            finally
            {
                // A partial download is removed (after MoveTo, download names the target)
                if (File.Exists(download.FullName) && download.FullName != target.FullName)
                {
                    download.Delete();
                }
            }
        }

        /// <summary>
        /// The operating system's screen saver: the X server's
        /// </summary>
        public static class ScreenSaver
        {
            [System.Runtime.InteropServices.DllImport("libX11.so.6")]
            private static extern IntPtr XOpenDisplay(IntPtr name);

            [System.Runtime.InteropServices.DllImport("libX11.so.6")]
            private static extern int XSetScreenSaver(IntPtr display, int timeout, int interval, int preferBlanking, int allowExposures);

            [System.Runtime.InteropServices.DllImport("libX11.so.6")]
            private static extern int XCloseDisplay(IntPtr display);

            public static void SetScreenSaverTimeout(int seconds)
            {
                IntPtr display = XOpenDisplay(IntPtr.Zero);
                // DefaultBlanking, DefaultExposures
                XSetScreenSaver(display, seconds, 0, 2, 2);
                XCloseDisplay(display);
                log.Debug("Screen saver timeout " + seconds + " s");
            }
        }
    }
}
