using System;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// This control lists the sections of a wiki article
    /// </summary>
    public partial class ArticleTOC : UserControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Bound only on the first request; postbacks keep the list from view state.
                Sections.DataSource = WikiManager.Instance.GetSections(this.CurrentPage.PageLink);
                Sections.DataBind();
            }
        }
    }
}
