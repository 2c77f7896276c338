namespace EPiServer.Research.Wiki.Units
{
	public partial class ArticleHistory
	{
		protected global::EPiServer.Web.WebControls.Translate Translate1;
		protected global::EPiServer.Web.WebControls.Translate Translate2;
		protected global::EPiServer.Web.WebControls.Translate Translate3;
		protected global::EPiServer.Web.WebControls.Translate Translate4;
		protected global::EPiServer.Web.WebControls.Translate Translate5;
		protected global::EPiServer.Web.WebControls.Translate Translate6;
		protected global::System.Web.UI.WebControls.Repeater Sections;
	}
}
