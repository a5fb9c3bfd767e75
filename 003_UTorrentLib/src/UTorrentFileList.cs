/*
 * Bindable list of UTorrentFile that UTorrent.LoadFiles fills; it adds nothing to its base.
 */
using WinTestBinding;

namespace UTorrentLib
{
    public class UTorrentFileList : SearchableSortableBindingList<UTorrentFile>
    {
        public UTorrentFileList() : base()
        {

        }
    }
}
