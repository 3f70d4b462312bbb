namespace LorvoDex.Entities
{
    /// <summary>
    /// The different email types that you can send through Forms
    /// </summary>
    public enum EmailTypes
    {
        NewUser,
        ResetPassword,
        PlayerOffline
    }
}
