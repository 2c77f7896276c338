/*
 * Holds the full article editor and adds the Edit.css stylesheet through the host page, which must
 * be a TemplatePage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Research.Wiki;
using EPiServer.Research.Wiki.Core;

namespace EPiServer.Research.Wiki.Units
{
    public partial class FullEdit : UserControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            (this.Page as TemplatePage).RegisterCssFile("~/EPiServer.Research.Wiki/css/Edit.css");
        }
    }
}
