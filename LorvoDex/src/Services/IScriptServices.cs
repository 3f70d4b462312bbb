/*
 * Declares a broad read and control surface over the server's objects. It covers players, screens,
 * screen layouts, layers, users, groups, profiles, media servers, sites, themes, dashboards, data
 * sources and email templates. It also raises events for players, media servers and the server
 * itself. Many lookups come as a GetAll form plus a ById form that takes a list of ids and returns
 * a list. Several operations repeat signatures and operation names from IPublisherServices. Every
 * operation except GetSiteThemeBySiteIdentifier takes a user token first.
 */
using System.Collections.Generic;
using System.ServiceModel;

using LorvoDex.Entities;
using System.ServiceModel.Web;


namespace LorvoDex.Services
{
    [ServiceContract]
    public interface IScriptServices
    {
        #region Player

        [OperationContract]
        List<PlayerItemDTO> GetAllPlayers(string userToken);

        [OperationContract]
        List<ScreenItemDTO> GetAllScreens(string userToken);
        #endregion

        #region ScreenLayout

        /// <summary>
        /// The explicit Name equals the method name, so the operation name is unchanged. WebInvoke
        /// with GET maps it the same way as WebGet.
        /// </summary>
        [WebInvoke(Method = "GET")]
        [OperationContract(Name = "GetAllVisibleScreenLayouts")]
        List<ScreenLayoutItemDTO> GetAllVisibleScreenLayouts(string userToken);

        [WebInvoke(Method = "GET")]
        [OperationContract(Name = "GetAllScreenLayouts")]
        List<ScreenLayoutItemDTO> GetAllScreenLayouts(string userToken);

        /// <summary>
        /// Filters layouts by a ScreenTypeDTO argument; GetPlayersByScreenType below filters
        /// players by the same kind of value.
        /// </summary>
        [OperationContract]
        List<ScreenLayoutItemDTO> GetScreenLayoutsByScreenType(string userToken, ScreenTypeDTO screenType);
        #endregion

        #region Player

        [OperationContract]
        List<PlayerItemDTO> GetPlayersByScreenType(string userToken, ScreenTypeDTO screenType);

        [WebInvoke(Method = "GET")]
        [OperationContract]
        List<LayerItemDTO> GetAllLayers(string userToken);

        /// <summary>
        /// The ids here are media item ids, not layer ids; GetLayersById takes layer ids instead.
        /// </summary>
        [OperationContract]
        List<LayerItemDTO> GetLayersByMediaItemIds(string userToken, List<int> ids);
        #endregion

        #region ScreenLayoutLayer

        [OperationContract]
        List<ScreenLayoutLayerDTO> GetAllScreenLayoutLayers(string userToken);
        #endregion

        #region User

        [WebInvoke(Method = "GET")]
        [OperationContract]        
        List<UserDTO> GetAllUsers(string userToken);
        #endregion

        #region Group

        [OperationContract]
        List<GroupItemDTO> GetAllGroups(string userToken);
        #endregion

        #region UserProfile

        [OperationContract]
        List<UserProfileItemDTO> GetAllUserProfiles(string userToken);
        #endregion

        #region Get details of lists
        /// <summary>
        /// Each operation in this region takes a list of ids and returns the matching DTOs as a
        /// list; the contract does not fix result order or what happens to unknown ids.
        /// </summary>
        [OperationContract]
        List<GroupItemDTO> GetGroupsById(string userToken, List<int> ids);

        [OperationContract]
        List<PlayerItemDTO> GetPlayersById(string userToken, List<int> ids);

        [OperationContract]
        List<ScreenItemDTO> GetScreensById(string userToken, List<int> ids);

        [OperationContract]
        List<UserDTO> GetUsersById(string userToken, List<int> ids);

        [OperationContract]
        List<LayerItemDTO> GetLayersById(string userToken, List<int> ids);

        [OperationContract]
        List<ScreenLayoutItemDTO> GetScreenLayoutsById(string userToken, List<int> ids);

        [OperationContract]
        List<UserProfileItemDTO> GetUserProfilesById(string userToken, List<int> ids);

