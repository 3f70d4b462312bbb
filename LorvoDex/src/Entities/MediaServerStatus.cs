namespace LorvoDex.Entities
{
    /// <summary>
    /// Status of a Media Server (Player)
    /// </summary>
    public enum MediaServerStatus
    {
        Unknown,
        Registered,
        Upgrading,
        Restarting,
        AddedNewPlayer
    }
}
