/*
 * A lighter list form of an automation for data-contract transfer, where only ID is required on
 * read and the name, criteria, policy, active flag and base item are optional. The three
 * constructors build an empty item, an ID-only reference or a fully populated one.
 */
using System;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class AutomationItemDTO : IItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = false)]
        public String Name { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public CriteriaItemDTO Criteria { get; set; }
        [DataMember(Order = 4, IsRequired = false)]
        public PolicyItemDTO Policy { get; set; }
        [DataMember(Order = 5, IsRequired = false)]
        public Boolean IsActive { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public AutomationItemDTO()
        {
        }

        /// <summary>
        /// Sets only ID, which is enough for the one required member; everything else stays null or
        /// false.
        /// </summary>
        public AutomationItemDTO(int id)
        {
            ID = id;
        }

        public AutomationItemDTO(int id, string name, CriteriaItemDTO criteria, PolicyItemDTO policy, bool isActive, BaseItemDTO baseItem)
        {
            ID = id;
            Name = name;
            Criteria = criteria;
            Policy = policy;
            IsActive = isActive;
            BaseItem = baseItem;
        }
    }
}
