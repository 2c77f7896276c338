/*
 * Dynamic-content element that lists articles recently created under the current page. It has one
 * numeric setting, "Max links to show", which defaults to 5 and caps the number of list entries.
 * When properties are applied, the list is bound with that cap. Dates show the time for today's
 * changes and the date otherwise.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.DataAbstraction;
using EPiServer.Community.Context;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer;
using EPiServer.Core;

namespace EPiServer.Research.Wiki.Units
{
    public class CreatedArticle : WikiElement
    {
        protected EPiServer.Web.WebControls.Translate Translate1;
        protected EPiServer.Web.WebControls.PageList ArticleList;

        protected override void CreateProperties()
        {
            PropertyNumber num = new PropertyNumber(5);
            num.Name = "Max links to show";
            properties.Add(num);
        }

        public override void SetProperties(PropertyDataCollection pdc)
        {
          
            // The cap is read from this element's own Properties collection, not from the pdc
            // argument.
            ArticleList.DataSource = WikiManager.Instance.RecentlyCreatedArticles(CurrentPage.PageLink);
            ArticleList.MaxCount = System.Convert.ToInt32(Properties["Max links to show"].Value);
            ArticleList.DataBind();
            
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected string GetDate(object o)
        {
            PageData current = o as PageData;

            // Compared against server local time. A page changed today at 14:05 shows a short
            // time; one changed yesterday shows a short date.
            if (current.Changed.Date == DateTime.Now.Date)
                    return current.Changed.ToShortTimeString();
            else
                    return current.Changed.ToShortDateString();           
          
        }

        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/CreatedArticle.ascx";
        }
    }
}
