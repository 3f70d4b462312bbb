/*
 * Reports each played media item to the server's statistic endpoint. It does so only when a Google
 * Analytics user ID is configured and the item has a media identifier. TrackMedia builds a query
 * string from the item and the player settings, then sends a GET to the configured server's
 * trackMedia path on a thread-pool thread. The caller never waits for the request, and any failure
 * is only logged.
 */
using Player.src.Configuration;
using Player.src.Definitions;
using Player.src.Definitions.Model;
using LorvoDex.Entities;
using LORSADEX.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using System.Web;
using System.Xml.Serialization;

namespace Player.src.Core.Statistic
{
    public class StatisticManager {
        private PlayerConfiguration configuration;
        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(StatisticManager));

        public StatisticManager(PlayerConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Returns at once in every case. The request is built on the calling thread but sent
        /// later, so the outcome never reaches the caller.
        /// </summary>
        internal void TrackMedia(PlayItem nextItem)
        {
            if (string.IsNullOrEmpty(configuration.PlayerSettings.StatisticGoogleAnalyticsUserID))
            {
                return;
            }
            if (string.IsNullOrEmpty(nextItem.Remote.Entry.MediaIdentifier))
            {
                return;
            }

            // Values are URL-encoded but keys are not. The seed "?" plus the "{0}&" format yields
            // a query like "?&mediaIdentifier=a&mediaName=b...". Prefixing MediaType2 with an
            // empty string turns a null into an empty value.
            var url = new Dictionary<string, string> { { "mediaIdentifier", nextItem.Remote.Entry.MediaIdentifier }, { "mediaName", nextItem.Remote.Entry.MediaName }, { "mediaType", "" + nextItem.Remote.Entry.MediaType2 }, { "identifier", configuration.PlayerSettings.Identifier }, { "gaUserId", configuration.PlayerSettings.StatisticGoogleAnalyticsUserID } }.Aggregate("?", (data, next) => string.Format("{0}&{1}={2}", data, next.Key, HttpUtility.UrlEncode(next.Value))).TrimEnd('&');
            // The base URL is put together from the protocol, host and port in the server
            // connection settings.
            var request = (HttpWebRequest)WebRequest.Create(configuration.ServerConnectionSection.Protocol + "://" + configuration.ServerConnectionSection.Host + ":" + configuration.ServerConnectionSection.Port + "/statistic/trackMedia" + url);
            request.Method = "GET";
            // Sending on the thread pool keeps playback from waiting on the statistics server.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // disposed, or the connection stays taken and later calls wait for it
                    using (var httpResponse = (HttpWebResponse)request.GetResponse())
                    if (httpResponse.StatusCode != HttpStatusCode.OK)
                    {
                        log.Warn("Valvavel Server Statistic call did not return OK 200");
                        // Turning a non-200 status into an exception sends it through the same
                        // catch as network errors, so the status is logged a second time with the
                        // exception.
                        throw new HttpException((int)httpResponse.StatusCode, "Valvavel Server Statistic tracking did not return OK 200");
                    }
                }
                catch (Exception exception)
                {
                    log.Warn("Failed to track with Valvavel Server Statistic, got error: " + exception);
                }
            }, null);
        }
    }
}
