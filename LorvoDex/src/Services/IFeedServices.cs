using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Syndication;

namespace LorvoDex.Services
{
    [ServiceContract()]
    public interface IFeedServices
    {
        /// <summary>
        /// Get all bookings in a single feed by layer ID. 
        /// Used for RSS bookings in player
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getbookingsforlayer?id={id}")]
        Rss20FeedFormatter GetBookingsForLayer(int id);

        /// <summary>
        /// Get all media in folder by folder ID. Used for RSS bookings from server in player
        /// </summary>
        /// <param name="userToken">The user Token.</param>
        /// <param name="folderIds">Comma separated Folder Ids.</param>
        /// <returns>Rss20FeedFormatter.</returns>
        [OperationContract]
        [WebGet(UriTemplate = "getmediainfolder?userToken={userToken}&id={folderIds}")]
        Rss20FeedFormatter GetMediaInFolder(string userToken, string folderIds);

        /// <summary>
        /// Gets the data source feed.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="dataSourceIdentifier">The data source identifier.</param>
        /// <returns>Rss20FeedFormatter.</returns>
        [OperationContract]
        [WebGet(UriTemplate = "datasourcefeed?userToken={userToken}&identifier={dataSourceIdentifier}")]
        Rss20FeedFormatter GetDataSourceFeed(string userToken, string dataSourceIdentifier);
    }
}
