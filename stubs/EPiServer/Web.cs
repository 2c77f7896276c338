// Stand-in for the CMS host (not the real product): page and control base classes, the site's
// start (Global), friendly URLs both ways, the HTML rewrite pipe over page responses, and page
// folders. Only what the wiki's code calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.Web;

namespace EPiServer
{
    /// <summary>A page that shows one CMS page: CurrentPageLink comes from ?id= unless set.</summary>
    public class PageBase : Page, IPageSource
    {
        private PageReference _currentPageLink;
        private PageData _currentPage;
        private ContextMenu _contextMenu;

        public PageReference CurrentPageLink
        {
            get
            {
                if (_currentPageLink == null)
                    _currentPageLink = string.IsNullOrEmpty(Request.QueryString["id"]) ? PageReference.EmptyReference : PageReference.Parse(Request.QueryString["id"]);
                return _currentPageLink;
            }
            set { _currentPageLink = value; _currentPage = null; }
        }

        public PageData CurrentPage
        {
            get { return _currentPage ?? (_currentPage = DataFactory.Instance.GetPage(CurrentPageLink)); }
        }

        public PageData GetPage(PageReference pr) { return DataFactory.Instance.GetPage(pr); }

        public string Translate(string key) { return LanguageManager.Instance.Translate(key); }

        /// <summary>The host's right-click menu: an edit link for those who may edit, rendered at the end of the form.</summary>
        public ContextMenu ContextMenu
        {
            get
            {
                if (_contextMenu == null)
                {
                    _contextMenu = new ContextMenu();
                    if (CurrentPage.QueryDistinctAccess(AccessLevel.Edit))
                        _contextMenu.Menu.Items.Add(new ContextMenuItem("Edit page", UriSupport.ResolveUrlFromUIBySettings("edit.aspx?id=" + CurrentPageLink)));
                }
                return _contextMenu;
            }
        }

        /// <summary>
        /// Mono writes __PREVIOUSPAGE escaped (Url.AbsolutePath) but compares it with the unescaped
        /// FilePath, so a post back to an escaped path would count as a post from another page.
        /// </summary>
        protected override NameValueCollection DeterminePostBackMode()
        {
            NameValueCollection values = base.DeterminePostBackMode();
            if (values != null && values["__PREVIOUSPAGE"] != null && Uri.UnescapeDataString(values["__PREVIOUSPAGE"]) == Request.FilePath)
            {
                values = new NameValueCollection(values);
                values.Remove("__PREVIOUSPAGE");
            }
            return values;
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            if (Form != null && !PageReference.IsNullOrEmpty(CurrentPageLink))
                Form.Controls.Add(new LiteralControl(ContextMenu.Render()));
        }
    }

    public class TemplatePage : PageBase
    {
        public void RegisterScriptFile(string url)
        {
            if (Header != null)
                Header.Controls.Add(new LiteralControl("<script type=\"text/javascript\" src=\"" + ResolveUrl(url) + "\"></script>"));
        }

        public void RegisterCssFile(string url)
        {
            if (Header != null)
                Header.Controls.Add(new LiteralControl("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + ResolveUrl(url) + "\" />"));
        }
    }

    public class ContextMenu
    {
        private readonly ContextMenuList _menu = new ContextMenuList();
        public ContextMenuList Menu { get { return _menu; } }

        internal string Render()
        {
            return "<div id=\"contextmenu\">" + string.Concat(Menu.Items.Select(i => "<a href=\"" + HttpUtility.HtmlAttributeEncode(i.Url) + "\">" + HttpUtility.HtmlEncode(i.Text) + "</a>").ToArray()) + "</div>";
        }
    }

    public class ContextMenuList
    {
        private readonly List<ContextMenuItem> _items = new List<ContextMenuItem>();
        public List<ContextMenuItem> Items { get { return _items; } }
    }

    public class ContextMenuItem
    {
        public ContextMenuItem(string text, string url) { Text = text; Url = url; }
        public string Text { get; private set; }
        public string Url { get; private set; }
    }

    /// <summary>A user control on a page that shows a CMS page.</summary>
    public class UserControlBase : UserControl
    {
        public PageData CurrentPage
        {
            get
            {
                IPageSource source = (Page as IPageSource) ?? (HttpContext.Current == null ? null : HttpContext.Current.Handler as IPageSource);
                return source == null ? null : source.CurrentPage;
            }
        }

        public PageData GetPage(PageReference pr) { return DataFactory.Instance.GetPage(pr); }

        public string Translate(string key) { return LanguageManager.Instance.Translate(key); }
    }

    public interface IPageSource
    {
        PageData CurrentPage { get; }
    }

