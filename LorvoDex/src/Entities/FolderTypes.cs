namespace LorvoDex.Entities
{
    /// <summary>
    /// Folder types (each folder must be of a certain type) 
    /// </summary>
    public enum FolderTypes
    {
        /// <summary>
        /// Standard Folder
        /// </summary>
        Normal,
        /// <summary>
        /// The Root folder. You don't see this folder, just everything under it
        /// </summary>
        Root,
        /// <summary>
        /// A 'Site-Root' (Same as a root folder, but displayed for user with correct permissions)
        /// </summary>
        SiteRoot,
        /// <summary>
        /// Private for a group. Same as normal, will be displayed under a virtual 'Private' folder
        /// </summary>
        Private,
        /// <summary>
        /// A system folder containing the users within it. Same as normal, will be displayed under a virtual 'Users' folder
        /// </summary>
        Users,
        /// <summary>
        /// A 'User' folder which will be the private folder of a particular user. This will not show up in the folder-system anywhere and will not be shown even to an administrator
        /// </summary>
        User,
        /// <summary>
        /// For online data sources (live content)
        /// </summary>
        Datasource,
        Unknown,
        SiteTemp,
        UserPrivate,
    }
}
