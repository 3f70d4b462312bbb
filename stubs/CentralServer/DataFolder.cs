/*
 * Stand-in for the central server (which is not in the project): the data behind it. central.xml
 * in the data folder (hand-edited, re-read on every call) describes players, media, bookings,
 * triggers and the latest player version; what players send is kept under state/, and so is what
 * the importers save (state/<Type>s.xml); a file dropped into commands/ asks for a player event.
 * The README section "Stand-in central server" describes the format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using LorvoDex.Entities;

namespace CentralServer
{
    public class DataFolder
    {
        public const string DataFileName = "central.xml";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly string root, state, commands;

        public DataFolder(string root)
        {
            this.root = Path.GetFullPath(root);
            state = Path.Combine(this.root, "state");
            commands = Path.Combine(this.root, "commands");
            Directory.CreateDirectory(Path.Combine(state, "media"));
            Directory.CreateDirectory(Path.Combine(state, "players"));
            Directory.CreateDirectory(commands);
        }

        private XElement Data => XDocument.Load(Path.Combine(root, DataFileName)).Root;
        private string UploadsFile => Path.Combine(state, "uploads.xml");
        private XElement Uploads => File.Exists(UploadsFile) ? XElement.Load(UploadsFile) : new XElement("uploads");

        // Players
        public PlayerDTO GetPlayer(string identifier)
        {
            XElement data = Data, p = FindPlayer(data, identifier);
            PlayerDTO dto = Load<PlayerDTO>(StateFile(identifier, ".xml"));
            if (p == null)
            {
                if (dto != null)
                {
                    dto.Screens = dto.Screens ?? new List<ScreenDTO>();
                }
                return dto;
            }
            dto = dto ?? new PlayerDTO();
            BaseSettings settings = new BaseSettings();
            foreach (XElement s in p.Elements("setting"))
            {
                settings.SetValue(A(s, "name"), A(s, "value", ""), A(s, "category", ""));
            }
            dto.ID = I(p, "id", data.Elements("player").ToList().IndexOf(p) + 1);
            dto.Name = A(p, "name", identifier);
            dto.Identifier = identifier;
            dto.Settings = settings.ToXmlString();
            dto.RenderProperties = Render(p);
            dto.Screens = p.Elements("screen").Select(s => new ScreenDTO(I(s, "id"), A(s, "name"), A(s, "description"), B(s, "activated", true))
            {
                RenderProperties = Render(s),
                ScreenLayers = s.Elements("layer").Select(l => new ScreenLayerDTO(I(l, "id"), new LayerItemDTO(I(l, "id")) { Name = A(l, "name") }, Render(l),
                    B(l, "master") || l.Attribute("profile") != null
                        ? new LayerProfileDTO(I(l, "id"), A(l, "name"), E<LayerProfileTypes>(A(l, "profile", "Primary")), new List<MediaTypeDTO>(), B(l, "master")) : null,
                    I(l, "trigger"), E<TriggerActions>(A(l, "triggerAction", "None")), null)).ToList()
            }).ToList();
            Remember(identifier, "player", Hash(new[] { p }));
            return dto;
        }

        public PlayerDTO RegisterPlayer(RegisterPlayerDTO r)
        {
            PlayerDTO p = Load<PlayerDTO>(StateFile(r.Identifier, ".xml")) ?? new PlayerDTO();
            p.Name = p.Name ?? r.Name;
            p.Identifier = r.Identifier;
            p.IpAddress = r.IpAddress;
            p.PlayerType = r.PlayerType;
            p.Version = r.Version;
            p.Settings = r.Settings;
            p.RenderProperties = r.RenderProperties;
            p.Model = r.Model;
            p.OS = r.OS;
            p.SaveSettings = r.SaveSettings;
            Save(StateFile(r.Identifier, ".xml"), p);
            return GetPlayer(r.Identifier);
        }

        public ResultDTO SavePlayer(PlayerDTO player)
        {
            Save(StateFile(player.Identifier, ".xml"), player);
            return new ResultDTO();
        }

        public ResultDTO SetStatus(string identifier, int status)
        {
            SetAttributes(StateFile(identifier, ".status.xml"), "status", status.ToString(), "statusName", ((PlayerStatus)status).ToString(), "statusTime", Now);
            return new ResultDTO();
        }

        public ResultDTO UpdateLastSeen(string identifier)
        {
            SetAttributes(StateFile(identifier, ".status.xml"), "lastSeen", Now);
            return new ResultDTO();
        }

        // Playlist: segments of [start, end) split at the boundaries of the bookings on the player's layers
        public List<PlaylistSegmentDTO> GetSegmentedPlaylist(string identifier, DateTime start, DateTime end)
        {
            XElement data = Data, p = FindPlayer(data, identifier);
            List<PlaylistSegmentDTO> segments = new List<PlaylistSegmentDTO>();
            if (p == null)
            {
                return segments;
            }
            Remember(identifier, "playlist", PlaylistHash(data));
            List<XElement> layers = p.Elements("screen").Elements("layer").ToList();
            var bookings = data.Elements("booking").Where(b => layers.Any(l => A(l, "id") == A(b, "layer")))
                .Select(b => new { E = b, From = Max(Time(b, "start", DateTime.MinValue), start), To = Min(Time(b, "end", DateTime.MaxValue), end) })
                .Where(b => b.From < b.To).ToList();
            List<DateTime> cuts = bookings.SelectMany(b => new[] { b.From, b.To }).Distinct().OrderBy(t => t).ToList();
            for (int i = 0; i + 1 < cuts.Count; i++)
            {
                var active = bookings.Where(b => b.From <= cuts[i] && b.To >= cuts[i + 1]).ToList();
                PlaylistSegmentDTO segment = new PlaylistSegmentDTO(cuts[i], cuts[i + 1]);
                foreach (XElement l in layers)
                {
                    List<MediaBookingDTO> mbs = active.Where(b => A(b.E, "layer") == A(l, "id")).SelectMany(b => MediaBookings(data, b.E)).ToList();
                    if (mbs.Count > 0)
                    {
                        segment.playlistLayers.Add(new PlaylistLayerDTO(I(l, "id"), mbs, B(l, "master"), I(l, "trigger"), E<TriggerActions>(A(l, "triggerAction", "None"))));
                    }
                }
                if (segment.playlistLayers.Count > 0)
                {
                    segments.Add(segment);
                }
            }
            return segments;
        }

        private IEnumerable<MediaBookingDTO> MediaBookings(XElement data, XElement booking)
        {
            int n = 0;
            foreach (XElement item in booking.Elements("item"))
            {
                int id = I(booking, "id") * 1000 + ++n;
                MediaItemDTO m = FindMedia(data, A(item, "media"));
                if (m != null)
                {
                    TimeSpan duration = TimeSpan.FromSeconds(double.Parse(A(item, "duration", A(booking, "duration", "10")), Inv));
                    // The item's <param name value> children are the booking's properties
                    MediaBookingElementSettingsDTO settings = new MediaBookingElementSettingsDTO(duration);
                    foreach (XElement p in item.Elements("param"))
                    {
                        settings.SetValue(A(p, "name"), A(p, "value"));
                    }
                    MediaBookingElementDTO element = new MediaBookingElementDTO(m, settings) { ID = id };
                    yield return new MediaBookingDTO(id, m.Name, duration, new List<MediaBookingElementDTO> { element }, m.MediaType.Id, m.Size);
                }
            }
        }

        public List<TriggerItemDTO> GetTriggers(string identifier)
        {
            XElement data = Data;
            Remember(identifier, "triggers", Hash(data.Elements("trigger")));
            return data.Elements("trigger").Select(t => new TriggerItemDTO(I(t, "id"))
            {
                Name = A(t, "name"),
                IsActive = B(t, "active", true),
                IsTriggered = B(t, "triggered"),
                Timeout = TimeSpan.Parse(A(t, "timeout", "0"), Inv),
                KeyMapping = A(t, "key"),
                BaseItem = new BaseItemDTO { Identifier = A(t, "identifier", A(t, "id")) }
            }).ToList();
        }

        public PlayerVersionDTO GetLatestVersion()
        {
            XElement data = Data, v = data.Element("version");
            if (v == null)
            {
                return null;
            }
            MediaItemDTO m = FindMedia(data, A(v, "media"));
            return new PlayerVersionDTO(1)
            {
                Name = "Player " + A(v, "version"),
                Version = A(v, "version"),
                Model = A(v, "model", ""),
                IsActive = true,
                Description = "",
                MediaIdentifier = A(v, "media"),
                MediaItemID = m == null ? 0 : m.ID,
                MediaItem = m
            };
        }

        // Media: the data file's <media> plus the uploads in state/uploads.xml (same element format)
        private List<XElement> AllMedia(XElement data) => data.Elements("media").Concat(Uploads.Elements("media")).ToList();

        private MediaItemDTO FindMedia(XElement data, string identifier)
        {
            List<XElement> all = AllMedia(data);
            XElement m = all.FirstOrDefault(x => A(x, "identifier") == identifier);
            if (m == null)
            {
                return null;
            }
            FileInfo file = new FileInfo(Path.Combine(root, A(m, "file", "")));
            long size = m.Attribute("size") != null ? long.Parse(A(m, "size"), Inv) : file.Exists ? file.Length : 0;
            DateTime modified = file.Exists ? file.LastWriteTime : DateTime.Now;
            string code = A(m, "type", "UNKNOWN").ToUpperInvariant();
            MediaTypes type;
            if (!Enum.TryParse(code, true, out type) || !Enum.IsDefined(typeof(MediaTypes), type))
            {
                type = MediaTypes.Unknown;
            }
            MediaBookingModules module = code == "URL" ? MediaBookingModules.URL : code == "RSS" ? MediaBookingModules.RSS : MediaBookingModules.LOCAL_FILE;
            MediaTypeDTO mediaType = new MediaTypeDTO((int)type, code, code, new List<MediaExtensionDTO>(), module, code);
            return new MediaItemDTO(all.IndexOf(m) + 1, A(m, "name", identifier), size, TimeSpan.Zero, true, mediaType, modified, null,
                A(m, "extension", file.Extension), modified, A(m, "name", identifier), new BaseDetailDTO { Identifier = identifier }, 0, 0, null, null, MediaStatuses.Done);
        }

        public Stream OpenMedia(string identifier)
        {
            XElement m = AllMedia(Data).FirstOrDefault(x => A(x, "identifier") == identifier);
            string path = m == null ? null : Path.Combine(root, A(m, "file", ""));
            // A streamed reply cannot carry a null stream (Mono: "Stream returned by IStreamProvider cannot
            // be null"), so an unknown item gets an empty one, which the player treats as incomplete.
            return path != null && File.Exists(path) ? File.OpenRead(path) : (Stream)new MemoryStream();
        }

        public MediaItemDTO AddMedia(string fileName, Stream stream)
        {
            string identifier = Guid.NewGuid().ToString("N"), extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
            string file = "state/media/" + identifier + extension;
            using (FileStream f = File.Create(Path.Combine(root, file)))
            {
                stream.CopyTo(f);
            }
            string type = new[] { ".png", ".jpg", ".jpeg", ".gif", ".bmp" }.Contains(extension) ? "IMAGE" : extension == ".msi" ? "MSI" : "UNKNOWN";
            XElement uploads = Uploads;
            uploads.Add(new XElement("media", new XAttribute("identifier", identifier), new XAttribute("name", Path.GetFileName(fileName ?? identifier)),
                new XAttribute("file", file), new XAttribute("type", type), new XAttribute("extension", extension), new XAttribute("uploaded", Now)));
            uploads.Save(UploadsFile);
            return FindMedia(Data, identifier);
        }

        public ResultDTO SaveScreenshot(ScreenshotDTO s)
        {
            string file = Path.Combine(state, "screenshots.xml");
            XElement list = File.Exists(file) ? XElement.Load(file) : new XElement("screenshots");
            list.Add(new XElement("screenshot", new XAttribute("player", s.PlayerIdentifier ?? ""), new XAttribute("name", s.Name ?? ""),
                new XAttribute("created", s.CreateDate.ToString("s")), new XAttribute("media", s.MediaItem?.BaseDetail?.Identifier ?? "")));
            list.Save(file);
            return new ResultDTO();
        }

        // What the importers save: one list per type in state/<Type>s.xml; a new item gets the next ID and, lacking one, an identifier
        public List<T> Stored<T>() where T : class => Load<List<T>>(Path.Combine(state, typeof(T).Name + "s.xml")) ?? new List<T>();

        public SaveResultDTO Save<T>(T dto) where T : class
        {
            dynamic d = dto;
            List<T> all = Stored<T>();
            d.ID = d.ID > 0 ? d.ID : all.Select(x => (int)((dynamic)x).ID).DefaultIfEmpty().Max() + 1;
            d.BaseDetail = d.BaseDetail ?? new BaseDetailDTO();
            d.BaseDetail.Identifier = d.BaseDetail.Identifier ?? Guid.NewGuid().ToString("N");
            all.RemoveAll(x => ((dynamic)x).ID == d.ID);
            all.Add(dto);
            Save(Path.Combine(state, typeof(T).Name + "s.xml"), all);
            return new SaveResultDTO(true, d.ID, d.BaseDetail.Identifier);
        }

        public T Get<T>(int id) where T : class => Stored<T>().FirstOrDefault(x => ((dynamic)x).ID == id);

        public ResultDTO Delete<T>(int id) where T : class
        {
            List<T> all = Stored<T>();
            all.RemoveAll(x => ((dynamic)x).ID == id);
            Save(Path.Combine(state, typeof(T).Name + "s.xml"), all);
            return new ResultDTO();
        }

        // The profiles of one kind; the first call makes the default one
        public List<T> Profiles<T>() where T : BaseProfileDetailDTO, new()
        {
            if (Stored<T>().Count == 0)
            {
                Save(new T { Name = "Default", Default = true });
            }
            return Stored<T>();
        }

        // Sites, their groups and media library folders: a new site gets a root group and a root folder named as the site; the first call makes the root site
        public List<SiteDetailDTO> Sites()
        {
            if (Stored<SiteDetailDTO>().Count == 0)
            {
                SaveSite(new SiteDetailDTO { Name = "Root", Type = GroupTypes.Root });
            }
            return Stored<SiteDetailDTO>();
        }

        public SaveResultDTO SaveSite(SiteDetailDTO site)
        {
            bool created = site.ID <= 0;
            SaveResultDTO result = Save(site);
            if (created)
            {
                SaveOwned(new GroupDetailDTO { Name = site.Name, Type = GroupTypes.Site }, site.ID);
                SaveOwned(new FolderDetailDTO { Name = site.Name }, site.ID);
            }
            return result;
        }

        // A group or folder saved without an owner belongs to the given site
        public SaveResultDTO SaveOwned<T>(T dto, int site) where T : class
        {
            dynamic d = dto;
            d.BaseDetail = d.BaseDetail ?? new BaseDetailDTO();
            d.BaseDetail.SiteOwner = d.BaseDetail.SiteOwner ?? new SiteItemDTO(site);
            return Save(dto);
        }

        public List<T> OfSite<T>(int site) where T : class => Stored<T>().Where(x => ((dynamic)x).BaseDetail.SiteOwner?.ID == site).ToList();

        // A saved media item keeps the ID of its upload
        public SaveResultDTO SaveMediaItem(MediaItemDTO m)
        {
            m.BaseDetail = m.BaseDetail ?? new BaseDetailDTO();
            m.BaseDetail.Identifier = m.BaseDetail.Identifier ?? A(Uploads.Elements("media").ElementAt(m.ID - Data.Elements("media").Count() - 1), "identifier");
            return Save(m);
        }

        public List<MediaItemDTO> GetMediaItem(int id) => Stored<MediaItemDTO>().Where(m => m.ID == id).ToList();

        public FolderItemDTO FolderTree(int site) => Folder(new FolderItemDTO(0) { Name = "Media library" }, OfSite<FolderDetailDTO>(site));

        private static FolderItemDTO Folder(FolderItemDTO item, List<FolderDetailDTO> all)
        {
            item.Children = all.Where(f => (f.Parent == null ? 0 : f.Parent.ID) == item.ID)
                .Select(f => Folder(new FolderItemDTO(f.ID) { Name = f.Name, Description = f.Description, BaseItem = new BaseItemDTO { Identifier = f.BaseDetail.Identifier } }, all)).ToList();
            return item;
        }

        public BaseSettings Settings() => Load<BaseSettings>(Path.Combine(state, "settings.xml")) ?? new BaseSettings();

        public SaveResultDTO SaveSettings(BaseSettings settings)
        {
            Save(Path.Combine(state, "settings.xml"), settings);
            return new SaveResultDTO(true, 0, null);
        }

        // Events: data changes since what the player last fetched or was told, then files in commands/
        public List<PlayerEventDTO> GetEvents(string identifier)
        {
            XElement data = Data, p = FindPlayer(data, identifier);
            List<PlayerEventDTO> events = new List<PlayerEventDTO>();
            if (p != null)
            {
                Compare(identifier, "player", Hash(new[] { p }), PlayerEventTypes.PlayerChanged, events);
                Compare(identifier, "playlist", PlaylistHash(data), PlayerEventTypes.PlaylistChanged, events);
                Compare(identifier, "triggers", Hash(data.Elements("trigger")), PlayerEventTypes.TriggerChanged, events);
            }
            foreach (string f in Directory.GetFiles(commands).OrderBy(f => File.GetLastWriteTimeUtc(f)))
            {
                // <Event> is for every player (the identifiers served are appended to it), <Event>.<identifier> for one
                string name = Path.GetFileName(f);
                int dot = name.IndexOf('.');
                PlayerEventTypes type;
                if (!Enum.TryParse(dot < 0 ? name : name.Substring(0, dot), true, out type) || !Enum.IsDefined(typeof(PlayerEventTypes), type))
                {
                    continue;
                }
                if (dot >= 0)
                {
                    if (name.Substring(dot + 1) != identifier)
                    {
                        continue;
                    }
                    File.Delete(f);
                }
                else
                {
                    List<string> served = File.ReadAllLines(f).Select(l => l.Trim()).ToList();
                    if (served.Contains(identifier))
                    {
                        continue;
                    }
                    served.Add(identifier);
                    File.AppendAllText(f, identifier + "\n");
                    if (data.Elements("player").All(x => served.Contains(A(x, "identifier"))))
                    {
                        File.Delete(f);
                    }
                }
                events.Add(new PlayerEventDTO(type, identifier));
            }
            return events;
        }

        private void Compare(string identifier, string part, string hash, PlayerEventTypes type, List<PlayerEventDTO> events)
        {
            string file = StateFile(identifier, ".seen.xml");
            string seen = File.Exists(file) ? (string)XElement.Load(file).Attribute(part) : null;
            if (seen != null && seen != hash)
            {
                events.Add(new PlayerEventDTO(type, identifier));
            }
            if (seen != hash)
            {
                Remember(identifier, part, hash);
            }
        }

        private void Remember(string identifier, string part, string hash) => SetAttributes(StateFile(identifier, ".seen.xml"), part, hash);

        private static string PlaylistHash(XElement data) => Hash(data.Elements("media").Concat(data.Elements("booking")));

        private static string Hash(IEnumerable<XElement> elements)
        {
            using (MD5 md5 = MD5.Create())
            {
                string text = string.Concat(elements.Select(e => e.ToString(SaveOptions.DisableFormatting)));
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        // Helpers
        // A <player> without an identifier serves every player that has no <player> of its own
        private static XElement FindPlayer(XElement data, string identifier)
            => data.Elements("player").FirstOrDefault(p => A(p, "identifier") == identifier) ?? data.Elements("player").FirstOrDefault(p => p.Attribute("identifier") == null);

        private string StateFile(string identifier, string suffix)
            => Path.Combine(state, "players", new string((identifier ?? "").Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_').ToArray()) + suffix);

        private static string Now => DateTime.Now.ToString("s");

        private static string A(XElement e, string name, string fallback = null) => (string)e.Attribute(name) ?? fallback;

        private static int I(XElement e, string name, int fallback = 0) => int.Parse(A(e, name, fallback.ToString(Inv)), Inv);

        private static bool B(XElement e, string name, bool fallback = false) => bool.Parse(A(e, name, fallback.ToString()));

        private static T E<T>(string value) where T : struct => (T)Enum.Parse(typeof(T), value, true);

        private static DateTime Time(XElement e, string name, DateTime fallback)
        {
            string v = A(e, name, "always");
            return v == "always" ? fallback : DateTime.Parse(v, Inv, DateTimeStyles.AssumeLocal);
        }

        private static DateTime Max(DateTime a, DateTime b) => a > b ? a : b;

        private static DateTime Min(DateTime a, DateTime b) => a < b ? a : b;

        private static RenderPropertiesDTO Render(XElement e) => new RenderPropertiesDTO(A(e, "x", "0"), A(e, "y", "0"), A(e, "width", "100%"), A(e, "height", "100%"),
            A(e, "background", "FFFFFF"), I(e, "opacity", 100), A(e, "transparency", "None"), I(e, "z"), I(e, "rotation"), E<FitModes>(A(e, "fit", "Meet")));

        private static void SetAttributes(string file, params string[] pairs)
        {
            XElement e = File.Exists(file) ? XElement.Load(file) : new XElement("player");
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                e.SetAttributeValue(pairs[i], pairs[i + 1]);
            }
            e.Save(file);
        }

        private static T Load<T>(string file) where T : class
        {
            if (!File.Exists(file))
            {
                return null;
            }
            using (FileStream s = File.OpenRead(file))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(s);
            }
        }

        private static void Save<T>(string file, T value)
        {
            using (XmlWriter w = XmlWriter.Create(file, new XmlWriterSettings { Indent = true }))
            {
                new DataContractSerializer(typeof(T)).WriteObject(w, value);
            }
        }
    }
}
