/*
 * Holds storage capacity, free space and a serial number, with a ToString that renders them as a
 * multi-line text block.
 */
using System;
using System.Runtime.Serialization;


namespace LorvoDex.Entities
{
    [DataContract]
    public class SystemPropertiesDTO 
    {
        [DataMember(Order = 1, IsRequired = false)]
        public long TotalCapacity { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public long TotalFreeSpace { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Sets both sizes to 0. SerialNumber stays null.
        /// </summary>
        public SystemPropertiesDTO()
        {
            TotalCapacity = 0;
            TotalFreeSpace = 0;
        }

        /// <summary>
        /// Builds a header line and then one "- Name: value" line per member, each ending in
        /// Environment.NewLine. A null SerialNumber is concatenated as empty text, so the method
        /// does not throw.
        /// </summary>
        public override string ToString()
        {
            string resultText = "SystemPropertiesDTO " + Environment.NewLine;
            resultText += "- TotalCapacity: " + TotalCapacity + Environment.NewLine;
            resultText += "- TotalFreeSpace: " + TotalFreeSpace + Environment.NewLine;
            resultText += "- SerialNumber: " + SerialNumber + Environment.NewLine;

            return resultText;
        }
    }
}
