/*
 * Stand-in for the central server (which is not in the project): the HTTP GET
 * /statistic/trackMedia that the player's StatisticManager calls when an item starts. Each call is
 * stored in state/statistics.xml.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml.Linq;

namespace CentralServer
{
    [ServiceContract]
    public interface IStatistic
    {
        [OperationContract]
        [WebGet(UriTemplate = "trackMedia?mediaIdentifier={mediaIdentifier}&mediaName={mediaName}&mediaType={mediaType}&identifier={identifier}&gaUserId={gaUserId}")]
        void TrackMedia(string mediaIdentifier, string mediaName, string mediaType, string identifier, string gaUserId);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class Statistics : IStatistic
    {
        private readonly string file;

        public Statistics(string dataFolder)
        {
            file = Path.Combine(dataFolder, "state", "statistics.xml");
        }

        public void TrackMedia(string mediaIdentifier, string mediaName, string mediaType, string identifier, string gaUserId)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " TrackMedia " + identifier + " " + mediaName);
            XElement list = File.Exists(file) ? XElement.Load(file) : new XElement("statistics");
            list.Add(new XElement("trackMedia", new XAttribute("player", identifier ?? ""), new XAttribute("media", mediaIdentifier ?? ""),
                new XAttribute("name", mediaName ?? ""), new XAttribute("type", mediaType ?? ""), new XAttribute("user", gaUserId ?? ""),
                new XAttribute("time", DateTime.Now.ToString("s"))));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            list.Save(file);
        }
    }
}
