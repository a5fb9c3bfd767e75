using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using MCEMediaManager;
using Microsoft.MediaCenter.Hosting;
using Microsoft.Win32;
using Stubs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The add-in as the host example joins it, against the web panel stand-in, with its settings
    /// in a registry store of the tests' own and the show feed reached through the stand-in as a
    /// proxy.
    /// </summary>
    public class MCEMediaManagerTests : IDisposable
    {
        const string Pages = "resx://MCEMediaManager/MCEMediaManager.Resources/";
        WebPanel m_Panel;
        StringWriter m_Console = new StringWriter();
        TextWriter m_OldConsole = Console.Out;

        static MCEMediaManagerTests()
        {
            // Runs once before any test and points Mono's registry at a new temporary folder, so
            // the keys SetPassword writes under LocalMachine land in a store of the tests' own.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "mcemm-tests-" + Guid.NewGuid()));
        }

        public MCEMediaManagerTests()
        {
            // Port 0 lets the system pick a free port. Port reads the bound port only once Start
            // has run, which is why SetPassword and the proxy come after Start. Each test gets a
            // new panel whose table is read again from data.json.
            m_Panel = new WebPanel(0, "admin", "secret", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
            m_Panel.Start();
            SetPassword("secret");
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + m_Panel.Port, true);
            // Dialogs in the stub environment write to the console, so output is captured before
            // launch for the download tests to inspect.
            Console.SetOut(m_Console);
            MyAddIn addIn = new MyAddIn();
            addIn.Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
            addIn.Launch(new AddInHost());
        }

        public void Dispose()
        {
            Console.SetOut(m_OldConsole);
            m_Panel.Stop();
        }

        void SetPassword(string password)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\MCE Media Manager");
            key.SetValue("uTorrentServer", "127.0.0.1");
            key.SetValue("uTorrentUsername", "admin");
            key.SetValue("uTorrentPassword", password);
            key.SetValue("uTorrentPort", m_Panel.Port);
        }

        static object PageData(string name)
        {
            return HistoryOrientedPageSession.Current.CurrentPageData[name];
        }

        /// <summary>
        /// Joins each DisplayName followed by a bar, so items A and B give "A|B|" and an empty list
        /// gives "".
        /// </summary>
        static string Shown(IList content)
        {
            string names = "";
            foreach (TorrentItem item in content)
                names += item.DisplayName + "|";
            return names;
        }

        [Fact]
        public void LaunchShowsDownloadingAndFiltersChangeTheList()
        {
            // Launch leaves the session on the TorrentList page, with the Application and the page
            // object in its data.
            Assert.Equal(Pages + "TorrentList", HistoryOrientedPageSession.Current.CurrentPage);
            Assert.Same(Application.Current, PageData("Application"));
            TorrentListPage page = (TorrentListPage)PageData("Page");
            Assert.Equal("Office, The - S03E04.avi 45%|Heroes - S02E05.avi 12%|", Shown(page.Content));

            page.Filters.Chosen = "seeding";
            Assert.Equal("Lost - S04E01.avi 100%|", Shown(page.Content));
            page.Filters.Chosen = "all";
            // "all" lists every row of the data file's table, which holds four torrents.
            Assert.Equal(4, page.Content.Count);
        }

        [Fact]
        public void EveryPageAndTheMarkupItUsesLoadFromTheAddIn()
        {
            string markup = System.Text.Encoding.UTF8.GetString(HistoryOrientedPageSession.Current.CurrentMarkup);
            Application.Current.GoToAddTorrentPage();
            Assert.Equal(Pages + "AddTorrent", HistoryOrientedPageSession.Current.CurrentPage);
            markup += System.Text.Encoding.UTF8.GetString(HistoryOrientedPageSession.Current.CurrentMarkup);

            foreach (Match reference in Regex.Matches(markup, "resx://[^\"]+"))
                Assert.NotEmpty(HistoryOrientedPageSession.LoadResource(reference.Value));
            Assert.Throws<System.Resources.MissingManifestResourceException>(delegate { HistoryOrientedPageSession.LoadResource(Pages + "Missing"); });
        }

        [Fact]
        public void SearchShowsTheFeedsMatchesAndDownloadSendsOne()
        {
            Application.Current.GoToAddTorrentPage();
            TorrentSearchPage page = (TorrentSearchPage)PageData("Page");
            // The panel's feed filter ignores case, so the upper-case text still matches feed
            // titles containing office.
            page.SearchText = "OFFICE";
            Assert.Equal("Office, The - S03E05.avi 0%|Office, The - S03E06.avi 0%|", Shown(page.Content));

            TorrentItem result = (TorrentItem)page.Content[0];
            // After a successful download, the dialog text lands in the captured console and the
            // new torrent appears in the downloading list at 0%, because the panel adds links as
            // started with no progress.
            Assert.True(result.Download());
            Assert.Contains("Office, The - S03E05.avi downloading.", m_Console.ToString());
            Assert.Contains("Office, The - S03E05.avi 0%|", Shown(Application.Current.TorrentList.DownloadingTorrents.Options));
        }

        [Fact]
        public void DownloadFailsWithAWrongPassword()
        {
            Application.Current.GoToAddTorrentPage();
            TorrentSearchPage page = (TorrentSearchPage)PageData("Page");
            page.SearchText = "lost";
            // The password changes only after the results are in. Feed searches reach the panel
            // with no login, so only the download meets the Basic check and gets 401.
            SetPassword("wrong");
            // Disposing drops the session, so the next one reads the settings again.
            Application.Current.TorrentList.Dispose();

            Assert.False(((TorrentItem)page.Content[0]).Download());
            Assert.Contains("There was an error downloading Lost - S04E02.avi", m_Console.ToString());

            // The failed session is not kept, so the mended setting is read on the next try.
            SetPassword("secret");
            Assert.True(((TorrentItem)page.Content[0]).Download());
        }

        [Theory]
        [InlineData("the.office.s01e02.hdtv.avi", "Office, The - S01E02.avi")]
        [InlineData("Heroes 1x02.avi", "Heroes - S01E02.avi")]
        [InlineData("scrubs_102.avi", "Scrubs - S01E02.avi")]
        [InlineData("Smallville-1002.mkv", "Smallville - S10E02.mkv")]
        [InlineData("Lost_WABC_2007_05_13_20_00_00.dvr-ms", "Lost - 13052007.dvr-ms")]
        [InlineData("s01e02.avi", "s01e02.avi")]
        [InlineData("Lost_WABC.dvr-ms", "Lost_WABC.dvr-ms")]
        public void FixNameTidiesReleaseNames(string name, string expected)
        {
            // Cases cover the forms s01e02, 1x02, 102 and 1002, and a recorded-TV name whose date
            // 2007_05_13 becomes day, month and year, 13052007. The last two names match no
            // pattern and come back unchanged.
            Assert.Equal(expected, TorrentItem.FixName(name));
        }

        [Fact]
        public void ProperCaseUppercasesEachWordsFirstLetter()
        {
            Assert.Equal("The Office", TorrentItem.ProperCase("THE OFFICE"));
            // Each space-separated word keeps only its first character raised, so a word starting
            // with a digit stays lower case after it, and "24HOURS" becomes "24hours".
            Assert.Equal("24hours Later", TorrentItem.ProperCase("24HOURS later"));
        }
    }
}
