/*
 * Holds one policy definition for data-contract transfer: a required ID and name, plus an optional
 * description, script text, settings text and base detail.
 */
using System;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class PolicyDetailDTO : IDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public String Name { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public String Description { get; set; }
        /// <summary>
        /// Order goes from 3 to 6; ascending order is all that matters, so the gap changes nothing
        /// on the wire.
        /// </summary>
        [DataMember(Order = 6, IsRequired = false)]
        public String PolicyScript { get; set; }
        [DataMember(Order = 7, IsRequired = false)]
        public String PolicySettings { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }


        /// <summary>
        /// Copies all six arguments unchecked; the parameters differ in case from the properties,
        /// so no this. is needed.
        /// </summary>
        public PolicyDetailDTO(int id, string name, string description, string policyScript, string policySettings, BaseDetailDTO baseDetail)
        {
            ID = id;
            Name = name;
            Description = description;
            PolicyScript = policyScript;
            PolicySettings = policySettings;
            BaseDetail = baseDetail;
        }

        public PolicyDetailDTO()
        {
        }
    }
}
