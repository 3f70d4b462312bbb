/*
 * Declares two user-token operations: a list of screen statuses and one player's screenshot
 * selected by id.
 */
using System.Collections.Generic;
using System.ServiceModel;

using LorvoDex.Entities;

namespace LorvoDex.Services
{
    [ServiceContract]
    public interface IStatusServices
    {
        #region ScreenStatus

        [OperationContract]
        List<ScreenStatusDTO> GetAllScreenStatus(string userToken);
        #endregion

        #region Screenshot

        [OperationContract]
        ScreenshotDTO GetPlayerScreenshot(string userToken, int id);
        #endregion
    }
}
