/*
 * Adds a page property that stores either an AccessLevel enum name or the text "Logged in",
 * together with an edit control for choosing one. CheckAllowed turns the stored text into a check
 * on the current user: any non-anonymous profile for "Logged in", otherwise a distinct access
 * query on the given page. The edit control shows the enum names plus "Logged in" and writes the
 * chosen text straight back into the property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.PlugIn;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.Web;
using EPiServer.Security;
using EPiServer.Configuration;
using EPiServer.Web.PropertyControls;
using System.Web.Profile;
using EPiServer.Personalization;
using EPiServer.Web.PropertyVisitor;

namespace EPiServer.Research.Wiki.Properties
{
    [Serializable, PageDefinitionTypePlugIn]
    public class PropertyAccessLevel : PropertyString
    {
        public bool CheckAllowed(PageData pd)
        {
            if (IsLoggedIn)
                return !EPiServerProfile.Current.IsAnonymous;

            return pd.QueryDistinctAccess(AccessLevel);
        }


        public bool IsLoggedIn
        {
            // Case-insensitive match, so "logged in" or "LOGGED IN" also count.
            get { return this.String.ToLower() == "logged in"; }
        }

        public AccessLevel AccessLevel
        {
            get 
            {
                // Undefined stands in for "Logged in" because that choice has no enum member of
                // its own.
                if (IsLoggedIn)
                    return AccessLevel.Undefined;
                return (AccessLevel)Enum.Parse(typeof(AccessLevel), this.String); 
            }
            set { this.String = value.ToString(); }
        }

        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyAccessLevelControl();
        }
    }

    public class PropertyAccessLevelControl : PropertyStringControl
    {
        private DropDownList ddl;

        public override void CreateEditControls()
        {
            ddl = new DropDownList();
            // Union also removes duplicates, so the list has each enum name once followed by
            // "Logged in".
            ddl.DataSource = Enum.GetNames(typeof(AccessLevel)).Union(new List<string>() { "Logged in" });
            ddl.DataBind();

            Controls.Add(ddl);

            SetupEditControls();
        }

        protected override void SetupEditControls()
        {
            // Selects the item whose value equals the stored text; an empty value leaves the
            // list's default selection.
            if (!string.IsNullOrEmpty((string)this.PropertyAccessLevel.Value))
                ddl.SelectedIndex = ddl.Items.IndexOf(ddl.Items.FindByValue(this.PropertyAccessLevel.Value.ToString()));
        }

        public override void ApplyEditChanges()
        {
            this.PropertyAccessLevel.Value = ddl.SelectedValue;
        }

        public PropertyAccessLevel PropertyAccessLevel
        {
            get
            {
                return PropertyData as PropertyAccessLevel;
            }
        }
    }
}
