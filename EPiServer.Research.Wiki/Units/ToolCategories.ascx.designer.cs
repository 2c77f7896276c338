namespace EPiServer.Research.Wiki.Units
{
	public partial class ToolCategories
	{
		protected global::System.Web.UI.WebControls.Repeater CatList;
	}
}
