namespace EPiServer.Research.Wiki.Units
{
	public partial class LinkBox
	{
		protected global::System.Web.UI.WebControls.PlaceHolder contents;
	}
}
