/*
 * Requests a download: the user token travels in a message header, and the identifier of the item
 * to fetch travels in the body.
 */
using System.ServiceModel;

namespace LorvoDex.Messages
{
    [MessageContract]
    public class DownloadStreamMessage
    {
        [MessageHeader]
        public string userToken;

        [MessageBodyMember]
        public string identifier;
      
        public DownloadStreamMessage()
        {
            
        }

        public DownloadStreamMessage(string userToken, string identifier)
        {
            this.userToken = userToken;
            this.identifier = identifier;
        }
    }
}
