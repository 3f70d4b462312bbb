/*
 * Stand-in for the central server (which is not in the project): the service class behind all
 * endpoints (the publisher ones are in PublisherServices.cs). Serves the operations the player
 * calls; any user may log in and gets a token, and every other served call needs a token handed
 * out here. The rest throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using LorvoDex.Entities;
using LorvoDex.Messages;
using LorvoDex.Services;

namespace CentralServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple,
        IncludeExceptionDetailInFaults = true, AddressFilterMode = AddressFilterMode.Any)]
    public partial class CentralServices : ICoreServices, IPlayerServices, IFileServices
    {
        private readonly DataFolder data;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly object gate = new object();

        public CentralServices(DataFolder data)
        {
            this.data = data;
        }

        private T Run<T>(string token, string identifier, Func<T> call, [CallerMemberName] string operation = "")
        {
            lock (gate)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + operation + " " + identifier);
                if (token == null || !tokens.Contains(token))
                {
                    throw new FaultException("Not logged in");
                }
                return call();
            }
        }

        // ICoreServices
        public LoginResultDTO Login(string username, string password, LoginMode loginMode)
        {
            string token = Guid.NewGuid().ToString("N");
            lock (gate)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " Login " + username);
                tokens.Add(token);
            }
            return new LoginResultDTO(true, token, 0, "CentralServer stand-in");
        }

        public LoginResultDTO Login(string username, string password, LoginMode loginMode, string ip) => Login(username, password, loginMode);

        public bool IsLoggedIn(string userToken)
        {
            lock (gate)
            {
                return userToken != null && tokens.Contains(userToken);
            }
        }

        public string Logout(string userToken) => throw new NotSupportedException();
        public bool IsAdmin(string userToken) => throw new NotSupportedException();
        public bool IsSiteAdmin(string userToken) => throw new NotSupportedException();
        public List<PermissionItemDTO> GetPermissions(string userToken) => throw new NotSupportedException();
        public string GetServerVersion(string userToken) => throw new NotSupportedException();
        public ServerStatusDTO GetServerStatus(string userToken) => throw new NotSupportedException();
        public string GetDatabaseVersion(string userToken) => throw new NotSupportedException();
        public List<PlayerTypeDTO> GetAllPlayerTypes(string userToken) => throw new NotSupportedException();
        public List<PlayerTypeDTO> GetPlayerTypes(string userToken, string module) => Run(userToken, module, () => data.Stored<PlayerDetailDTO>().Where(p => p.Type != null && p.Type.Module == module).GroupBy(p => p.Type.TypeCode).Select(g => g.First().Type).ToList());
        public List<ScreenTypeDTO> GetScreenTypes(string userToken) => Run(userToken, "", () => data.Stored<ScreenLayoutDetailDTO>().Where(s => s.ScreenType != null).GroupBy(s => s.ScreenType.TypeCode).Select(g => g.First().ScreenType).ToList());
        public List<ScreenTypeDTO> GetScreenTypesByPlayerType(string userToken, PlayerTypeDTO playerType) => throw new NotSupportedException();
        public List<PlayerTypeDTO> GetPlayerTypesByScreenType(string userToken, ScreenTypeDTO screenType) => throw new NotSupportedException();
        public BaseSettings GetServerSettings(string userToken) => Run(userToken, "", () => data.Settings());
        public BaseSettings GetUserSettings(string userToken) => throw new NotSupportedException();
        public string GetSiteThemeName(string userToken, int siteId) => throw new NotSupportedException();
        public ResultDTO SendResetPasswordEmail(string email) => throw new NotSupportedException();
        public bool IsRootSiteActive(string userToken) => throw new NotSupportedException();

        // IPlayerServices
        public PlayerDTO RegisterPlayer(string userToken, RegisterPlayerDTO player) => Run(userToken, player?.Identifier, () => data.RegisterPlayer(player));
        public ResultDTO SavePlayer(string userToken, PlayerDTO player) => Run(userToken, player?.Identifier, () => data.SavePlayer(player));
        public PlayerDTO GetPlayer(string userToken, string identifier) => Run(userToken, identifier, () => data.GetPlayer(identifier));
        public List<PlaylistSegmentDTO> GetSegmentedPlaylist(string userToken, string identifier, DateTime startTime, DateTime endTime)
            => Run(userToken, identifier + " " + startTime + " - " + endTime, () => data.GetSegmentedPlaylist(identifier, startTime, endTime));
        public List<TriggerItemDTO> GetPlayerTriggers(string userToken, string identifier) => Run(userToken, identifier, () => data.GetTriggers(identifier));
        public ResultDTO SetPlayerStatus(string userToken, string identifier, int newStatus)
            => Run(userToken, identifier + " " + (PlayerStatus)newStatus, () => data.SetStatus(identifier, newStatus));
        public List<PlayerEventDTO> GetPlayerEvents(string userToken, string identifier) => Run(userToken, identifier, () => data.GetEvents(identifier));
        public ResultDTO UpdatePlayerLastSeen(string userToken, string identifier) => Run(userToken, identifier, () => data.UpdateLastSeen(identifier));
        public PlayerVersionDTO GetLatestPlayerVersion(string userToken) => Run(userToken, "", () => data.GetLatestVersion());
        public PlayerVersionDTO GetLatestPlayerVersion(string userToken, string model) => Run(userToken, model, () => data.GetLatestVersion());
        public ResultDTO SaveScreenshot(string userToken, ScreenshotDTO screenshotDTO) => Run(userToken, screenshotDTO?.PlayerIdentifier, () => data.SaveScreenshot(screenshotDTO));
        public PlaylistDTO GetPlaylist(string userToken, string identifier) => throw new NotSupportedException();
        public DataSourceDTO GetDataSource(string userToken, string identifier) => throw new NotSupportedException();
        public ResultDTO ChangePlayerIdentifier(string userToken, string oldIdentifier, string newIdentifier) => throw new NotSupportedException();
        public ResultDTO StoreStatisticReport(string userToken, DateTime time, List<StatisticReportDTO> report) => throw new NotSupportedException();

        // IFileServices
        public DownloadResponseMessage DownloadMediaItem(DownloadStreamMessage message)
            => Run(message.userToken, message.identifier, () => new DownloadResponseMessage(data.OpenMedia(message.identifier)));
        public UploadResponseMessage AddMediaItem(UploadStreamMessage message)
            => Run(message.userToken, message.fileName, () => new UploadResponseMessage(new List<MediaItemDTO> { data.AddMedia(message.fileName, message.stream) }));
        public UploadResponseMessage AddMediaItemAsync(UploadAsyncStreamMessage uploadStreamMessage) => throw new NotSupportedException();
        public UploadChildMediaItemResponseMessage AddChildMediaItem(UploadChildMediaItemStreamMessage uploadStreamMessage) => throw new NotSupportedException();
    }
}