        [OperationContract]
        List<PlayerProfileItemDTO> GetPlayerProfilesById(string userToken, List<int> ids);

        /// <summary>
        /// Returns the BaseProfileItemDTO type rather than a player, user or site profile type.
        /// </summary>
        [OperationContract]
        List<BaseProfileItemDTO> GetProfilesById(string userToken, List<int> ids);

        [OperationContract]
        List<SiteProfileItemDTO> GetSiteProfilesById(string userToken, List<int> ids);

        /// <summary>
        /// Selects profiles by a TreeViewItemTypes value instead of by ids.
        /// </summary>
        [OperationContract]
        List<BaseProfileItemDTO> GetProfilesByType(string userToken, TreeViewItemTypes type);

        [OperationContract]
        List<SiteProfileItemDTO> GetAllSiteProfiles(string userToken);

        #region MediaServer
        [OperationContract]
        List<MediaServerItemDTO> GetAllMediaServers(string userToken);

        /// <summary>
        /// The single-id form takes one id, named detailId, and returns one DTO;
        /// GetMediaServersById takes a list.
        /// </summary>
        [OperationContract]
        MediaServerItemDTO GetMediaServerById(string userToken, int detailId);

        [OperationContract]
        List<MediaServerItemDTO> GetMediaServersById(string userToken, List<int> ids);
        #endregion

        #endregion

        #region TreeViews

        [OperationContract]
        GroupItemDTO GetGroupTree(string userToken);

        /// <summary>
        /// Returns plain group name strings rather than GroupItemDTO objects.
        /// </summary>
        [OperationContract]
        List<string> GetAllADGroups(string userToken);

        #endregion

        #region Player Events

        /// <summary>
        /// The PlayerEventTypes value picks which event is raised on the player with the given id,
        /// and the outcome comes back as a ResultDTO.
        /// </summary>
        [OperationContract]
        ResultDTO TriggerPlayerEvent(string userToken, int playerId, PlayerEventTypes playerEvent);

        #endregion

        /// <summary>
        /// Same pattern for media servers: the MediaServerEventTypes value picks the event for the
        /// given server id.
        /// </summary>
        [OperationContract]
        ResultDTO TriggerMediaServerEvent(string userToken, int mediaServerId, MediaServerEventTypes mediaServerEvent);

        #region Server Events

        /// <summary>
        /// No target id is taken, because the ServerEventTypes event applies to the server as a
        /// whole.
        /// </summary>
        [OperationContract]
        ResultDTO TriggerServerEvent(string userToken, ServerEventTypes serverEvent);

        #endregion

        [OperationContract]
        PermissionItemDTO GetPermissionTree(string userToken);

        [OperationContract]
        List<TreeViewItemDTO> GetGroupTreeViewItems(string userToken, int groupId);

        /// <summary>
        /// The layer is found by pairing a parent layer id with a screen id.
        /// </summary>
        [OperationContract]
        LayerItemDTO GetLayerByParentLayerAndScreen(string userToken, int parentLayerId, int screenId);

        [OperationContract]
        List<MediaItemSearchResultDTO> GetAllMediaItems(string userToken);

        [OperationContract]
        List<MediaItemDTO> GetAllMediaItemDetails(string userToken);

        [OperationContract]
        List<LayerProfileDTO> GetAllLayerProfiles (string userToken);

        [OperationContract]
        List<PlayerProfileItemDTO> GetAllPlayerProfiles(string userToken);

        [OperationContract]
        List<BaseProfileItemDTO> GetAllProfiles(string userToken);

        [OperationContract]
        List<PlayerVersionDTO> GetAllPlayerVersions(string userToken);

        [OperationContract]
        List<StatisticWidgetItemDTO> GetAllStatisticWidgets(string userToken);

        [OperationContract]
        List<SiteItemDTO> GetAllSites(string userToken);

        [OperationContract]
        SiteItemDTO GetSiteTree(string userToken);
        #region SmartFeed Support

