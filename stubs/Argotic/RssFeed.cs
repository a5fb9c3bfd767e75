// Stand-in for Argotic.Syndication's RssFeed and RssItem, which no registry serves: it fetches an
// RSS 2.0 feed with WebRequest, so proxy settings apply, and reads its channel's items.
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;

namespace Argotic.Syndication
{
    public class RssFeed
    {
        private RssChannel m_Channel = new RssChannel();

        public RssChannel Channel
        {
            get
            {
                return m_Channel;
            }
        }

        public static RssFeed Create(Uri source)
        {
            RssFeed feed = new RssFeed();
            XmlDocument document = new XmlDocument();
            using (WebResponse response = WebRequest.Create(source).GetResponse())
            {
                document.Load(response.GetResponseStream());
            }
            foreach (XmlElement element in document.SelectNodes("/rss/channel/item"))
            {
                // Only title, link and description are read into each item. Argotic's RssItem also
                // carries fields such as the publication date, author and guid, which this stub
                // has no members for.
                RssItem item = new RssItem();
                item.Title = Text(element, "title");
                item.Link = new Uri(Text(element, "link"));
                item.Description = Text(element, "description");
                feed.Channel.Items.Add(item);
            }
            return feed;
        }

        static string Text(XmlElement element, string name)
        {
            XmlNode node = element.SelectSingleNode(name);
            if (node == null)
                return null;
            return node.InnerText;
        }
    }

    public class RssChannel
    {
        private List<RssItem> m_Items = new List<RssItem>();

        public List<RssItem> Items
        {
            get
            {
                return m_Items;
            }
        }
    }

    public class RssItem
    {
        private string m_Title;
        private Uri m_Link;
        private string m_Description;

        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value;
            }
        }
        public Uri Link
        {
            get
            {
                return m_Link;
            }
            set
            {
                m_Link = value;
            }
        }
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }
    }
}
