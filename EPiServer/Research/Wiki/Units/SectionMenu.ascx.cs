/*
 * Icon menu for a wiki section or article. It exposes permission checks for the markup, builds
 * edit and add links, and handles move and delete commands. Each command redirects back to the
 * current page afterwards. The target is ActivePage when it is set, otherwise the current page.
 * Editing and deleting also require that EditManager does not report the target as locked.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.Filters;
using EPiServer.SpecializedProperties;

namespace EPiServer.Research.Wiki.Units
{
    public class SectionMenu : UserControlBase
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl Div1;

        string _CssClass;
        /// <summary>
        /// Null means the menu acts on the current page.
        /// </summary>
        PageReference _activePage;
        bool _IsArticle;
        public string CssClass
        {
            get { return _CssClass; }
            set { _CssClass = value; }
        }

        public PageReference ActivePage
        {
            get { return _activePage; }
            set { _activePage = value; }
        }

        public bool IsArticle
        {
            get { return _IsArticle; }
            set { _IsArticle = value; }
        }

        /// <summary>
        /// Needs edit access on the target page and WikiManager's agreement that the section can
        /// move up.
        /// </summary>
        public bool CanMoveUp()
        {
            return GetPage(ActivePage ?? CurrentPage.PageLink).QueryDistinctAccess(AccessLevel.Edit)
                    && WikiManager.Instance.CanMoveUpSection(ActivePage);
        }

        public bool CanMoveDown()
        {
            return GetPage(ActivePage ?? CurrentPage.PageLink).QueryDistinctAccess(AccessLevel.Edit)
                    && WikiManager.Instance.CanMoveDownSection(ActivePage);
        }

        /// <summary>
        /// Deleting needs Administer access, which is stricter than the Edit access needed to move
        /// or edit.
        /// </summary>
        public bool CanDelete()
        {
            return GetPage(ActivePage ?? CurrentPage.PageLink).QueryDistinctAccess(AccessLevel.Administer)
                    && !Core.EditManager.Instance.IsLocked(ActivePage ?? CurrentPage.PageLink);
        }

        public bool IsBeingEdited()
        {
            return Core.EditManager.Instance.IsLocked(ActivePage ?? CurrentPage.PageLink);
        }

        public bool CanEdit()
        {
            return GetPage(ActivePage ?? CurrentPage.PageLink).QueryDistinctAccess(AccessLevel.Edit)
                    && !Core.EditManager.Instance.IsLocked(ActivePage ?? CurrentPage.PageLink);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // When no CSS class is given, "ArticleIconMenu" is used.
            if (String.IsNullOrEmpty(CssClass))
                CssClass = "ArticleIconMenu";
        }

        protected string EditLink()
        {
            // Appends the target reference's string form, so page 42 gives a link ending in
            // "&edit=42".
            return CurrentPage.LinkURL + "&edit=" + (ActivePage ?? CurrentPage.PageLink);
        }

        protected string AddLink()
        {
            return CurrentPage.LinkURL + "&add=" + (ActivePage ?? CurrentPage.PageLink);
        }

        /// <summary>
        /// The command argument is parsed back into a page reference, and edit access is checked
        /// again for that section. The redirect happens even when access is denied.
        /// </summary>
        public void HandleMove(Object Sender, CommandEventArgs e)
        {
            if (e.CommandName == "MoveUp")
            {
                PageReference section = PageReference.Parse((string)e.CommandArgument);
                if (GetPage(section).QueryDistinctAccess(AccessLevel.Edit))
                    WikiManager.Instance.MoveUpSection(section);
                Response.Redirect(CurrentPage.LinkURL);
            }
            else if (e.CommandName == "MoveDown")
            {
                PageReference section = PageReference.Parse((string)e.CommandArgument);
                if (GetPage(section).QueryDistinctAccess(AccessLevel.Edit))
                    WikiManager.Instance.MoveDownSection(section);
                Response.Redirect(CurrentPage.LinkURL);
            }
        }

        /// <summary>
        /// Applies the same Administer-and-unlocked rule as CanDelete to the section named in the
        /// argument.
        /// </summary>
        public void HandleDelete(Object Sender, CommandEventArgs e)
        {
            if (e.CommandName == "Delete")
            {
                PageReference section = PageReference.Parse((string)e.CommandArgument);
                if (GetPage(section).QueryDistinctAccess(AccessLevel.Administer)
                    && !Core.EditManager.Instance.IsLocked(section))
                    WikiManager.Instance.DeleteSection(section);
                Response.Redirect(CurrentPage.LinkURL);
            }
        }
    }
}
