/*
 * Describes a statistics widget by ID, name, frequency and data source, with the last three kept
 * as plain strings.
 */
using System.Runtime.Serialization;


namespace LorvoDex.Entities
{
    [DataContract]
    public class StatisticWidgetItemDTO 
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Plain text. Nothing here parses or checks its format.
        /// </summary>
        [DataMember(Order = 3, IsRequired = true)]
        public string Frequency { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public string Datasource { get; set; }
     
        public StatisticWidgetItemDTO()
        {
            
        }

        public StatisticWidgetItemDTO(int id)
        {
            ID = id;
        }

        /// <summary>
        /// Assigns all four members. The parameter frequnecy fills Frequency.
        /// </summary>
        public StatisticWidgetItemDTO(int id, string name, string frequnecy, string datasource)
        {
            ID = id;
            Name = name;
            Datasource = datasource;
            Frequency = frequnecy;
        }
    }
}
