/*
 * Base class for the wiki's dynamic-content controls. Each control carries a positional collection
 * of properties, with an access-level property first. It saves that collection into a single State
 * string and can restore it from one. When the content is rendered, GetControl checks access
 * against the current page. If access is allowed, it loads the subclass's .ascx and passes the
 * collection to the loaded control's SetProperties. If access is denied, it returns an empty
 * PlaceHolder.
 */
#region Using directives

using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using EPiServer;
using EPiServer.DynamicContent;
using EPiServer.Core;
using System.Text;

#endregion

namespace EPiServer.Research.Wiki.DynamicContent
{
    public abstract class WikiElement : UserControlBase, IDynamicContent
    {
        protected virtual void CreateProperties()
        {
        }

        protected PropertyDataCollection properties = new PropertyDataCollection();
        protected abstract string GetAscxUrl();
        public WikiElement()
        {
            // The access-level property is always added before CreateProperties runs, so it sits
            // at index 0 and subclass properties follow it. State is positional, so changing this
            // order would misalign previously saved State strings.
            Properties.PropertyAccessLevel pal = new Properties.PropertyAccessLevel();
            pal.Name = "Minimum access required";
            properties.Add(pal);
            CreateProperties();
        }      
        public virtual void SetProperties(PropertyDataCollection pdc)
        {
            
        }

        /// <summary>
        /// The loaded control is a new instance. Its SetProperties receives this instance's
        /// collection, which may have been restored from State.
        /// </summary>
        public System.Web.UI.Control GetControl(PageBase hostPage)
        {
            if ((properties["Minimum access required"] as Properties.PropertyAccessLevel).CheckAllowed(CurrentPage))
            {
                Control c = hostPage.LoadControl(GetAscxUrl());
                (c as WikiElement).SetProperties(properties);
                return c;
            }
            else return new PlaceHolder();
        }

        public EPiServer.Core.PropertyDataCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Render produces no markup. Output comes from GetControl, since RendersWithControl
        /// returns true.
        /// </summary>
        public string Render(EPiServer.PageBase hostPage)
        {
            return string.Empty;
        }

        public bool RendersWithControl
        {
            get { return true; }
        }

        private static string DecodeFrom64(string encodedData)
        {
            try
            {
                byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
                string returnValue =
                   System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
                return returnValue;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(toEncode);
            string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }



        /// <summary>
        /// Each property's ToString is UTF-8 encoded, then Base64 encoded, and followed by '|'. The
        /// Base64 alphabet never contains '|', so it is a safe separator.
        /// </summary>
        public string State
        {
            get
            {
                StringBuilder ret = new StringBuilder();
                
                foreach (PropertyData pd in Properties)
                {
                    ret.Append(EncodeTo64(pd.ToString())+"|");
                }
                return ret.ToString();
            }
            set
            {
                // For two properties, "X|Y|" splits to ["X","Y",""]. The trailing empty element is
                // ignored because the loop only runs to properties.Count. If there are fewer parts
                // than properties, the remaining properties keep their defaults.
                string[] parameters = value.Split(new char[]{'|'});
                for (int i = 0; i < properties.Count; i++)
                {
                    if (parameters.Length > i)
                        properties[i].ParseToSelf(DecodeFrom64(parameters[i]));
                }
            }
        }
    }
}
