/*
 * Binds the control's data-binding expressions and child controls on every load, postbacks
 * included.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Research.Wiki.Core;

namespace EPiServer.Research.Wiki.Units
{
    public partial class ArticleContents : EPiServer.UserControlBase
    {
        protected SectionMenu SectionMenu1;
        protected EPiServer.Web.WebControls.Property Property2;
        protected EPiServer.Web.WebControls.PageList PageList1;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.DataBind();
        }
    }
}
