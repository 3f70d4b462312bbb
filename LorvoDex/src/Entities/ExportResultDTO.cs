/*
 * Returns an exported file's bytes and name with a success flag, or a name and error code when the
 * export fails. Both short constructors pass through the five-argument one, so every field gets
 * set on one path.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ExportResultDTO
    {
        [DataMember(Order = 1, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int ErrorCode { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public bool Success { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public byte[] FileData { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string FileName { get; set; }

        /// <summary>
        /// Failure form. Success is false, and FileData and FileName are null, so callers must
        /// check Success before reading the bytes.
        /// </summary>
        public ExportResultDTO(string Name, int ErrorCode) 
            : this(false, null, Name, ErrorCode, null)
        {}

        /// <summary>
        /// Success form. Name is set to the empty string and ErrorCode to 0.
        /// </summary>
        public ExportResultDTO(bool success, byte[] FileData, string FileName)
            : this(success, FileData, "", 0, FileName)
        {}

        public ExportResultDTO(bool success, byte[] FileData, string Name, int ErrorCode, string FileName)
        {
            Success = success;
            this.FileData = FileData;
            this.Name = Name;
            this.ErrorCode = ErrorCode;
            this.FileName = FileName;
        }

    }
}
