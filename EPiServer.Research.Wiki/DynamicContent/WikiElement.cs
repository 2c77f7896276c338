/*
 * Base for wiki controls used as dynamic content. Each instance holds a property collection that
 * starts with a minimum access level, followed by whatever subclasses add in CreateProperties.
 * Saved settings round-trip through the State string. When shown, GetControl checks access and
 * returns a fresh control loaded from the subclass's ascx, passing it these properties through
 * SetProperties.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.Filters;
using EPiServer.DynamicContent;
using System.Web.UI;
using System.Web.UI.WebControls;

using EPiServer;
using EPiServer.Web.WebControls;
using EPiServer.Web;
using EPiServer.Security;
using EPiServer.Research.Wiki.Properties;

namespace EPiServer.Research.Wiki.DynamicContent
{
	public abstract class WikiElement : UserControlBase, IDynamicContent
	{
		protected abstract string GetAscxUrl();
		protected PropertyDataCollection properties = new PropertyDataCollection();

		public WikiElement() 
		{
			// The access level is added before CreateProperties, so it always sits at index 0.
			// State parts follow this same order.
			PropertyAccessLevel p = new PropertyAccessLevel();
			p.Name = "Minimum access required";
			properties.Add(p);
			CreateProperties();
		}

		protected virtual void CreateProperties()
		{

		}

		public virtual void SetProperties(PropertyDataCollection pdc)
		{ 
		}

		public Control GetControl(PageBase hostPage)
		{
			// Visitors who fail the access check get an empty PlaceHolder instead of the control.
			if ((properties["Minimum access required"] as PropertyAccessLevel).CheckAllowed(this.CurrentPage))
			{
				WikiElement ctrl = hostPage.LoadControl(GetAscxUrl()) as WikiElement;
				ctrl.SetProperties(this.properties);
				return ctrl;
			}
			else 
				return new PlaceHolder();			
		}

		public PropertyDataCollection Properties
		{
			get { return properties; }
		}

		public string Render(PageBase hostPage)
		{
			throw new NotSupportedException();
		}

		public bool RendersWithControl
		{
			get { return true; }
		}

		private static string DecodeFrom64(string encodedData)
		{
			try
			{
				byte[] encodedDataAsBytes= Convert.FromBase64String(encodedData);
				string returnValue = Encoding.UTF8.GetString(encodedDataAsBytes);
				return returnValue;
			}
			catch (Exception)
			{
				throw;
			}
		}

		private static string EncodeTo64(string toEncode)
		{
			byte[] toEncodeAsBytes = Encoding.UTF8.GetBytes(toEncode);
			string returnValue= Convert.ToBase64String(toEncodeAsBytes);
			return returnValue;
		}

		public string State
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (PropertyData pd in this.Properties)
				{
					// Each value is Base64-encoded, whose alphabet never contains '|', and then
					// followed by '|'. For example, two properties give "a|b|".
					sb.Append(EncodeTo64(pd.ToString()) + "|");
				}
				return sb.ToString();
			}
			set
			{
				// The trailing '|' produces an empty last part that the loop never reaches. If
				// fewer parts arrive than there are properties, the remaining properties keep
				// their current values.
				string[] parts = value.Split('|');
				for (int i = 0; i < properties.Count; i++)
				{
					if (parts.Length > i)
						properties[i].ParseToSelf(DecodeFrom64(parts[i]));
				}
			}
		}
	}
}
