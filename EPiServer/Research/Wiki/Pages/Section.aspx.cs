/*
 * A section has no view of its own. Loading it redirects to the parent page with the section's URL
 * segment as the anchor, and the redirect ends the response.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Pages
{
    public class Section : TemplatePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect(GetPage(CurrentPage.ParentLink).LinkURL + "#" + CurrentPage.URLSegment, true);
        }
    }
}
