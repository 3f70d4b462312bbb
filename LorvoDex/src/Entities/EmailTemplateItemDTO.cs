/*
 * Describes an email template in list form. ID is required, while name, active flag, language,
 * trigger type and BaseItem are optional. The full constructor assigns them in the same order as
 * their Order numbers.
 */
using LorvoDex.Interfaces;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class EmailTemplateItemDTO : IItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public bool IsActive { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string Language { get; set; }

        /// <summary>
        /// TriggerType is an EmailTypes enum; when it is omitted from incoming data it stays at the
        /// enum's zero value.
        /// </summary>
        [DataMember(Order = 5, IsRequired = false)]
        public EmailTypes TriggerType { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public BaseItemDTO BaseItem { get; set; }

        public EmailTemplateItemDTO() { }
        public EmailTemplateItemDTO(int id) { ID = id; }
        public EmailTemplateItemDTO(int id, string name, bool isActive, string language, EmailTypes triggerType, BaseItemDTO baseItem) {
            ID = id; Name = name; IsActive = isActive; Language = language; TriggerType = triggerType; BaseItem = baseItem;
        }
    }
}
