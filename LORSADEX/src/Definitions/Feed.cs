/*
 * Describes a feed source with its address, name, refresh interval, local copy and feed type. Also
 * holds a small event data class carrying an online flag.
 */
namespace LORSADEX.Definitions
{
    using System;
    using System.IO;
    using SolriTro.Zwf;

	[Serializable()]
	public class Feed : IFeed
	{
        private string _identifier;
		public Uri Uri {get;set;}
		public string Name {get;set;}
		public TimeSpan RefreshInterval {get;set;}
		public FileInfo LocalFile {get;set;}
        /// <summary>
        /// The first read while unset falls back to Name and keeps that value, so a later change to
        /// Name does not change it; setting null brings the fallback back.
        /// </summary>
        public string Identifier
        {
            get
            {
                if ( _identifier == null )
                {
                    _identifier = Name;
                }
                return _identifier;
            }
            set { _identifier = value; }
        }
    	public SolriTro.Zwf.Feed.FeedTypes FeedType {get;set;}

        /// <summary>
        /// Builds a one-line description; a null LocalFile makes .Name throw, which is caught and
        /// leaves that part empty.
        /// </summary>
        public override string ToString()
        {
            string str = "feed: Uri=" + Uri + " Name=";

            try { str += Name; }
            catch {}

            str += " Refresh=" + RefreshInterval.TotalSeconds + " LocalFile=";
            try { str += LocalFile.Name; }
            catch {}

            str += " Identifier=" + Identifier;
            str += " FeedType=" + FeedType;

            return str;
        }
	}

    public class OnlineStatusEventArgs
    {
        public OnlineStatusEventArgs(bool isOnline)
        {
            IsOnline = isOnline;
        }

        public bool IsOnline
        {
            get;
            set;
        }
    }
}
