/*
 * Media Center entry point: Launch creates a fresh history page session, builds the Application
 * around it and the host, and opens the torrent list page; Initialize and Uninitialize take no
 * action.
 */
using MCEMediaManager;
using Microsoft.MediaCenter.Hosting;
using System.Collections.Generic;

namespace MCEMediaManager
{
    public class MyAddIn : IAddInModule, IAddInEntryPoint
    {
        private static HistoryOrientedPageSession s_session;

        public void Initialize(Dictionary<string, object> appInfo,
            Dictionary<string, object> entryPointInfo)
        {
        }

        public void Uninitialize()
        {
        }

        public void Launch(AddInHost host)
        {
            s_session = new HistoryOrientedPageSession();

            Application app = new Application(s_session, host);
            app.GoToStartPage();
        }
    }
}
