/*
 * Stores a page property as a string holding either "logged in" or the name of an AccessLevel
 * value. CheckAllowed uses it to decide whether the current user passes for a given page.
 */
using System;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.Personalization;

namespace EPiServer.Research.Wiki.Properties
{
    [Serializable]
    [PageDefinitionTypePlugIn]
    public class PropertyAccessLevel : EPiServer.Core.PropertyString
    {
        public bool CheckAllowed(PageData pd)
        {
            // In "logged in" mode, any non-anonymous profile passes and the page's access rights
            // are not checked. Otherwise the user needs the stored access level on the page.
            if (IsLoggedIn)
                return !EPiServerProfile.Current.IsAnonymous;
            return pd.QueryDistinctAccess(AccessLevel);
        }
        
        public bool IsLoggedIn
        {
            get
            {
                // The comparison ignores case.
                return String.ToLower() == "logged in";
            }
        }

        public AccessLevel AccessLevel
        {
            get
            {
                // This branch returns Undefined and skips parsing, because "logged in" is not an
                // enum name.
                if (IsLoggedIn)
                    return AccessLevel.Undefined;

                // Enum.Parse throws when the stored text is not an AccessLevel name.
                return (AccessLevel)Enum.Parse(typeof(AccessLevel), String);
            }
            set
            {
                String = value.ToString();
            }
        }

        public override IPropertyControl CreatePropertyControl()
        {
            return new PropertyAccessLevelControl();
        }
    }
}
