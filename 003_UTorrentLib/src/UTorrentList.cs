/*
 * Bindable list type for the four torrent collections kept by TorrentSession; it adds nothing to
 * its base.
 */
using WinTestBinding;

namespace UTorrentLib
{
    public class UTorrentList : SearchableSortableBindingList<UTorrent>
    {

        public UTorrentList()
            : base()
        {

        }
    }
}
