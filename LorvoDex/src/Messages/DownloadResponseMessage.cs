/*
 * Wraps the downloaded content as the single stream body of a message contract; it sends no
 * headers.
 */
using System.ServiceModel;

namespace LorvoDex.Messages
{
    [MessageContract]
    public class DownloadResponseMessage
    {
        [MessageBodyMember]
        public System.IO.Stream stream;

        public DownloadResponseMessage()
        {
            
        }

        public DownloadResponseMessage(System.IO.Stream stream)
        {
            this.stream = stream;
        }
    }
}
