/*
 * Keeps the add-in host and page session, owns one Torrents model, and moves between the torrent
 * list and add-torrent pages by giving the session a resource address and a dictionary holding the
 * page and this application. The most recently built instance is exposed as Current, which
 * TorrentItem uses to show dialogs. With a null session the navigation methods return without
 * navigating, and with a null host MediaCenterEnvironment is null and MessageBox does nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

namespace MCEMediaManager
{
    public class Application : ModelItem
    {
        static Application _SingleApplicationInstance;

        #region Initialization

        public Application()
            : this(null, null)
        {
        }

        /// <summary>
        /// Building Torrents here runs its UpdateLists at once, so a TorrentSession is created from
        /// the registry settings during construction.
        /// </summary>
        public Application(HistoryOrientedPageSession session, AddInHost host)
        {
            _Host = host;
            _Session = session;
            _TorrentList = new Torrents();

            // Each new instance replaces the one returned by Current.
            _SingleApplicationInstance = this;
        }

        public static Application Current
        {
            get { return _SingleApplicationInstance; }
        }

        #endregion

        #region Lifetime Management

        public void GoToStartPage()
        {
            GoToTorrentList(TorrentList.CreateListPage());
        }

        #endregion

        #region Application Navigation

        public void GoToTorrentList(TorrentListPage page)
        {
            // A null page throws even when there is no session to navigate.
            if (page == null)
                throw new ArgumentNullException("page", "Must specify page");

            if (_Session == null)
            {
                return;
            }

            // Setup the page session data.
            Dictionary<string, Object> pageData = new Dictionary<string, object>();
            pageData["Page"] = page;
            pageData["Application"] = this;

            // Navigate the page session.
            _Session.GoToPage("resx://MCEMediaManager/MCEMediaManager.Resources/TorrentList", pageData);
        }

        public void GoToAddTorrentPage()
        {
            // The search page is created or reused before the session check, so it is cached even
            // when no navigation happens.
            TorrentSearchPage page = TorrentList.CreateSearchPage();
            if (_Session == null)
            {
                return;
            }

            // Setup the page session data.
            Dictionary<string, Object> pageData = new Dictionary<string, object>();
            pageData["Page"] = page;
            pageData["Application"] = this;

            // Navigate the page session.
            _Session.GoToPage("resx://MCEMediaManager/MCEMediaManager.Resources/AddTorrent", pageData);
        }

        #endregion

        #region Properties

        public Torrents TorrentList
        {
            get 
            {
                return _TorrentList;
            }
            set 
            {
                _TorrentList = value; 
            }
        }

        public MediaCenterEnvironment MediaCenterEnvironment
        {
            get
            {
                // The parameterless constructor leaves the host null, so this is null for such
                // instances.
                if (_Host == null)
                    return null;
                return _Host.MediaCenterEnvironment;
            }
        }
        #endregion

        #region Misc Methods

        public void MessageBox(string text, string caption, int timeout, bool modal)
        {
            if (_Host == null) return;

            MediaCenterEnvironment mce = _Host.MediaCenterEnvironment;

            // Shows a dialog with only an Ok button and no image; closing it reaches
            // DialogResultCompletion, whose body takes no action.
            mce.Dialog(
                text, caption,
                new DialogButtons[] { DialogButtons.Ok },
                timeout,
                modal, null,
                new DialogClosedCallback(DialogResultCompletion)
                );
        }

        static void DialogResultCompletion(DialogResult dialogResult)
        {

        }

        #endregion

        #region State

        private AddInHost _Host;
        private HistoryOrientedPageSession _Session;
        private Torrents _TorrentList;

        #endregion

    }
}
