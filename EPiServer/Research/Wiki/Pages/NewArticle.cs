/*
 * Code-behind for the new-article page. On load it only sets the page title from the translated
 * "/wiki/general/newarticle" resource.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Research.Wiki;
using EPiServer;

namespace EPiServer.Research.Wiki.Pages
{
    public class NewArticle : EPiServer.Research.Wiki.Core.WikiPageBase
    {
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The title is looked up on every load rather than fixed in markup.
            Title = Translate("/wiki/general/newarticle");
        }
    }
}
