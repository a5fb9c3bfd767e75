// Stand-in for Windows Media Center's hosting API (Microsoft.MediaCenter and
// Microsoft.MediaCenter.Hosting), which can't be had and is not rebuilt: only the members that the
// add-in calls. Dialogs go to the console, and a page session loads the page's markup resource
// and keeps what it was sent to, for a host program to show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using Microsoft.MediaCenter.Hosting;

namespace Microsoft.MediaCenter
{
    public enum DialogButtons
    {
        Ok = 1
    }

    public enum DialogResult
    {
        Ok = 1
    }

    public delegate void DialogClosedCallback(DialogResult result);

    public class MediaCenterEnvironment
    {
        /// <summary>
        /// Writes the caption and text to the console, then answers Ok at once.
        /// </summary>
        public void Dialog(string text, string caption, IEnumerable buttons, int timeout, bool isModal, string imagePath, DialogClosedCallback callback)
        {
            Console.WriteLine("[" + caption + "] " + text);
            if (callback != null)
                callback(DialogResult.Ok);
        }
    }
}

namespace Microsoft.MediaCenter.Hosting
{
    public interface IAddInModule
    {
        void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo);
        void Uninitialize();
    }

    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }

    public class AddInHost
    {
        private MediaCenterEnvironment m_Environment = new MediaCenterEnvironment();

        public MediaCenterEnvironment MediaCenterEnvironment
        {
            get
            {
                return m_Environment;
            }
        }
    }

    public class HistoryOrientedPageSession
    {
        private static HistoryOrientedPageSession s_Current;
        private string m_CurrentPage;
        private IDictionary<string, object> m_CurrentPageData;
        private byte[] m_CurrentMarkup;

        public HistoryOrientedPageSession()
        {
            s_Current = this;
        }

        /// <summary>
        /// The last session made, as the host holds it to show its pages.
        /// </summary>
        public static HistoryOrientedPageSession Current
        {
            get
            {
                return s_Current;
            }
        }
        public string CurrentPage
        {
            get
            {
                return m_CurrentPage;
            }
        }
        public IDictionary<string, object> CurrentPageData
        {
            get
            {
                return m_CurrentPageData;
            }
        }
        public byte[] CurrentMarkup
        {
            get
            {
                return m_CurrentMarkup;
            }
        }

        /// <summary>
        /// Loads the markup that resx://Assembly/BaseName/Name names; a missing one is an error.
        /// </summary>
        public void GoToPage(string source, IDictionary<string, object> uiProperties)
        {
            m_CurrentMarkup = LoadResource(source);
            m_CurrentPage = source;
            m_CurrentPageData = uiProperties;
        }

        public static byte[] LoadResource(string source)
        {
            string[] parts = source.Substring("resx://".Length).Split('/');
            Assembly assembly = Assembly.Load(parts[0]);
            byte[] markup = new ResourceManager(parts[1], assembly).GetObject(parts[2]) as byte[];
            if (markup == null)
                throw new MissingManifestResourceException("No resource at " + source);
            return markup;
        }
    }
}
