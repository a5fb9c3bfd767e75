using System;
using System.Collections.Generic;
using MCEMediaManager;
using Microsoft.MediaCenter.Hosting;

namespace MCEHost
{
    /// <summary>
    /// Does the host's part for the add-in on the stand-in host: launches it, shows the page the
    /// session was sent to, and takes each line typed as the remote's input on that page, as the
    /// page's markup does: downloading, seeding or all chooses that filter on the list page; add
    /// goes to the add page; search TEXT sets the add page's SearchText; a number chooses that
    /// result.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            MyAddIn addIn = new MyAddIn();
            addIn.Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
            addIn.Launch(new AddInHost());
            Show();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                object page = HistoryOrientedPageSession.Current.CurrentPageData["Page"];
                int index;
                if (line == "downloading" || line == "seeding" || line == "all")
                {
                    if (!(page is TorrentListPage))
                        Application.Current.GoToStartPage();
                    Application.Current.TorrentList.CreateListPage().Filters.Chosen = line;
                }
                else if (line == "add")
                    Application.Current.GoToAddTorrentPage();
                else if (line.StartsWith("search ") && page is TorrentSearchPage)
                    ((TorrentSearchPage)page).SearchText = line.Substring("search ".Length);
                else if (int.TryParse(line, out index) && page is TorrentSearchPage)
                    ((TorrentItem)((TorrentSearchPage)page).Content[index]).Download();
                Show();
            }
            addIn.Uninitialize();
        }

        static void Show()
        {
            HistoryOrientedPageSession session = HistoryOrientedPageSession.Current;
            Console.WriteLine("== " + session.CurrentPage);
            ContentPage page = (ContentPage)session.CurrentPageData["Page"];
            for (int i = 0; i < page.Content.Count; i++)
            {
                Console.WriteLine(i + ": " + ((TorrentItem)page.Content[i]).DisplayName);
            }
        }
    }
}
