/*
 * Uploads a child media item under a parent. The token, the child's description, the parent id and
 * a replace-original flag go in headers, and the content is the body stream. Unlike the other
 * upload messages, its fields are capitalised, and the constructor takes the stream before the
 * flag.
 */
using System.ServiceModel;
using LorvoDex.Entities;

namespace LorvoDex.Messages
{
    [MessageContract]
    public class UploadChildMediaItemStreamMessage
    {
        [MessageHeader]
        public string UserToken;

        [MessageHeader]
        public MediaItemDTO ChildMediaItem;

        [MessageHeader]
        public int ParentMediaItemId;

        [MessageHeader]
        public bool ReplaceOriginal;

        [MessageBodyMember]
        public System.IO.Stream Stream;

        public UploadChildMediaItemStreamMessage()
        {

        }

        public UploadChildMediaItemStreamMessage(string userToken, MediaItemDTO childMediaItem, int parentMediaItemId, System.IO.Stream stream, bool replaceOriginal)
        {
            this.UserToken = userToken;
            this.ChildMediaItem = childMediaItem;
            this.ParentMediaItemId = parentMediaItemId;            
            this.Stream = stream;
            this.ReplaceOriginal = replaceOriginal;
        }
    }
}
