/*
 * Receives statistic reports as a JSON POST to the relative path report. The wrapped body holds
 * members named time and report, which bind to the two parameters.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using LorvoDex.Entities;
using System.ServiceModel.Web;

namespace LorvoDex.Services
{
    [ServiceContract]
    public interface IStatisticServices
    {
        #region Report
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "report",ResponseFormat = WebMessageFormat.Json,RequestFormat = WebMessageFormat.Json,BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void Report(DateTime time, List<StatisticReportDTO> report);

        #endregion
    }
}
