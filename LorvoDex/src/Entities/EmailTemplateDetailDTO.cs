/*
 * Carries one email template for data-contract transfer: only ID is required, with an optional
 * name, active flag, language, email type, trigger data, template body and base detail.
 */
using System;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class EmailTemplateDetailDTO : IDetailDTO
    {
        /// <summary>
        /// ID is the only member whose absence makes deserialization fail with a
        /// SerializationException.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = false)]
        public String Name { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public Boolean IsActive { get; set; }
        [DataMember(Order = 4, IsRequired = false)]
        public String Language { get; set; }
        [DataMember(Order = 5, IsRequired = false)]
        public EmailTypes EmailType { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public String TriggerData { get; set; }
        [DataMember(Order = 7, IsRequired = false)]
        public String EmailTemplate { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public BaseDetailDTO BaseDetail { get; set; }


        /// <summary>
        /// The triggerType argument is stored in EmailType, since there is no member of its own for
        /// it, while triggerData goes to TriggerData.
        /// </summary>
        public EmailTemplateDetailDTO(int id, string name, bool isActive, string language, EmailTypes triggerType, string triggerData,
            string emailTemplate, BaseDetailDTO baseDetail)
        {
            ID = id;
            Name = name;
            IsActive = isActive;
            Language = language;
            EmailType = triggerType;
            TriggerData = triggerData;
            EmailTemplate = emailTemplate;
            BaseDetail = baseDetail;
        }
        public EmailTemplateDetailDTO()
        {
        }

    }
}
