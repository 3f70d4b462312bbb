/*
 * Forwards each ICoreServices operation to one WCF client proxy through UseService, which runs the
 * call and then closes the channel, or aborts it when the call or the close throws. An instance
 * thus serves a single call: afterwards its channel is closed or aborted, so another call on it
 * fails and yields the default. Failures are logged and never reach the caller, who gets
 * default(TReturn): null for strings, lists and DTOs, false for the bool checks. A shared counter
 * numbers instances for log messages.
 */
using log4net;
using LorvoDex;
using LorvoDex.Entities;
using LorvoDex.Services;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace SolriTro.Connection
{
    public class CoreServices : ICoreServices
    {
        /// <summary>
        /// Shared by all instances and never reset; it wraps to 0 after 9999, so log numbers repeat
        /// every 10000 channels.
        /// </summary>
        public static Int64 count = 0;
        ICoreServices contract = null;
        protected ILog log = LogManager.GetLogger(typeof(CoreServices));
        long channelNr = 0;

        public CoreServices(ICoreServices contract)
        {

            // Example: with count at 9999 this instance logs as channel 9999 and the next one gets
            // 0.
            channelNr = count;
            count = (count + 1) % 10000;
            log.Debug("Init CoreServices channel " + channelNr);
            // The proxy must also implement IClientChannel, which UseService casts it to for Close
            // and Abort.
            this.contract = contract;
        }

        public LoginResultDTO Login(string username, string password, LoginMode loginMode)
        {
            return UseService<ICoreServices, LoginResultDTO>(core => core.Login(username, password, loginMode));
        }

        public LoginResultDTO Login(string username, string password, LoginMode loginMode, String ip)
        {
            return UseService<ICoreServices, LoginResultDTO>(core => core.Login(username, password, loginMode, ip));
        }

        public bool IsLoggedIn(string userToken)
        {
            // A failed call returns false, the same result as a user who is not logged in.
            return UseService<ICoreServices, bool>(core => core.IsLoggedIn(userToken));
        }

        public string Logout(string userToken)
        {
            return UseService<ICoreServices, string>(core => core.Logout(userToken));
        }

        public bool IsAdmin(string userToken)
        {
            return UseService<ICoreServices, bool>(core => core.IsAdmin(userToken));
        }

        public bool IsSiteAdmin(string userToken)
        {
            return UseService<ICoreServices, bool>(core => core.IsSiteAdmin(userToken));
        }

        public List<PermissionItemDTO> GetPermissions(string userToken)
        {
            return UseService<ICoreServices, List<PermissionItemDTO>>(core => core.GetPermissions(userToken));
        }

        public string GetServerVersion(string userToken)
        {
            return UseService<ICoreServices, string>(core => core.GetServerVersion(userToken));
        }

        public string GetDatabaseVersion(string userToken)
        {
            return UseService<ICoreServices, string>(core => core.GetDatabaseVersion(userToken));
        }

        public List<PlayerTypeDTO> GetAllPlayerTypes(string userToken)
        {
            return UseService<ICoreServices, List<PlayerTypeDTO>>(core => core.GetAllPlayerTypes(userToken));
        }

        public List<PlayerTypeDTO> GetPlayerTypes(string userToken, string module)
        {
            return UseService<ICoreServices, List<PlayerTypeDTO>>(core => core.GetPlayerTypes(userToken, module));
        }

        public List<ScreenTypeDTO> GetScreenTypes(string userToken)
        {
            return UseService<ICoreServices, List<ScreenTypeDTO>>(core => core.GetScreenTypes(userToken));
        }

        public List<ScreenTypeDTO> GetScreenTypesByPlayerType(string userToken, PlayerTypeDTO playerType)
        {
            return UseService<ICoreServices, List<ScreenTypeDTO>>(core => core.GetScreenTypesByPlayerType(userToken, playerType));
        }

        public List<PlayerTypeDTO> GetPlayerTypesByScreenType(string userToken, ScreenTypeDTO screenType)
        {
            return UseService<ICoreServices, List<PlayerTypeDTO>>(core => core.GetPlayerTypesByScreenType(userToken, screenType));
        }

        public BaseSettings GetServerSettings(string userToken)
        {
            return UseService<ICoreServices, BaseSettings>(core => core.GetServerSettings(userToken));
        }

        public BaseSettings GetUserSettings(string userToken)
        {
            return UseService<ICoreServices, BaseSettings>(core => core.GetUserSettings(userToken));
        }

        public string GetSiteThemeName(string userToken, int siteId)
        {
            return UseService<ICoreServices, string>(core => core.GetSiteThemeName(userToken, siteId));
        }

        private TReturn UseService<TChannel, TReturn>(Func<ICoreServices, TReturn> code)
        {
            // fault stays true until Close returns, so an exception from the call or from Close
            // leaves it set and the finally block aborts the channel.
            bool fault = true;
            try
            {
                // The delegate receives the stored proxy; no new channel is created per call.
                TReturn result = code(contract);
                (contract as IClientChannel).Close();
                fault = false;
                return result;
            }
            catch (Exception e) {
                // The exception is logged and swallowed; control passes through finally and
                // reaches the default return below.
                log.Warn("Error", e);
            }
            finally
            {
                // Abort tears the channel down at once without the close handshake that Close
                // needs.
                if (fault)
                {
                    log.Warn("Failed to close CoreServices channel " + channelNr + ". Abort connection.");
                    (contract as IClientChannel).Abort();
                }
            }
            // Reached only after an exception: default(TReturn) is null for reference results and
            // false for bool.
            return default(TReturn);
        }

        public ResultDTO SendResetPasswordEmail(string email)
        {
            return UseService<ICoreServices, ResultDTO>(core => core.SendResetPasswordEmail(email));
        }

        public bool IsRootSiteActive(string userToken)
        {
            return UseService<ICoreServices, bool>(core => core.IsRootSiteActive(userToken));
        }

        public ServerStatusDTO GetServerStatus(string userToken)
        {
            return UseService<ICoreServices, ServerStatusDTO>(core => core.GetServerStatus(userToken));
        }
    }
}
