/*
 * WCF contract for listing triggers and switching them on or off by id or by name. WebGet lets
 * each operation also be called by HTTP GET, with its arguments in the query string.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using LORSADEX.Definitions;

namespace LORSADEX.Contracts
{
    [ServiceContract]
    public interface ITriggerServices
    {
        [OperationContract]
        [WebGet]
        bool SetTriggerStatusById(int id, bool isTriggered);

        [OperationContract]
        [WebGet]
        bool SetTriggerStatus(string name, bool isTriggered);

        [OperationContract]
        [WebGet]
        List<Trigger> GetTriggers();
    }

}
