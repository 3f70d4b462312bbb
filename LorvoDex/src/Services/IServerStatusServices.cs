/*
 * Declares server health and maintenance operations. Each takes a user token. They report free
 * memory, free and total disk space, start time and the log as a Stream, count unregistered or
 * unbalanced players, and trigger load balancing or removal of old unregistered players.
 */
using System;
using System.ServiceModel;

using LorvoDex.Entities;
using System.IO;

namespace LorvoDex.Services
{
    [ServiceContract]
    public interface IServerStatusServices
    {
        #region Server Status
        [OperationContract]
        int GetFreeRAM(string userToken);

        [OperationContract]
        int GetFreeDiskSpace(string userToken);

        [OperationContract]
        int GetTotalDiskSpace(string userToken);

        [OperationContract]
        DateTime GetServerStartTime(string userToken);

        [OperationContract]
        Stream GetLog(string userToken);

        [OperationContract]
        int GetOldUnregistredPlayersCount(string userToken);

        [OperationContract]
        int GetUnBalancedPlayersCount(string userToken);

        [OperationContract]
        ResultDTO LoadBalancePlayers(string userToken);

        [OperationContract]
        ResultDTO RemoveOldUnregisteredPlayers(string userToken);
        #endregion
    }
}
