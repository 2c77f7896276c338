namespace EPiServer.Research.Wiki.Units
{
    public partial class ArticleMenu
    {
        protected global::System.Web.UI.HtmlControls.HtmlAnchor b;
        protected global::System.Web.UI.HtmlControls.HtmlImage Img1;
        protected global::System.Web.UI.HtmlControls.HtmlImage Img2;
    }
}
