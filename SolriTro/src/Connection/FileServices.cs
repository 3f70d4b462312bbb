/*
 * Forwards media upload and download operations to one WCF file-service proxy through UseService,
 * which closes the channel after a successful call and aborts it when the call or the close
 * throws. Unlike CoreServices, exceptions are not caught and reach the caller after the abort.
 * Each instance serves one call and is numbered from a shared counter that wraps at 10000 and
 * shows only in the abort warning.
 */
using log4net;
using LorvoDex;
using LorvoDex.Entities;
using LorvoDex.Messages;
using LorvoDex.Services;
using System;
using System.ServiceModel;

namespace SolriTro.Connection
{
    public class FileServices : IFileServices
    {
        public static Int64 count = 0;
        IFileServices contract = null;
        long channelNr = 0;
        protected ILog log = LogManager.GetLogger(typeof(FileServices));
        public FileServices(IFileServices contract)
        {

            // Numbering as in CoreServices but with a separate counter; nothing is logged on
            // creation.
            channelNr = count;
            count = (count + 1) % 10000;
            this.contract = contract;
        }

        public UploadResponseMessage AddMediaItem(UploadStreamMessage uploadStreamMessage)
        {
            return UseService<IFileServices, UploadResponseMessage>(file => file.AddMediaItem(uploadStreamMessage));
        }

        public UploadResponseMessage AddMediaItemAsync(UploadAsyncStreamMessage uploadStreamMessage)
        {
            return UseService<IFileServices, UploadResponseMessage>(file => file.AddMediaItemAsync(uploadStreamMessage));
        }

        public DownloadResponseMessage DownloadMediaItem(DownloadStreamMessage downloadStreamMessage)
        {
            return UseService<IFileServices, DownloadResponseMessage>(file => file.DownloadMediaItem(downloadStreamMessage));
        }

        public UploadChildMediaItemResponseMessage AddChildMediaItem(UploadChildMediaItemStreamMessage uploadStreamMessage)
        {
            return UseService<IFileServices, UploadChildMediaItemResponseMessage>(file => file.AddChildMediaItem(uploadStreamMessage));
        }

        private TReturn UseService<TChannel, TReturn>(Func<IFileServices, TReturn> code)
        {
            // With no catch, fault still true means an exception is in flight: finally logs and
            // aborts, then the exception propagates.
            bool fault = true;
            try
            {
                // The response is returned only after the channel has been closed.
                TReturn result = code(contract);
                (contract as IClientChannel).Close();
                fault = false;
                return result;
            }
            finally
            {
                if (fault)
                {
                    log.Warn("Failed to close FileServices channel " + channelNr + ". Abort connection.");
                    (contract as IClientChannel).Abort();
                }
            }
        }
    }
}
