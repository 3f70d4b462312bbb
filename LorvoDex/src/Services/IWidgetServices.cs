/*
 * Declares GET operations for media search, a player's screens, the caller's environment and
 * screen layout details with layer content. A POST operation sets up a site from a SiteSetupDTO,
 * and the LoginMode enum with three values is declared alongside.
 */
using System.Collections.Generic;
using System.ServiceModel;
using LorvoDex.Entities;
using LorvoDex.Entities.Combined;
using System.ServiceModel.Web;


namespace LorvoDex.Services
{
    public enum LoginMode
    {
        AD_SSI,
        AD_Authenticate,
        Standard
    }
    

    [ServiceContract]
    public interface IWidgetServices
    {
        #region Media Search
        [OperationContract(Name="SearchMedia")]
        [WebInvoke(Method = "GET")]
        List<MediaItemDTO> SearchMedia(string userToken);
        #endregion

        #region Screen
        [OperationContract]
        [WebInvoke(Method="GET")]
        List<ScreenDetailDTO> GetPlayerScreens(string userToken, int playerId);
        #endregion

        [OperationContract]
        [WebInvoke(Method = "GET")]
        UserEnvironmentDTO GetUserEnvironment(string userToken); 


        #region combined methods (Hauptseite)
        /// <summary>
        /// As a GET operation its parameters come from the query string, so the layout ids arrive
        /// as one string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET")]
        List<ScreenLayoutDetailWithLayerContentDTO> GetScreenLayoutDetailsWithContent(string userToken, string ids);
        #endregion

        #region First Site Setup
        #region SiteSetup
        [OperationContract]
        [WebInvoke(Method="POST")]
        ResultDTO SetupSite(string userToken, SiteSetupDTO siteSetup);
        #endregion
        #endregion
    }
}
