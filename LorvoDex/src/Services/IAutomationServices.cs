/*
 * WCF contract for maintenance operations. Each of the five calls takes a user token and returns
 * void, but none is marked IsOneWay, so callers still wait for a reply and failures come back as
 * faults.
 */
using System.Net.Mail;
using System.ServiceModel;

namespace LorvoDex.Services
{
    [ServiceContract()]
    public interface IAutomationServices
    {
        [OperationContract]
        void FindAndDeleteOldBookings(string userToken);
        
        [OperationContract]
        void RunCleanup(string userToken);

        [OperationContract]
        void RunLicenseCheck(string userToken);
        
        [OperationContract]
        void ServerMonitor(string userToken);
        
        [OperationContract]
        void CreateBackup(string userToken);
    }
}
