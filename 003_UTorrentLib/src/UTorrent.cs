/*
 * UTorrent wraps one row of the web UI's torrent list, and each property reads a fixed index of
 * that JSON array and casts it. Values change only when the session swaps in a new row. Start,
 * Stop, Pause and Remove send an action with the hash through the parent session and ignore the
 * reply. LoadFiles fills m_Files with one UTorrentFile per file row. The new state shows up only
 * after the next UpdateLists.
 */
using System;
using Newtonsoft.Json;

namespace UTorrentLib
{
    /// <summary>
    /// Values are single bits that can be combined, so a status is tested with &amp; rather than
    /// ==.
    /// </summary>
    [Flags]
    public enum UTorrentStatus
    {
        Started = 1,
        Checking = 2,
        StartAfterCheck = 4,
        Checked = 8,
        Error = 16,
        Paused = 32,
        Queued = 64,
        Loaded = 128
    }
    public class UTorrent
    {
        TorrentSession m_sParent;
        /// <summary>
        /// Public so TorrentSession can replace the row in place. Integer fields are read with a
        /// (long) cast because the JSON parser boxes whole numbers as long.
        /// </summary>
        public JavaScriptArray m_jsTorrent;
        public string Hash
        {
            get
            {
                return (string)m_jsTorrent[0];
            }
        }
        public UTorrentStatus Status
        {
            get
            {
                return (UTorrentStatus)(long)m_jsTorrent[1];
            }
        }
        public string Name
        {
            get
            {
                return (string)m_jsTorrent[2];
            }
        }
        public long Size
        {
            get
            {
                return (long)m_jsTorrent[3];
            }
        }
        public int Progress
        {
            get
            {
                // The raw value is in tenths of a percent: 995 gives 99 and 1000 gives 100.
                return (int)Math.Floor((long)m_jsTorrent[4] / 10.0);
            }
        }
        public long Downloaded
        {
            get
            {
                return (long)m_jsTorrent[5];
            }
        }
        public long Uploaded
        {
            get
            {
                return (long)m_jsTorrent[6];
            }
        }
        public long Ratio
        {
            get
            {
                return (long)m_jsTorrent[7];
            }
        }
        public long UploadSpeed
        {
            get
            {
                return (long)m_jsTorrent[8];
            }
        }
        public long DownloadSpeed
        {
            get
            {
                return (long)m_jsTorrent[9];
            }
        }
        public long ETA
        {
            get
            {
                return (long)m_jsTorrent[10];
            }
        }
        public string Label
        {
            get
            {
                return (string)m_jsTorrent[11];
            }
        }
        public long PeersConnected
        {
            get
            {
                return (long)m_jsTorrent[12];
            }
        }
        public long PeersInSwarm
        {
            get
            {
                return (long)m_jsTorrent[13];
            }
        }
        public long SeedsConnected
        {
            get
            {
                return (long)m_jsTorrent[14];
            }
        }
        public long SeedsInSwarm
        {
            get
            {
                return (long)m_jsTorrent[15];
            }
        }
        public long Availability
        {
            get
            {
                return (long)m_jsTorrent[16];
            }
        }
        public long TorrentQueueOrder
        {
            get
            {
                return (long)m_jsTorrent[17];
            }
        }
        public long Remaining
        {
            get
            {
                return (long)m_jsTorrent[18];
            }
        }

        /* Display Routines */
        public string fSize
        {
            get
            {
                return DisplayFunctions.FormatSize(Size);
            }
        }
        public string fDownloadSpeed
        {
            get
            {
                return (DisplayFunctions.FormatSize(DownloadSpeed) + "/s");
            }
        }
        public string fUploadSpeed
        {
            get
            {
                return (DisplayFunctions.FormatSize(UploadSpeed)+"/s");
            }
        }
        public string fSeeds
        {
            get
            {
                // Connected count followed by the swarm count in brackets, for example "3(10)".
                return this.SeedsConnected.ToString() + "(" + this.SeedsInSwarm.ToString() + ")";
            }
        }
        public string fPeers
        {
            get
            {
                return this.PeersConnected.ToString() + "(" + this.PeersInSwarm.ToString() + ")";
            }
        }
        public string fETA
        {
            get
            {
                // -1 means no estimate and gives empty text. Otherwise the seconds are shown as a
                // TimeSpan, so 3725 gives "01:02:05".
                if (this.ETA != -1)
                {
                    
                    TimeSpan timeToSeconds = TimeSpan.FromSeconds(this.ETA);
                    return timeToSeconds.ToString();
                }
                else 
                    return string.Empty;
            }
        }

        /// <summary>
        /// Empty until LoadFiles is called.
        /// </summary>
        public UTorrentFileList m_Files = new UTorrentFileList();

        public UTorrent(JavaScriptArray mArray, TorrentSession mParent)
        {
            m_jsTorrent = mArray;
            m_sParent = mParent;
        }
        public void Start()
        {
            m_sParent.GetResponseFromUi("?action=start&hash=" + Hash);
        }
        public void Stop()
        {
            m_sParent.GetResponseFromUi("?action=stop&hash=" + Hash);
        }
        public void Pause()
        {
            m_sParent.GetResponseFromUi("?action=pause&hash=" + Hash);
        }
        /// <summary>
        /// Passing true sends "removedata" instead of "remove".
        /// </summary>
        public void Remove(bool RemoveFiles)
        {
            string strBase = "?action=remove";
            if (RemoveFiles)
                strBase += "data";
            m_sParent.GetResponseFromUi(strBase + "&hash=" + Hash);
        }
        /// <summary>
        /// Clears first so repeated calls do not duplicate entries. If the request throws after
        /// that, the list stays empty.
        /// </summary>
        public void LoadFiles()
        {
            m_Files.Clear();
            JavaScriptObject o = m_sParent.GetResponseFromUi("?action=getfiles&hash=" + Hash);
            // files -> 1 -> (each)
            JavaScriptArray s_files = (JavaScriptArray)o["files"];
            JavaScriptArray livefiles = (JavaScriptArray)s_files[1];
            for (int i = 0; i < livefiles.Count; i++)
            {
                m_Files.Add(new UTorrentFile((JavaScriptArray)livefiles[i],this));
            }
        }
    }
}
