namespace EPiServer.Research.Wiki.Units
{
    public partial class ArticleTOC
    {
        protected global::EPiServer.Web.WebControls.PageList Sections;
    }
}
