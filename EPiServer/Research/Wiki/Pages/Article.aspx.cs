/*
 * Renders a wiki article. The "mode" query value picks the user control for the main area:
 * discussion, history or contents. In contents mode, the full editor is added for users with edit
 * rights when "edit" or "add" is requested, and one visit per article per browser is recorded
 * through a cookie. The page also exposes RSS and Atom links and a feed made of the article and
 * its children. An "editCallback" request is handled earlier, in OnInit, by taking an edit lock
 * and ending with an empty response.
 */
using System;
using EPiServer;
using EPiServer.Core;
using EPiServer.Editor;
using System.Web.UI.WebControls;
using EPiServer.Security;
using System.Web.Routing;
using System.Web;
using System.Xml.Serialization;
using EPiServer.Globalization;
using EPiServer.Filters;
using System.Linq;
using System.Web.UI;
using EPiServer.Web.PropertyControls;
using EPiServer.Web;
using System.Web.Security;
using EPiServer.Configuration;
using System.Security.Cryptography.X509Certificates;
using EPiServer.Personalization;
using System.Web.UI.HtmlControls;
using System.Linq.Expressions;
using EPiServer.Research.Wiki.Units;
using EPiServer.Research.Wiki.Core;
using EPiServer.Templates.RelatePlus.Templates.WikiX.Core;

namespace EPiServer.Research.Wiki.Pages
{
	public partial class Article : Core.WikiPageBase
	{
        protected ArticleMenu ArticleMenu1;
        protected PlaceHolder phTags;
        protected LinkedTags ltArticle;
        protected PlaceHolder MainPlaceHolder;
        protected Literal litRSS;
        protected Literal litAtom;
        protected LeftMenu LeftMenu1;

        /// <summary>
        /// An empty string means the base URL has not been built yet.
        /// </summary>
        private string _baseUrl = String.Empty;

        /// <summary>
        /// Builds the article's external link once per page instance, with a separator ready for a
        /// parameter. For example, a link without "?" gets "?" appended, while "...?id=5" becomes
        /// "...?id=5&amp;".
        /// </summary>
        private string baseUrl 
        {
            get
            {
                if (_baseUrl == String.Empty)
                {
                    _baseUrl = CreateExternalLink(CurrentPage);
                    string questionMark = "?";
                    if (_baseUrl.Contains(questionMark))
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
                // The result is the base link plus the feed parameter, for example "...?feed=RSS".
                return baseUrl + "feed=RSS";
            }
        }

        public string ATOMLink
        {
            get
            {
                return baseUrl + "feed=ATOM";
            }
        }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
            if (!string.IsNullOrEmpty(Request["editCallback"]))
            {
                // The callback value is parsed as a page reference and an edit lock is taken on
                // it. The response ends empty, so nothing is rendered.
                EditManager.Instance.GetLock(PageReference.Parse(Request["editCallback"]));
                Response.Write("");
                Response.End();
            }			
		}
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The mode value is compared without regard to case. Each mode sets the title, the
			// main control and which left menu property is used.
			if (!string.IsNullOrEmpty(Request["mode"])  && Request["mode"].ToLower() == "talk")
			{
				Title = Translate("/wiki/general/discussionsectiontitle") + CurrentPage.PageName;
                MainPlaceHolder.Controls.Add(Page.LoadControl("~/Templates/WikiX/Units/ArticleDiscussion.ascx"));
				LeftMenu1.MenuProperty = "LeftMenuDiscussion";
			}
			else if (!string.IsNullOrEmpty(Request["mode"]) && Request["mode"].ToLower() == "history")
			{
				Title = Translate("/wiki/general/historysectiontitle") + CurrentPage.PageName;
                MainPlaceHolder.Controls.Add(Page.LoadControl("~/Templates/WikiX/Units/ArticleHistory.ascx"));
				LeftMenu1.MenuProperty = "LeftMenuHistory";
			}
			else
			{
				Title = CurrentPage.PageName;
                MainPlaceHolder.Controls.Add(Page.LoadControl("~/Templates/WikiX/Units/ArticleContents.ascx"));
				LeftMenu1.MenuProperty = "LeftMenu";

                // The editor control is added after the contents control, and only for users with
                // Edit access on this article.
                if (CurrentPage.QueryDistinctAccess(AccessLevel.Edit))
                {
                    if (!string.IsNullOrEmpty(Request["edit"]) || !String.IsNullOrEmpty(Request["add"]))
                    {
                        MainPlaceHolder.Controls.Add(Page.LoadControl("~/Templates/WikiX/Units/FullEdit.ascx"));                          
                    }                
                }

				// Add tags block for article and visits
				if(CurrentPageEntity != null)
				{
					ltArticle.Entity = CurrentPageEntity;
					
					// Add visits
					HttpCookie visit = Request.Cookies["visit"];
					
					// Check for visit cookie
				
					if(visit == null)
					{
						// Add new visit and cookie
						visit = new HttpCookie("visit");
                        // The cookie holds one key per visited article, keyed by the page GUID.
                        visit.Values[CurrentPage.PageGuid.ToString()] = CurrentPage.PageGuid.ToString();
						visit.Expires = System.DateTime.Now.AddDays(5);
											
						Response.Cookies.Add(visit);
						
						// A visit is recorded only when the cookie did not exist, so repeat loads
						// from the same browser are not counted.
						EPiServer.Common.Visits.VisitHandler.AddVisit(new EPiServer.Common.Visits.Visit(CurrentPageEntity));
					}
					else
					{
                        // When the cookie exists but lacks this article, the key is added and the
                        // cookie is sent again. This also moves its expiry to five days from now.
                        if (visit.Values[CurrentPage.PageGuid.ToString()] == null)
						{
							// No visit to this page yet
							visit.Values[CurrentPage.PageGuid.ToString()] = CurrentPage.PageGuid.ToString();
							visit.Expires = System.DateTime.Now.AddDays(5);
											
							Response.Cookies.Add(visit);
							
							EPiServer.Common.Visits.VisitHandler.AddVisit(new EPiServer.Common.Visits.Visit(CurrentPageEntity));
						}				
					}
				}

				// The tags block is data-bound only in contents mode.
				phTags.DataBind();			
			}
		}

        /// <summary>
        /// The feed is rebuilt on every access; nothing is cached.
        /// </summary>
        protected override PageDataCollection FeedSource
        {
            get
            {
                return GetFeedPages();
            }
        }

        private PageDataCollection GetFeedPages()
        {
            PageDataCollection myCollection = new PageDataCollection();
            // The children come first and then the article itself. The whole set then passes
            // through FilterForVisitor.
            myCollection.Add(DataFactory.Instance.GetChildren(CurrentPage.PageLink));
            myCollection.Add(CurrentPage);

			return FilterForVisitor.Filter(myCollection);
        }
	}
}
