/*
 * Carries an upload as a message contract. The user token, file name, site id, folder id and
 * booking module go in headers. The file content is the only body member, a stream. Keeping the
 * stream as the sole body member lets the content go as a streamed body while everything else
 * travels as metadata.
 */
using System.ServiceModel;


using LorvoDex.Entities;

using System.IO;

namespace LorvoDex.Messages
{
    [MessageContract]
    public class UploadAsyncStreamMessage
    {
        [MessageHeader]
        public string userToken;

        [MessageHeader]
        public string fileName;

        [MessageHeader]
        public int siteId;

        [MessageHeader]
        public int folderId;

        [MessageHeader]
        public MediaBookingModules mediaBookingModule;

        [MessageBodyMember]
        public System.IO.Stream stream;

        public UploadAsyncStreamMessage()
        {

        }

        public UploadAsyncStreamMessage(string userToken, string fileName, int siteId, int folderId, MediaBookingModules mediaBookingModule, System.IO.Stream stream)
        {
            this.userToken = userToken;
            this.fileName = fileName;
            this.mediaBookingModule = mediaBookingModule;
            this.stream = stream;
            this.siteId = siteId;
            this.folderId = folderId;
        }
    }

}
