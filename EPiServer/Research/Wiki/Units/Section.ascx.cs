/*
 * Holds a user control code-behind with no logic; its load handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EPiServer.Research.Wiki.Units
{
    public partial class Section : EPiServer.UserControlBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
