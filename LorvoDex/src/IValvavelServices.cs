namespace LorvoDex
{
    /// <summary>
    /// The central server's aggregate of its services, handed to a server role; the server implements it.
    /// </summary>
    public interface IValvavelServices { }
}
