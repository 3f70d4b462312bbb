namespace LorvoDex.Entities
{
    /// <summary>
    /// Comm back to ValvaVel server from a Media Server
    /// </summary>
    public enum MediaServerEventTypes
    {
        UnknownEvent,
        PlayersChanged,
        MediaServerChanged,
        ServerRestart,
        ServerUpgrade,
        DataSourcesChanged,
        WorkListChanged
    }
}
