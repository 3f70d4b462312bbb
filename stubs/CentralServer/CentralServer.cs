/*
 * Stand-in for the central server (which is not in the project). Hosts ICoreServices,
 * IPlayerServices, IFileServices, IPublisherServices and IPublisherAdminServices over BasicHttp on
 * 127.0.0.1:<port>, at /CoreServices, /PlayerServices, /FileServices (streamed), /PublisherServices
 * and /PublisherAdminServices, answering from a data folder (see DataFolder).
 * Usage: mono CentralServer.exe [dataFolder] [port]; the defaults come from the appSettings
 * DataFolder (relative to the exe folder) and Port. It runs until the process is killed.
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using System.Xml;
using LorvoDex.Services;

namespace CentralServer
{
    public class CentralServerHost
    {
        private ServiceHost host;
        private WebServiceHost statistics;

        public void Start(string dataFolder, int port)
        {
            // Mono's listener loops block pool threads; with few cores the first requests wait seconds.
            int workers, io;
            ThreadPool.GetMinThreads(out workers, out io);
            ThreadPool.SetMinThreads(Math.Max(workers, 32), Math.Max(io, 32));
            host = new ServiceHost(new CentralServices(new DataFolder(dataFolder)), new Uri("http://127.0.0.1:" + port + "/"));
            // One binding object per endpoint: under Mono a second endpoint sharing one never gets its requests.
            host.AddServiceEndpoint(typeof(ICoreServices), Binding(TransferMode.Buffered, int.MaxValue), "CoreServices");
            host.AddServiceEndpoint(typeof(IPlayerServices), Binding(TransferMode.Buffered, int.MaxValue), "PlayerServices");
            host.AddServiceEndpoint(typeof(IFileServices), Binding(TransferMode.Streamed, 100L << 30), "FileServices");
            host.AddServiceEndpoint(typeof(IPublisherServices), Binding(TransferMode.Buffered, int.MaxValue), "PublisherServices");
            host.AddServiceEndpoint(typeof(IPublisherAdminServices), Binding(TransferMode.Buffered, int.MaxValue), "PublisherAdminServices");
            host.Open();
            statistics = new WebServiceHost(new Statistics(dataFolder), new Uri("http://127.0.0.1:" + port + "/statistic/"));
            statistics.Open();
        }

        public void Stop()
        {
            if (host == null)
            {
                return;
            }
            statistics.Close();
            try
            {
                host.Close(TimeSpan.FromSeconds(5));
            }
            catch (Exception)
            {
                host.Abort();
            }
            host = null;
        }

        private static BasicHttpBinding Binding(TransferMode mode, long maxSize)
        {
            return new BasicHttpBinding
            {
                TransferMode = mode,
                MaxReceivedMessageSize = maxSize,
                MaxBufferSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                SendTimeout = TimeSpan.FromMinutes(30),
                ReceiveTimeout = TimeSpan.FromMinutes(30)
            };
        }

        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFolder"] ?? ".");
            int port = int.Parse(args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["Port"] ?? "8090");
            new CentralServerHost().Start(folder, port);
            Console.WriteLine("Central server stand-in on http://127.0.0.1:" + port + "/ with data folder " + Path.GetFullPath(folder));
            // No stdin reading: a background job (mono CentralServer.exe ... &) must not stop on SIGTTIN.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
