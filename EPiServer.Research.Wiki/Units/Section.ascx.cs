/*
 * Code-behind for the section user control; it holds no logic.
 */
using System;

namespace EPiServer.Research.Wiki.Units
{
	public class Section : EPiServer.UserControlBase
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
