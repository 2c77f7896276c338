/*
 * Dynamic-content list of wiki pages with the most discussions under the current page. Each entry
 * can show its count of discussion children. The only setting is "Max links to show", which
 * defaults to 5.
 */
using System;
using System.Linq;
using EPiServer.Research.Wiki.Core;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Units
{
    /// <summary>
    /// Shows articles with the most discussions.
    /// Properties for this component are 'Max links to show' default is five.
    /// </summary>
    public class MostDiscussed : WikiElement
    {
        protected EPiServer.Web.WebControls.Translate Translate1;
        protected EPiServer.Web.WebControls.PageList ArticleList;

        protected override void CreateProperties()
        {
            PropertyNumber p1 = new PropertyNumber(5);
            p1.Name = "Max links to show";
            properties.Add(p1);
            
        }

        public override void SetProperties(PropertyDataCollection pdc)
        {
            
            // MaxCount is set first because it is also passed to MostDiscussed as the number of
            // pages to fetch.
            ArticleList.MaxCount = Convert.ToInt32( Properties["Max links to show"].Value);
            ArticleList.DataSource = WikiManager.Instance.MostDiscussed(CurrentPage.PageLink, ArticleList.MaxCount);
            ArticleList.DataBind();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Counts only direct children whose page type is "[Wiki] Discussion". Three discussion
        /// children and one other child give "3".
        /// </summary>
        public string GetAmountDiscussions(object dataitem)
        {
            PageData pd = dataitem as PageData;
            return (from p in DataFactory.Instance.GetChildren(pd.PageLink)
                    where p.PageTypeName == "[Wiki] Discussion"
                    select p).Count().ToString();
        }

        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/MostDiscussed.ascx";
        }
    }
}
