/*
 * Records the decision for one imported item: its Identifier, the ID of the item it is matched to,
 * and the chosen ImportChoices value. MatchId is an Int32, so an unset match reads as 0 rather
 * than null.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities.Import
{
    [DataContract]
    public class ImportMatchDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public String Identifier { get; set; }
        [DataMember(Order = 2, IsRequired = false)]
        public Int32 MatchId { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public ImportChoices ImportChoice { get; set; }

        public ImportMatchDTO() { }

        public ImportMatchDTO(String Identifier, Int32 MatchId, ImportChoices ImportChoice)
        {
            this.Identifier = Identifier;
            this.MatchId = MatchId;
            this.ImportChoice = ImportChoice;
        }
    }
}
