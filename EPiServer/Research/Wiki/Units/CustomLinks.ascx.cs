/*
 * Provides a wiki element with an editable title and a link collection, rendered as a headline and
 * a repeater of anchor tags. CreateProperties declares the two properties under the names "Title"
 * and "Links". SetProperties reads them back by those same names, so the names in both methods
 * must match.
 */
using System;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.SpecializedProperties;
using EPiServer.Research.Wiki.DynamicContent;
using System.Linq;
using System.Web;

namespace EPiServer.Research.Wiki.Units
{
    public partial class CustomLinks : WikiElement
    {
        protected Label headline;
        protected Repeater linklist;

        protected override void CreateProperties()
        {
            var myStringProperty = new PropertyString();
            myStringProperty.Name = "Title";
            Properties.Add(myStringProperty);

            var myLinkProperty = new PropertyLinkCollection();
            myLinkProperty.Name = "Links";
            Properties.Add(myLinkProperty);
        }

        public override void SetProperties(PropertyDataCollection pdc)
        {
            // The title property is shown as the headline text.
            headline.Text = pdc["Title"].ToString();
            PropertyLinkCollection links = pdc["Links"] as PropertyLinkCollection;
            // Each link becomes an anchor. Href, target and title are attribute-encoded, and the
            // link text is HTML-encoded.
            var mylinks = links.Links.Select(li => "<a href=\"" + HttpUtility.HtmlAttributeEncode(li.Href) + "\" target=\"" + HttpUtility.HtmlAttributeEncode(li.Target) + "\" title=\"" + HttpUtility.HtmlAttributeEncode(li.Title) + "\">" + HttpUtility.HtmlEncode(li.Text) + "</a>");
            linklist.DataSource = mylinks;
            linklist.DataBind();
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This path points to the markup file that renders the element.
        /// </summary>
        protected override string GetAscxUrl()
        {
            return "~/Templates/WikiX/Units/CustomLinks.ascx";
        }

    }


}
