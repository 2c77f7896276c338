namespace EPiServer.Research.Wiki.Units
{
    public partial class ArticleContents
    {
        protected global::EPiServer.Research.Wiki.Units.SectionMenu SectionMenu1;
        protected global::EPiServer.Web.WebControls.Property Property2;
        protected global::EPiServer.Web.WebControls.PageList PageList1;
    }
}
