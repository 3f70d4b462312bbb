/*
 * Uploads a file with the user token, file name and booking module in headers and the content as
 * the body stream. It has the same shape as the async upload message, except that it has no site
 * id or folder id.
 */
using System.ServiceModel;
using LorvoDex.Entities;

namespace LorvoDex.Messages
{
    [MessageContract()]
    public class UploadStreamMessage
    {
        [MessageHeader]
        public string userToken;

        [MessageHeader]
        public string fileName;

        [MessageHeader]
        public MediaBookingModules mediaBookingModule;

        [MessageBodyMember]
        public System.IO.Stream stream;

        public UploadStreamMessage()
        {

        }

        public UploadStreamMessage(string userToken, string fileName, MediaBookingModules mediaBookingModule, System.IO.Stream stream)
        {
            this.userToken = userToken;
            this.fileName = fileName;
            this.mediaBookingModule = mediaBookingModule;
            this.stream = stream;
        }
    }
}
