namespace EPiServer.Research.Wiki.Units
{
	public partial class ArticleDiscussion
	{
		protected global::EPiServer.Web.WebControls.Property Property1;
		protected global::EPiServer.Web.WebControls.Translate Translate1;
		protected global::EPiServer.Web.WebControls.PageList list;
		protected global::System.Web.UI.WebControls.Panel PostDiscussion;
		protected global::System.Web.UI.WebControls.TextBox NewComment;
		protected global::System.Web.UI.WebControls.Button SubmitBtn;
	}
}
