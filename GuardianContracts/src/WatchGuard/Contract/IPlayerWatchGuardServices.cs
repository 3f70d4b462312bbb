/*
 * Declares the WCF operations WatchGuard exposes: starting and stopping the player, showing or
 * hiding a blank screen, and stopping WatchGuard itself.
 */
using System.ServiceModel;


namespace WatchGuard.Contract
{
    [ServiceContract]
    public interface IPlayerWatchGuardServices
    {
        [OperationContract]
        void StartPlayer();

        [OperationContract]
        void StopPlayer();

        [OperationContract]
        void ShowBlankScreen();

        [OperationContract]
        void HideBlankScreen();

        [OperationContract]
        void StopWatchGuard();
    }
}
