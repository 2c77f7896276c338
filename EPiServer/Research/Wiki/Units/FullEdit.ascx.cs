/*
 * Adds the edit stylesheet through the hosting page, which must be an EditPage or the cast fails.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EPiServer.Research.Wiki.Units
{
    public class FullEdit : UserControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ((EditPage)(Page as TemplatePage)).RegisterCssFile("~/Templates/WikiX/css/Edit.css");
        }
    }
}