        [OperationContract]
        List<DataSourceItemDTO> GetAllDataSources(string userToken);
        /// <summary>
        /// The id list parameter is named Ids here, unlike the lowercase ids used elsewhere in this
        /// contract.
        /// </summary>
        [OperationContract]
        List<TriggerItemDTO> GetTriggersById(string userToken, List<int> Ids);

        #endregion

        [OperationContract]
        List<DashboardItemDTO> GetAllDashboards(string userToken);

        [OperationContract]
        List<DashboardItemDTO> GetDashboardsById(string userToken, List<int> ids);

        [OperationContract]
        LorvoDex.Entities.Summaries.PlayerStatusSummaryDTO GetPlayerStatusSummary(string userToken);

        #region Site Theme

        [OperationContract]
        List<SiteThemeItemDTO> GetAllSiteThemes(string userToken);


        [OperationContract]
        List<SiteThemeItemDTO> GetSiteThemesById(string userToken, List<int> ids);
        
        #endregion

        #region EmailTemplate

        [OperationContract]
        List<EmailTemplateItemDTO> GetAllEmailTemplates(string userToken);
        #endregion

        /// <summary>
        /// Same signature and GET mapping as in IPublisherServices, so both contracts expose
        /// GetAllChannels under the same operation name.
        /// </summary>
        [OperationContract]
        [WebGet]
        List<LayerItemDTO> GetAllChannels(string userToken);

        [OperationContract]
        [WebGet]
        List<LayerItemDTO> GetAllNonGlobalLayers(string userToken);

        [OperationContract]
        List<BookingDTO> GetBookingsByLayerId(string userToken, int layerId);

        [OperationContract]
        List<MediaTypeDTO> GetMediaTypes(string userToken);

        #region Media Search

        /// <summary>
        /// POST carries the string-to-string filter dictionary in the body, as in
        /// IPublisherServices.
        /// </summary>
        [WebInvoke(Method="POST")]
        [OperationContract]
        List<MediaItemSearchResultDTO> SearchMedia(string userToken, Dictionary<string, string> filter);

        [OperationContract(Name="SearchMediaFull")]
        List<MediaItemDTO> SearchMediaFull(string userToken, Dictionary<string, string> filter);
        #endregion

        [WebGet]
        [OperationContract]
        List<TriggerItemDTO> GetAllTriggers(string userToken);

        /// <summary>
        /// It keeps the wire name GetAllTriggersIncludeScreenTriggers, matching the overload in
        /// IPublisherServices.
        /// </summary>
        [OperationContract(Name="GetAllTriggersIncludeScreenTriggers")]
        [WebGet]
        List<TriggerItemDTO> GetAllTriggers(string userToken, bool includeScreenTriggers);

        [OperationContract]
        List<BookingItemDTO> GetAllBookingItems(string userToken);

        [OperationContract]
        FolderItemDTO GetMediaLibraryFolderTree(string userToken);

        [OperationContract]
        List<LayerItemDTO> GetAllBookableLayers(string userToken);

        [WebGet]
        [OperationContract]
        List<ScreenStatusDTO> GetAllBookableScreens(string userToken);

        [WebGet]
        [OperationContract]
        List<BookingItemDTO> GetFavoriteBookings(string userToken);

        [OperationContract]
        List<MediaItemTemplateDTO> GetAllRssTemplates(string userToken);

        [OperationContract]
        List<MediaItemTemplateDTO> GetAllQuickPublishTemplates(string userToken);

        #region Site Theme

        [OperationContract]
        SiteThemeDetailDTO GetSiteTheme(string userToken);


        /// <summary>
        /// Takes no user token; the theme is chosen only by site identifier.
        /// </summary>
        [OperationContract]
        SiteThemeDetailDTO GetSiteThemeBySiteIdentifier(string siteIdentifier);
        #endregion

        [OperationContract]
        long GetFreeSiteStorage(string userToken);

        /// <summary>
        /// A GET operation that returns the MediaStatuses value for one media item id.
        /// </summary>
        [WebGet]
        [OperationContract]
        MediaStatuses GetMediaItemStatus(string userToken, int mediaItemId);
    }
}
