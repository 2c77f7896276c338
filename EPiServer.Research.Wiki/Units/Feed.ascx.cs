/*
 * Serves a page and its children as an RSS 2.0 or Atom feed, and advertises both feeds in the page
 * head. OnInit checks the feed query value without regard to case. On a match it sets UTF-8 XML
 * output, writes the feed straight to the response stream and ends the response, so normal
 * rendering never happens. Otherwise OnLoad adds two alternate links that point back at this page
 * with feed=RSS or feed=Atom appended. Both writers walk FeedSource, which rebuilds the list of
 * children plus the current page on every read, and they build item URLs through
 * CreateExternalLink.
 */
using System;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer.Core;
using EPiServer;
using System.Web.UI.WebControls;
using System.Xml;
using System.Text;
using System.Web.UI.HtmlControls;
using EPiServer.Configuration;
using EPiServer.Core.Html;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.Web;

namespace EPiServer.Research.Wiki.Units
{
    public class Feed : WikiElement
    {
        protected global::EPiServer.Web.WebControls.Translate Translate1;
        protected global::System.Web.UI.WebControls.Literal litRSS;
        protected global::System.Web.UI.WebControls.Literal litAtom;

        /// <summary>
        /// Cache for baseUrl; an empty string means it has not been built yet.
        /// </summary>
        private string _baseUrl = string.Empty;

        private string baseUrl
        {
            get
            {
                // Built once per control instance from the current page's external link plus "?"
                // or "&", so a query pair can be appended directly: "/wiki/" becomes "/wiki/?" and
                // "/page?id=3" becomes "/page?id=3&".
                if (_baseUrl == string.Empty)
                {
                    _baseUrl = CreateExternalLink(CurrentPage);

                    string identifier = "?";
                    if (_baseUrl.Contains(identifier))
                        _baseUrl += "&";
                    else
                        _baseUrl += "?";
                }

                return _baseUrl;
            }
        }

        public string RSSLink
        {
            get
            {
                return baseUrl + "feed=RSS";
            }
        }

        public string ATOMLink
        {
            get
            {
                // Upper-case ATOM still selects the Atom feed, because OnInit compares the value
                // without regard to case.
                return baseUrl + "feed=ATOM";
            }
        }

        protected PageDataCollection FeedSource
        {
            get
            {
                // Not cached, so every read fetches and filters the children again, including both
                // the Count test and the indexer in the writer loops.
                return GetFeedPages();
            }
        }

        private PageDataCollection GetFeedPages()
        {
            // The children go in first and the current page last, so the current page ends up as
            // the final entry. FilterForVisitor then removes pages the current visitor should not
            // see.
            return               
                FilterForVisitor.Filter(new PageDataCollection()
                {
                    DataFactory.Instance.GetChildren(CurrentPage.PageLink),
                    CurrentPage
                });
        }

        #region Page and Control Events
        protected override void OnLoad(EventArgs e)
        {
            HtmlLink l = new HtmlLink();

            // Builds the same form as baseUrl but chooses the separator itself, e.g. "/page?id=3"
            // gives "/page?id=3&feed=RSS".
            string rssLink = CreateExternalLink(CurrentPage);

            string identifier = "?";
            if (rssLink.Contains("?"))
            {
                identifier = "&";
            }

            l.Href = string.Format("{0}{1}feed=RSS", rssLink, identifier);
            l.Attributes.Add("rel", "alternate");
            l.Attributes.Add("type", "application/rss+xml");
            l.Attributes.Add("title", string.Format("RSS {0} ", CurrentPage.PageName));
            // Page.Header is only available when the hosting page has a server-side head element.
            Page.Header.Controls.Add(l);

            l = new HtmlLink();
            l.Href = string.Format("{0}{1}feed=Atom", rssLink, identifier);
            l.Attributes.Add("rel", "alternate");
            l.Attributes.Add("type", "application/atom+xml");
            l.Attributes.Add("title", string.Format("Atom {0} ", CurrentPage.PageName));
            Page.Header.Controls.Add(l);

            base.OnLoad(e);
        }

        /// <summary>
        /// int.MaxValue means the writer loops stop only when the feed pages run out.
        /// </summary>
        private int FeedCount
        {
            get { return int.MaxValue; }
        }

        protected override void OnInit(EventArgs e)
        {
            // The comparison ignores case, so "rss" and "Rss" both match; when there is no feed
            // value, Request returns null and neither branch matches.
            if (string.Compare(Request["feed"], "RSS", true) == 0)
            {
                Response.ContentEncoding = Encoding.UTF8;
                Response.ContentType = "text/xml";

                WriteRSS();
                // Response.End stops the request here, so nothing of the page's own output follows
                // the feed XML.
                Response.End();
            }
            else if (string.Compare(Request["feed"], "Atom", true) == 0)
            {
                Response.ContentEncoding = Encoding.UTF8;
                Response.ContentType = "text/xml";

                WriteAtom();
                Response.End();
            }
            base.OnInit(e);
        }

