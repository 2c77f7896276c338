/*
 * Icon menu for one wiki section that decides which actions to offer and carries them out. The
 * target is ActivePage when it is set, otherwise the current page. The Can* checks combine the
 * user's access on that page with WikiManager's position rules or EditManager's edit lock.
 * EditLink and AddLink append edit= or add= to the current page URL, and the command handlers move
 * or delete the section named by the command argument, then redirect back to the current page.
 */
using System;
using System.Web.UI.WebControls;
using EPiServer;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.Research.Wiki.Core;

namespace EPiServer.Research.Wiki.Units
{
    public class SectionMenu : UserControlBase
    {
        public string CssClass { get; set; }
        public PageReference ActivePage { get; set; }
        public bool IsArticle { get; set; }
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;


        #region Conditionals

        public bool CanMoveUp()
        {
            PageData page = GetPage(ActivePage ?? CurrentPage.PageLink);
            // Access is checked on the page after the fallback, but CanMoveUpSection receives
            // ActivePage itself, without the fallback to the current page.
            return page.QueryDistinctAccess(AccessLevel.Edit) && WikiManager.Instance.CanMoveUpSection(ActivePage);
        }

        public bool CanMoveDown()
        {
            PageData page = GetPage(ActivePage ?? CurrentPage.PageLink);
            return page.QueryDistinctAccess(AccessLevel.Edit) && WikiManager.Instance.CanMoveDownSection(ActivePage);
        }

        public bool CanDelete()
        {
            PageData page = GetPage(ActivePage ?? CurrentPage.PageLink);
            // Deleting needs Delete access and no current edit lock, so a section that is open for
            // editing cannot be removed.
            return page.QueryDistinctAccess(AccessLevel.Delete) && !EditManager.Instance.IsLocked(ActivePage ?? CurrentPage.PageLink);
        }

        public bool IsBeingEdited()
        {
            return EditManager.Instance.IsLocked(ActivePage ?? CurrentPage.PageLink);
        }

        public bool CanEdit()
        {
            PageData page = GetPage(ActivePage ?? CurrentPage.PageLink);
            return page.QueryDistinctAccess(AccessLevel.Edit) && !EditManager.Instance.IsLocked(ActivePage ?? CurrentPage.PageLink);
        }

        #endregion

        #region Page and Control Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // Default class, used when none was set from markup or code.
            if (String.IsNullOrEmpty(CssClass))
                CssClass = "ArticleIconMenu";

        }

        protected string EditLink()
        {
            // "&" is appended directly, so LinkURL must already carry a query string, e.g.
            // "/Templates/Wiki.aspx?id=12" with ActivePage 40 gives
            // "/Templates/Wiki.aspx?id=12&edit=40".
            return CurrentPage.LinkURL + "&edit=" + (ActivePage ?? CurrentPage.PageLink).ToString();
        }


        protected string AddLink()
        {
            return CurrentPage.LinkURL + "&add=" + (ActivePage ?? CurrentPage.PageLink).ToString();
        }

        public void HandleMove(Object Sender, CommandEventArgs e)
        {
            if (e.CommandName == "MoveUp")
            {
                // The command argument must be a page reference string that PageReference.Parse
                // accepts; the redirect reloads the page so the new order appears.
                WikiManager.Instance.MoveUpSection(PageReference.Parse((string)e.CommandArgument));
                Response.Redirect(CurrentPage.LinkURL);
            }
            else if (e.CommandName == "MoveDown")
            {
                WikiManager.Instance.MoveDownSection(PageReference.Parse((string)e.CommandArgument));
                Response.Redirect(CurrentPage.LinkURL);
            }
        }

        public void HandleDelete(Object Sender, CommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                // The redirect makes the browser load the current page again after the section is
                // removed.
                WikiManager.Instance.DeleteSection(PageReference.Parse((string)e.CommandArgument));
                Response.Redirect(CurrentPage.LinkURL);
            }
        }
        #endregion
    }
}
