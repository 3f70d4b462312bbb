using System.Collections.Generic;
using System.ServiceModel;

using LorvoDex.Entities;

namespace LorvoDex.Services
{
    [ServiceContract()]
    public interface IPlayerServices
    {
        /// <summary>
        /// Registers a player or creates a new one if it doesnt exist.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="player">The player.</param>
        /// <returns></returns>
        [OperationContract]
        PlayerDTO RegisterPlayer(string userToken, RegisterPlayerDTO player);

        /// <summary>
        /// Updates the player or creates a new one if it doesnt exist
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="player">The player.</param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO SavePlayer(string userToken, PlayerDTO player);

        /// <summary>
        /// Gets the player specific playlist
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns></returns>
        [OperationContract]
        PlaylistDTO GetPlaylist(string userToken, string identifier);

        /// <summary>
        /// Gets the segmented playlist.
        /// Note that if the player doesn't exist an empty result can be returned.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <returns></returns>
        [OperationContract]
        List<PlaylistSegmentDTO> GetSegmentedPlaylist(string userToken, string identifier, System.DateTime startTime, System.DateTime endTime);

        /// <summary>
        /// Gets the player by its identifier
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns></returns>
        [OperationContract]
        PlayerDTO GetPlayer(string userToken, string identifier);

        /// <summary>
        /// Gets the data source with all mapped items.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns></returns>
        [OperationContract]
        DataSourceDTO GetDataSource(string userToken, string identifier);

        /// <summary>
        /// Sets the enumerated status of the player
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="newStatus">The new status.</param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO SetPlayerStatus(string userToken, string identifier, int newStatus);

        /// <summary>
        /// Gets the player events.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns>List&lt;PlayerEventDTO&gt;.</returns>
        [OperationContract]
        List<PlayerEventDTO> GetPlayerEvents(string userToken, string identifier);

        /// <summary>
        /// Get a player version.
        /// </summary>
        /// <returns>Returns a <see cref="PlayerVersionDTO"/> that contains the version and the download link</returns>
        [OperationContract]
        PlayerVersionDTO GetLatestPlayerVersion(string userToken);

        [OperationContract(Name="GetLatestPlayerVersioForModel")]
        PlayerVersionDTO GetLatestPlayerVersion(string userToken, string model);

        /// <summary>
        /// Saves a screenshot from the player
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        ResultDTO SaveScreenshot(string userToken, ScreenshotDTO screenshotDTO);

        /// <summary>
        /// Gets the player triggers.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="identifier">The identifier.</param>
        [OperationContract]
        List<TriggerItemDTO> GetPlayerTriggers(string userToken, string identifier);
    
        /// <summary>
        /// Updates the last seen of a player.
        /// Is used by the WWW server to mark the last time a player actually contacted it
        /// as apposed to a simple Save player where lastSeen is not updated at all.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="identifier">The identifier.</param>
        [OperationContract]
        ResultDTO UpdatePlayerLastSeen(string userToken, string identifier);

        /// <summary>
        /// Changes the identifier (mac address).
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="oldIdentifier">The old identifier.</param>
        /// <param name="newIdentifier">The new identifier.</param>
        [OperationContract]
        ResultDTO ChangePlayerIdentifier(string userToken, string oldIdentifier, string newIdentifier);

        /// <summary>
        /// Stores the screen statistics report.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="time">The time.</param>
        /// <param name="report">The report.</param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO StoreStatisticReport(string userToken, System.DateTime time, List<StatisticReportDTO> report);
    }
}
