// Stand-in for the torrent client's web panel and for the show feed site, servers that can't be
// had here. It listens on 127.0.0.1 only and keeps a real torrent table, read from a data file at
// start, that changes only through the panel's calls: there is no torrent engine, so no transfer
// happens. A request for /gui/ needs the Basic login; a proxy request (an absolute address) gets
// the feed's search as RSS 2.0.
// Start: WebPanel.exe PORT USERNAME PASSWORD DATAFILE
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class WebPanel
    {
        const long Started = 1;
        const long Paused = 32;

        private TcpListener m_Listener;
        private string m_strAuthorization;
        private JArray m_Torrents;
        private JObject m_Files;
        private JArray m_Feed;
        // The token counts changes; each hash keeps the token of its last change or removal.
        private int m_iToken;
        private Dictionary<string, int> m_Changed = new Dictionary<string, int>();
        private Dictionary<string, int> m_Removed = new Dictionary<string, int>();

        public WebPanel(int port, string username, string password, string dataFile)
        {
            m_strAuthorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            m_Torrents = (JArray)data["torrents"];
            m_Files = (JObject)data["files"];
            m_Feed = (JArray)data["feed"];
            m_Listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get
            {
                return ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            }
        }

        public static void Main(string[] args)
        {
            WebPanel panel = new WebPanel(int.Parse(args[0]), args[1], args[2], args[3]);
            panel.Start();
            Console.WriteLine("Web panel on http://127.0.0.1:" + panel.Port + "/gui/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            m_Listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            m_Listener.Stop();
        }

        void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Serve(client);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
                client.Close();
            }
        }

        void Serve(TcpClient client)
        {
            Stream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream);
            string[] request = reader.ReadLine().Split(' ');
            string authorization = null;
            string line;
            while ((line = reader.ReadLine()) != null && line.Length > 0)
            {
                if (line.StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase))
                    authorization = line.Substring("Authorization:".Length).Trim();
            }

            string status = "200 OK";
            string type = "text/plain";
            string body = "";
            if (!request[1].StartsWith("/"))
            {
                Uri address = new Uri(request[1]);
                type = "application/rss+xml";
                body = Feed(HttpUtility.ParseQueryString(address.Query)["show_name"]);
            }
            else if (!request[1].StartsWith("/gui/"))
                status = "404 Not Found";
            else if (authorization != m_strAuthorization)
                status = "401 Unauthorized";
            else
            {
                int query = request[1].IndexOf('?');
                type = "application/json";
                body = Gui(HttpUtility.ParseQueryString(query < 0 ? "" : request[1].Substring(query + 1)));
            }

            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Type: " + type + "; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }

        string Gui(NameValueCollection query)
        {
            string hash = query["hash"];
            switch (query["action"])
            {
                case null:
                    if (query["list"] == "1")
                        return List(query["cid"]);
                    break;
                case "add-url":
                    Add(query["s"]);
                    break;
                case "start":
                    SetStatus(hash, Started, Paused);
                    break;
                case "stop":
                    SetStatus(hash, 0, Started | Paused);
                    break;
                case "pause":
                    SetStatus(hash, Paused, 0);
                    break;
                // Both actions only drop the row here. The real panel's removedata also deletes
                // the torrent's downloaded data.
                case "remove":
                case "removedata":
                    JArray row = Find(hash);
                    if (row != null)
                    {
                        row.Remove();
                        m_Removed[hash] = ++m_iToken;
                    }
                    break;
                case "getfiles":
                    JToken files = m_Files[hash];
                    return new JObject(new JProperty("files", new JArray(hash, files ?? new JArray()))).ToString();
            }
            return new JObject(new JProperty("build", 1)).ToString();
        }

        /// <summary>
        /// Without a token, every row; with one, the rows changed and the hashes removed since.
        /// </summary>
        string List(string cid)
        {
            JObject reply = new JObject(new JProperty("build", 1));
            if (cid == null)
                reply["torrents"] = m_Torrents;
            else
            {
                int since;
                int.TryParse(cid, out since);
                JArray changed = new JArray();
                foreach (JArray row in m_Torrents)
                {
                    int token;
                    if (m_Changed.TryGetValue((string)row[0], out token) && token > since)
                        changed.Add(row);
                }
                JArray removed = new JArray();
                foreach (KeyValuePair<string, int> pair in m_Removed)
                {
                    if (pair.Value > since)
                        removed.Add(pair.Key);
                }
                reply["torrentp"] = changed;
                reply["torrentm"] = removed;
            }
            reply["torrentc"] = m_iToken.ToString();
            return reply.ToString();
        }

        /// <summary>
        /// A started torrent at 0 progress; its hash is the SHA-1 of the link, its name the link's
        /// file name.
        /// </summary>
        void Add(string url)
        {
            Uri address = new Uri(url);
            // The real client keys a torrent by the info-hash of its metadata. This stub never
            // fetches the .torrent file, so it hashes the link text instead, and two links to the
            // same torrent count as two torrents.
            byte[] digest = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(address.AbsoluteUri));
            string hash = BitConverter.ToString(digest).Replace("-", "");
            // The name is taken from the link's last path segment without the .torrent suffix, for
            // example a link ending in Lost%20-%20S04E02.avi.torrent gives "Lost - S04E02.avi",
            // whereas the real client reads the name from the torrent's metadata.
            string name = Path.GetFileName(Uri.UnescapeDataString(address.AbsolutePath));
            if (name.EndsWith(".torrent"))
                name = name.Substring(0, name.Length - ".torrent".Length);
            if (Find(hash) == null)
                m_Torrents.Add(new JArray(hash, 201, name, 0, 0, 0, 0, 0, 0, 0, -1, "", 0, 0, 0, 0, 0, m_Torrents.Count + 1, 0));
            m_Removed.Remove(hash);
            m_Changed[hash] = ++m_iToken;
        }

        void SetStatus(string hash, long set, long clear)
        {
            JArray row = Find(hash);
            if (row == null)
                return;
            row[1] = ((long)row[1] | set) & ~clear;
            m_Changed[hash] = ++m_iToken;
        }

        JArray Find(string hash)
        {
            foreach (JArray row in m_Torrents)
            {
                if ((string)row[0] == hash)
                    return row;
            }
            return null;
        }

        /// <summary>
        /// The feed's entries whose title contains the show name, ignoring case.
        /// </summary>
        string Feed(string showName)
        {
            XElement channel = new XElement("channel", new XElement("title", "Search: " + showName));
            foreach (JObject entry in m_Feed)
            {
                string title = (string)entry["title"];
                if (title.IndexOf(showName ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
                    channel.Add(new XElement("item", new XElement("title", title), new XElement("link", (string)entry["link"]), new XElement("description", (string)entry["description"])));
            }
            return new XElement("rss", new XAttribute("version", "2.0"), channel).ToString();
        }
    }
}
