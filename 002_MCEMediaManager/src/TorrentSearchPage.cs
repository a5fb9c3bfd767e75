/*
 * Search page type adding nothing beyond SearchContentPage.
 */
using Microsoft.MediaCenter.UI;

namespace MCEMediaManager
{
    public class TorrentSearchPage : SearchContentPage
    {

    }
}
