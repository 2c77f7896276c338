/*
 * Shows the pages that WikiManager ranks as most discussed under the current page, capped by the
 * "Max links to show" setting with a default of 5. CreateProperties registers the setting, and
 * SetProperties reads it back, sets the cap and binds the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Research.Wiki.DynamicContent;

namespace EPiServer.Research.Wiki.Units
{
  public class MostDiscussed : WikiElement
  {
    protected global::EPiServer.Web.WebControls.Translate Translate1;
    protected global::EPiServer.Web.WebControls.PageList ArticleList;

    protected override void CreateProperties()
    {
      PropertyNumber  propertyNumber = new PropertyNumber(5);
      propertyNumber.Name = "Max links to show";
      this.properties.Add(propertyNumber);
    }

    /// <summary>
    /// The saved setting is read from the pdc argument, the element's stored properties.
    /// </summary>
    public override void SetProperties(PropertyDataCollection pdc)
    {
      this.ArticleList.MaxCount = Convert.ToInt32(pdc["Max links to show"].Value);
      // MaxCount is assigned first because the same value is passed to MostDiscussed as the number
      // of pages to fetch.
      this.ArticleList.DataSource = WikiManager.Instance.MostDiscussed(this.CurrentPage.PageLink, this.ArticleList.MaxCount);
      this.ArticleList.DataBind();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    public string GetAmountDiscussions(object dataitem)
    {
      PageData pd = dataitem as PageData;
      // Counts the direct children of type "[Wiki] Discussion", so three discussions and two
      // sections give "3". This makes one GetChildren call per listed item.
      return DataFactory.Instance.GetChildren(pd.PageLink).Where(p => p.PageTypeName == "[Wiki] Discussion").Count().ToString();
    }

    protected override string GetAscxUrl()
    {
      return "~/EPiServer.Research.Wiki/Units/MostDiscussed.ascx";
    }
  }
}
