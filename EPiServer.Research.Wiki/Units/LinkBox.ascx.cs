/*
 * Dynamic content that shows a block of editor-written XHTML, stored in its Contents property.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EPiServer.Research.Wiki;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using System.Web.Caching;
using EPiServer.Filters;
using EPiServer.Web.WebControls;
using EPiServer.SpecializedProperties;
using EPiServer.Editor;

namespace EPiServer.Research.Wiki.Units
{
	public partial class LinkBox : DynamicContent.WikiElement
	{
		protected override void CreateProperties()
		{
			base.CreateProperties();

			PropertyXhtmlString pxs = new PropertyXhtmlString();
			// Restricts the editor's tools with a fixed option flag. The name Contents is the key
			// SetProperties looks up.
			pxs.EditorToolOptions = (EditorToolOption)4194304;
			pxs.Name = "Contents";

			this.Properties.Add(pxs);
			
		}

		protected void Page_Load(object sender, EventArgs e)
		{
		
		}

		public override void SetProperties(PropertyDataCollection pdc)
		{
			// The value is shown by wrapping the property in a Property control inside the
			// contents placeholder.
			EPiServer.Web.WebControls.Property pf = new EPiServer.Web.WebControls.Property(pdc["Contents"]);
			contents.Controls.Add(pf);

		}

		protected override string GetAscxUrl()
		{
			return "~/EPiServer.Research.Wiki/Units/LinkBox.ascx";
		}

	}
}
