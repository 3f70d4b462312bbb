namespace LorvoDex.Entities
{
    /// <summary>
    /// Folders can give restricted permissions on objects within them.
    /// </summary>
    public enum FolderPermissionTypes
    {
        None = 0,
        Read = 1,
        Write = 2,
        Modify = 4
    }
}
