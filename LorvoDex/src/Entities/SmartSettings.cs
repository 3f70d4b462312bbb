/*
 * A named setting with value, category and type text plus inherited and locked flags, sent as a
 * data contract; all members except IsLocked are required on read.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class SmartSettings
    {
        public SmartSettings()
        {
            IsInherited = false;
            IsLocked = false;
            // Type defaults to "string" only through this constructor; DataContractSerializer
            // skips constructors, so a deserialized item takes Type from the data.
            Type = "string";
        }

        public SmartSettings(string Name, string Value, string Category, string Type, bool isInherited, bool isLocked)
        {
            this.Name = Name;
            this.Value = Value;
            this.Category = Category;
            this.Type = Type;
            IsInherited = isInherited;
            IsLocked = isLocked;
        }

        [DataMember(Order = 1, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Value { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Category { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public string Type { get; set; }


        [DataMember(Order = 5, IsRequired = true)]
        public bool IsInherited { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public bool IsLocked { get; set; }
    }
}
