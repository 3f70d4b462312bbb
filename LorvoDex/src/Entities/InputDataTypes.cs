using System.ServiceModel;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Input data from external sources (like the media server) 
    /// </summary>
    public enum InputDataTypes
    {
        MediaLibraryFolder,
        Rss,
        Output,
        Internal
    }
}
