/*
 * Holds the torrent model: reads connection settings from a registry key under LocalMachine, opens
 * a TorrentSession lazily, and copies its downloading, seeding and all lists into three Choice
 * objects as TorrentItem entries. It also builds and caches one list page and one search page. On
 * the list page, a downloading/seeding/all filter swaps Content for the matching list, and on the
 * search page each change of search text runs an RSS query and shows its items. The constructor
 * calls UpdateLists, so a session is built from the settings as soon as this object exists.
 */
using System;
using System.IO;
using System.Timers;
using UTorrentLib;
using Microsoft.MediaCenter.UI;
using Microsoft.Win32;
using Argotic.Syndication;

namespace MCEMediaManager
{
    public class Torrents : IDisposable
    {
        // Registry Root Key
        public RegistryKey RootRegKey
        {
            get
            {
                // Each access opens the key again, creating it when it is absent.
                RegistryKey rMCEMedia = Registry.LocalMachine.OpenSubKey("SOFTWARE\\MCE Media Manager");
                if (rMCEMedia == null)
                    rMCEMedia = Registry.LocalMachine.CreateSubKey("SOFTWARE\\MCE Media Manager");
                return rMCEMedia;
            }
        }

        // Properties
        public string uTorrentServer
        {
            get
            {
                // Gives the stored value or the literal default when the value is missing; a
                // stored non-string value fails the cast.
                return (string)RootRegKey.GetValue("uTorrentServer", "servername");
            }
        }
        public string uTorrentUsername
        {
            get
            {
                return (string)RootRegKey.GetValue("uTorrentUsername", "username");
            }
        }
        public string uTorrentPassword
        {
            get
            {
                return (string)RootRegKey.GetValue("uTorrentPassword", "password");
            }
        }
        public int uTorrentPort
        {
            get
            {
                // Convert.ToInt32 accepts either a numeric registry value or a numeric string;
                // 1234 is used when absent.
                return Convert.ToInt32(RootRegKey.GetValue("uTorrentPort", 1234));
            }
        }
        // Private variables
        private Choice _DownloadingTorrents;
        private Choice _AllTorrents;
        private Choice _SeedingTorrents;
        private TorrentSession _CurrentTorrentSession;
        private string _description;
        public string Description { get { return _description; } set { _description = value; } }

        //Page Variables
        private TorrentListPage _TorrentListPageInstance;
        private TorrentSearchPage _TorrentSearchPageInstance;
        public TorrentSession CurrentTorrentSession 
        { 
            get 
            {
                // Kept once Initialize succeeds. After a failed one this caller gets the session
                // uninitialized, and the next call builds a new one from the settings.
                if (_CurrentTorrentSession == null)
                {
                    _CurrentTorrentSession = new TorrentSession(uTorrentServer, uTorrentUsername, uTorrentPassword, uTorrentPort);
                    try
                    {
                        _CurrentTorrentSession.Initialize();
                    }
                    catch
                    {
                        TorrentSession failedSession = _CurrentTorrentSession;
                        _CurrentTorrentSession = null;
                        return failedSession;
                    }
                }
                return _CurrentTorrentSession;
            } 
        }
        public Choice SeedingTorrents
        {
            get
            {
                // Created empty on first read, so callers never get null.
                if (_SeedingTorrents == null)
                    _SeedingTorrents = new Choice();
                return _SeedingTorrents;
            }
            set
            {
                _SeedingTorrents = value;
            }
        }

        public Choice DownloadingTorrents
        {
            get
            {
                if (_DownloadingTorrents == null)
                    _DownloadingTorrents = new Choice();
                return _DownloadingTorrents;
            }
            set
            {
                _DownloadingTorrents = value;
            }
        }

        public Choice AllTorrents
        {
            get
            {
                if (_AllTorrents == null)
                    _AllTorrents = new Choice();
                return _AllTorrents;
            }
            set
            {
                _AllTorrents = value;
            }
        }

        public Torrents()
        {
            UpdateLists();
        }

        public void UpdateLists()
        {
            // Each use of CurrentTorrentSession in this method goes through the property, so after
            // a failed Initialize each use builds a fresh session.
            CurrentTorrentSession.UpdateLists();
            ArrayListDataSet downloadingList = new ArrayListDataSet();
            ArrayListDataSet seedingList = new ArrayListDataSet();
            ArrayListDataSet allList = new ArrayListDataSet();
            AddItemsToList(CurrentTorrentSession.TorrentsDownloading, ref downloadingList);
            AddItemsToList(CurrentTorrentSession.TorrentsAll, ref allList);
            AddItemsToList(CurrentTorrentSession.TorrentsSeeding, ref seedingList);

            // A non-empty list replaces the options of the existing Choice, while an empty one
            // replaces the Choice itself with a new empty Choice.
            if (downloadingList.Count != 0)
                DownloadingTorrents.Options = downloadingList;
            else
                DownloadingTorrents = new Choice();

            if (allList.Count != 0)
                AllTorrents.Options = allList;
            else
                AllTorrents = new Choice();

            if (seedingList.Count != 0)
                SeedingTorrents.Options = seedingList;
            else
                SeedingTorrents = new Choice();
        }

