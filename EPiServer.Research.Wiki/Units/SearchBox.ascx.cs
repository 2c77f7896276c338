/*
 * A search box whose button redirects to the wiki search URL built from the current page and the
 * typed text. On load it registers two startup scripts: one defines addClickFunction, and the
 * other calls it with the LinkButton's client ID. As a result, the rendered link gains a click()
 * method in browsers whose anchors lack one, so client code can trigger the postback by calling
 * click().
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EPiServer;

namespace EPiServer.Research.Wiki.Units
{
    public class SearchBox : UserControlBase
    {
        protected global::System.Web.UI.WebControls.Panel panel;
        protected global::System.Web.UI.HtmlControls.HtmlImage Img1;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtSearch;
        protected global::System.Web.UI.HtmlControls.HtmlImage Img2;
        protected global::System.Web.UI.WebControls.LinkButton searchbutton;


        /// <summary>
        /// {0} is replaced by the button's client ID.
        /// </summary>
        const string _addClickScript = "addClickFunction('{0}');";
        /// <summary>
        /// The doubled braces are string.Format escapes. The added click() runs onclick first and,
        /// unless that returns false, evaluates the href; a "javascript:" prefix in it parses as a
        /// statement label.
        /// </summary>
        const string _addClickFunctionScript =
            "  function addClickFunction(id) {{\r\n" +
            "            var b = document.getElementById(id);\r\n" +
            "            if (b && typeof(b.click) == 'undefined') b.click = function() {{\r\n" +
            "                var result = true; if (b.onclick) result = b.onclick();\r\n" +
            "                if (typeof(result) == 'undefined' || result) {{ eval(b.getAttribute('href')); }}\r\n" +
            "            }}}};";

        protected override void OnLoad(EventArgs e)
        {
            // Formatting with no arguments only turns the doubled braces into single ones. The
            // fixed key registers the function once per page even with several search boxes, while
            // the per-ID key adds one call for each button.
            Page.ClientScript.RegisterStartupScript(GetType(), "addClickFunctionScript", string.Format(_addClickFunctionScript), true);
            string script = string.Format(_addClickScript, searchbutton.ClientID);
            Page.ClientScript.RegisterStartupScript(GetType(), "click_" + searchbutton.ClientID, script, true);

            base.OnLoad(e);
        }

        public string GetAutocompleteLink()
        {
            return WikiManager.Instance.CreateAutocompleteUrl(CurrentPage.PageLink);
        }

        public void SearchClick(object sender, EventArgs e)
        {
            Response.Redirect(WikiManager.Instance.CreateSearchUrl(CurrentPage.PageLink, txtSearch.Value));
            Response.End();
        }
    }
}
