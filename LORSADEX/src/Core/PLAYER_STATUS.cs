namespace LORSADEX.Core
{
    /// <summary>
    /// States the coordinator reports through its Status property, from offline, login and
    /// registration through running to maintenance actions and waiting.
    /// </summary>
    public enum PLAYER_STATUS
    {
        OFFLINE,
        LOGIN,
        REGISTER,
        RUN,
        UPDATE,
        NEW_PLAYLIST,
        DOWNLOAD,
        START_UPGRADE,
        RESTART,
        RESTART_COMPUTER,
        CREATE_SNAPSHOT,
        SHUTDOWN_COMPUTER,
        TRIGGER,
        WAIT
    }
}
