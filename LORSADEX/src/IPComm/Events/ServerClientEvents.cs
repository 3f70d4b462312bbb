/*
 * Declares the delegate types behind the communication events; each takes a sender and its own
 * argument class, and IServer and the related interfaces expose events of these types.
 */
namespace LORSADEX.IPComm.Events
{
    public delegate void RegisteredClient(object sender, RegisteredClientEventArgs args);
    public delegate void RegisterClient(object sender, RegisterClientEventArgs args);
    public delegate void Message(object sender, ClientEventArgs args);
    public delegate void Command(object sender, CommandEventArgs args);
    public delegate void RegisterPlayer(object sender, RegisterPlayerEventArgs args);
    public delegate void LogMessage(object sender, ClientLogArgs args);
}