    /// <summary>
    /// The site's application class (Global.asax). When the site starts it loads
    /// ~/App_Data/Content.xml and calls the static Start() of every PlugInAttribute subclass in the
    /// bin assemblies; a user named in the appSetting "Administrators" is in role Administrators.
    /// </summary>
    public class Global : HttpApplication
    {
        private static readonly object _startLock = new object();
        private static bool _started;
        private static UrlRewriteProvider _urlRewriteProvider = new UrlRewriteProvider();

        public static UrlRewriteProvider UrlRewriteProvider { get { return _urlRewriteProvider; } }

        public override void Init()
        {
            base.Init();
            lock (_startLock)
            {
                if (!_started)
                {
                    DataFactory.Instance.LoadContent(HttpRuntime.AppDomainAppPath + "App_Data/Content.xml");
                    StartPlugIns();
                    _started = true;
                }
            }
            PostAuthenticateRequest += Global_PostAuthenticateRequest;
        }

        private static void StartPlugIns()
        {
            foreach (Assembly a in BuildManager.GetReferencedAssemblies().Cast<Assembly>())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types.Where(t => t.IsSubclassOf(typeof(PlugInAttribute))))
                {
                    MethodInfo start = t.GetMethod("Start", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                    if (start != null)
                        start.Invoke(null, null);
                }
            }
        }

        private void Global_PostAuthenticateRequest(object sender, EventArgs e)
        {
            IPrincipal user = Context.User;
            string admins = System.Configuration.ConfigurationManager.AppSettings["Administrators"] ?? "";
            if (user != null && user.Identity.IsAuthenticated && admins.Split(',').Select(s => s.Trim()).Contains(user.Identity.Name))
                Context.User = new GenericPrincipal(user.Identity, new[] { "Administrators" });
        }
    }

    public class UrlBuilder
    {
        public UrlBuilder(string url)
        {
            int q = url.IndexOf('?');
            Path = q < 0 ? url : url.Substring(0, q);
            QueryCollection = HttpUtility.ParseQueryString(q < 0 ? "" : url.Substring(q + 1));
        }

        public string Path { get; set; }
        public NameValueCollection QueryCollection { get; private set; }

        public override string ToString()
        {
            string query = string.Join("&", QueryCollection.AllKeys.Select(k => HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(QueryCollection[k])).ToArray());
            return query.Length == 0 ? Path : Path + "?" + query;
        }
    }

    public static class UriSupport
    {
        public static string Combine(string left, string right)
        {
            return left.TrimEnd('/') + "/" + right.TrimStart('/');
        }

        public static string ResolveUrlFromUIBySettings(string url)
        {
            return Combine(EPiServer.Configuration.Settings.Instance.UIUrl.AbsolutePath, url);
        }

        public static string ResolveUrlFromUtilBySettings(string url)
        {
            return Combine(EPiServer.Configuration.Settings.Instance.UIUrl.AbsolutePath, "util/" + url);
        }
    }
}

namespace EPiServer.Web
{
    /// <summary>Friendly URLs: /&lt;segment&gt;/&lt;segment&gt;/ below the start page.</summary>
    public class UrlRewriteProvider
    {
        /// <summary>
        /// Always true in this stub. In the host, this value depends on whether the configured
        /// rewrite provider produces friendly URLs.
        /// </summary>
        public static bool IsFurlEnabled { get { return true; } }

        /// <summary>Turns an internal page URL (template?id=N) into the page's friendly URL.</summary>
        public bool ConvertToExternal(UrlBuilder url, object internalObject, Encoding encoding)
        {
            PageReference pr = PermanentLinkUtility.GetPageReference(url.ToString());
            if (PageReference.IsNullOrEmpty(pr) || pr.WorkID != 0)
                return false;
            string path = FriendlyPath(pr);
            if (path == null)
                return false;
            url.Path = path;
            url.QueryCollection.Remove("id");
            return true;
        }

        private static string FriendlyPath(PageReference pr)
        {
            string path = "/";
            while (pr.ID != PageReference.StartPage.ID)
            {
                if (pr.ID == PageReference.RootPage.ID || PageReference.IsNullOrEmpty(pr))
                    return null;
                PageData pd = DataFactory.Instance.GetPage(pr);
                path = "/" + pd.URLSegment + path;
                pr = pd.ParentLink;
            }
            return path;
        }

        /// <summary>The page a friendly path names, or null.</summary>
        internal static PageData FindPage(string path)
        {
            PageReference pr = PageReference.StartPage;
            PageData found = null;
            foreach (string segment in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                found = DataFactory.Instance.GetChildren(pr).FirstOrDefault(p => string.Equals(p.URLSegment, HttpUtility.UrlDecode(segment), StringComparison.OrdinalIgnoreCase));
                if (found == null)
                    return null;
                pr = found.PageLink;
            }
            return found;
        }
    }