        public void Dispose()
        {
            // Only drops references, and only when a session exists; the Choice properties then
            // recreate empty Choices on the next read.
            if (_CurrentTorrentSession != null)
            {
                _CurrentTorrentSession = null;
                _DownloadingTorrents = null;
                _SeedingTorrents = null;
                _AllTorrents = null;
            }
        }

        public void AddItemsToList(UTorrentList torrents, ref ArrayListDataSet dataSet)
        {
            TorrentItem currTI;
            foreach(UTorrent torrent in torrents)
            {
                currTI = new TorrentItem();
                // Setting Name also fills FixedName through FixName; URL is left unset for these
                // items.
                currTI.Name = torrent.Name;
                currTI.Downloaded = torrent.Downloaded;
                currTI.Size = torrent.Size;
                currTI.Progress = torrent.Progress;
                currTI.Parent = this;
                dataSet.Add(currTI);
            }
        }

        #region Page UI
        // Filters
        private void CreateFilters(TorrentListPage page)
        {
            // The filter of downloading, seeding, all
            ArrayListDataSet filterList = new ArrayListDataSet(page);
            // These strings must match the cases in FilterContent.
            filterList.Add("downloading");
            filterList.Add("seeding");
            filterList.Add("all");

            Choice filters = new Choice(page, null, filterList);
            // Makes "downloading" the first list shown on the page.
            filters.Chosen = "downloading";
            // Subscribed before page.Filters is assigned, because that assignment raises
            // ActiveFilterChanged once; this handler then replaces the blank initial content with
            // the downloading list.
            page.ActiveFilterChanged += delegate(object sender, EventArgs e)
            {
                //On selection change
                TorrentListPage activePage = (TorrentListPage)sender;
                string filterName = (string)activePage.Filters.Chosen;
                FilterContent(activePage, filterName);
            };

            // Provide the list of filters.
            page.Filters = filters;
        }

        private void FilterContent(TorrentListPage page, string filterName)
        {
            // A name matching none of the cases leaves Content as it is.
            switch (filterName)
            {
                case "downloading":
                    // Content gets the list object held at this moment; a later UpdateLists shows
                    // here only after the filter changes again.
                    page.Content = DownloadingTorrents.Options;
                    break;

                case "seeding":
                    page.Content = SeedingTorrents.Options;
                    break;

                case "all":
                    page.Content = AllTorrents.Options;
                    break;
            }
        }

        private void SearchTorrents(TorrentSearchPage page)
        {
            // The search text is escaped into the show_name query value, and null is sent as an
            // empty value.
            RssFeed feed = RssFeed.Create(new Uri("http://www.tvrss.net/search/index.php?distribution_group=combined&show_name=" + Uri.EscapeDataString(page.SearchText ?? "") + "&filename=&date=&quality=&release_group=&mode=rss"));
            ArrayListDataSet dataSet = new ArrayListDataSet();
            TorrentItem currItem;
            foreach (RssItem item in feed.Channel.Items)
            {
                currItem = new TorrentItem();
                // Link becomes URL, which Download later sends to the torrent session; the title
                // goes through Name, so FixName tidies it.
                currItem.URL = item.Link;
                currItem.Name = item.Title;
                currItem.Description = item.Description;
                currItem.Parent = this;
                dataSet.Add(currItem);
            }
            // Replaces the page's list even when the feed has no items.
            page.Content = dataSet;
        }

        public TorrentListPage CreateListPage()
        {
            // Built once; later calls return the same page with its filter and handler already
            // attached.
            if (_TorrentListPageInstance == null)
            {
                _TorrentListPageInstance = new TorrentListPage();
                _TorrentListPageInstance.Description = "torrent list";
                // Create a list using our listItems
                ArrayListDataSet dataSet = new ArrayListDataSet();
                // A single blank TorrentItem fills the list until CreateFilters sets the
                // downloading list.
                dataSet.Add(new TorrentItem());
                _TorrentListPageInstance.Content = dataSet;
                CreateFilters(_TorrentListPageInstance);
            }

            return _TorrentListPageInstance;
        }

        public TorrentSearchPage CreateSearchPage()
        {
            if (_TorrentSearchPageInstance == null)
            {
                _TorrentSearchPageInstance = new TorrentSearchPage();
                _TorrentSearchPageInstance.Description = "search : torrents";

                // Create a list using our listItems
                ArrayListDataSet dataSet = new ArrayListDataSet();
                dataSet.Add(new TorrentItem());
                _TorrentSearchPageInstance.Content = dataSet;
                // Every SearchText assignment on this page runs a new search through this handler.
                _TorrentSearchPageInstance.SearchTextChanged += new EventHandler(delegate(object sender, EventArgs e)
                {
                    TorrentSearchPage page = (TorrentSearchPage)sender;
                    SearchTorrents(page); 
                } );
            }

            return _TorrentSearchPageInstance;
        }
        #endregion
    }
}
