/*
 * Shows an article's discussion posts and, when allowed, a form for adding a new one.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Core;
using EPiServer.Research.Wiki;
using EPiServer.Research.Wiki.Properties;
using EPiServer.Filters;

namespace EPiServer.Research.Wiki.Units
{
	public partial class ArticleDiscussion : UserControlBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				list.DataBind();
			}

			// The click handler is attached on every load, because ASP.NET needs it in place
			// before it raises postback events.
			SubmitBtn.Click += new EventHandler(SubmitBtn_Click);

            PageData current = WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink);

            // DiscussionAccess is read from the wiki root. When it is absent, everyone may post;
            // otherwise, the posting panel is hidden from users who fail its check.
            PropertyAccessLevel p = current.Property["DiscussionAccess"] as PropertyAccessLevel;
            if (p != null)
            {
                if (!p.CheckAllowed(CurrentPage))
                {
                    PostDiscussion.Visible = false;
                }
            }
		}
		void SubmitBtn_Click(object sender, EventArgs e)
		{
			WikiManager.Instance.AddDicussionPost(this.CurrentPage.PageLink, NewComment.Text);
			// Redirecting after the post returns to the talk view, so refreshing the browser does
			// not send the comment again.
			Response.Redirect(this.CurrentPage.LinkURL + "&mode=talk");
		}

		protected string GetFormattedDate(object dataitem, string format)
		{
			PageData pd = dataitem as PageData;
			return pd.Created.ToString(format);
		}

		protected string GetUser(object dataitem)
		{
			PageData pd = dataitem as PageData;
			return pd.CreatedBy;
		}

	}
}
