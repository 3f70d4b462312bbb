/*
 * Lists the kinds of feed, with Unknown as the zero default.
 */
namespace SolriTro.Zwf.Feed
{
    public enum FeedTypes
    {
        Unknown,
        Rss,
        Podcast
    }
}
