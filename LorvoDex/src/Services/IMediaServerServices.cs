using System.Collections.Generic;
using System.ServiceModel;
using LorvoDex.Entities;

namespace LorvoDex.Services
{
    [ServiceContract]
    public interface IMediaServerServices
    {
        /// <summary>
        /// Registers a media server or creates a new one if it doesnt exist
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="mediaServer"><see cref="RegisterMediaServerDTO"/> server to register</param>
        /// <returns></returns>
        [OperationContract]
        MediaServerDTO RegisterMediaServer(string userToken, RegisterMediaServerDTO mediaServer);

        /// <summary>
        /// Updates the media server or creates a new one if it doesnt exist
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="mediaServer"><see cref="MediaServerDTO"/> server to save</param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO SaveMediaServer(string userToken, MediaServerDTO mediaServer);

        /// <summary>
        /// Gets media server by MAC address
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <returns><see cref="MediaServerDTO"/> the media server</returns>
        [OperationContract]
        MediaServerDTO GetMediaServer(string userToken, string identifier);

        /// <summary>
        /// Set the enumerted status for the media server
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <param name="newStatus"></param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO SetMediaServerStatus(string userToken, string identifier, int newStatus);

        /// <summary>
        /// Get a service version.
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="type"></param>        
        /// <returns>Returns a <see cref="ServiceVersionDTO"/> that contains the versionni and the download link</returns>
        [OperationContract]
        ServiceVersionDTO GetLatestServiceVersion(string userToken, ServerType type);

        /// <summary>
        /// Get server events
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        [OperationContract]
        List<MediaServerEventDTO> GetMediaServerEvents(string userToken, string identifier);

        /// <summary>
        /// Gets all players registered to media server
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        [OperationContract]
        List<PlayerDTO> GetMediaServerPlayers(string userToken, string identifier);

        /// <summary>
        /// Gets all player Ids of players registered to media server
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        [OperationContract]
        List<string> GetMediaServerPlayerIdentifiers(string userToken, string identifier);

        /// <summary>
        /// Gets player events for players on the media server
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        [OperationContract]
        List<PlayerEventDTO> GetMediaServerPlayerEvents(string userToken, string identifier);

        /// <summary>
        /// Gets player events for specified players on the media server
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <param name="activePlayerIds"></param>
        /// <returns></returns>
        [OperationContract]
        List<PlayerEventDTO> GetMediaServerPlayerEventsFilterId(string userToken, string identifier,
                                                                List<int> activePlayerIds);

        /// <summary>
        /// Gets the data sources the media server should update
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        [OperationContract]
        List<DataSourceDTO> GetMediaServerDataSources(string userToken, string identifier);
        
        /// <summary>
        /// Upgrades a given media server to be a primary  
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO PromoteToPrimary(string userToken, string identifier);

        [OperationContract]
        ServerTaskDTO RequestWork(string userToken, string identifier, ServerTaskTypes taskType, string filter);

        [OperationContract(Name = "RequestWorkWeight")]
        ServerTaskDTO RequestWork(string userToken, string identifier, ServerTaskTypes taskType, string filter, int maxWeight);

        [OperationContract]
        ServerTaskDTO GetServerTask(string userToken, string identifier, int id);

        /// <summary>
        /// Deletes all child media for a given media item
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <param name="mediaItemId"></param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO ClearChildMedia(string userToken, string identifier, int mediaItemId);

        /// <summary>
        /// Call after a succesful media conversion.
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <param name="MediaItem"></param>
        /// <param name="primary"></param>
        /// <returns></returns>
        [OperationContract(Name = "FinishConversion")]
        ResultDTO FinishMediaConversion(string userToken, string identifier, MediaItemDTO MediaItem, bool primary);

        [OperationContract]
        ResultDTO FinishBookingConversion(string userToken, string identifier, MediaItemDTO MediaItem, int BookingId);

        /// <summary>
        /// Call when the ServerTask has been completed
        /// </summary>
        [OperationContract]
        ResultDTO FinishServerTask(string userToken, string identifier, int id);

        /// <summary>
        /// Fail a running server task
        /// </summary>
        [OperationContract]
        ResultDTO FailServerTask(string userToken, string identifier, int id);

        /// <summary>
        /// Get a list of all server tasks
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        List<ServerTaskDTO> GetAllServerTasks(string userToken);

        /// <summary>
        /// Call to keep a server task running (call only when the task has not timed out)
        /// </summary>
        [OperationContract]
        ResultDTO KeepAliveServerTask(string userToken, string identifier, int id);
    }
}
