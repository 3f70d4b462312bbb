/*
 * Returns the outcome of a child media upload as a single ResultDTO in the message body.
 */
using System.ServiceModel;
using LorvoDex.Entities;

namespace LorvoDex.Messages
{
    [MessageContract]
    public class UploadChildMediaItemResponseMessage
    {
        [MessageBodyMember]
        public ResultDTO Result;

        public UploadChildMediaItemResponseMessage()
        {
        }

        public UploadChildMediaItemResponseMessage(ResultDTO result)
        {
            this.Result = result;
        }
    }
}
