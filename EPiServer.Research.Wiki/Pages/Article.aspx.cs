/*
 * Renders a wiki article in one of three views chosen by the mode query value: discussion,
 * history, or the default contents view. Each view loads its own user control into MainPlaceHolder
 * and names the left-menu property to use. An editCallback request only takes an edit lock and
 * ends with an empty response. The inherited feed lists the article's child pages followed by the
 * article itself, filtered for the visitor.
 */
using System;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Editor;
using EPiServer.Filters;
using EPiServer.Research.Wiki.Core;
using EPiServer.Research.Wiki.Units;

namespace EPiServer.Research.Wiki.Pages
{
    /// <summary>
    /// The template page that displays an article
    /// </summary>
    public partial class Article : WikiPageBase
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Such a request ends in OnInit, before any load logic runs.
            if (!string.IsNullOrEmpty(Request["editCallback"]))
            {
                EditManager.Instance.GetLock(PageReference.Parse(Request["editCallback"]));
                Response.Write("");
                Response.End();
            }
        }

        protected override PageDataCollection FeedSource
		{ //The feed for one page will be sections and itself
            get { return GetFeedPages(); }
		}

		private PageDataCollection GetFeedPages()
		{
			// Children come first, then the current page; the filter drops pages the current
			// visitor should not see.
			return FilterForVisitor.Filter(new PageDataCollection() { DataFactory.Instance.GetChildren(this.CurrentPage.PageLink), CurrentPage });
		}

		protected void Page_Load(object sender, EventArgs e)
        {
            // The mode is compared in lower case, so Talk or TALK also match. Any other or missing
            // value falls through to the default view.
            if (!string.IsNullOrEmpty(Request["mode"]) && Request["mode"].ToLower() == "talk") //Discussion
            {
                Title = Translate("/wiki/general/discussionsectiontitle") + CurrentPage.PageName;
                MainPlaceHolder.Controls.Add(Page.LoadControl("~/EPiServer.Research.Wiki/Units/ArticleDiscussion.ascx"));
                LeftMenu1.MenuProperty = "LeftMenuDiscussion";
            }
            else if (!string.IsNullOrEmpty(Request["mode"]) && Request["mode"].ToLower() == "history") // History/archive    
            {
                Title = Translate("/wiki/general/historysectiontitle") + CurrentPage.PageName;
                MainPlaceHolder.Controls.Add(Page.LoadControl("~/EPiServer.Research.Wiki/Units/ArticleHistory.ascx"));
                LeftMenu1.MenuProperty = "LeftMenuHistory";
            }
            else //Default with article contents and info box
            {
                Title = CurrentPage.PageName;
                MainPlaceHolder.Controls.Add(Page.LoadControl("~/EPiServer.Research.Wiki/Units/ArticleContents.ascx"));
                LeftMenu1.MenuProperty = "LeftMenu";
                // The full editor is added below the contents only for users with Edit access, and
                // only when an edit or add parameter is present.
                if (CurrentPage.QueryDistinctAccess(EPiServer.Security.AccessLevel.Edit)) //Check if user has adiquate rights
                {
                    if (!string.IsNullOrEmpty(Request["edit"]) || !string.IsNullOrEmpty(Request["add"]))
                    {
                        MainPlaceHolder.Controls.Add(Page.LoadControl("~/EPiServer.Research.Wiki/Units/FullEdit.ascx"));
                    }
                }
            }
        }

    }
}
