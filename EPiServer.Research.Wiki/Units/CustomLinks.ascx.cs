/*
 * Wiki element that shows a title and a list of links. CreateProperties declares the Title string
 * and the Links collection, and SetProperties fills the headline and binds the repeater to one
 * anchor string per link.
 */
using System;
using EPiServer.SpecializedProperties;
using EPiServer.Core;
using System.Web.UI.WebControls;
using EPiServer.Research.Wiki.DynamicContent;
using System.Linq;

namespace EPiServer.Research.Wiki.Units
{
	public class CustomLinks : WikiElement
	{
		protected Label headline;
		protected Repeater linklist;

		public CustomLinks():base(){}

		protected override void CreateProperties()
		{
			PropertyString p1 = new PropertyString();
			p1.Name = "Title";
			this.Properties.Add(p1);

			PropertyLinkCollection p2 = new PropertyLinkCollection();
			p2.Name = "Links";
			this.Properties.Add(p2);
		}

		public override void SetProperties(PropertyDataCollection pdc)
		{
			this.headline.Text = pdc["Title"].ToString();

			PropertyLinkCollection pLnk = pdc["Links"] as PropertyLinkCollection;
			// Each link becomes ready-made HTML: href, target and title are attribute-encoded and
			// the text is HTML-encoded, so the repeater can output the strings directly.
			var sourceList = from li in pLnk.Links
			                 select "<a href=\"" + System.Web.HttpUtility.HtmlAttributeEncode(li.Href) + "\" target=\"" + System.Web.HttpUtility.HtmlAttributeEncode(li.Target) + "\" title=\"" + System.Web.HttpUtility.HtmlAttributeEncode(li.Title) + "\">" + System.Web.HttpUtility.HtmlEncode(li.Text) + "</a>";

			this.linklist.DataSource = sourceList;
			this.linklist.DataBind();

		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override string GetAscxUrl()
		{
			return "~/EPiServer.Research.Wiki/Units/CustomLinks.ascx";
		}


	}

}
