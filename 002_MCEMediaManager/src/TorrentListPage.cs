/*
 * Returns the Content entry at the index, or a new blank TorrentItem when that entry is null.
 */
using Microsoft.MediaCenter.UI;

namespace MCEMediaManager
{
    public class TorrentListPage : FilteredContentPage
    {
        public TorrentItem GetItemByIndex(int indexID)
        {
            if (Content[indexID] != null)
                return (TorrentItem)Content[indexID];
            else
                return new TorrentItem();
        }
    }
}
