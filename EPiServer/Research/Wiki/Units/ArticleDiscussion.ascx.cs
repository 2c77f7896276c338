/*
 * Lists the discussion posts of the current page and offers a form for adding one. The form is
 * hidden when the wiki root's DiscussionAccess property is present and denies the current page.
 * Submitting stores the post through WikiManager and redirects to the page's talk view.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.Web.WebControls;


namespace EPiServer.Research.Wiki.Units
{
    public class ArticleDiscussion : UserControlBase
    {
        protected EPiServer.Web.WebControls.Property Property1;
        protected EPiServer.Web.WebControls.Translate Translate1;
        protected EPiServer.Web.WebControls.PageList list;
        protected System.Web.UI.WebControls.Panel PostDiscussion;
        protected System.Web.UI.WebControls.TextBox NewComment;
        protected System.Web.UI.WebControls.Button SubmitBtn;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The post list is bound only on the first load, not on postbacks.
            if (!IsPostBack)
            {
                list.DataBind();
            }
            // The click handler is attached on every load, including postbacks, so that the button
            // event is raised.
            SubmitBtn.Click += new EventHandler(SubmitBtn_Click);
            PageData wikiRoot = WikiManager.Instance.GetWikiRoot(CurrentPage.PageLink);

            // If the property is missing or of another type, the cast yields null and the form
            // stays visible.
            Properties.PropertyAccessLevel discussionAccess = wikiRoot.Property["DiscussionAccess"] as Properties.PropertyAccessLevel;

            if (null != discussionAccess)
            {
                if (!discussionAccess.CheckAllowed(CurrentPage))
                {
                    PostDiscussion.Visible = false;
                }
            }
        }

        private void SubmitBtn_Click(object sender, EventArgs e)
        {
            WikiManager.Instance.AddDicussionPost(CurrentPage.PageLink, NewComment.Text);
            // Redirecting after the post makes a reload of the result a GET instead of a second
            // submission.
            Response.Redirect(CurrentPage.LinkURL + "&mode=talk");
        }

        /// <summary>
        /// Binding helpers: each data item must be a PageData.
        /// </summary>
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
