/*
 * UTorrentFile wraps one file row from a getfiles response and reads name, size, downloaded bytes
 * and priority by array index. It builds percent and display text from those values.
 * TorrentFilePriority maps the raw priority number to names.
 */
using Newtonsoft.Json;

namespace UTorrentLib
{
    /// <summary>
    /// Declaration order gives values 0 to 3, which the raw priority number at index 3 is cast to.
    /// </summary>
    public enum TorrentFilePriority
    {
        DO_NOT_DOWNLOAD,
        LOW,
        NORMAL,
        HIGH
    }
    public class UTorrentFile
    {
        UTorrent m_uParent;
        JavaScriptArray mFile;
        public string FileName
        {
            get
            {
                return (string)mFile[0];
            }
        }
        public long FileSize
        {
            get
            {
                return (long)mFile[1];
            }
        }
        public long Downloaded
        {
            get
            {
                return (long)mFile[2];
            }
        }
        public int Percent
        {
            get
            {
                // Whole percent, truncated: 750 of 1000 bytes gives 75. An empty file is complete.
                if (FileSize == 0)
                    return 100;
                return (int)((double)Downloaded / (double)FileSize * 100);
            }
        }
        public TorrentFilePriority Priority
        {
            get
            {
                // Unboxes to long first, because a boxed long cannot be unboxed straight to the
                // enum, then converts to it.
                return (TorrentFilePriority)(long)mFile[3];
            }
        }
        
        /* Display functions */

        public string fFileSize
        {
            get
            {
                // Shown in the same short unit form as torrent sizes, for example 1536 gives
                // 1.5Kb.
                return DisplayFunctions.FormatSize(FileSize);
            }
        }

        public string fDownloaded
        {
            get
            {
                return DisplayFunctions.FormatSize(Downloaded);
            }
        }
        public string fPercent
        {
            get
            {
                return Percent.ToString() + "%";
            }
        }
        public string fPriority
        {
            get
            {
                switch (Priority)
                {
                    case TorrentFilePriority.DO_NOT_DOWNLOAD:
                        return "Don't download";
                    case TorrentFilePriority.HIGH:
                        return "High";
                    case TorrentFilePriority.LOW:
                        return "Low";
                    case TorrentFilePriority.NORMAL:
                        return "Normal";
                    // A raw priority outside 0 to 3 casts to an unnamed enum value and shows as
                    // empty text.
                    default:
                        return "";
                }
            }
        }

        public UTorrentFile(JavaScriptArray mFile, UTorrent parent)
        {
            this.mFile = mFile;
            this.m_uParent = parent;

        }
    }
}
