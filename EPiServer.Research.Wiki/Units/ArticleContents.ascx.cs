/*
 * Shows an article's contents, evaluating the markup's data-binding expressions on every load,
 * postbacks included.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using EPiServer.Web;
using EPiServer.Web.WebControls;

namespace EPiServer.Research.Wiki.Units
{
    public partial class ArticleContents : UserControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.DataBind();
        }

    }
}
