/*
 * Detail record of a registered synchronizer: identity, network address, version, active flag,
 * last-seen time and a status code kept as an int. GetStatus reads the status code back as a
 * SynchronizerStatus.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class SynchronizerDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string Identifier { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string IPAddress { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string Version { get; set; }

        /// <summary>
        /// Raw SynchronizerStatus value. It is 0 unless set, so read it through GetStatus.
        /// </summary>
        [DataMember(Order = 6, IsRequired = false)]
        public int Status { get; set; }
    
        /// <summary>
        /// DateTime.MinValue until set.
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public DateTime LastSeen { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public bool Active { get; set; }


        public SynchronizerDetailDTO()
        {
        }

        public SynchronizerStatus GetStatus()
        {
            // Values with no declared SynchronizerStatus member come back as Unknown instead of an
            // undeclared enum value.
            if (Enum.IsDefined(typeof(SynchronizerStatus), this.Status))
            {
                return (SynchronizerStatus)this.Status;
            }
            return SynchronizerStatus.Unknown;
        }
    }
}
