/*
 * Declares the publishing operations that a WCF host exposes. They cover channels and layers,
 * bookings and their occurrences, booking locks, media items and thumbnails, smart feeds and
 * triggers, site themes and media status. Nearly every operation takes a user token as its first
 * argument; GetSiteThemeBySiteIdentifier and ResolveVideoBooking take none. Operations marked
 * WebGet or WebInvoke are also mapped to HTTP verbs for web-style endpoints; the others carry only
 * OperationContract. Each overloaded method gets its own Name, because WCF requires every
 * operation name in a contract to be unique.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using LorvoDex.Entities;

using System.ServiceModel.Web;
using LorvoDex.Entities.Combined;

namespace LorvoDex.Services
{
    [ServiceContract]
    public interface IPublisherServices
    {
        [OperationContract]
        [WebGet]
        List<LayerItemDTO> GetAllChannels(string userToken);

        [WebGet]
        [OperationContract]
        List<LayerItemDTO> GetAllNonGlobalLayers(string userToken);

        /// <summary>
        /// POST lets the List&lt;int&gt; of layer ids and the other arguments travel in the request
        /// body, which a query string cannot carry with WCF's default converter.
        /// </summary>
        [WebInvoke(Method="POST")]
        [OperationContract]
        List<BookingOccurrenceDTO> GetBookingOccurrences(string userToken, List<int> layerIdList, DateTime startDate, DateTime endDate, bool showEmpty);

        /// <summary>
        /// WebInvoke with GET maps like WebGet, so parameters bind from the query string. That is
        /// why the layer ids arrive as one string rather than a List&lt;int&gt;, unlike
        /// GetBookingOccurrences.
        /// </summary>
        [WebInvoke(Method = "GET")]        
        [OperationContract]
        List<List<ConferenceBookingOccurrenceDTO>> GetConferenceBookings(string userToken, string layerIdList, DateTime startDate, DateTime endDate);

        [OperationContract]
        List<BookingDTO> GetBookingsByLayerId(string userToken, int layerId);

        [OperationContract]
        [WebGet]
        BookingDTO GetBooking(string userToken, int bookingId);

        /// <summary>
        /// POST, so the whole BookingDTO is sent in the request body.
        /// </summary>
        [WebInvoke(Method="POST")]
        [OperationContract]
        SaveResultDTO SaveBooking(string userToken, BookingDTO booking);

        [OperationContract]
        ResultDTO DeleteBooking(string userToken, int bookingId);
        
        [WebInvoke(Method = "POST")]
        [OperationContract]
        ResultDTO SetBookingStatus(string userToken, int bookingId, int status);

        #region Media Render

        [OperationContract]
        byte[] GetMediaItemThumbnail(string userToken, int mediaItemId, string mediaType, int mediaBookingID);

        /// <summary>
        /// This overload adds maximum width, height and rotation. Clients reach it under the wire
        /// name GetMediaItemThumnailBySize, spelled exactly as given here.
        /// </summary>
        [OperationContract(Name="GetMediaItemThumnailBySize")]
        byte[] GetMediaItemThumbnail(string userToken, int mediaItemId, string mediaType, int maxWidth, int maxHeight, int mediaBookingID, int rotation);

        /// <summary>
        /// ReleaseAllLocks, ReleaseLock and GetLock work on locks keyed by booking id; the contract
        /// itself does not bind a GetLock to a later ReleaseLock.
        /// </summary>
        [OperationContract]
        void ReleaseAllLocks(string userToken);

        [OperationContract]
        void ReleaseLock(string userToken, int bookingId);

        [OperationContract]
        LockResultDTO GetLock(string userToken, int bookingId);

        [OperationContract]
        List<BookingDTO> GetBookingsToSynchronize(string userToken);

        [OperationContract]
        List<MediaTypeDTO> GetMediaTypes(string userToken);

        /// <summary>
        /// This overload is exposed as GetMediaTypesIgnoreSiteFilter, so the bool variant never
        /// clashes with the one-argument GetMediaTypes.
        /// </summary>
        [OperationContract(Name="GetMediaTypesIgnoreSiteFilter")]
        List<MediaTypeDTO> GetMediaTypes(string userToken,bool ignoreSiteFilter);
        #endregion

        #region Media Search

        /// <summary>
        /// POST carries the filter dictionary, with string keys and string values, in the body and
        /// returns lightweight search results.
        /// </summary>
        [WebInvoke(Method="POST")]
        [OperationContract]
        List<MediaItemSearchResultDTO> SearchMedia(string userToken, Dictionary<string, string> filter);

        /// <summary>
        /// Takes the same filter as SearchMedia but returns full MediaItemDTO objects instead of
        /// search result entries.
        /// </summary>
        [OperationContract(Name="SearchMediaFull")]
        List<MediaItemDTO> SearchMediaFull(string userToken, Dictionary<string, string> filter);
        #endregion

        #region Save MediaItem

        /// <summary>
        /// Looks up by numeric id, yet the result is a list of MediaItemDTO rather than a single
        /// item.
        /// </summary>
        [OperationContract]
        List<MediaItemDTO> GetMediaItem(string userToken, int mediaItemId);

        /// <summary>
        /// The string-identifier overload is exposed under the wire name SaveMediaItemIdentifier,
        /// so clients must call that name to reach this lookup.
        /// </summary>
        [OperationContract(Name="SaveMediaItemIdentifier")]
        List<MediaItemDTO> GetMediaItem(string userToken, string mediaItemIdentifier);

        [OperationContract]
        List<MediaItemDTO> GetMediaItemByUpgradeIdentifer(string userToken, string mediaItemUpgradeIdentifier);

        [OperationContract]
        SaveResultDTO SaveMediaItem(string userToken, MediaItemDTO mediaItem);

        /// <summary>
        /// The forceWrite variant is exposed as SaveMediaItemForceWrite; the two-argument
        /// SaveMediaItem keeps the plain name.
        /// </summary>
        [OperationContract(Name="SaveMediaItemForceWrite")]
        SaveResultDTO SaveMediaItem(string userToken, MediaItemDTO mediaItem, bool forceWrite);
        #endregion

        #region Delete MediaItem

        [OperationContract]
        ResultDTO DeleteMediaItem(string userToken, int mediaItemId);

        /// <summary>
        /// The force variant is exposed as DeleteMediaItemForce, separate from the two-argument
        /// DeleteMediaItem.
        /// </summary>
        [OperationContract(Name="DeleteMediaItemForce")]
        ResultDTO DeleteMediaItem(string userToken, int mediaItemId, bool force);
        #endregion

        #region MedialibraryTree Functions

        [OperationContract]
        List<TreeViewItemDTO> GetScreenTreeViewItemsByLayer(string userToken, int layerId);

        [OperationContract]
        QuickPublishBookingsDTO GetQuickPublishBookings(string userToken, int screenId);
        #endregion

        #region Collision, Replace
        [OperationContract]
        CollisionResultDTO CheckForCollisionWhenMovingMediaItem(string userToken, int mediaItemId, int destinationFolderId);

        [OperationContract]
        ResultDTO ReplaceMediaItem(string userToken, int mediaItemToReplaceId, int mediaItemId);
        #endregion

        [OperationContract]
        bool HasValidSmsup(string userToken);

        #region Web Service for Mobile Device
        [OperationContract]
        [WebGet]
        ResultDTO SetActiveSite(string userToken, int siteId);

        /// <summary>
        /// Both SetActiveSite overloads are GET operations; this one selects the site by string
        /// identifier under the name SetActiveSiteByIdentifier.
        /// </summary>
        [WebGet]
        [OperationContract(Name="SetActiveSiteByIdentifier")]
        ResultDTO SetActiveSite(string userToken, string siteIdentifier);

        [OperationContract]
        [WebGet]
        SiteItemDTO GetActiveSite(string userToken);
        #endregion

        #region SmartFeeds

        [OperationContract]
        SmartFeedDTO GetFeed(string usertoken, int feedId);

        /// <summary>
        /// This overload is exposed as GetFeedByIdentifier and selects the feed by data source
        /// identifier instead of feed id.
        /// </summary>
        [OperationContract(Name="GetFeedByIdentifier")]
        SmartFeedDTO GetFeed(string usertoken, string datasourceIdentifier);

        [OperationContract]
        SaveResultDTO SaveFeed(string usertoken, SmartFeedDTO feed);

        [OperationContract]
        [WebGet]
        List<TriggerItemDTO> GetAllTriggers(string userToken);
        #endregion

        /// <summary>
        /// It is exposed as GetAllTriggersIncludeScreenTriggers and is also a GET, so
        /// includeScreenTriggers comes from the query string.
        /// </summary>
        [OperationContract(Name="GetAllTriggersIncludeScreenTriggers")]
        [WebGet]
        List<TriggerItemDTO> GetAllTriggers(string userToken, bool includeScreenTriggers);

        /// <summary>
        /// POST sends the whole TriggerItemDTO in the body rather than separate id and status
        /// values.
        /// </summary>
        [WebInvoke(Method = "POST")]
        [OperationContract]
        ResultDTO SetTriggerStatus(string userToken, TriggerItemDTO trigger);

        #region FileSystem Tree

        [OperationContract]
        List<BookingItemDTO> GetAllBookingItems(string userToken);

        [OperationContract]
        List<TriggerViewItemDTO> GetAllTriggerViews(string userToken);
        [OperationContract]
        TriggerViewDetailDTO GetTriggerViewDetail(string userToken, int triggerViewId);

        [OperationContract]
        TreeViewItemDTO GetLayerProfileTree(string userToken);

        /// <summary>
        /// Thumbnails here are keyed by a name together with a TreeViewItemTypes value, the same
        /// pair that HasThumbnail takes.
        /// </summary>
        [OperationContract]
        byte[] GetThumbnail(string userToken, string name, TreeViewItemTypes itemType);

        [OperationContract]
        ResultDTO GenerateDefaultThumbnails(string userToken, int mediaItemId);

        [OperationContract]
        bool HasThumbnail(string userToken, string name, TreeViewItemTypes itemType);
        #endregion

        [OperationContract]
        List<ScreenStatusDTO> GetScreensForScreenLayout(string userToken, int screenLayoutId, int layerId);

    [OperationContract]
        FolderItemDTO GetMediaLibraryFolderTree(string userToken);

        #region For ServerStatus

        [OperationContract]
        List<LayerItemDTO> GetAllBookableLayers(string userToken);

        [OperationContract]
        [WebGet]
        List<ScreenStatusDTO> GetAllBookableScreens(string userToken);

        [OperationContract]
        [WebGet]
        List<BookingItemDTO> GetFavoriteBookings(string userToken);

        [OperationContract]
        ResultDTO SetFavoriteBooking(string userToken, int bookingId, bool isFavorite);

        [OperationContract]
        LorvoDex.Entities.Summaries.BookingStatusSummaryDTO GetBookingStatusSummary(string userToken);

        #endregion

        [OperationContract]
        List<MediaItemTemplateDTO> GetAllRssTemplates(string userToken);

        [OperationContract]
        List<MediaItemTemplateDTO> GetAllQuickPublishTemplates(string userToken);

        #region Site Theme

        [OperationContract]
        SiteThemeDetailDTO GetSiteTheme(string userToken);


        /// <summary>
        /// Takes no user token; the lookup depends only on the site identifier.
        /// </summary>
        [OperationContract]
        SiteThemeDetailDTO GetSiteThemeBySiteIdentifier(string siteIdentifier);
        
        #endregion

        [OperationContract]
        long GetFreeSiteStorage(string userToken);

        /// <summary>
        /// A GET operation, so the layer id, booking name and both dates are all read from the
        /// query string.
        /// </summary>
        [WebGet]
        [OperationContract]
        SaveResultDTO SaveConferenceBooking(string userToken, int layerId, string bookingName, DateTime startDate, DateTime endDate);


        #region MediaItem Status Icons
        /// <summary>
        /// These three GET operations each take one media item id and return its status, booking
        /// info and statistics.
        /// </summary>
        [WebGet]
        [OperationContract]
        MediaStatuses GetMediaItemStatus(string userToken, int mediaItemId);

        [WebGet]
        [OperationContract]
        MediaItemBookingInfoDTO GetMediaItemBookingInfo(string userToken, int mediaItemId);

        [WebGet]
        [OperationContract]
        MediaItemStatisticInfoDTO GetMediaItemStatisticInfo(string userToken, int mediaItemId);   
        #endregion


        [OperationContract]
        [WebGet]
        List<BookingEffectSettingsDTO> GetAllBookingEffects(string userToken);

        [OperationContract]
        [WebGet]
        CollisionResultDTO CheckMediaItemForCollisions(string userToken, int mediaItemId);


        #region Federation

        /// <summary>
        /// Takes no user token; the booking is resolved from a player identifier and a media item
        /// identifier.
        /// </summary>
        [WebGet]
        [OperationContract]
        BookingDTO ResolveVideoBooking(string playerIdentifier, string mediaItemIdentifier);
        #endregion

        #region Smart Messages
                [WebGet]
        [OperationContract]
        List<SmartFeedDTO> GetSmartMessageFeeds(string userToken);

        /// <summary>
        /// A GET operation, so the title and the message text are passed in the query string along
        /// with the feed and media item ids.
        /// </summary>
        [WebGet]
        [OperationContract]
        SaveResultDTO SaveSmartMessage(string userToken, int feedId, string title, string message, int mediaItemId);

        [WebGet]
        [OperationContract]
        List<FeedItemDTO> GetAllFeeds(string userToken);

        #endregion
    }
}
