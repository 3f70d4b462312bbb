namespace LorvoDex.Services
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using LorvoDex.Entities;
    using LorvoDex.Entities.Summaries;

    /// <summary>
    /// Publisher Admin services interface definition
    /// </summary>
    [ServiceContract]
    public interface IPublisherAdminServices
    {
        /// <summary>
        /// Gets all players.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [WebInvoke(Method = "GET")]
        [OperationContract]
        List<PlayerItemDTO> GetAllPlayers(string userToken);

        /// <summary>
        /// Gets all screens.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [OperationContract]
        List<ScreenItemDTO> GetAllScreens(string userToken);

        /// <summary>
        /// Gets all screens by player type
        /// </summary>
        /// <param name="userToken">the user token</param>
        /// <returns>List of Screens</returns>
        [OperationContract]
        List<ScreenItemDTO> GetScreensByPlayerType(string userToken, PlayerTypeDTO playerType);

        /// <summary>
        /// Gets all screens by screen type
        /// </summary>
        /// <param name="userToken">the user token</param>
        /// <returns>List of Screens</returns>
        [OperationContract]
        List<ScreenItemDTO> GetScreensByScreenType(string userToken, ScreenTypeDTO screenType);

        /// <summary>
        /// Gets the player detail.
        /// </summary>
        /// <param name="playerId">The player id.</param>        
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        PlayerDetailDTO GetPlayerDetail(string userToken, int playerId);

        /// <summary>
        /// Gets the screen detail.
        /// </summary>
        /// <param name="screenId">The screen id.</param>        
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        ScreenDetailDTO GetScreenDetail(string userToken, int screenId);

        /// <summary>
        /// Gets the layer detail.
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="layerId"></param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        LayerDetailDTO GetLayerDetail(string userToken, int layerId);

        /// <summary>
        /// Gets the layer detail by identifier.
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        [OperationContract]
        LayerDetailDTO GetLayerDetailByIdentifier(string userToken, string identifier);        

        /// <summary>
        /// Gets the screen layout by id.
        /// </summary>
        /// <param name="templateId">The id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        ScreenLayoutDetailDTO GetScreenLayoutDetail(string userToken, int templateId);

        /// <summary>
        /// Gets the group detail.
        /// </summary>
        /// <param name="groupId">The id.</param>
        /// <returns></returns>
        [OperationContract]
        GroupDetailDTO GetGroupDetail(string userToken, int groupId);

        /// <summary>
        /// Gets the user profile detail.
        /// </summary>
        /// <param name="userProfileId">The id.</param>
        /// <returns></returns>
        [OperationContract]
        UserProfileDetailDTO GetUserProfileDetail(string userToken, int userProfileId);

        /// <summary>
        /// Gets the player profile detail.
        /// </summary>
        /// <param name="playerProfileId">The id.</param>
        /// <returns></returns>
        [OperationContract]
        PlayerProfileDetailDTO GetPlayerProfileDetail(string userToken, int playerProfileId);

        /// <summary>
        /// Gets the profile detail.
        /// </summary>
        /// <param name="profileId">The id.</param>
        /// <returns></returns>
        [OperationContract]
        BaseProfileDetailDTO GetProfileDetail(string userToken, int profileId);

        /// <summary>
        /// Gets the folder detail.
        /// </summary>
        /// <param name="folderId">The id.</param>
        /// <returns></returns>
        [OperationContract]
        FolderDetailDTO GetFolderDetail(string userToken, int folderId);

        /// <summary>
        /// Gets the user detail.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        [OperationContract]
        UserDetailDTO GetUserDetail(string userToken, int userId);

        /// <summary>
        /// Gets all visible screen layouts.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [WebInvoke(Method = "GET")]
        [OperationContract(Name = "GetAllVisibleScreenLayouts")]
        List<ScreenLayoutItemDTO> GetAllVisibleScreenLayouts(string userToken);

        /// <summary>
        /// Gets all screen layouts.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [WebInvoke(Method = "GET")]
        [OperationContract(Name = "GetAllScreenLayouts")]
        List<ScreenLayoutItemDTO> GetAllScreenLayouts(string userToken);

        /// <summary>
        /// Gets all screen layouts by screen type
        /// </summary>
        /// <param name="userToken">the user token</param>
        /// <returns>List of screen layouts</returns>
        [OperationContract]
        List<ScreenLayoutItemDTO> GetScreenLayoutsByScreenType(string userToken, ScreenTypeDTO screenType);

        /// <summary>
        /// Gets all players by screen type.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [OperationContract]
        List<PlayerItemDTO> GetPlayersByScreenType(string userToken, ScreenTypeDTO screenType);

        /// <summary>
        /// Gets all layers.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        List<LayerItemDTO> GetAllLayers(string userToken);

        /// <summary>
        /// Returns layers by a collection of media item IDs
        /// </summary>
        /// <param name="userToken">User token used for validating against the system</param>
        /// <param name="ids">A list of IDs used for finding items in the system</param>
        /// <returns>A query result of layer item dtos</returns>
        [OperationContract]
        List<LayerItemDTO> GetLayersByMediaItemIds(string userToken, List<int> ids);

        /// <summary>
        /// Gets all screen layout layers.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [OperationContract]
        List<ScreenLayoutLayerDTO> GetAllScreenLayoutLayers(string userToken);

        /// <summary>
        /// Gets all users.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        List<UserDTO> GetAllUsers(string userToken);

        /// <summary>
        /// Gets the User Id by User Token
        /// </summary>
        /// <param name="userToken"></param>
        /// <returns></returns>
        [OperationContract]
        int GetUserId(string userToken);

        /// <summary>
        /// Creates a set of players and screens for player/screen load testing. Players will be name as TestPlayer1, TestPlayer2, ...
        /// and Screens will take the player name and append _Screen
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="count">count of screens/players to add</param>
        /// <param name="templateId">The template to be use for the screen</param>
        /// <param name="structureId">the structure to be used for the screen</param>
        /// <returns></returns>
        [OperationContract]
        string CreateTestPlayersWithScreens(string userToken, int count, int templateId, int structureId);

        /// <summary>
        /// Saves the player detail.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="player">The player detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SavePlayerDetail(string userToken, PlayerDetailDTO player);

        /// <summary>
        /// Deletes the player.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="playerId">The id.</param>
        [OperationContract]
        ResultDTO DeletePlayer(string userToken, int playerId);

        /// <summary>
        /// Deletes a playe and maybe its associated screens.
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="playerId"></param>
        /// <param name="deleteScreens"></param>
        /// <returns></returns>
        [OperationContract(Name = "DeletePlayerAndScreens")]
        ResultDTO DeletePlayer(string userToken, int playerId, bool deleteScreens);

        /// <summary>
        /// Saves the screen.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="screen">The screen detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveScreen(string userToken, ScreenDetailDTO screen);

        /// <summary>
        /// Deletes the screen.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="screenId">The id.</param>
        [OperationContract]
        ResultDTO DeleteScreen(string userToken, int screenId);

        /// <summary>
        /// Saves the screen layout.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="template">The screen layout detail.</param>
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveScreenLayout(string userToken, ScreenLayoutDetailDTO template);

        /// <summary>
        /// Deletes the screen layout.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="templateId">The  id.</param>
        [OperationContract]
        ResultDTO DeleteScreenLayout(string userToken, int templateId);

        /// <summary>
        /// Saves the layer.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="layer">The layer detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveLayer(string userToken, LayerDetailDTO layer);

        /// <summary>
        /// Deletes the layer.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="layerId">The id.</param>
        [OperationContract]
        ResultDTO DeleteLayer(string userToken, int layerId);

        /// <summary>
        /// Saves the group.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="group">The group detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveGroup(string userToken, GroupDetailDTO group);

        /// <summary>
        /// Saves the user profile.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="userProfile">The user profile detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveUserProfile(string userToken, UserProfileDetailDTO userProfile);

        /// <summary>
        /// Saves the folder.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="folder">The folder detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveFolder(string userToken, FolderDetailDTO folder);

        /// <summary>
        /// Deletes the group.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="groupId">The id.</param>
        [OperationContract]
        ResultDTO DeleteGroup(string userToken, int groupId);

        /// <summary>
        /// Deletes the userprofile.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="userProfileId">The id.</param>
        [OperationContract]
        ResultDTO DeleteUserProfile(string userToken, int userProfileId);

        /// <summary>
        /// Deletes the playerprofile.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="playerProfileId">The id.</param>
        [OperationContract]
        ResultDTO DeletePlayerProfile(string userToken, int playerProfileId);

        /// <summary>
        /// Deletes the profile.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="profileId">The id.</param>
        [OperationContract]
        ResultDTO DeleteProfile(string userToken, int profileId);

        /// <summary>
        /// Deletes the folder.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="folderId">The folder id.</param>
        [OperationContract]
        ResultDTO DeleteFolder(string userToken, int folderId);

        /// <summary>
        /// Gets all groups.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [OperationContract]
        List<GroupItemDTO> GetAllGroups(string userToken);

        /// <summary>
        /// Gets all userprofiles.
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns></returns>
        [OperationContract]
        List<UserProfileItemDTO> GetAllUserProfiles(string userToken);

        /// <summary>
        /// Saves the user.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="user">The user detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveUser(string userToken, UserDetailDTO user);

        /// <summary>
        /// Saves the playerprofile.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="playerProfile">The playerprofile detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SavePlayerProfile(string userToken, PlayerProfileDetailDTO playerProfile);

        /// <summary>
        /// Saves the profile.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="profile">The profile detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveProfile(string userToken, BaseProfileDetailDTO profile);

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="userId">The id.</param>
        [OperationContract]
        ResultDTO DeleteUser(string userToken, int userId);

        /// <summary>
        /// Gets all licenses.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <returns></returns>
        [OperationContract]
        List<LicenseKeyDTO> GetAllLicenses(string userToken);

        /// <summary>
        /// Gets license status.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <returns></returns>
        [OperationContract]
        List<LicenseDTO> GetLicenseStatus(string userToken);

        /// <summary>
        /// Gets the system key.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <returns></returns>
        [OperationContract]
        string GetSystemKey(string userToken);

        /// <summary>
        /// Deletes the license key.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="licenseKeyId">The id.</param>
        [OperationContract]
        ResultDTO DeleteLicenseKey(string userToken, int licenseKeyId);

        /// <summary>
        /// Saves the license key.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="licenseKey">The license key detail.</param>        
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveLicenseKey(string userToken, LicenseKeyDTO licenseKey);        

        /// <summary>
        /// Gets the layers associated with a layout
        /// </summary>
        /// <param name="userToken">The user token used for credentialling</param>
        /// <param name="templateId">The related template</param>
        /// <returns>An enumeration of layer items</returns>
        [OperationContract]
        List<LayerItemDTO> GetScreenLayoutLayers(string userToken, int templateId);

        /// <summary>
        /// Gets all groups by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of groups that match the given identifier List</returns>
        [OperationContract]
        List<GroupItemDTO> GetGroupsById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all players by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of players that match the given identifier List</returns>
        [OperationContract]
        List<PlayerItemDTO> GetPlayersById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all screens by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of screens that match the given identifier List</returns>
        [OperationContract]
        List<ScreenItemDTO> GetScreensById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all users by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of users that match the given identifier List</returns>
        [OperationContract]
        List<UserDTO> GetUsersById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all layers by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of layers that match the given identifier List</returns>
        [OperationContract]
        List<LayerItemDTO> GetLayersById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all screen layouts by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of screen layouts that match the given identifier List</returns>
        [OperationContract]
        List<ScreenLayoutItemDTO> GetScreenLayoutsById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all user profiles by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of user profiles that match the given identifier List</returns>
        [OperationContract]
        List<UserProfileItemDTO> GetUserProfilesById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all player profiles by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of player profiles that match the given identifier List</returns>
        [OperationContract]
        List<PlayerProfileItemDTO> GetPlayerProfilesById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all profiles by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of profiles that match the given identifier List</returns>
        [OperationContract]
        List<BaseProfileItemDTO> GetProfilesById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all site profiles by Ids
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="ids">a list of ids used for searching</param>
        /// <returns>List of profiles that match the given identifier List</returns>
        [OperationContract]
        List<SiteProfileItemDTO> GetSiteProfilesById(string userToken, List<int> ids);

        /// <summary>
        /// Gets all profiles of type type
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="type">type of profile to retrieve</param>
        /// <returns>List of profiles that match the given type</returns>
        [OperationContract]
        List<BaseProfileItemDTO> GetProfilesByType(string userToken, TreeViewItemTypes type);

        /// <summary>
        /// Gets all site profiles
        /// </summary>
        /// <param name="userToken">the authentication token</param>        
        /// <returns>List of site profiles</returns>
        [OperationContract]
        List<SiteProfileItemDTO> GetAllSiteProfiles(string userToken);

        /// <summary>
        /// Gets the site profile details for a given id
        /// </summary>
        /// <param name="userToken">authentication token</param>
        /// <param name="id">id of the site profile needing details</param>
        /// <returns>Site profile detail object</returns>
        [OperationContract]
        SiteProfileDetailDTO GetSiteProfileDetail(string userToken, int id);

        /// <summary>
        /// Saves the site profile dto to the base server
        /// </summary>
        /// <param name="userToken">The authentication token</param>
        /// <param name="siteProfileDetailDTO">Detail object to save</param>
        /// <returns>the result of saving</returns>
        [OperationContract]
        SaveResultDTO SaveSiteProfile(string userToken, SiteProfileDetailDTO siteProfileDetailDTO);

        /// <summary>
        /// Gets all media servers
        /// </summary>
        /// <param name="userToken">the authentication token</param>        
        /// <returns>List of media servers</returns>
        [OperationContract]
        List<MediaServerItemDTO> GetAllMediaServers(string userToken);

        /// <summary>
        /// Gets a media server by id
        /// </summary>
        /// <param name="userToken">the authentication token</param>        
        /// <returns>The media server</returns>
        [OperationContract]
        MediaServerItemDTO GetMediaServerById(string userToken, int detailId);

        [OperationContract]
        List<MediaServerItemDTO> GetMediaServersById(string userToken, List<int> ids);

        [OperationContract]
        MediaServerDetailDTO GetMediaServerDetail(string userToken, int detailId);

        [OperationContract]
        SaveResultDTO SaveMediaServerDetail(string userToken, MediaServerDetailDTO detail);

        [OperationContract]
        ResultDTO DeleteMediaServer(string userToken, int detailId);

        /// <summary>
        /// Gets the group tree.
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <returns>GroupItemDTO represents the tree root</returns>
        [OperationContract]
        GroupItemDTO GetGroupTree(string userToken);

        /// <summary>
        /// Gets all groups defined for active directory
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <returns>List of probable groups</returns>
        [OperationContract]
        List<string> GetAllADGroups(string userToken);

        [OperationContract]
        ResultDTO TriggerPlayerEvent(string userToken, int playerId, PlayerEventTypes playerEvent);

        /// <summary>
        /// Triggers an event on a media server
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="mediaServerId">The media server id. </param>
        /// <param name="mediaServerEvent">The media server event.</param>        
        /// <returns></returns>
        [OperationContract]
        ResultDTO TriggerMediaServerEvent(string userToken, int mediaServerId, MediaServerEventTypes mediaServerEvent);

        /// <summary>
        /// Triggers an event on the current server
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="serverEvent">The server event.</param>        
        /// <returns></returns>
        [OperationContract]
        ResultDTO TriggerServerEvent(string userToken, ServerEventTypes serverEvent);

        /// <summary>
        /// Gets the permission tree.
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <returns>permission tree</returns>
        [OperationContract]
        PermissionItemDTO GetPermissionTree(string userToken);

        /// <summary>
        /// Returns a collection of tree view items (Folders of all types) whose parent is the given GroupDTO
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="groupId">group whose description of tree is required</param>
        /// <returns>Collection of TreeViewItemDTO</returns>
        [OperationContract]
        List<TreeViewItemDTO> GetGroupTreeViewItems(string userToken, int groupId);

        /// <summary>
        /// Adds a Player using a registration code
        /// </summary>
        /// <param name="userToken">authentication token</param>
        /// <param name="registrationCode">registration code, the Id of the Player being added</param>
        /// <returns>Status of the operation</returns>
        [WebInvoke(Method = "POST")]
        [OperationContract]
        SaveResultDTO AddPlayer(string userToken, string registrationCode);

        /// <summary>
        /// Gets a layer by parent layer and screen id
        /// </summary>
        /// <param name="userToken">authentication token</param>
        /// <param name="parentLayerId">parent layer id</param>
        /// <param name="screenId">screen id</param>
        /// <returns>returns a layer found by parent layer and screen id</returns>
        [OperationContract]
        LayerItemDTO GetLayerByParentLayerAndScreen(string userToken, int parentLayerId, int screenId);

        /// <summary>
        /// Gets all MediaItemSearchResultDTOs
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <returns>Collection of MediaItemSearchResultDTO</returns>
        [OperationContract]
        List<MediaItemSearchResultDTO> GetAllMediaItems(string userToken);

        /// <summary>
        /// Gets all MediaItemDTOs
        /// </summary>
        /// <param name="userToken">Token for the current user</param>
        /// <returns>Collection of MediaItemDTO</returns>
        [OperationContract]
        List<MediaItemDTO> GetAllMediaItemDetails(string userToken);

        /// <summary>
        /// Gets all layer profiles
        /// </summary>
        /// <param name="userToken">Token for the current user</param>
        /// <returns>Collection of LayerProfileDTO</returns>
        [OperationContract]
        List<LayerProfileDTO> GetAllLayerProfiles(string userToken);

        /// <summary>
        /// Gets all player profiles
        /// </summary>
        /// <param name="userToken">Token for the current user</param>
        /// <returns>List of player profile items</returns>
        [OperationContract]
        List<PlayerProfileItemDTO> GetAllPlayerProfiles(string userToken);

        /// <summary>
        /// Gets the entire collection of profiles
        /// </summary>
        /// <param name="userToken">Token for the current user</param>
        /// <returns>list of base profile items</returns>
        [OperationContract]
        List<BaseProfileItemDTO> GetAllProfiles(string userToken);

        /// <summary>
        /// Save the specified <see cref="BaseSettings"/> to the persistence layer
        /// </summary>
        /// <param name="userToken">Authentication token</param>
        /// <param name="settings">Reference to valid instance of derived type from <see cref="BaseSettings"/></param>
        /// <returns>Save result</returns>
        [OperationContract]
        SaveResultDTO SaveServerSettings(string userToken, BaseSettings settings);

        /// <summary>
        /// Retrieves the collection of player versions
        /// </summary>
        /// <param name="userToken">authentication token</param>
        /// <returns>Collection of player versions</returns>
        [OperationContract]
        List<PlayerVersionDTO> GetAllPlayerVersions(string userToken);

        /// <summary>
        /// Deletes the specified player version
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="playerVersionId">the primary key id of the desired player version to be deleted</param>
        /// <returns>Result of the action</returns>
        [OperationContract]
        ResultDTO DeletePlayerVersion(string userToken, int playerVersionId);

        /// <summary>
        /// Saves or Creates a new player version based on the primary key in the detail object
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="detail">the player version detail object</param>
        /// <returns>Result of the action</returns>
        [OperationContract]
        SaveResultDTO SavePlayerVersion(string userToken, PlayerVersionDTO detail);

        /// <summary>
        /// Retrieves a Player Version Detail for the specified player version id
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="playerVersionId">the primary key id of the Player Version Detail DTO</param>
        /// <returns>Detail object or null represening the PlayerVersionDTO</returns>
        [OperationContract]
        PlayerVersionDTO GetPlayerVersion(string userToken, int playerVersionId);

        /// <summary>
        /// Gets the collection of All Service Versions
        /// </summary>
        /// <param name="userToken">authentication token</param>
        /// <returns>A collection of service versions or null if not found</returns>
        [OperationContract]
        List<ServiceVersionDTO> GetAllServiceVersions(string userToken);

        /// <summary>
        /// Deletes the specified Service Version DTO
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="serviceVersionId">The primary key id of the Service Version DTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        ResultDTO DeleteServiceVersion(string userToken, int serviceVersionId);

        /// <summary>
        /// Saves or creates a new Service versions DTO for the given DTO
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="detail">the service version DTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        SaveResultDTO SaveServiceVersion(string userToken, ServiceVersionDTO detail);

        /// <summary>
        /// Retrieves the Service Version DTO object indicated by the specified id
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="serviceVersionId">the id of the PK for the Service version DTO</param>
        /// <returns>A Service version object or null</returns>
        [OperationContract]
        ServiceVersionDTO GetServiceVersion(string userToken, int serviceVersionId);

        /// <summary>
        /// Retrieves the latest version of a ServiceVersionDTO based on type
        /// </summary>
        /// <param name="userToken">The current user token</param>
        /// <param name="type">the type of <see cref="ServiceVersionDTO"/></param>
        /// <returns>A Service Version object</returns>
        [OperationContract]
        ServiceVersionDTO GetLatestServiceVersion(string userToken, ServerType type);

        /// <summary>
        /// Gets all statistic widgets
        /// </summary>
        /// <param name="userToken">The user token.</param>        
        /// <returns>Collection of <see cref="StatisticWidgetItemDTO"/>s</returns>
        [OperationContract]
        List<StatisticWidgetItemDTO> GetAllStatisticWidgets(string userToken);

        /// <summary>
        /// Saves a statistic widget
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="detail">The <see cref="StatisticWidgetDetailDTO"/> to save.</param>        
        /// <returns>Result of the action</returns>
        [OperationContract]
        SaveResultDTO SaveStatisticWidget(string userToken, StatisticWidgetDetailDTO detail);

        /// <summary>
        /// Gets the statistic widget dto
        /// </summary>
        /// <param name="userToken">The user token</param>
        /// <param name="id">The id of the widget</param>
        /// <returns>Statistic widget dto</returns>
        [OperationContract]
        StatisticWidgetDetailDTO GetStatisticWidgetDetail(string userToken, int id);

        /// <summary>
        /// Deletes the specified statistic widget
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="statisticWidgetId">the primary key id of the specified statistic widget to be deleted</param>
        /// <returns>result of the action</returns>
        [OperationContract]
        ResultDTO DeleteStatisticWidget(string userToken, int statisticWidgetId);

        /// <summary>
        /// Gets the collection of All Sites
        /// </summary>
        /// <param name="userToken">authentication token</param>
        /// <returns>A collection of sites</returns>
        [OperationContract]
        List<SiteItemDTO> GetAllSites(string userToken);

        /// <summary>
        /// Returns the detail associated with the specified site
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="siteId">id of the site</param>
        /// <returns>null if the site is not found</returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        SiteDetailDTO GetSiteDetail(string userToken, int siteId);

        /// <summary>
        /// Returns the item associated with the specified site
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="siteId">id of the site</param>
        /// <returns>null if the site is not found</returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        SiteItemDTO GetSiteItem(string userToken, int siteId);

        /// <summary>
        /// Deletes the specified site
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="siteId">Id of the site needing delete</param>
        /// <returns>Result of the action.</returns>
        [OperationContract]
        ResultDTO DeleteSite(string userToken, int siteId);

        /// <summary>
        /// Saves or Creates a new site based on the detail object
        /// </summary>
        /// <param name="userToken">current user token</param>
        /// <param name="detail">site detail dto for save or create</param>
        /// <returns>status of the save</returns>
        [OperationContract]
        SaveResultDTO SaveSite(string userToken, SiteDetailDTO detail);

        /// <summary>
        /// Gets the site item tree including all sites immediate children
        /// </summary>
        /// <param name="userToken">the current authenticated user</param>
        /// <returns>The root site item</returns>
        [OperationContract]
        SiteItemDTO GetSiteTree(string userToken);

        /// <summary>
        /// Allows an authenticated user to assume the identity of indicated user
        /// </summary>
        /// <param name="userToken">Authentication token</param>
        /// <param name="userId">User id of user whose identity want to assume</param>
        /// <returns>Login result object or null of not found</returns>
        [OperationContract]
        LoginResultDTO AssumeIdentity(string userToken, int userId);

        /// <summary>
        /// Gets the collection of All Datasources
        /// </summary>
        /// <param name="userToken">authentication token</param>
        /// <returns>A collection of datasources or null if not found</returns>
        [OperationContract]
        List<DataSourceItemDTO> GetAllDataSources(string userToken);

        /// <summary>
        /// Deletes the specified DataSource DTO
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="dataSourceId">The primary key id of the DataSource DTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        ResultDTO DeleteDataSource(string userToken, int dataSourceId);

        /// <summary>
        /// Deletes a data source and, if specified its folders
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="dataSourceId"></param>
        /// <param name="deleteFolders"></param>
        /// <returns></returns>
        [OperationContract(Name = "DeleteDataSourceAndFolder")]
        ResultDTO DeleteDataSource(string userToken, int dataSourceId, bool deleteFolders);

        /// <summary>
        /// Saves or creates a new DataSource DTO for the given dto
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="detail">the dataSource DTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        SaveResultDTO SaveDataSource(string userToken, DataSourceDetailDTO detail);

        /// <summary>
        /// Retrieves the DataSource DTO object indicated by the specified id
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="id">the id of the PK for the DataSource DTO</param>
        /// <returns>A DataSource object or null</returns>
        [OperationContract]
        DataSourceDetailDTO GetDataSourceDetail(string userToken, int id);

        /// <summary>
        /// The save media server plugin.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="detail">
        /// The detail.
        /// </param>
        /// <returns>
        /// The <see cref="SaveResultDTO"/>.
        /// </returns>
        [OperationContract]
        SaveResultDTO SaveMediaServerPlugin(string userToken, MediaServerPluginDTO detail);

        /// <summary>
        /// The get media server plugin.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="MediaServerPluginDTO"/>.
        /// </returns>
        [OperationContract]
        MediaServerPluginDTO GetMediaServerPlugin(string userToken, int id);

        /// <summary>
        /// The delete trigger.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="triggerId">
        /// The trigger id.
        /// </param>
        /// <returns>
        /// The <see cref="ResultDTO"/>.
        /// </returns>
        [OperationContract]
        ResultDTO DeleteTrigger(string userToken, int triggerId);

        /// <summary>
        /// The save trigger.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="detail">
        /// The detail.
        /// </param>
        /// <returns>
        /// The <see cref="SaveResultDTO"/>.
        /// </returns>
        [OperationContract]
        SaveResultDTO SaveTrigger(string userToken, TriggerDetailDTO detail);

        /// <summary>
        /// The get trigger detail.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="TriggerDetailDTO"/>.
        /// </returns>
        [OperationContract]
        TriggerDetailDTO GetTriggerDetail(string userToken, int id);

        /// <summary>
        /// The delete trigger view.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="triggerViewId">
        /// The trigger view id.
        /// </param>
        /// <returns>
        /// The <see cref="ResultDTO"/>.
        /// </returns>
        [OperationContract]
        ResultDTO DeleteTriggerView(string userToken, int triggerViewId);

        /// <summary>
        /// The save trigger view.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="detail">
        /// The detail.
        /// </param>
        /// <returns>
        /// The <see cref="SaveResultDTO"/>.
        /// </returns>
        [OperationContract]
        SaveResultDTO SaveTriggerView(string userToken, TriggerViewDetailDTO detail);

        /// <summary>
        /// Gets the triggers with the listed Ids.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="Ids"> The Ids.</param>
        /// <returns>List of Trigger items.</returns>
        [OperationContract]
        List<TriggerItemDTO> GetTriggersById(string userToken, List<int> Ids);

        /// <summary>
        /// Gets all dashboards
        /// </summary>
        /// <param name="userToken">The user token</param>
        /// <returns>List of dashboards</returns>
        [OperationContract]
        List<DashboardItemDTO> GetAllDashboards(string userToken);

        /// <summary>
        /// Gets dashboards by IDs.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="ids"> The IDs.</param>
        /// <returns>List of dashboard items.</returns>
        [OperationContract]
        List<DashboardItemDTO> GetDashboardsById(string userToken, List<int> ids);

        /// <summary>
        /// The get dashboard detail.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="DashboardDetailDTO"/>.
        /// </returns>
        [OperationContract]
        DashboardDetailDTO GetDashboardDetail(string userToken, int id);

        /// <summary>
        /// The delete dashboard.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="ResultDTO"/>.
        /// </returns>
        [OperationContract]
        ResultDTO DeleteDashboard(string userToken, int id);

        /// <summary>
        /// The save dashboard.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <param name="detail">
        /// The detail.
        /// </param>
        /// <returns>
        /// The <see cref="SaveResultDTO"/>.
        /// </returns>
        [OperationContract]
        SaveResultDTO SaveDashboard(string userToken, DashboardDetailDTO detail);

        /// <summary>
        /// The get player status summary.
        /// </summary>
        /// <param name="userToken">
        /// The user token.
        /// </param>
        /// <returns>
        /// The <see cref="PlayerStatusSummaryDTO"/>.
        /// </returns>
        [OperationContract]
        PlayerStatusSummaryDTO GetPlayerStatusSummary(string userToken);

        /// <summary>
        /// Gets all site themes.
        /// </summary>
        /// <param name="userToken"></param>
        /// <returns></returns>
        [OperationContract]
        List<SiteThemeItemDTO> GetAllSiteThemes(string userToken);

        /// <summary>
        /// Gets all site themes by id
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        [OperationContract]
        List<SiteThemeItemDTO> GetSiteThemesById(string userToken, List<int> ids);

        /// <summary>
        /// Gets the site theme detail.
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [OperationContract]
        SiteThemeDetailDTO GetSiteThemeDetail(string userToken, int id);

        /// <summary>
        /// Deletes the site theme.
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO DeleteSiteTheme(string userToken, int id);

        /// <summary>
        /// Saves the site theme.
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveSiteTheme(string userToken, SiteThemeDetailDTO detail);

        /// <summary>
        /// Returns all event items that relate to the indicated id
        /// </summary>
        /// <param name="userToken">The current authenticated user</param>
        /// <param name="id">Id of a site, media server or server</param>
        /// <returns>A collection of EventDTOs</returns>
        [OperationContract]
        List<EventDTO> GetEventsForBaseItem(string userToken, int id);

        /// <summary>
        /// Saves the specified role
        /// </summary>
        /// <param name="userToken">The current authenticated user</param>
        /// <param name="detail">The role to be saved.</param>
        /// <returns>save result.</returns>
        [OperationContract]
        SaveResultDTO SaveServerRole(string userToken, ServerRoleDTO detail);

        /// <summary>
        /// Gets the detail for the specified role.
        /// </summary>
        /// <param name="userToken">The current authenticated user</param>
        /// <param name="id">Id of the role needing detail.</param>
        /// <returns>A role detail DTO</returns>
        [OperationContract]
        ServerRoleDTO GetServerRole(string userToken, int id);

        /// <summary>
        /// Sets a defined settings value for Administration
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="name"></param>
        /// <param name="category"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [WebInvoke(Method = "POST")]
        [OperationContract]
        ResultDTO SetSiteSetting(string userToken, string name, string category, string value);

        /// <summary>
        /// Saves the provided server task
        /// </summary>
        /// <param name="userToken">current user token used for authentication</param>
        /// <param name="serverTask">the server task in question</param>
        /// <returns>The result of the save operation</returns>
        [OperationContract]
        SaveResultDTO SaveServerTask(string userToken, ServerTaskDTO serverTask);

        /// <summary>
        /// Returns all the server tasks in the system
        /// </summary>
        /// <param name="userToken">current user token used for authentication</param>
        /// <returns></returns>
        [OperationContract]
        List<ServerTaskDTO> GetAllServerTasks(string userToken);

        /// <summary>
        /// Gets all email templates.
        /// </summary>
        /// <param name="userToken">the current authenticated user</param>
        /// <returns></returns>
        [OperationContract]
        List<EmailTemplateItemDTO> GetAllEmailTemplates(string userToken);

        /// <summary>
        /// Deletes an email template.
        /// </summary>
        /// <param name="userToken">the current authenticated user</param>
        /// <param name="emailTemplateId">Id of the email template to be deleted</param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO DeleteEmailTemplate(string userToken, int emailTemplateId);

        /// <summary>
        /// Saves the specified email template.
        /// </summary>
        /// <param name="userToken">the current authenticated user</param>
        /// <param name="detail">the email template to be saved.</param>
        /// <returns></returns>
        [OperationContract]
        SaveResultDTO SaveEmailTemplate(string userToken, EmailTemplateDetailDTO detail);

        /// <summary>
        /// Returns the detail associated with the specified email template
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="emailTemplateId">Id of the email template to be retrieved</param>
        /// <returns></returns>
        [OperationContract]
        EmailTemplateDetailDTO GetEmailTemplateDetail(string userToken, int emailTemplateId);        

        /// <summary>
        /// Returns all the policies in the system
        /// </summary>
        /// <param name="userToken">current user token used for authentication</param>
        /// <returns></returns>
        [WebInvoke(Method = "GET")]
        [OperationContract]
        List<PolicyItemDTO> GetAllPolicies(string userToken);

        /// <summary>
        /// Deletes the specified Policy DTO
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="PolicyId">The primary key id of the Policy DTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        ResultDTO DeletePolicy(string userToken, int PolicyId);

        /// <summary>
        /// Saves or creates a new Policy DTO for the given detail
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="detail">the PolicyDetailDTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        [WebInvoke(Method = "POST")]
        SaveResultDTO SavePolicy(string userToken, PolicyDetailDTO detail);

        /// <summary>
        /// Retrieves the Policy DTO object indicated by the specified id
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="PolicyId">the id of the PK for the Policy DTO</param>
        /// <returns>A Policy object</returns>
        [WebInvoke(Method = "GET")]
        [OperationContract]
        PolicyDetailDTO GetPolicyDetail(string userToken, int PolicyId);

        /// <summary>
        /// Returns all the Criterias in the system
        /// </summary>
        /// <param name="userToken">current user token used for authentication</param>
        /// <returns></returns>
        [WebInvoke(Method = "GET")]
        [OperationContract]
        List<CriteriaItemDTO> GetAllCriterias(string userToken);

        /// <summary>
        /// Deletes the specified CriteriaDTO
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="CriteriaId">The primary key id of the Criteria DTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        ResultDTO DeleteCriteria(string userToken, int CriteriaId);

        /// <summary>
        /// Saves or creates a new Criteria DTO for the given detail
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="detail">the CriteriaDTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        [WebInvoke(Method = "POST")]
        SaveResultDTO SaveCriteria(string userToken, CriteriaDetailDTO detail);

        /// <summary>
        /// Retrieves the Criteria DTO object indicated by the specified id
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="CriteriaId">the id of the PK for the Criteria DTO</param>
        /// <returns>A Criteria DTO object</returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        CriteriaDetailDTO GetCriteriaDetail(string userToken, int CriteriaId);
        
        /// <summary>
        /// Returns all the automations in the system
        /// </summary>
        /// <param name="userToken">current user token used for authentication</param>
        /// <returns></returns>
        [WebInvoke(Method = "GET")]
        [OperationContract]
        List<AutomationItemDTO> GetAllAutomations(string userToken);

        /// <summary>
        /// Deletes the specified Automation DTO
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="automationId">The primary key id of the Automation DTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        ResultDTO DeleteAutomation(string userToken, int automationId);

        /// <summary>
        /// Saves or creates a new Automation DTO for the given detail
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="detail">the AutomationDetailDTO</param>
        /// <returns>Result of the actions</returns>
        [OperationContract]
        [WebInvoke(Method = "POST")]
        SaveResultDTO SaveAutomation(string userToken, AutomationDetailDTO detail);

        /// <summary>
        /// Retrieves the Automation DTO object indicated by the specified id
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="automationId">the id of the PK for the Automation DTO</param>
        /// <returns>A Automation object</returns>
        [WebInvoke(Method = "GET")]
        [OperationContract]
        AutomationDetailDTO GetAutomationDetail(string userToken, int automationId);

        /// <summary>
        /// Runs an automation
        /// </summary>
        /// <param name="userToken">The user token</param>
        /// <param name="automationId">The id of the automation</param>
        /// <returns>Result of the action</returns>
        [WebInvoke(Method = "GET")]
        [OperationContract]
        ResultDTO RunAutomationManually(string userToken, int automationId);

        /// <summary>
        /// Adds a log event to the db
        /// </summary>
        /// <param name="userToken">the authentication token</param>
        /// <param name="baseItemId">base item identifier</param>
        /// <param name="message">message to log</param>
        /// <returns>result</returns>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        ResultDTO AddLogEvent(string userToken, int baseItemId, string message);
    }
}
