namespace EPiServer.Research.Wiki.Units
{
	public partial class CreatedArticle
	{
		protected global::EPiServer.Web.WebControls.Translate Translate1;
		protected global::EPiServer.Web.WebControls.PageList ArticleList;
	}
}
