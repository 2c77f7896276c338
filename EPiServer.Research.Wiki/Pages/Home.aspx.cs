/*
 * Redirects a section page to its parent page, using the section's URL segment as the anchor. For
 * example, segment History gives parentUrl#History.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Pages
{
    public partial class Section : TemplatePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect(GetPage(this.CurrentPage.ParentLink).LinkURL + "#" + this.CurrentPage.URLSegment,true);
        }
    }
}
