/*
 * Serves a browser page that only users with edit access can open. It can also act as a lookup:
 * when a "pageID" value is present, the page writes that page's link URL as the whole response and
 * stops. OnPreInit runs before OnInit, so the lookup answers before the tabs are set up and before
 * the access message is written.
 */
using System;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.UI;

namespace EPiServer.Research.TinyMCEAdapter
{
    /// <summary>
    /// Displays a page used for browsing torwards the context that is to be returned to the caller
    /// </summary>
    public partial class WrapServerObjectBrowser : SystemPageBase
    {
        protected TextBox PageUrlValue;
        protected EPiServer.UI.WebControls.TabStrip actionTab;
        protected EPiServer.UI.WebControls.Tab TabSelectPage;
        protected EPiServer.UI.WebControls.Tab TabSelectFile;
        protected Panel tabView;
        protected Panel SelectPage;
        protected Panel SelectFile;

        protected override void OnInit(EventArgs e)
        {
            // Users without edit access get a plain text message. The response then ends, so no
            // tab setup or rendering follows.
            if (!Security.PrincipalInfo.HasEditAccess)
            {
                Response.Write("You do not have access rights to this page");
                Response.End();
            }

            if (!String.IsNullOrEmpty(Request["type"]))
            {
                string type = Request["type"];
                // The comparison ignores case. Any value other than "file" hides the file tab, and
                // "file" hides the page tab. Without a "type" value, both tabs stay visible.
                if (type.ToLower() != "file")
                    TabSelectFile.Visible = false;
                else
                    TabSelectPage.Visible = false;
            }

            base.OnInit(e);
        }

        protected override void OnPreInit(EventArgs e)
        {
            // This is a lookup request. It needs a pageID and edit access; otherwise the browser
            // page renders normally.
            if (!String.IsNullOrEmpty(Request["pageID"]) && Security.PrincipalInfo.HasEditAccess)
            {
                string pageID = Request["pageID"];
                // Convert.ToInt32 throws a FormatException for a pageID that is not numeric.
                string url = DataFactory.Instance.GetPage(new PageReference(Convert.ToInt32(pageID))).LinkURL;
                Response.Write(url);
                Response.End();
            }

            base.OnPreInit(e);
        }

    }
}
