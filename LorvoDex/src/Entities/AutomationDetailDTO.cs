/*
 * Carries one automation's full record as a data contract: an ID and Name that must be present
 * when read, plus an optional description, active flag, linked criteria and policy items, and
 * shared base detail. The parameterless constructor leaves every member at its default.
 */
using System;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class AutomationDetailDTO : IDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public String Name { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public String Description { get; set; }
        [DataMember(Order = 4, IsRequired = false)]
        public Boolean IsActive { get; set; }
        [DataMember(Order = 5, IsRequired = false)]
        public CriteriaItemDTO Criteria { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public PolicyItemDTO Policy { get; set; }
        /// <summary>
        /// Order jumps from 6 to 8; only relative order counts, so BaseDetail is still written
        /// last.
        /// </summary>
        [DataMember(Order = 8, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        public AutomationDetailDTO(int id, string name, string description, bool isActive, CriteriaItemDTO criteria, PolicyItemDTO policy, BaseDetailDTO baseDetail)
        {
            ID = id;
            Name = name;
            Description = description;
            IsActive = isActive;
            Criteria = criteria;
            Policy = policy;
            BaseDetail = baseDetail;
        }

        public AutomationDetailDTO()
        {
        }
    }
}
