/*
 * Holds one criteria definition for data-contract transfer: a required ID and name, plus an
 * optional description, tree-view item type, script text, settings text and base detail. The
 * script and settings travel as plain strings, and nothing here parses or checks them.
 */
using System;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class CriteriaDetailDTO : IDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public String Name { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public String Description { get; set; }
        /// <summary>
        /// Order goes from 3 to 5; gaps change nothing, since only ascending order matters.
        /// </summary>
        [DataMember(Order = 5, IsRequired = false)]
        public TreeViewItemTypes ItemType { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public String CriteriaScript { get; set; }
        [DataMember(Order = 7, IsRequired = false)]
        public String CriteriaSettings { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }

        
        /// <summary>
        /// Assigns the seven arguments one-to-one with no checks, so nulls pass through, even for
        /// Name.
        /// </summary>
        public CriteriaDetailDTO(int id, string name, string description, TreeViewItemTypes itemType, string criteriaScript, string criteriaSettings, BaseDetailDTO baseDetail)
        {
            ID = id;
            Name = name;
            Description = description;
            ItemType = itemType;
            CriteriaScript = criteriaScript;
            CriteriaSettings = criteriaSettings;
            BaseDetail = baseDetail;
        }

        public CriteriaDetailDTO()
        {
        }
    }
}
