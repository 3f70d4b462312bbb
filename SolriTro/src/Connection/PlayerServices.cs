/*
 * Forwards each player service operation (registration, playlists, status, events, versions,
 * screenshots, triggers, statistics) to a wrapped WCF client channel through one helper,
 * UseService. UseService runs the call, then closes the channel, or aborts it if the call or the
 * close throws. The channel is closed after the first forwarded call, so each instance serves a
 * single call, and the next call needs a new instance with a fresh channel. Instances are numbered
 * only to tell channels apart in the log.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using LorvoDex.Services;
using log4net;
using LorvoDex.Entities;

namespace SolriTro.Connection
{
    public class PlayerServices : IPlayerServices
    {
        /// <summary>
        /// Shared counter for channel labels that wraps at 10000: the instance created when it
        /// holds 9999 is labelled 9999 and the next one 0, so labels repeat over a long run.
        /// </summary>
        public static long count = 0;
        /// <summary>
        /// Must be a WCF client proxy, because UseService casts it to IClientChannel to close or
        /// abort it.
        /// </summary>
        private IPlayerServices contract;
        private long channelNr;

        protected log4net.ILog log = LogManager.GetLogger(typeof(PlayerServices));

        public PlayerServices(IPlayerServices contract)
        {
            channelNr = count;
            count = (count + 1) % 10000;
            log.Debug("Init PlayerServices channel " + channelNr);
            this.contract = contract;
        }

        public PlayerDTO RegisterPlayer(string userToken, RegisterPlayerDTO player)
        {
            // Forwards the arguments unchanged and returns the service's result, as every
            // operation here does; a service fault reaches the caller after the channel has been
            // aborted.
            return UseService<IPlayerServices, PlayerDTO>(p => p.RegisterPlayer(userToken, player));
        }

        public ResultDTO SavePlayer(string userToken, PlayerDTO player)
        {
            return UseService<IPlayerServices, ResultDTO>(p => p.SavePlayer(userToken, player));
        }

        public PlaylistDTO GetPlaylist(string userToken, string identifier)
        {
            return UseService<IPlayerServices, PlaylistDTO>(p => p.GetPlaylist(userToken, identifier));
        }

        public List<PlaylistSegmentDTO> GetSegmentedPlaylist(string userToken, string identifier, DateTime startTime, DateTime endTime)
        {
            return UseService<IPlayerServices, List<PlaylistSegmentDTO>>(p => p.GetSegmentedPlaylist(userToken, identifier, startTime, endTime));
        }

        public PlayerDTO GetPlayer(string userToken, string identifier)
        {
            return UseService<IPlayerServices, PlayerDTO>(p => p.GetPlayer(userToken, identifier));
        }

        public ResultDTO SetPlayerStatus(string userToken, string identifier, int newStatus)
        {
            return UseService<IPlayerServices, ResultDTO>(p => p.SetPlayerStatus(userToken, identifier, newStatus));
        }

        public List<PlayerEventDTO> GetPlayerEvents(string userToken, string identifier)
        {
            return UseService<IPlayerServices, List<PlayerEventDTO>>(p => p.GetPlayerEvents(userToken, identifier));
        }

        public PlayerVersionDTO GetLatestPlayerVersion(string userToken)
        {
            return UseService<IPlayerServices, PlayerVersionDTO>(p => p.GetLatestPlayerVersion(userToken));
        }

        public PlayerVersionDTO GetLatestPlayerVersion(string userToken, string model)
        {
            return UseService<IPlayerServices, PlayerVersionDTO>(p => p.GetLatestPlayerVersion(userToken, model));
        }

        public ResultDTO SaveScreenshot(string userToken, ScreenshotDTO screenshotDTO)
        {
            return UseService<IPlayerServices, ResultDTO>(p => p.SaveScreenshot(userToken, screenshotDTO));
        }

        public DataSourceDTO GetDataSource(string userToken, string identifier)
        {
            return UseService<IPlayerServices, DataSourceDTO>(p => p.GetDataSource(userToken, identifier));
        }

        /// <summary>
        /// Runs code against the channel and returns its result. The error flag is cleared only
        /// after both the call and Close succeed. If either throws, the finally block aborts the
        /// channel, dropping it without a graceful close, and the exception still reaches the
        /// caller because nothing catches it.
        /// </summary>
        private TReturn UseService<TChannel, TReturn>(Func<IPlayerServices, TReturn> code)
        {
            bool error = true;
            try
            {
                // The result is taken before Close so it outlives the channel shutdown; a throw
                // here skips both Close and the flag reset.
                TReturn returnValue = code(contract);
                ((IClientChannel)contract).Close();
                error = false;
                return returnValue;
            }
            finally
            {
                if (error)
                {
                    log.Warn("Failed to close PlayerServices channel " + channelNr + ". Abort connection.");
                    ((IClientChannel)contract).Abort();
                }
            }
        }





        public List<TriggerItemDTO> GetPlayerTriggers(string userToken, string identifier)
        {
            return UseService<IPlayerServices, List<TriggerItemDTO>>(p => p.GetPlayerTriggers(userToken, identifier));
        }

        public ResultDTO UpdatePlayerLastSeen(string userToken, string identifier)
        {
            return UseService<IPlayerServices, ResultDTO>(p => p.UpdatePlayerLastSeen(userToken, identifier));
        }

        public ResultDTO ChangePlayerIdentifier(string userToken, string oldIdentifier, string newIdentifier)
        {
            return UseService<IPlayerServices, ResultDTO>(p => p.ChangePlayerIdentifier(userToken, oldIdentifier, newIdentifier));
        }

        public ResultDTO StoreStatisticReport(string userToken, DateTime time, List<StatisticReportDTO> report)
        {
            return UseService<IPlayerServices, ResultDTO>(p => p.StoreStatisticReport(userToken, time, report));
        }
    }
}
