/*
 * Declares the WCF operations a client can call on the guardian service. They cover registering
 * and unregistering a player, restarting the player, restarting or shutting down the computer,
 * keep-alives, upgrades, elevated runs, fetching watch-guard events and hiding the blank screen.
 */
using System.ServiceModel;
using GuardianService.Contract.Entities;
using System.IO;
using GuardianService.Contract.Entities.Events;
using System.Collections.Generic;


namespace GuardianService.Contract
{
    [ServiceContract]
    public interface IPlayerGuardianServices
    {
        /// <summary>
        /// WCF operation names must be unique. This overload is therefore exposed as
        /// RegisterPlayerWithSettings, and the two-argument form keeps the plain name.
        /// </summary>
        [OperationContract(Name = "RegisterPlayerWithSettings")]
        void RegisterPlayer(string username, bool screensaver, string settings);

        [OperationContract]
        void RegisterPlayer(string username, bool screensaver);

        [OperationContract]
        void UnRegisterPlayer();

        [OperationContract]
        void RestartPlayer();

        [OperationContract]
        void RestartComputer();

        [OperationContract]
        void ShutdownComputer();

        [OperationContract]
        void KeepAlive();

        [OperationContract]
        void UpgradePlayer(FileInfo newVersionMsi);

        [OperationContract]
        void RunElevated(string fileName, string argument);

        [OperationContract]
        List<WatchGuardEventDTO> GetWatchGuardEvents(string identifier);

        [OperationContract]
        void HideBlankScreen();
    }
}
