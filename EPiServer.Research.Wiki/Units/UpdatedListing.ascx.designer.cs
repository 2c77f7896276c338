namespace EPiServer.Research.Wiki.Units
{
	public partial class UpdatedListing
	{
		protected global::EPiServer.Web.WebControls.Translate Translate1;
		protected global::EPiServer.Web.WebControls.PageList ArticleList;
	}
}
