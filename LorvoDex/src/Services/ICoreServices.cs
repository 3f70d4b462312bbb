using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using LorvoDex.Entities;

namespace LorvoDex.Services
{
    [ServiceContract()]
    public interface ICoreServices
    {
        #region User Handling

        /// <summary>
        /// Performs login and returns an id to be used in the calls that require login
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <param name="loginMode">Login Mode</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet]
        LoginResultDTO Login(string username, string password, LoginMode loginMode);

        [OperationContract(Name = "LoginWithIp")]
        LoginResultDTO Login(string username, string password, LoginMode loginMode, string ip);

        /// <summary>
        /// Returns a boolean if user is logged in also updates the lastActivityTime for the user
        /// </summary>
        /// <param name="userToken"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet]
        bool IsLoggedIn(string userToken);

        /// <summary>
        /// Performs a log out of the user
        /// </summary>
        /// <param name="userToken"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet]
        string Logout(string userToken);

        /// <summary>
        /// Checks wether the user is an administrator
        /// </summary>
        /// <param name="userToken"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet]
        bool IsAdmin(string userToken);

        /// <summary>
        /// Checks wether the user is a site administrator
        /// </summary>
        /// <param name="userToken"></param>
        /// <returns></returns>
        [OperationContract]
        [WebGet]
        bool IsSiteAdmin(string userToken);

        /// <summary>
        /// Returns a list of permissions for the user
        /// </summary>
        /// <param name="userToken"></param>
        /// <returns></returns>
        [OperationContract]
        List<PermissionItemDTO> GetPermissions(string userToken);

        #endregion

        #region Server settings

        /// <summary>
        /// Returns the server version
        /// </summary>
        /// <returns><see cref="string"/> the version</returns>
        [OperationContract]
        string GetServerVersion(string userToken);

        /// <summary>
        /// Returns the server status
        /// </summary>
        /// <returns><see cref="ServerStatusDTO"/> status</returns>
        [OperationContract]
        ServerStatusDTO GetServerStatus(string userToken);

        /// <summary>
        /// Returns the database version
        /// </summary>
        /// <returns><see cref="string"/> datbase version</returns>
        [OperationContract]
        string GetDatabaseVersion(string userToken);

        /// <summary>
        /// Returns all installed player types
        /// </summary>        
        /// <returns><see cref="List&lt;PlayerTypeDTO&gt;"/> playerTypes</returns>
        [OperationContract]
        List<PlayerTypeDTO> GetAllPlayerTypes(string userToken);

        /// <summary>
        /// Returns all installed player types
        /// module is the module used for
        /// </summary>
        /// <param name="userToken"></param>
        /// <param name="module"></param>        
        /// <returns><see cref="List&lt;PlayerTypeDTO&gt;"/> playerTypes</returns>
        [OperationContract]
        List<PlayerTypeDTO> GetPlayerTypes(string userToken, string module);

        /// <summary>
        /// Returns all installed screen types
        /// </summary>
        /// <returns><see cref="List&lt;ScreenTypeDTO&gt;"/> screenTypes</returns>
        [OperationContract]
        List<ScreenTypeDTO> GetScreenTypes(string userToken);

        /// <summary>
        /// Returns all possible screen types for specified player type.
        /// </summary>
        /// <returns><see cref="List&lt;ScreenTypeDTO&gt;"/> screenTypes</returns>
        [OperationContract]
        List<ScreenTypeDTO> GetScreenTypesByPlayerType(string userToken, PlayerTypeDTO playerType);

        /// <summary>
        /// Returns all possible script for specified player type and screen type.
        /// </summary>
        /// <returns><see cref="List&lt;PlayerTypeDTO&gt;"/> playerTypes</returns>
        [OperationContract]
        List<PlayerTypeDTO> GetPlayerTypesByScreenType(string userToken, ScreenTypeDTO screenType);

        [OperationContract]
        [WebGet]
        BaseSettings GetServerSettings(string userToken);


        #endregion

        #region User Settings

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet]
        BaseSettings GetUserSettings(string userToken);

        #endregion

        #region Utility

        /// <summary>
        /// Gets the name of the site theme.
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <param name="siteId">The site id. 0 for root site</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet]
        string GetSiteThemeName(string userToken, int siteId);

        /// <summary>
        /// Sends the reset password email.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <returns></returns>
        [OperationContract]
        ResultDTO SendResetPasswordEmail(string email);

        /// <summary>
        /// Determines whether [is root site active]
        /// </summary>
        /// <param name="userToken">The user token.</param>
        /// <returns>
        ///   <c>true</c> if site active; otherwise, <c>false</c>.
        /// </returns>
        [OperationContract]
        bool IsRootSiteActive(string userToken);

        #endregion
    }
}
