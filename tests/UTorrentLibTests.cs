/*
 * xUnit tests that drive UTorrentLib against a stub WebPanel, which is fed from data.json next to
 * the test binaries. xUnit builds a new instance for each test, so each test gets its own panel
 * and an initialized TorrentSession, and Dispose stops that panel afterwards. The tests check how
 * torrents are sorted into lists, that lists follow Stop, Start, Pause, Remove and add calls after
 * UpdateLists, and that a wrong password fails. They also check that LoadFiles reads each file and
 * how raw JSON rows are formatted into text.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Stubs;
using UTorrentLib;
using Xunit;

namespace Tests
{
    public class UTorrentLibTests : IDisposable
    {
        WebPanel m_Panel;
        TorrentSession m_Session;

        /// <summary>
        /// Start must run before the session is built, because the session reads m_Panel.Port
        /// afterwards; Initialize then fills the lists that every test reads.
        /// </summary>
        public UTorrentLibTests()
        {
            m_Panel = new WebPanel(0, "admin", "secret", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
            m_Panel.Start();
            m_Session = new TorrentSession("127.0.0.1", "admin", "secret", m_Panel.Port);
            m_Session.Initialize();
        }

        public void Dispose()
        {
            m_Panel.Stop();
        }

        /// <summary>
        /// Keeps each name only up to its first dot, so "lost.4x02.hdtv.avi" gives "lost". Every
        /// name must contain a dot, and an empty list gives "".
        /// </summary>
        static string Names(UTorrentList torrents)
        {
            string names = "";
            foreach (UTorrent torrent in torrents)
                names += torrent.Name.Substring(0, torrent.Name.IndexOf('.')) + " ";
            return names.Trim();
        }

        /// <summary>
        /// Parses one JSON array row and wraps it as a UTorrent; WinTestBindingTests also builds
        /// its rows with this helper.
        /// </summary>
        internal static UTorrent Row(string row)
        {
            return new UTorrent((JavaScriptArray)JavaScriptConvert.DeserializeObject(row), null);
        }

        [Fact]
        public void InitializeSortsEveryTorrentIntoOneList()
        {
            Assert.Equal("the heroes", Names(m_Session.TorrentsDownloading));
            Assert.Equal("lost", Names(m_Session.TorrentsSeeding));
            Assert.Equal("scrubs", Names(m_Session.TorrentsFinished));
            // TorrentsAll lists downloading, then seeding, then finished, in that order.
            Assert.Equal("the heroes lost scrubs", Names(m_Session.TorrentsAll));
            Assert.Equal("192Kb/s", m_Session.fDownloadSpeed);
            Assert.Equal("26Kb/s", m_Session.fUploadSpeed);
        }

        [Fact]
        public void UpdateListsFollowsThePanelsActions()
        {
            // The indexes follow the order from the first test: the downloading entries are "the"
            // then "heroes".
            UTorrent office = m_Session.TorrentsDownloading[0];
            UTorrent heroes = m_Session.TorrentsDownloading[1];
            UTorrent lost = m_Session.TorrentsSeeding[0];
            UTorrent scrubs = m_Session.TorrentsFinished[0];
            lost.Stop();
            scrubs.Start();
            office.Pause();
            heroes.Remove(true);
            Assert.True(m_Session.AddTorrentFromURL(new Uri("http://torrents.example.org/get/lost.4x02.hdtv.avi.torrent")));
            // Nothing is re-sorted until UpdateLists: stopped lost becomes finished, started
            // scrubs seeds, paused office stays downloading, heroes is gone, and the new URL
            // torrent joins downloading.
            m_Session.UpdateLists();

            Assert.Equal("the lost", Names(m_Session.TorrentsDownloading));
            Assert.Equal("scrubs", Names(m_Session.TorrentsSeeding));
            Assert.Equal("lost", Names(m_Session.TorrentsFinished));
            Assert.Equal("the lost scrubs lost", Names(m_Session.TorrentsAll));
            Assert.Equal("lost.4x02.hdtv.avi", m_Session.TorrentsAll[3].Name);
            // Status is a flag set, so the Paused bit is masked out before comparing.
            Assert.Equal(UTorrentStatus.Paused, office.Status & UTorrentStatus.Paused);

            office.Remove(false);
            // A removal, whichever argument it gets, also needs UpdateLists before the lists drop
            // the torrent.
            m_Session.UpdateLists();
            Assert.Equal("lost", Names(m_Session.TorrentsDownloading));
            Assert.Equal("lost scrubs lost", Names(m_Session.TorrentsAll));

            // A download stopped below 100% is finished, as Initialize sorts it.
            m_Session.TorrentsDownloading[0].Stop();
            m_Session.UpdateLists();
            Assert.Equal("", Names(m_Session.TorrentsDownloading));
            Assert.Equal("lost lost", Names(m_Session.TorrentsFinished));
        }

        [Fact]
        public void AddTorrentFromURLFailsWithAWrongPassword()
        {
            // The session is built without Initialize, so the first call to the panel is the add.
            TorrentSession wrong = new TorrentSession("127.0.0.1", "admin", "wrong", m_Panel.Port);
            Assert.False(wrong.AddTorrentFromURL(new Uri("http://torrents.example.org/get/a.torrent")));
            // The add reports failure as false, while Initialize lets the WebException escape.
            Assert.Throws<WebException>(delegate { wrong.Initialize(); });
        }

        [Fact]
        public void LoadFilesReadsEachFile()
        {
            UTorrent office = m_Session.TorrentsDownloading[0];
            office.LoadFiles();
            Assert.Equal(2, office.m_Files.Count);
            // Files keep the panel's order; the .nfo entry is second.
            UTorrentFile nfo = office.m_Files[1];
            Assert.Equal("the.office.s03e04.nfo", nfo.FileName);
            Assert.Equal("489Kb", nfo.fFileSize);
            Assert.Equal("100%", nfo.fPercent);
            Assert.Equal("Low", nfo.fPriority);
            Assert.Equal(45, office.m_Files[0].Percent);
            Assert.Equal("Normal", office.m_Files[0].fPriority);
        }

        [Fact]
        public void FiguresFormatSizesTimesAndPriorities()
        {
            UTorrent torrent = Row("[\"H\", 201, \"n\", 1613, 995, 0, 0, 0, 1024, 1536, 3725, \"\", 1, 2, 3, 4, 0, 0, 0]");
            Assert.Equal("1.5Kb", torrent.fSize);
            Assert.Equal("1.5Kb/s", torrent.fDownloadSpeed);
            // 3725 seconds is 1 h 2 min 5 s.
            Assert.Equal("01:02:05", torrent.fETA);
            Assert.Equal(99, torrent.Progress);
            Assert.Equal("3(4)", torrent.fSeeds);
            // The trailing 1, 2, 3, 4 come out as peers 1(2) and seeds 3(4).
            Assert.Equal("1(2)", torrent.fPeers);
            // 1024 is not divided again; -1 is no estimate.
            UTorrent large = Row("[\"H\", 0, \"n\", 2199023255552, 0, 0, 0, 0, 1024, 1048576, -1]");
            // 2199023255552 is 2 × 1024⁴, so it reaches the Tb unit; this shorter row is accepted
            // too.
            Assert.Equal("2Tb", large.fSize);
            Assert.Equal("1024b/s", large.fUploadSpeed);
            Assert.Equal("1024Kb/s", large.fDownloadSpeed);
            Assert.Equal("", large.fETA);

            UTorrentFile file = new UTorrentFile((JavaScriptArray)JavaScriptConvert.DeserializeObject("[\"f\", 1000, 757, 0]"), torrent);
            // 757 of 1000 gives 75, so the percentage is truncated, not rounded.
            Assert.Equal(75, file.Percent);
            Assert.Equal("Don't download", file.fPriority);
            // Priority 7 has no label and shows as an empty string.
            Assert.Equal("", new UTorrentFile((JavaScriptArray)JavaScriptConvert.DeserializeObject("[\"f\", 1, 1, 7]"), torrent).fPriority);
        }
    }
}