    public static class PermanentLinkUtility
    {
        /// <summary>The page an internal URL names by its id parameter, else EmptyReference.</summary>
        public static PageReference GetPageReference(string url)
        {
            Match m = Regex.Match(url ?? "", @"[?&]id=(\d+(_\d+)?)");
            return m.Success ? PageReference.Parse(m.Groups[1].Value) : PageReference.EmptyReference;
        }

        public static bool IsMappableUrl(UrlBuilder url)
        {
            return !PageReference.IsNullOrEmpty(GetPageReference(url.ToString()));
        }

        public static Guid FindGuid(PageReference pr)
        {
            try { return DataFactory.Instance.GetPage(pr).PageGuid; }
            catch (PageNotFoundException) { return Guid.Empty; }
        }

        public static PageReference FindPageReference(Guid guid)
        {
            PageData pd = DataFactory.Instance.FindPagesWithCriteria(PageReference.RootPage, new PropertyCriteriaCollection())
                .FirstOrDefault(p => p.PageGuid == guid);
            return pd == null ? PageReference.EmptyReference : pd.PageLink;
        }
    }

    /// <summary>
    /// The host's module: raises FirstBeginRequest once, maps friendly URLs to the page's template
    /// and runs the HTML rewrite pipe over each page response.
    /// </summary>
    public class InitializationModule : IHttpModule
    {
        private static bool _firstRequestDone;
        private static readonly object _lock = new object();

        public static event EventHandler FirstBeginRequest;

        public void Init(HttpApplication context)
        {
            context.BeginRequest += BeginRequest;
            context.PreRequestHandlerExecute += PreRequestHandlerExecute;
        }

        private static void BeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            lock (_lock)
            {
                if (!_firstRequestDone)
                {
                    _firstRequestDone = true;
                    if (FirstBeginRequest != null)
                        FirstBeginRequest(app, EventArgs.Empty);
                }
            }

            string path = app.Request.Path;
            if (path.Length > 1 && path.EndsWith("/") && !Directory.Exists(app.Request.PhysicalPath))
            {
                PageData pd = UrlRewriteProvider.FindPage(path);
                if (pd != null)
                {
                    string query = app.Request.QueryString.ToString();
                    app.Context.RewritePath(EPiServer.DataAbstraction.PageType.Load(pd.PageTypeID).FileName, "", "id=" + pd.PageLink + (query.Length > 0 ? "&" + query : ""));
                }
            }
        }

        private static void PreRequestHandlerExecute(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            if (app.Context.Handler is Page)
                app.Response.Filter = new HtmlRewriteFilter(app.Response.Filter, app.Response, app.Request.Path + "?" + app.Request.QueryString);
        }

