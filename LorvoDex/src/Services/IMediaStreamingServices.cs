/*
 * WCF REST contract that serves a cross-domain policy file and media files as streams.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IO;

namespace LorvoDex.Services
{
    [ServiceContract()]
    public interface IMediaStreamingServices
    {
        [OperationContract]
        [WebGet(UriTemplate = "/crossdomain.xml")]
        Stream GetPolicy();

        /// <summary>
        /// The {*filename} wildcard and Method "*" match any remaining path and any HTTP verb; the
        /// literal crossdomain template takes precedence for its path.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "*", UriTemplate = "{*filename}")]
        Stream GetMedia(string filename);
    }    
}
