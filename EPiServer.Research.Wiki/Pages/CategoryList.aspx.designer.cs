namespace EPiServer.Research.Wiki.Pages
{
    public partial class CategoryList
    {
        protected global::EPiServer.Web.WebControls.Translate CategoryHeading;
        protected global::EPiServer.Web.WebControls.Translate Translate1;
        protected global::EPiServer.Web.WebControls.PageList PagesInCat;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NoSearchResult;
        protected global::System.Web.UI.WebControls.Literal Literal2;
    }
}
