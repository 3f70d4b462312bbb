/*
 * Answers an upload with the list of resulting media items in the body; the parameterless
 * constructor leaves that list null.
 */
using System.Collections.Generic;
using System.ServiceModel;
using LorvoDex.Entities;

namespace LorvoDex.Messages
{
    [MessageContract]
    public class UploadResponseMessage
    {
        [MessageBodyMember]
        public List<MediaItemDTO> mediaItemDTOs;

        public UploadResponseMessage()
        {
        }

        public UploadResponseMessage(List<MediaItemDTO> mediaItemDTOs)
        {
            this.mediaItemDTOs = mediaItemDTOs;
        }
    }
}
