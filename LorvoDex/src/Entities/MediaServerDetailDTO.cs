/*
 * Describes one media server for serialization, including its players, plugins, data sources and
 * roles, with a last-seen time and a primary flag. Status is kept as a raw integer, and GetStatus
 * turns it into MediaServerStatus. IsBackEndServer is not a data member. It is computed from Type
 * together with the comma-separated Tags string in BaseDetail, and assigning it writes the change
 * back into that string.
 */
using System;
using LorvoDex.Interfaces;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace LorvoDex.Entities {

    [DataContract]
    public class MediaServerDetailDTO {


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

        [DataMember(Order = 6, IsRequired = false)]
        public int Status { get; set; }

        [DataMember(Order = 7, IsRequired = false)]
        public List<PlayerItemDTO> Players { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public string Modules { get; set; }

        [DataMember(Order = 9, IsRequired = false)]
        public DateTime LastSeen { get; set; }

        [DataMember(Order = 10, IsRequired = false)]
        public List<MediaServerPluginDTO> Plugins { get; set; }

        [DataMember(Order = 11, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order = 12, IsRequired = false)]
        public List<DataSourceItemDTO> DataSources { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public List<ServerRoleDTO> Roles { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public bool IsPrimary { get; set; }

        [DataMember(Order = 15, IsRequired = false)]
        public string HostName { get; set; }

        [DataMember(Order = 16, IsRequired = false)]
        public ServerType Type { get; set; }

        /// <summary>
        /// True only when Type is MediaServer and the uppercased Tags string contains BACKEND
        /// anywhere; for example, Tags "web,backend" gives true. A null BaseDetail or null Tags
        /// gives false.
        /// </summary>
        public bool IsBackEndServer {
            get {
                return ((this.Type == ServerType.MediaServer) && (this.BaseDetail != null && this.BaseDetail.Tags != null && this.BaseDetail.Tags.ToUpper().Contains("BACKEND")));
            }
            set {
                // With no BaseDetail the assignment is ignored. The setter doesn't change Type, so
                // on a server of another type, setting true still leaves the getter false.
                // Example: Tags "a, Backend ,b" set to true becomes "a,b,BACKEND", and set to
                // false becomes "a,b".
                if (this.BaseDetail != null) {
                    // Only the back-end marker is added or removed; the other comma-separated tags stay
                    List<string> tags = (this.BaseDetail.Tags ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Where(a => a.Trim().ToUpper() != "BACKEND").ToList();
                    if (value) {
                        tags.Add("BACKEND");
                    }
                    this.BaseDetail.Tags = string.Join(",", tags);
                }
            }
        }


        public MediaServerDetailDTO() {
        }

        /// <summary>
        /// Returns Unknown for any integer that is not a defined MediaServerStatus value, so
        /// callers never get an undefined enum value.
        /// </summary>
        public MediaServerStatus GetStatus() {
            if (!Enum.IsDefined(typeof(MediaServerStatus), Status))
                return MediaServerStatus.Unknown;

            return (MediaServerStatus)this.Status;
        }

    }

}
