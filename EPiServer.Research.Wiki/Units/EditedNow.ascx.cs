/*
 * Lists pages that EditManager reports as locked for editing, with a configurable cap on how many
 * are shown. CreateProperties registers the "Max links to show" setting with a default of 5, and
 * SetProperties reads it back by the same name, then binds the locked pages to ArticleList with
 * that limit. EditorName and GetTitle are per-item helpers that give the lock holder's name and a
 * display title.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.DataAbstraction;
using EPiServer.Research.Wiki.Core;
using EPiServer.Research.Wiki.DynamicContent;

namespace EPiServer.Research.Wiki.Units
{
    public class EditedNow : WikiElement
    {
        protected global::EPiServer.Web.WebControls.Translate Translate1;
        protected global::EPiServer.Web.WebControls.PageList ArticleList;
        protected override void CreateProperties()
        {
            PropertyNumber max = new PropertyNumber(5);
            // SetProperties looks this value up by the exact same name, so the two strings must
            // stay identical.
            max.Name = "Max links to show";
            properties.Add(max);
        }

        public string EditorName(PageData pd)
        {
            // Returns the display name of whoever EditManager says holds the lock on this page.
            return EditManager.Instance.WhoLocked(pd.PageLink).DisplayName;            
        }

        public override void SetProperties(PropertyDataCollection pdc)
        {
            this.ArticleList.DataSource = EditManager.Instance.ListLockedPages();
            // MaxCount is set before DataBind so the limit is already in place when binding runs.
            this.ArticleList.MaxCount = Convert.ToInt32(pdc["Max links to show"].Value);

            ArticleList.DataBind();
        }

        protected string GetTitle(object o)
        {
            PageData p = o as PageData;
            if (p == null)
                return string.Empty;

            // An article shows its own name; any other page, e.g. section "Intro" under article
            // "Foo", shows "Foo > Intro".
            if (p.PageTypeName == "[Wiki] Article")
                return p.PageName;
            else
                return WikiManager.Instance.GetWikiArticle(p).PageName + " > " + p.PageName;              
        }
        #region Page and Control Events

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        #endregion

        protected override string GetAscxUrl()
        {
            return "~/EPiServer.Research.Wiki/Units/EditedNow.ascx";
        }
    }
}
