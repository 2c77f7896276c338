namespace EPiServer.Research.Wiki.Pages
{
    public partial class DebugWiki
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