        public void Dispose() { }
    }

    public class HtmlRewriteContext
    {
        public string InternalUrl { get; internal set; }
    }

    public class HtmlRewriteEventArgs : EventArgs
    {
        public HtmlRewritePipe RewritePipe { get; internal set; }
        public HtmlRewriteContext Context { get; internal set; }
        public XmlNodeType NodeType { get; internal set; }
        public string Name { get; internal set; }
        public StringBuilder ValueBuilder { get; internal set; }
    }

    public class HtmlRewriteValueEventArgs : HtmlRewriteEventArgs { }

    public class HtmlRewriteNameEventArgs : HtmlRewriteEventArgs { }

    public class HtmlRewritePipe
    {
        public event EventHandler<HtmlRewriteValueEventArgs> HtmlRewriteValue;
        public event EventHandler<HtmlRewriteNameEventArgs> HtmlRewriteName;

        private static readonly Regex Tokens = new Regex(@"<!--.*?-->|<![^>]*>|<(script|style)\b.*?</\1\s*>|</?([a-zA-Z][\w:.-]*)(?:[^>""']|""[^""]*""|'[^']*')*>|[^<]+|<", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>A Name event per element start, a Value event per text node and per end element.</summary>
        public string Rewrite(string html, HtmlRewriteContext context)
        {
            StringBuilder output = new StringBuilder(html.Length);
            foreach (Match m in Tokens.Matches(html))
            {
                string token = m.Value;
                if (m.Groups[2].Success && !token.StartsWith("</"))
                {
                    if (HtmlRewriteName != null)
                        HtmlRewriteName(this, new HtmlRewriteNameEventArgs { RewritePipe = this, Context = context, NodeType = XmlNodeType.Element, Name = m.Groups[2].Value });
                    output.Append(token);
                }
                else if (m.Groups[2].Success)
                {
                    if (HtmlRewriteValue != null)
                        HtmlRewriteValue(this, new HtmlRewriteValueEventArgs { RewritePipe = this, Context = context, NodeType = XmlNodeType.EndElement, Name = m.Groups[2].Value, ValueBuilder = new StringBuilder() });
                    output.Append(token);
                }
                else if (token[0] != '<')
                {
                    HtmlRewriteValueEventArgs args = new HtmlRewriteValueEventArgs { RewritePipe = this, Context = context, NodeType = XmlNodeType.Text, Name = "", ValueBuilder = new StringBuilder(token) };
                    if (HtmlRewriteValue != null)
                        HtmlRewriteValue(this, args);
                    output.Append(args.ValueBuilder.ToString());
                }
                else
                    output.Append(token);
            }
            return output.ToString();
        }
    }

    public static class HtmlRewriteToExternal
    {
        /// <summary>Raised once per page response, before its HTML goes through the pipe.</summary>
        public static event EventHandler<HtmlRewriteEventArgs> HtmlRewriteInit;

        internal static string Rewrite(string html, string internalUrl)
        {
            HtmlRewritePipe pipe = new HtmlRewritePipe();
            HtmlRewriteContext context = new HtmlRewriteContext { InternalUrl = internalUrl };
            if (HtmlRewriteInit != null)
                HtmlRewriteInit(null, new HtmlRewriteEventArgs { RewritePipe = pipe, Context = context });
            return pipe.Rewrite(html, context);
        }
    }

    /// <summary>Buffers an HTML response and sends it through the rewrite pipe when it closes.</summary>
    internal class HtmlRewriteFilter : MemoryStream
    {
        private readonly Stream _inner;
        private readonly HttpResponse _response;
        private readonly string _internalUrl;
        private bool _closed;

        public HtmlRewriteFilter(Stream inner, HttpResponse response, string internalUrl)
        {
            _inner = inner;
            _response = response;
            _internalUrl = internalUrl;
        }

        public override void Flush() { }

        public override void Close()
        {
            if (_closed)
                return;
            _closed = true;
            byte[] data = ToArray();
            if (_response.ContentType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase))
                data = _response.ContentEncoding.GetBytes(HtmlRewriteToExternal.Rewrite(_response.ContentEncoding.GetString(data), _internalUrl));
            if (data.Length > 0)
                _inner.Write(data, 0, data.Length);
            _inner.Flush();
            _inner.Close();
            base.Close();
        }
    }
}

namespace EPiServer.Web.Hosting
{
    /// <summary>A page's folder: a real folder &lt;site&gt;/PageFiles/&lt;id&gt;/ served at /PageFiles/&lt;id&gt;/.</summary>
    public class UnifiedDirectory
    {
        private static string _root;

        /// <summary>The folder that holds the page folders: the site's PageFiles unless set.</summary>
        public static string RootPath
        {
            get { return _root ?? Path.Combine(HttpRuntime.AppDomainAppPath ?? Path.GetTempPath(), "PageFiles"); }
            set { _root = value; }
        }

        private readonly string _physical;
        public string VirtualPath { get; private set; }

        private UnifiedDirectory(int id)
        {
            _physical = Path.Combine(RootPath, id.ToString());
            VirtualPath = "/PageFiles/" + id + "/";
        }

        internal static UnifiedDirectory ForPage(int id, bool create)
        {
            UnifiedDirectory d = new UnifiedDirectory(id);
            if (!Directory.Exists(d._physical))
            {
                if (!create)
                    return null;
                Directory.CreateDirectory(d._physical);
            }
            return d;
        }

        public UnifiedFile[] GetFiles()
        {
            return Directory.GetFiles(_physical).OrderBy(f => f).Select(f => new UnifiedFile(f, VirtualPath + Path.GetFileName(f))).ToArray();
        }

        /// <summary>Creates the file anew, empty (an old one of that name is emptied).</summary>
        public UnifiedFile CreateFile(string name)
        {
            string file = Path.Combine(_physical, Path.GetFileName(name));
            File.Create(file).Close();
            return new UnifiedFile(file, VirtualPath + Path.GetFileName(file));
        }
    }

    public class UnifiedFile
    {
        private readonly string _physical;

        internal UnifiedFile(string physical, string virtualPath)
        {
            _physical = physical;
            VirtualPath = virtualPath;
        }

        public string Name { get { return Path.GetFileName(_physical); } }
        public string VirtualPath { get; private set; }

        public Stream Open(FileMode mode, FileAccess access) { return File.Open(_physical, mode, access); }
        public void Delete() { File.Delete(_physical); }
    }
}

namespace EPiServer.UI
{
    /// <summary>A page of the host's edit UI.</summary>
    public class SystemPageBase : PageBase { }
}

namespace EPiServer.UI.WebControls
{
    [ParseChildren(false), PersistChildren(true)]
    public class TabStrip : System.Web.UI.WebControls.WebControl { }

    public class Tab : System.Web.UI.WebControls.WebControl
    {
        public string Text { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text ?? "");
        }
    }
}
