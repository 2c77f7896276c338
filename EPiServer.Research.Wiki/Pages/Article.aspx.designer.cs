namespace EPiServer.Research.Wiki.Pages
{
    public partial class Article
    {
        protected global::EPiServer.Research.Wiki.Units.LeftMenu LeftMenu1;
        protected global::System.Web.UI.WebControls.PlaceHolder MainPlaceHolder;
    }
}