        protected virtual void WriteRSS()
        {
            // Writes to the raw output stream, bypassing page rendering; the UTF-8 encoding here
            // matches the ContentEncoding set in OnInit.
            XmlTextWriter xw = new XmlTextWriter(Response.OutputStream, Encoding.UTF8);
            xw.WriteStartDocument();
            xw.WriteStartElement("rss");
            xw.WriteAttributeString("version", "2.0");
            xw.WriteAttributeString("xmlns:dc", "http://purl.org/dc/elements/1.1/");
            xw.WriteStartElement("channel");
            xw.WriteElementString("language", CurrentPage.LanguageID);
            xw.WriteElementString("title", CurrentPage.PageName);
            // The channel link is the site root, not this page.
            xw.WriteElementString("link", Settings.Instance.SiteUrl.ToString());
            xw.WriteElementString("description", CurrentPage["Description"] as string);
            // A ttl of 60 lets feed readers cache the channel for 60 minutes.
            xw.WriteElementString("ttl", "60");
            xw.WriteElementString("generator", "EPiServer Wiki");

            string link;
            PageData pd;
            for (int i = 0; i < FeedSource.Count && i < FeedCount; i++)
            {
                pd = FeedSource[i];
                link = CreateExternalLink(pd);

                xw.WriteStartElement("item");
                xw.WriteElementString("title", pd.PageName);
                xw.WriteElementString("link", link);

                // StripHtml removes the markup from MainBody, with 250 as the length limit for the
                // description.
                xw.WriteElementString("description", TextIndexer.StripHtml((string)pd["MainBody"], 250));
                // The guid is the item's own external link, so it changes if the page URL changes.
                xw.WriteElementString("guid", link);
                // "r" gives the RFC 1123 date format that RSS pubDate expects; it labels the time GMT
                // without converting it, so the time is made universal first.
                xw.WriteElementString("pubDate", pd.Changed.ToUniversalTime().ToString("r"));

                // Writes one category element per category id on the page, using the name that the
                // page's category list gives for it.
                foreach (Int32 catId in pd.Category)
                    xw.WriteElementString("category", pd.Category.GetCategoryName(catId));

                xw.WriteEndElement();
            }

            // Closes channel and then rss; WriteEndDocument closes anything still open.
            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndDocument();
            xw.Close();
        }

        protected virtual void WriteAtom()
        {
            XmlTextWriter xmlWriter = new XmlTextWriter(Response.OutputStream, Encoding.UTF8);
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("feed");
            xmlWriter.WriteAttributeString("xmlns", "http://www.w3.org/2005/Atom");

            xmlWriter.WriteStartElement("title");
            xmlWriter.WriteAttributeString("type", "text");
            xmlWriter.WriteValue(CurrentPage.PageName);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("link");
            xmlWriter.WriteAttributeString("href", Settings.Instance.SiteUrl.ToString());
            xmlWriter.WriteEndElement();

            // The feed-level updated value is the time of the request, not the latest page change.
            // "o" on a UTC time gives ISO 8601 with a trailing Z.
            xmlWriter.WriteElementString("updated", DateTime.Now.ToUniversalTime().ToString("o"));
            // The feed id is the current page's external link.
            xmlWriter.WriteElementString("id", CreateExternalLink(CurrentPage));
            xmlWriter.WriteStartElement("generator");
            xmlWriter.WriteAttributeString("uri", Settings.Instance.SiteUrl.ToString());
            xmlWriter.WriteAttributeString("version", "1.0");
            xmlWriter.WriteValue("EPiServer Wiki");
            xmlWriter.WriteEndElement();

            string link;
            PageData pd;
            for (int i = 0; i < FeedSource.Count && i < FeedCount; i++)
            {
                pd = FeedSource[i];

                link = CreateExternalLink(pd);

                xmlWriter.WriteStartElement("entry");
                xmlWriter.WriteElementString("title", pd.PageName);
                xmlWriter.WriteStartElement("link");
                xmlWriter.WriteAttributeString("href", link);
                xmlWriter.WriteEndElement();
                // The entry id is the same as its link.
                xmlWriter.WriteElementString("id", link);
                xmlWriter.WriteElementString("updated", pd.Changed.ToUniversalTime().ToString("o"));
                xmlWriter.WriteElementString("summary", TextIndexer.StripHtml((string)pd["MainBody"], 250));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
        }
        #endregion

        /// <summary>
        /// With friendly URLs enabled and a mappable link, this converts the internal URL to its
        /// friendly form and prefixes the site URL to make it absolute. Otherwise it returns
        /// LinkURL unchanged, which may stay relative.
        /// </summary>
        public string CreateExternalLink(PageData page)
        {
            UrlBuilder url = new UrlBuilder(page.LinkURL);

            if (UrlRewriteProvider.IsFurlEnabled && PermanentLinkUtility.IsMappableUrl(url))
            {
                // ConvertToExternal rewrites url in place, so the following line uses the
                // converted value.
                Global.UrlRewriteProvider.ConvertToExternal(url, null, Encoding.UTF8);
                return UriSupport.Combine(Settings.Instance.SiteUrl.ToString(), url.ToString());
            }
            else
                return url.ToString();
        }        

        protected override string GetAscxUrl()
        {
            return "~/EPiServer.Research.Wiki/Units/Feed.ascx"; 
        }
    }
}
