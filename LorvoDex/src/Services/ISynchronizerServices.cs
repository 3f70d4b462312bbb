/*
 * Declares synchronizer operations. RegisterSynchronizer takes a registration DTO and returns a
 * SynchronizerDTO. Lookup, status change, events and bookings to synchronize address a
 * synchronizer by its string identifier, while SaveSynchronizer takes the whole DTO.
 */
using System.Collections.Generic;
using System.ServiceModel;

using LorvoDex.Entities;



namespace LorvoDex.Services
{
    [ServiceContract]
    public interface ISynchronizerServices
    {
        #region Synchronizer

        [OperationContract]
        SynchronizerDTO RegisterSynchronizer(string userToken, RegisterSynchronizerDTO Synchronizer);

        [OperationContract]
        ResultDTO SaveSynchronizer(string userToken, SynchronizerDTO Synchronizer);

        [OperationContract]
        SynchronizerDTO GetSynchronizer(string userToken, string identifier);

        /// <summary>
        /// The new status is passed as a plain int, not as an enum value.
        /// </summary>
        [OperationContract]
        ResultDTO SetSynchronizerStatus(string userToken, string identifier, int newStatus);
        #endregion

        #region Events 
        [OperationContract]
        List<SynchronizerEventDTO> GetSynchronizerEvents(string userToken, string identifier);
        #endregion

        #region Booking

        [OperationContract]
        List<BookingDTO> GetBookingsToSynchronize(string userToken, string identifier);
        #endregion
    }
}
