/*
 * Dynamic-content element with an XHTML "Contents" property whose editor offers style options
 * only. When properties are applied, that property is rendered through a Property control added to
 * the placeholder.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Research.Wiki.DynamicContent;
using EPiServer.Web.WebControls;
using EPiServer.SpecializedProperties;

namespace EPiServer.Research.Wiki.Units
{
    public class LinkBox : WikiElement
    {
        protected System.Web.UI.WebControls.PlaceHolder contents;

        protected override void CreateProperties()
        {
            // The base properties are kept, and Contents is added after them.
            base.CreateProperties();
            

            PropertyXhtmlString cont = new PropertyXhtmlString();
            cont.EditorToolOptions = Editor.EditorToolOption.StyleOptions;
            cont.Name = "Contents";
            this.Properties.Add(cont);
         
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        public override void SetProperties(EPiServer.Core.PropertyDataCollection pdc)
        {
            // The Property control wraps the passed collection's "Contents" value.
            Property cont = new Property(pdc["Contents"]);
            contents.Controls.Add(cont);
        }

        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/LinkBox.ascx";
        }
    }
}
