using System;
using System.Web.UI.WebControls;
using EPiServer.Research.Wiki.Core;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// Toolbox is used within input form. For example when editing an article page.
    /// </summary>
    public class Toolbox : WikiElement
    {
        protected PlaceHolder newArticle;
        protected EPiServer.Web.WebControls.Translate Translate1;

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The new-article link is hidden unless the current user has Create access on the wiki
            // root.
            if (!WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink).QueryDistinctAccess(EPiServer.Security.AccessLevel.Create))
            {
                newArticle.Visible = false;
            }
        }

        /// <summary>
        /// Return random article
        /// </summary>
        /// <returns>Return random article</returns>
        public string RandomArticle()
        {
            // The random article is picked within the wiki that contains the current page.
            return GetPage(WikiManager.Instance.GetRandomArticle(CurrentPage.PageLink)).LinkURL;
        }

        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/Toolbox.ascx";
        }
    }
}
