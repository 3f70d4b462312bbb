/*
 * Holds the source and destination media types and file types of one conversion as four plain
 * string properties, without validation.
 */
namespace LORSADEX.Plugins
{
    /// <summary>
    /// Each property reads and writes its own backing field, so all four stay null until they are
    /// set.
    /// </summary>
    public class ConvertInfo : IConvertInfo
    {
        private string sourceType;
        private string destType;
        private string sourceFileType;
        private string destFileType;

        #region IConvertInfo members

        public string SourceMediaType
        {
            get { return sourceType; }
            set { sourceType = value; }
        }

        public string DestinationMediaType
        {
            get { return destType; }
            set { destType = value; }
        }

        public string SourceFileType
        {
            get { return sourceFileType; }
            set { sourceFileType = value; }
        }

        public string DestinationFileType
        {
            get { return destFileType; }
            set { destFileType = value; }
        }

        #endregion
    }
}
