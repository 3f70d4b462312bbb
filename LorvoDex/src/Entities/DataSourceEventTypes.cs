using System.ServiceModel;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Data sources comes from class that implements input I/F
    /// </summary>
    public enum DataSourceEventTypes
    {
        UnknownEvent
    }
}
