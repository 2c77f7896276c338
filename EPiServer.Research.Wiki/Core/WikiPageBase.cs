/*
 * Base page for wiki templates. On a request with feed=RSS or feed=Atom, OnPreInit writes an XML
 * feed built from FeedSource and ends the response before the page's normal processing continues.
 * On a normal load, OnLoad adds header links to those two feed URLs and registers the wiki
 * scripts. For users without Administer access, it can also block right-click, depending on a
 * setting on the wiki root. Derived pages choose the feed items by overriding FeedSource, and all
 * feed URLs go through CreateExternalLink.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using EPiServer.Core;
using EPiServer.Core.Html;
using EPiServer.Web;
using EPiServer.Configuration;
using System.Text;
using System.Xml;
using EPiServer.Filters;
using EPiServer.Templates.RelatePlus.Templates.PageEntity;

namespace EPiServer.Research.Wiki.Core
{
	/// <summary>
	/// Wiki base page
	/// </summary>
	public class WikiPageBase : TemplatePage
	{
		/// <summary>
		/// At int.MaxValue, the feed loops are limited in practice only by FeedSource.Count.
		/// </summary>
		private int FeedCount
		{
			get
			{
				return int.MaxValue;
			}
		}

		/// <summary>
		/// The base returns an empty collection, so feeds from pages that do not override this hold
		/// only channel data. The feed loops read this property on every pass, so an override that
		/// builds a new collection must return the same pages in the same order each time.
		/// </summary>
		protected virtual PageDataCollection FeedSource
		{
			get
			{
				return new PageDataCollection(); // Override to have nodes in the rss feed
			}
		}

		private PageEntity _currentPageEntity;

		/// <summary>
		/// The page entity of the current article, created on first use; null for other pages.
		/// </summary>
		public PageEntity CurrentPageEntity
		{
			get
			{
				// The entity is looked up once per page instance by page GUID and created if none
				// exists yet. For pages of any other page type, the field stays null and this
				// check runs again on every read.
				if (_currentPageEntity == null && CurrentPage.PageTypeName == WikiManager.WIKIARTICLENAME)
				{
					_currentPageEntity = PageEntityHandler.GetPageEntityByGUID(CurrentPage.PageGuid);
					if (_currentPageEntity == null)
						_currentPageEntity = PageEntityHandler.AddPageEntity((PageEntity)Activator.CreateInstance(PageEntityUtils.GetPageEntityType(CurrentPage), CurrentPage.PageGuid, EPiServer.Common.SiteHandler.CurrentSite));
				}
				return _currentPageEntity;
			}
		}

		protected override void OnPreInit(EventArgs e)
		{ //Checks for the 'feed' querystring parameter, reads it and creates the corresponding feed. Then ends the page reuest.
			// The comparison ignores case, so feed=rss also selects the RSS writer. A missing
			// parameter matches neither branch, and the page renders normally.
			if (string.Compare(this.Request["feed"], "RSS", true) == 0)
			{
				this.Response.ContentEncoding = Encoding.UTF8;
				this.Response.ContentType = "text/xml";
				this.WriteRSS();
				// Ending the response here stops the rest of the page life cycle, so no template
				// markup follows the XML.
				this.Response.End();
			}
			else if (string.Compare(this.Request["feed"], "Atom", true) == 0)
			{
				this.Response.ContentEncoding = Encoding.UTF8;
				this.Response.ContentType = "text/xml";
				this.WriteAtom();
				this.Response.End();
			}
		}

		protected override void OnLoad(EventArgs e)
		{ //Create the two livebookmark links in the head
			HtmlLink link = new HtmlLink();
			// Both links use this URL, joined with '?' or '&' depending on whether it already has
			// a query string. For example, a URL ending in ?id=12 gives ?id=12&feed=RSS, and one
			// with no query gives ?feed=RSS.
			string url = CreateExternalLink(this.CurrentPage);
			string questionSign = "?";
			if (url.Contains("?"))
			{
				questionSign = "&";
			}
			link.Href = string.Format("{0}{1}feed=RSS", url, questionSign);
			link.Attributes.Add("rel", "alternate");
			link.Attributes.Add("type", "application/rss+xml");
			link.Attributes.Add("title", string.Format("RSS {0} ", this.CurrentPage.PageName));
			this.Header.Controls.Add(link);
			link = new HtmlLink();
			link.Href = string.Format("{0}{1}feed=Atom", url, questionSign);
			link.Attributes.Add("rel", "alternate");
			link.Attributes.Add("type", "application/atom+xml");
			link.Attributes.Add("title", string.Format("Atom {0} ", this.CurrentPage.PageName));
			this.Header.Controls.Add(link);

			this.RegisterScriptFile("~/EPiServer.Research.Wiki/js/rollover.js");
			this.RegisterScriptFile("~/EPiServer.Research.Wiki/js/jquery-1.3.1.js");
			this.RegisterScriptFile("~/EPiServer.Research.Wiki/js/jquery.autocomplete.js");
			this.RegisterScriptFile("~/EPiServer.Research.Wiki/js/jquery.filestyle.js");
			this.RegisterScriptFile("~/EPiServer.Research.Wiki/js/jquery-ui-personalized-1.6rc6.min.js");

            PageData root = WikiManager.Instance.GetWikiRoot(this.CurrentPageLink);
            // Right-click blocking applies only when the user lacks Administer access and the wiki
            // root's EditorRemoveRightClick value is set and true. The null check must come before
            // the cast, because casting null to bool throws.
            if (!this.CurrentPage.QueryDistinctAccess(EPiServer.Security.AccessLevel.Administer))
            {
                if (root["EditorRemoveRightClick"] != null)
                {
                    bool blockrightclick = (bool)root["EditorRemoveRightClick"];
                    if (blockrightclick)
                    {
                        WikiManager.Instance.RemoveRightClick((PageBase)this.Page);
                    }
                }
            }


			base.OnLoad(e);
		}

		//Writes the rss.xml document
		protected virtual void WriteRSS()
		{
			XmlTextWriter xml = new XmlTextWriter(this.Response.OutputStream, Encoding.UTF8);
			xml.WriteStartDocument();
			xml.WriteStartElement("rss");
			xml.WriteAttributeString("version", "2.0");
			xml.WriteAttributeString("xmlns:dc", "http://purl.org/dc/elements/1.1/");
			xml.WriteStartElement("channel");
			xml.WriteElementString("language", this.CurrentPage.LanguageID);
			xml.WriteElementString("title", this.CurrentPage.PageName);
			xml.WriteElementString("link", Settings.Instance.SiteUrl.ToString());
			xml.WriteElementString("description", this.CurrentPage["Description"] as string);
			xml.WriteElementString("ttl", "60");
			xml.WriteElementString("generator", "EPiServer Wiki");

			string url;
			PageData pd;
			for (var i = 0; i < FeedSource.Count && i < FeedCount; i++)
			{
				pd = FeedSource[i];
				url = CreateExternalLink(pd);
				xml.WriteStartElement("item");
				xml.WriteElementString("title", pd.PageName);
				xml.WriteElementString("link", url);
				// The item text is MainBody with HTML removed, with 250 passed as the length
				// limit.
				xml.WriteElementString("description", TextIndexer.StripHtml((string)pd["MainBody"], 250));
				xml.WriteElementString("guid", url);
				// The change time is converted to UTC and written in the "r" (RFC 1123) form used
				// by RSS 2.0.
				xml.WriteElementString("pubDate", pd.Changed.ToUniversalTime().ToString("r"));
				foreach (int c in pd.Category)
				{
					xml.WriteElementString("category", pd.Category.GetCategoryName(c));
				}
				xml.WriteEndElement();
			}

			xml.WriteEndElement();
			xml.WriteEndElement();
			xml.WriteEndDocument();
			xml.Close();
		}
		//Writes the atom.xml file
		protected virtual void WriteAtom()
		{
			// Built like WriteRSS but as an Atom feed. The feed id is the current page's external
			// link, and its updated time is the moment of the request. Each entry uses its URL as
			// both link and id.
			XmlTextWriter xml = new XmlTextWriter(this.Response.OutputStream, Encoding.UTF8);
			xml.WriteStartDocument();
			xml.WriteStartElement("feed");
			xml.WriteAttributeString("xmlns", "http://www.w3.org/2005/Atom");
			xml.WriteStartElement("title");
			xml.WriteAttributeString("type", "text");
			xml.WriteValue(this.CurrentPage.PageName);
			xml.WriteEndElement();
			xml.WriteStartElement("link");
			xml.WriteAttributeString("href", Settings.Instance.SiteUrl.ToString());
			xml.WriteEndElement();
			// The "o" format writes the UTC time in ISO 8601 form.
			xml.WriteElementString("updated", DateTime.Now.ToUniversalTime().ToString("o"));
			xml.WriteElementString("id", CreateExternalLink(this.CurrentPage));
			xml.WriteStartElement("generator");
			xml.WriteAttributeString("uri", Settings.Instance.SiteUrl.ToString());
			xml.WriteAttributeString("version", "1.0");
			xml.WriteValue("Wiki");
			xml.WriteEndElement();

			string url;
			PageData pd;
			for (var i = 0; i < FeedSource.Count && i < FeedCount; i++)
			{
				pd = FeedSource[i];
				url = CreateExternalLink(pd);
				xml.WriteStartElement("entry");
				xml.WriteElementString("title", pd.PageName);
				xml.WriteStartElement("link");
				xml.WriteAttributeString("href", url);
				xml.WriteEndElement();
				xml.WriteElementString("id", url);
				xml.WriteElementString("updated", pd.Changed.ToUniversalTime().ToString("o"));
				xml.WriteElementString("summary", TextIndexer.StripHtml((string)pd["MainBody"], 250));
				xml.WriteEndElement();
			}

			xml.WriteEndElement();
			xml.WriteEndDocument();
			xml.Close();
		}

		//Helper function for rendering links in feeds
		public string CreateExternalLink(PageData page)
		{
			// With friendly URLs enabled and a URL the permanent-link utility can map, LinkURL is
			// rewritten in place to its external form and prefixed with the configured site URL.
			// Otherwise it is returned unchanged, without that prefix.
			UrlBuilder url = new UrlBuilder(page.LinkURL);
			if (UrlRewriteProvider.IsFurlEnabled && PermanentLinkUtility.IsMappableUrl(url))
			{
				EPiServer.Global.UrlRewriteProvider.ConvertToExternal(url, null, Encoding.UTF8);
				return UriSupport.Combine(Settings.Instance.SiteUrl.ToString(), url.ToString());
			}
			else
				return url.ToString();
		}
	}
}
