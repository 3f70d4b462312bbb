/*
 * Serves a fixed RSS document from a local HttpListener on a background thread and counts the
 * requests. A request carrying If-Modified-Since gets 304 with no body and raises Conditional; any
 * other request gets the document and raises Plain. Dispose closes the listener, GetContext then
 * fails, and the catch ends the thread.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Tests.Player
{
    /// <summary>
    /// An RSS feed served at http://127.0.0.1:8095/news.xml; a conditional request is answered "not modified".
    /// </summary>
    public class FeedSource : IDisposable
    {
        public const string Url = "http://127.0.0.1:8095/news.xml";
        /// <summary>
        /// Written by the listener thread and read by tests while they poll. Each request raises
        /// exactly one of the two counters.
        /// </summary>
        public int Plain, Conditional;
        private readonly HttpListener http = new HttpListener();

        public FeedSource()
        {
            http.Prefixes.Add("http://127.0.0.1:8095/");
            http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = http.GetContext();
                        if (c.Request.Headers["If-Modified-Since"] != null)
                        {
                            Conditional++;
                            c.Response.StatusCode = 304;
                        }
                        else
                        {
                            Plain++;
                            byte[] rss = Encoding.UTF8.GetBytes("<rss version=\"2.0\"><channel><title>News</title><item><title>First</title></item></channel></rss>");
                            c.Response.OutputStream.Write(rss, 0, rss.Length);
                        }
                        // Closing the response sends it, whether it is the bare 304 or the
                        // document body.
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            http.Close();
        }
    }
}
