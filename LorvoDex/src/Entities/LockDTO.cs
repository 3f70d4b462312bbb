using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Data depicting the result of trying to lock an item.
    /// </summary>
    [DataContract]
    public class LockDTO
    {
        [DataMember(IsRequired=true, Order=1)]
        public bool Success { get; set; }
        [DataMember(IsRequired=true, Order=2)]
        public string UserName { get; set; }

        public LockDTO(bool success, string userName)
        {
            Success = success;
            UserName = userName;
        }
    }
}
