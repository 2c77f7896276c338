// Stand-in for the CMS host (not the real product): access levels, the current user and profiles,
// settings from web.config, plug-in attributes and other small host types the wiki names.
using System;
using System.Configuration;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Profile;

namespace EPiServer.Security
{
    [Flags]
    public enum AccessLevel
    {
        Undefined = 1073741824,
        NoAccess = 0,
        Read = 1,
        Create = 2,
        Edit = 4,
        Delete = 8,
        Publish = 16,
        Administer = 32,
        FullAccess = Read | Create | Edit | Delete | Publish | Administer
    }

    /// <summary>
    /// Anonymous visitors may Read; signed-in users may Read, Create, Edit, Delete and Publish;
    /// Administrators have every level.
    /// </summary>
    public static class PrincipalInfo
    {
        public static IPrincipal CurrentPrincipal
        {
            get
            {
                IPrincipal p = HttpContext.Current != null ? HttpContext.Current.User : Thread.CurrentPrincipal;
                return p ?? new GenericPrincipal(new GenericIdentity(""), new string[0]);
            }
        }

        public static AccessLevel CurrentAccess
        {
            get
            {
                IPrincipal p = CurrentPrincipal;
                if (!p.Identity.IsAuthenticated)
                    return AccessLevel.Read;
                if (p.IsInRole("Administrators"))
                    return AccessLevel.FullAccess;
                return AccessLevel.Read | AccessLevel.Create | AccessLevel.Edit | AccessLevel.Delete | AccessLevel.Publish;
            }
        }

        public static bool HasAccess(AccessLevel level)
        {
            return (CurrentAccess & level) == level;
        }

        public static bool HasEditAccess
        {
            get { return HasAccess(AccessLevel.Edit); }
        }
    }
}

namespace EPiServer.Personalization
{
    /// <summary>A profile that holds the user name it was made for.</summary>
    public class EPiServerProfile : ProfileBase
    {
        public EPiServerProfile(string userName, bool isAuthenticated)
        {
            Initialize(userName, isAuthenticated);
        }

        public static EPiServerProfile Current
        {
            get
            {
                IIdentity id = EPiServer.Security.PrincipalInfo.CurrentPrincipal.Identity;
                return new EPiServerProfile(id.IsAuthenticated ? id.Name : "Anonymous", id.IsAuthenticated);
            }
        }

        public static EPiServerProfile Get(string userName)
        {
            return new EPiServerProfile(userName, true);
        }

        public string DisplayName
        {
            get { return UserName; }
        }
    }
}

namespace EPiServer.Configuration
{
    /// <summary>SiteUrl and UIUrl from web.config's appSettings (absolute, or relative to the request).</summary>
    public class Settings
    {
        private static readonly Settings _instance = new Settings();
        public static Settings Instance { get { return _instance; } }

        public Uri SiteUrl { get { return Resolve(ConfigurationManager.AppSettings["SiteUrl"] ?? "/"); } }
        public Uri UIUrl { get { return Resolve(ConfigurationManager.AppSettings["UIUrl"] ?? "/ui/"); } }

        private static Uri Resolve(string url)
        {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                return new Uri(url);
            Uri request = HttpContext.Current != null ? HttpContext.Current.Request.Url : new Uri("http://localhost/");
            return new Uri(new Uri(request.GetLeftPart(UriPartial.Authority)), url);
        }
    }
}

namespace EPiServer.PlugIn
{
    /// <summary>The host calls the static Start() of every subclass when the site starts.</summary>
    public class PlugInAttribute : Attribute { }

    public class PageDefinitionTypePlugInAttribute : PlugInAttribute { }

    public enum PlugInArea { None, AdminMenu, EditPanel, ActionMenu }

    public class GuiPlugInAttribute : PlugInAttribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public PlugInArea Area { get; set; }
        public string Url { get; set; }
    }
}

namespace EPiServer.Editor
{
    [Flags]
    public enum EditorToolOption { All = 0 }
}

namespace EPiServer
{
    /// <summary>A site of the community framework (see EPiServer.Common.ISite).</summary>
    public interface ISite
    {
        int ID { get; }
    }
}

// Namespaces the wiki's files import; nothing of them is called.
namespace EPiServer.Data { internal class Namespace { } }
namespace EPiServer.Data.Dynamic { internal class Namespace { } }
namespace EPiServer.Globalization { internal class Namespace { } }
namespace EPiServer.BaseLibrary { internal class Namespace { } }
namespace EPiServer.Web.Routing { internal class Namespace { } }
namespace EPiServer.Web.PropertyVisitor { internal class Namespace { } }
