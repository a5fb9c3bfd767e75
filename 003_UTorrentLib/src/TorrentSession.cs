/*
 * Talks to a torrent client's web UI at host:port/gui/ and keeps its torrents sorted into four
 * UTorrentList collections. Initialize fetches the full list once and stores a cache token.
 * UpdateLists sends that token back and gets only changed rows and removed hashes, which it uses
 * to update or move existing UTorrent objects. Every request goes through GetResponseFromUi with
 * Basic authentication, including the start, stop and file calls made by UTorrent. The session
 * speeds are summed from the data fetched last and make no request of their own.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Web;
namespace UTorrentLib
{
    public class TorrentSession
    {
        string m_strUsername;
        string m_strHostname;
        string m_strPassword;
        int m_iPort;

        /// <summary>
        /// All holds every torrent, and the other three split the same objects by state, so one
        /// UTorrent instance can be reached from two lists at once.
        /// </summary>
        UTorrentList m_TorrentsFinished;
        UTorrentList m_TorrentsDownloading;
        UTorrentList m_TorrentsSeeding;
        UTorrentList m_TorrentsAll;
        public UTorrentList TorrentsFinished
        {
            get
            {
                return m_TorrentsFinished;
            }
        }
        public UTorrentList TorrentsDownloading
        {
            get
            {
                return m_TorrentsDownloading;
            }
        }
        public UTorrentList TorrentsSeeding
        {
            get
            {
                return m_TorrentsSeeding;
            }
        }
        public UTorrentList TorrentsAll
        {
            get
            {
                return m_TorrentsAll;
            }
        }
        /// <summary>
        /// Token from the "torrentc" key, sent back as cid so the server returns only what changed
        /// since; it stays empty until Initialize runs.
        /// </summary>
        string m_strLastCache = string.Empty;

        /// <summary>
        /// Recomputed on each read from the last fetched rows, so it only changes after Initialize
        /// or UpdateLists.
        /// </summary>
        public long DownloadSpeed
        {
            get
            {
                return CalcDownloadSpeed();
            }
        }
        public long UploadSpeed
        {
            get
            {
                return CalcUploadSpeed();
            }
        }
        /// <summary>
        /// Formatted session upload speed, for example 1536 bytes per second gives "1.5Kb/s".
        /// </summary>
        public string fUploadSpeed
        {
            get
            {
                return DisplayFunctions.FormatSize(UploadSpeed) + "/s";
            }
        }
        public string fDownloadSpeed
        {
            get
            {
                return DisplayFunctions.FormatSize(DownloadSpeed) + "/s";
            }
        }

        /// <summary>
        /// Only stores the connection settings and creates empty lists; nothing is fetched until
        /// Initialize is called.
        /// </summary>
        public TorrentSession(string Hostname, string Username, string Password, int Port)
        {
            m_strHostname = Hostname;
            m_strUsername = Username;
            m_strPassword = Password;
            m_iPort = Port;
            m_TorrentsAll = new UTorrentList();
            m_TorrentsDownloading = new UTorrentList();
            m_TorrentsFinished = new UTorrentList();
            m_TorrentsSeeding = new UTorrentList();
        }
        /// <summary>
        /// The lists are not cleared first, so this is meant to run once before any UpdateLists
        /// call. Sorting rule: Started bit set and progress below 100 goes to Downloading, Started
        /// at 100 goes to Seeding, and anything not started goes to Finished whatever its progress.
        /// </summary>
        public void Initialize()
        {
            JavaScriptObject o = GetResponseFromUi("?list=1");
            JavaScriptArray torrents = (JavaScriptArray)o["torrents"];
            m_strLastCache = (string)o["torrentc"];
            #region Parsing Loop
            for (int i = 0; i < torrents.Count; i++)
            {
                UTorrent newTorrent = new UTorrent((JavaScriptArray)torrents[i],this);
                // Status is a flag set, so for example a raw status of 201 (1+8+64+128) still has
                // the Started bit and counts as running.
                if ((newTorrent.Status & UTorrentStatus.Started) == UTorrentStatus.Started)
                {
                    if (newTorrent.Progress != 100)
                    {
                        m_TorrentsDownloading.Add(newTorrent);
                    }
                    else
                    {
                        m_TorrentsSeeding.Add(newTorrent);
                    }
                }
                else
                {
                    m_TorrentsFinished.Add(newTorrent);
                }
                m_TorrentsAll.Add(newTorrent);
            }
            #endregion
        }
        /// <summary>
        /// Each row in "torrentp" is matched by hash (index 0) against Downloading, then Seeding,
        /// then Finished. The first match gets its row replaced and may move to another list, and a
        /// row with no match becomes a new torrent in its list and in All. After that, each hash in
        /// "torrentm" is dropped from All and from whichever list holds it.
        /// </summary>
        public void UpdateLists()
        {
            JavaScriptObject o = GetResponseFromUi("?list=1&cid=" + m_strLastCache);
            // The token is replaced before the changes are applied, so the next call asks for
            // changes from this response onward.
            m_strLastCache = (string)o["torrentc"];
            List<JavaScriptArray> newTorrents = new List<JavaScriptArray>();
            // The change and removal keys can be absent from the response, so each is read only
            // when present and otherwise leaves its list empty.
            if (o.ContainsKey("torrentp"))
            {
                JavaScriptArray newT = (JavaScriptArray)o["torrentp"];
                for (int i = 0; i < newT.Count; i++)
                {
                    newTorrents.Add((JavaScriptArray)newT[i]);
                }
            }
            List<string> removedTorrents = new List<string>();
            if (o.ContainsKey("torrentm"))
            {
                JavaScriptArray remTs = (JavaScriptArray)o["torrentm"];
                for (int i = 0; i < remTs.Count; i++)
                {
                    removedTorrents.Add((string)remTs[i]);
                }
            }
            // Set when the current row has found its torrent, so the later list searches and the
            // new-torrent branch are skipped for that row.
            bool items_affected;
            /* Parsing Loop*/
            for (int i = 0; i < newTorrents.Count; i++)
            {
                items_affected = false;
                /* Try and find in the Downloading table */
                for (int q = 0; q < m_TorrentsDownloading.Count; q++)
                {
                    if (((string)newTorrents[i][0] == m_TorrentsDownloading[q].Hash))
                    {
                        // 1000 is the raw value for complete, matching Progress == 100 in
                        // Initialize; a torrent stays only while it is started and not complete.
                        if ((long)newTorrents[i][4] != 1000 && (((UTorrentStatus)(long)newTorrents[i][1] & UTorrentStatus.Started) == UTorrentStatus.Started))
                        {
                            // Swapping the row updates every property of the same object, and All
                            // holds that same instance, so All needs no change.
                            m_TorrentsDownloading[q].m_jsTorrent = newTorrents[i];
                        }
                        else /* Moved into seeding or finished*/
                        {
                            UTorrent tmp = m_TorrentsDownloading[q];
                            // Removing while looping by index is fine here because the loop breaks
                            // right after.
                            m_TorrentsDownloading.RemoveAt(q);
                            tmp.m_jsTorrent = newTorrents[i];
                            if (((UTorrentStatus)(long)newTorrents[i][1] & UTorrentStatus.Started) == UTorrentStatus.Started)
                                m_TorrentsSeeding.Add(tmp);
                            else
                                m_TorrentsFinished.Add(tmp);
                        }
                        items_affected = true;
                        break;
                    }
                }
                /* or Seeding */
                #region Try Seeding
                if (!items_affected)
                {
                    for (int q = 0; q < m_TorrentsSeeding.Count; q++)
                    {
                        if ((string)newTorrents[i][0] == m_TorrentsSeeding[q].Hash)
                        {
                            // A seeding torrent stays while Started is set; the progress value is
                            // not checked on this path.
                            if (((UTorrentStatus)(long)newTorrents[i][1] & UTorrentStatus.Started) == UTorrentStatus.Started) /* It's still seeding. */
                            {
                                m_TorrentsSeeding[q].m_jsTorrent = newTorrents[i];
                            }
                            else /* Its not seeding anymore, next stop, finished. */
                            {
                                UTorrent tmp = m_TorrentsSeeding[q];
                                tmp.m_jsTorrent = newTorrents[i];
                                m_TorrentsSeeding.RemoveAt(q);
                                m_TorrentsFinished.Add(tmp);
                            }
                            items_affected = true;
                            break;
                        }
                    }
                }
                #endregion
                #region Try Finished
                if (!items_affected)
                {
                    for (int q = 0; q < m_TorrentsFinished.Count; q++)
                    {
                        if ((string)newTorrents[i][0] == m_TorrentsFinished[q].Hash)
                        {
                            if (((UTorrentStatus)(long)newTorrents[i][1] & UTorrentStatus.Started) == UTorrentStatus.Started) /* Its running, either its seeding or downloading. */
                            {
                                UTorrent tmp = m_TorrentsFinished[q];
                                tmp.m_jsTorrent = newTorrents[i];
                                m_TorrentsFinished.RemoveAt(q);
                                // A restarted finished torrent goes to Seeding if its raw progress
                                // is 1000 and to Downloading otherwise.
                                if ((long)newTorrents[i][4] == 1000)
                                    m_TorrentsSeeding.Add(tmp);
                                else
                                    m_TorrentsDownloading.Add(tmp);
                            }
                            else
                            {
                                m_TorrentsFinished[q].m_jsTorrent = newTorrents[i];
                            }
                            items_affected = true;
                            break;
                        }
                    }
                }
                #endregion
                if (!items_affected)
                {
                    // Placed by the same rule as Initialize, but tested on the raw value 1000
                    // instead of Progress.
                    UTorrent newT = new UTorrent(newTorrents[i], this);
                    if ((newT.Status & UTorrentStatus.Started) == UTorrentStatus.Started)
                    {
// Started something
                        if ((long)newTorrents[i][4] == 1000)
                        {
                            m_TorrentsSeeding.Add(newT);
                        }
                        else
                        {
                            m_TorrentsDownloading.Add(newT);
                        }
                    }
                    else
                    {
// Completed something
                        m_TorrentsFinished.Add(newT);
                    }
                    m_TorrentsAll.Add(newT);
                }
            }
            /* End of parse */
            #region Removed Items Parse Loop
            for (int i = 0; i < removedTorrents.Count; i++)
            {
                string Hash = removedTorrents[i];
                items_affected = false;
// Find in AllTorrents list
                for (int q = 0; q < TorrentsAll.Count; q++)
                {
                    if (TorrentsAll[q].Hash == Hash)
                    {
                        // items_affected is not set on this path, so the three-list search below
                        // runs for every removed hash. A hash found nowhere is simply skipped.
                        TorrentsAll.RemoveAt(q);
                        break;
                    }
                }
// Then drop it from the one list that holds it, starting with torrents downloading.
                if (!items_affected)
                {
                    for (int q = 0; q < TorrentsDownloading.Count; q++)
                    {
                        if (TorrentsDownloading[q].Hash == Hash)
                        {
                            TorrentsDownloading.RemoveAt(q);
                            items_affected = true;
                            break;
                        }
                    }
// If not T.D., make sure it's in T.Finished
                    if (!items_affected)
                    {
                        for (int q = 0; q < TorrentsFinished.Count; q++)
                        {
                            if (TorrentsFinished[q].Hash == Hash)
                            {
                                TorrentsFinished.RemoveAt(q);
                                items_affected = true;
                                break;
                            }
                        }
// If not in T.Finished, make sure it's in the T.Seeding list.
                        if (!items_affected)
                        {
                            for (int q = 0; q < TorrentsSeeding.Count; q++)
                            {
                                if (TorrentsSeeding[q].Hash == Hash)
                                {
                                    TorrentsSeeding.RemoveAt(q);
                                    items_affected = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
#endregion
            /* End of parse loop */
        }

        /// <summary>
        /// The request text is appended after /gui/ unchanged, so callers pass a string starting
        /// with "?" whose values are already encoded. Network and HTTP errors surface as exceptions
        /// to the caller. The final cast throws if the top-level JSON is not an object.
        /// </summary>
        public JavaScriptObject GetResponseFromUi(string request)
        {

            HttpWebResponse wRes = null;
            HttpWebRequest wReq = (HttpWebRequest)WebRequest.Create("http://"+m_strHostname+":"+m_iPort+"/gui/" + request);
            // Without keep-alive, each call opens and closes its own connection.
            wReq.KeepAlive = false;
            // Basic credentials are the Base64 of "username:password" taken as ASCII bytes, and
            // they are sent with every request.
            wReq.Headers.Add("Authorization: Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(m_strUsername + ":" + m_strPassword)));
            wRes = (HttpWebResponse)wReq.GetResponse();
            StreamReader sr = new StreamReader(wRes.GetResponseStream(), Encoding.UTF8);
            string strResult = sr.ReadToEnd();
            // Closing frees the connection; unclosed replies use up the host's connection limit.
            wRes.Close();
            return (JavaScriptObject)JavaScriptConvert.DeserializeObject(strResult);
        }

        /// <summary>
        /// The URL is encoded so its own "?" and "&amp;" do not split the query. A result of true
        /// only means the call and JSON parse did not throw, and any exception gives false.
        /// </summary>
        public bool AddTorrentFromURL(Uri url)
        {
            try
            {
                GetResponseFromUi("?action=add-url&s=" + HttpUtility.UrlEncode(url.AbsoluteUri));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds up each torrent's last reported download speed across All, so speeds of 1000 and
        /// 500 give 1500.
        /// </summary>
        long CalcDownloadSpeed()
        {
            long total = 0;
            for (int i = 0; i < m_TorrentsAll.Count; i++)
            {
                total += m_TorrentsAll[i].DownloadSpeed;
            }
            return total;
        }
        long CalcUploadSpeed()
        {
            long total = 0;
            for (int i = 0; i < m_TorrentsAll.Count; i++)
            {
                total += m_TorrentsAll[i].UploadSpeed;
            }
            return total;
        }

    }
}
