/*
 * WCF contract that exchanges message contracts instead of plain parameters. Plain, async and
 * child-media uploads each take their own stream message and return a response message. Downloads
 * take a DownloadStreamMessage and return a DownloadResponseMessage.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

using LorvoDex.Messages;

namespace LorvoDex.Services
{
    [ServiceContract()]
    public interface IFileServices
    {
        [OperationContract]
        UploadResponseMessage AddMediaItem(UploadStreamMessage uploadStreamMessage);

        [OperationContract]
        UploadResponseMessage AddMediaItemAsync(UploadAsyncStreamMessage uploadStreamMessage);

        [OperationContract]
        UploadChildMediaItemResponseMessage AddChildMediaItem(UploadChildMediaItemStreamMessage uploadStreamMessage);

        [OperationContract]
        DownloadResponseMessage DownloadMediaItem(DownloadStreamMessage downloadStreamMessage);
    }    
}
