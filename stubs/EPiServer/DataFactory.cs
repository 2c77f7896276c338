// Stand-in for the CMS host (not the real product): the page store, kept in memory, with a
// published version per save, children, criteria search and page events. Start-up content (page
// types, categories, pages) comes from one XML file, site/App_Data/Content.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Filters;
using EPiServer.Security;

namespace EPiServer
{
    public class DataFactory
    {
        private static DataFactory _instance = new DataFactory();
        public static DataFactory Instance { get { return _instance; } }

        private readonly object _sync = new object();
        private readonly Dictionary<int, List<PageData>> _versions = new Dictionary<int, List<PageData>>();
        private int _nextId = 1;
        private int _nextWorkId = 1;

        public event PageEventHandler PublishedPage;
        public event PageEventHandler MovingPage;
        public event PageEventHandler DeletingPage;
        public event ChildrenEventHandler FinishedLoadingChildren;

        /// <summary>Empties the store and reads page types, categories and pages from a Content.xml file.</summary>
        public void LoadContent(string path)
        {
            XElement root = XDocument.Load(path).Root;
            lock (_sync)
            {
                _versions.Clear();
                _nextId = 1;
                PageType.Clear();
                Category.Clear();
                foreach (XElement c in root.Element("categories").Elements("category"))
                    Category.Add((string)c.Attribute("name"));
                foreach (XElement t in root.Element("pagetypes").Elements("pagetype"))
                    PageType.Add((string)t.Attribute("name"), (string)t.Attribute("template"),
                        t.Elements("property").ToDictionary(p => (string)p.Attribute("name"), p => (string)p.Attribute("type")));
            }
            foreach (XElement p in root.Element("pages").Elements("page"))
                LoadPage(p, PageReference.EmptyReference);
        }

        private void LoadPage(XElement e, PageReference parent)
        {
            PageData pd = GetDefaultPageData(parent, (string)e.Attribute("type"));
            pd.SetValue("PageName", (string)e.Attribute("name"));
            if (e.Attribute("segment") != null)
                pd.SetValue("PageURLSegment", (string)e.Attribute("segment"));
            foreach (XElement p in e.Elements("property"))
            {
                PropertyData prop = pd.Property[(string)p.Attribute("name")];
                if (prop == null)
                    pd.Property.Add((string)p.Attribute("name"), prop = new PropertyLongString());
                prop.ParseToSelf(p.Value);
            }
            PageReference pr = Save(pd, SaveAction.Publish, AccessLevel.NoAccess);
            foreach (XElement child in e.Elements("page"))
                LoadPage(child, pr);
        }

        public PageData GetPage(PageReference pr)
        {
            lock (_sync)
            {
                List<PageData> versions;
                if (pr == null || !_versions.TryGetValue(pr.ID, out versions))
                    throw new PageNotFoundException(pr);
                PageData pd = pr.WorkID == 0 ? versions[versions.Count - 1] : versions.FirstOrDefault(v => ((PageReference)v["PageLink"]).WorkID == pr.WorkID);
                if (pd == null)
                    throw new PageNotFoundException(pr);
                pd = pd.CreateWritableClone();
                if (pr.WorkID == 0)
                    pd.SetValue("PageLink", new PageReference(pr.ID));
                return pd;
            }
        }

        internal List<PageData> GetVersions(PageReference pr)
        {
            lock (_sync)
            {
                List<PageData> versions;
                return _versions.TryGetValue(pr.ID, out versions) ? versions.Select(v => v.CreateWritableClone()).ToList() : new List<PageData>();
            }
        }

        /// <summary>Children ordered by PagePeerOrder, then raises FinishedLoadingChildren.</summary>
        public PageDataCollection GetChildren(PageReference pr)
        {
            PageDataCollection children = new PageDataCollection(Children(pr));
            if (FinishedLoadingChildren != null)
                FinishedLoadingChildren(this, new ChildrenEventArgs(pr, children));
            return children;
        }

        private PageData Latest(int id)
        {
            List<PageData> v = _versions[id];
            return v[v.Count - 1];
        }

        /// <summary>The children of pr, ordered by PagePeerOrder, without the event.</summary>
        private IEnumerable<PageData> Children(PageReference pr)
        {
            List<int> ids;
            lock (_sync)
                ids = _versions.Where(kv => Latest(kv.Key).ParentLink.ID == pr.ID).Select(kv => kv.Key).ToList();
            return ids.Select(id => GetPage(new PageReference(id))).OrderBy(p => (int?)p["PagePeerOrder"] ?? 0).ThenBy(p => p.PageLink.ID).ToList();
        }

        private IEnumerable<PageData> Descendants(PageReference pr)
        {
            foreach (PageData child in Children(pr))
            {
                yield return child;
                foreach (PageData d in Descendants(child.PageLink))
                    yield return d;
            }
        }

        /// <summary>
        /// All pages below pr where every required criterion matches and, if there are optional
        /// ones, at least one of them.
        /// </summary>
        public PageDataCollection FindPagesWithCriteria(PageReference pr, PropertyCriteriaCollection criteria)
        {
            List<PropertyCriteria> required = criteria.Where(c => c.Required).ToList();
            List<PropertyCriteria> optional = criteria.Where(c => !c.Required).ToList();
            return new PageDataCollection(Descendants(pr).Where(p =>
                required.All(c => Matches(p, c)) && (optional.Count == 0 || optional.Any(c => Matches(p, c)))));
        }

        private static bool Matches(PageData p, PropertyCriteria c)
        {
            if (c.Name == "PageCategory")
            {
                string[] ids = (c.Value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                return ids.Length > 0 && ids.All(id => p.Category.MemberOf(int.Parse(id)));
            }
            // Only exact string equality against the property's ToString() is tested; the
            // criterion's condition and type are never read. EPiServer also compares with
            // conditions such as NotEqual, GreaterThan, LessThan and StartsWith.
            return p.Property[c.Name] != null && p.Property[c.Name].ToString() == c.Value;
        }

        public PageData GetDefaultPageData(PageReference parent, string pageTypeName)
        {
            PageType type = PageType.Load(pageTypeName);
            PageData pd = new PageData();
            foreach (KeyValuePair<string, string> def in type.Definitions)
                pd.Property.Add(def.Key, PropertyData.Create(def.Value));
            pd.SetValue("PageLink", PageReference.EmptyReference);
            pd.SetValue("PageParentLink", parent);
            pd.SetValue("PageTypeID", type.ID);
            pd.SetValue("PageTypeName", type.Name);
            pd.SetValue("PageCategory", new CategoryList());
            pd.SetValue("PagePeerOrder", 100);
            pd.SetValue("PageURLSegment", null);
            return pd;
        }

        public PageData GetDefaultPageData(PageReference parent, string pageTypeName, LanguageSelector selector)
        {
            // The language selector is ignored here, so the new page data gets no language branch
            // of its own; EPiServer uses the selector to choose the branch the page is created in.
            return GetDefaultPageData(parent, pageTypeName);
        }

        /// <summary>Saves as the current user, who needs Publish access to publish, else Edit.</summary>
        public PageReference Save(PageData page, SaveAction action)
        {
            return Save(page, action, action == SaveAction.Publish ? AccessLevel.Publish : AccessLevel.Edit);
        }

        /// <summary>
        /// Saves a new published version of the page and raises PublishedPage; the current user
        /// needs the given access (NoAccess: none).
        /// </summary>
        public PageReference Save(PageData page, SaveAction action, AccessLevel access)
        {
            if (!PrincipalInfo.HasAccess(access))
                throw new UnauthorizedAccessException("The current user may not save this page.");
            if (string.IsNullOrEmpty(page.PageName))
                throw new ArgumentException("A page needs a name.");
            // The save action is not read past the access check in the two-argument overload.
            // Every save, Save and CheckIn included, adds a version that at once becomes the
            // published one, whereas EPiServer publishes only on Publish.
            PageData pd = page.CreateWritableClone();
            DateTime now = DateTime.Now;
            string user = PrincipalInfo.CurrentPrincipal.Identity.Name;
            PageReference link;
            lock (_sync)
            {
                bool isNew = PageReference.IsNullOrEmpty(pd.PageLink);
                int id = isNew ? _nextId++ : pd.PageLink.ID;
                link = new PageReference(id);
                if (isNew)
                {
                    _versions[id] = new List<PageData>();
                    pd.SetValue("PageGUID", Guid.NewGuid());
                    pd.SetValue("PageCreated", now);
                    pd.SetValue("PageCreatedBy", user);
                }
                pd.SetValue("PageURLSegment", CreateUrlSegment(string.IsNullOrEmpty(pd.URLSegment) ? pd.PageName : pd.URLSegment, pd.ParentLink, id));
                pd.SetValue("PageChanged", now);
                pd.SetValue("PageChangedBy", user);
                if (pd["StartPublish"] == null)
                    pd.SetValue("StartPublish", now);
                pd.SetValue("PageLink", new PageReference(id, _nextWorkId++));
                pd.SetValue("PageSaved", now);
                _versions[id].Add(pd);
            }
            if (PublishedPage != null)
                PublishedPage(this, new PageEventArgs(link, GetPage(link)));
            return link;
        }

        /// <summary>Lower-case letters, digits and dashes, unique among the page's siblings.</summary>
        private string CreateUrlSegment(string name, PageReference parent, int id)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in (name ?? "").Normalize(NormalizationForm.FormD).ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(c) && c < 128) sb.Append(c);
                else if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && sb.Length > 0 && sb[sb.Length - 1] != '-') sb.Append('-');
            }
            string segment = sb.ToString().Trim('-');
            if (segment.Length == 0) segment = "page";
            string unique = segment;
            for (int n = 2; _versions.Any(kv => kv.Key != id && kv.Value.Count > 0 && Latest(kv.Key).ParentLink.ID == parent.ID && Latest(kv.Key).URLSegment == unique); n++)
                unique = segment + n;
            return unique;
        }

        /// <summary>Moves the page below target; raises MovingPage first.</summary>
        public void Move(PageReference page, PageReference target)
        {
            PageEventArgs e = new PageEventArgs(page, GetPage(page)) { TargetLink = target };
            if (MovingPage != null)
                MovingPage(this, e);
            lock (_sync)
                foreach (PageData v in _versions[page.ID])
                    v.SetValue("PageParentLink", new PageReference(target.ID));
        }

        /// <summary>Deletes the page and everything below it (for the wastebasket: its contents); raises DeletingPage first.</summary>
        public void Delete(PageReference page, bool forceDelete)
        {
            if (DeletingPage != null)
                DeletingPage(this, new PageEventArgs(page, GetPage(page)));
            // forceDelete is never read, so the delete always goes ahead. In EPiServer, false
            // stops the delete of a page that other pages still link to.
            List<int> ids = Descendants(page).Select(p => p.PageLink.ID).ToList();
            if (!IsWastebasket(page))
                ids.Add(page.ID);
            lock (_sync)
                ids.ForEach(id => _versions.Remove(id));
        }

        public bool IsWastebasket(PageReference pr)
        {
            return pr != null && pr.ID == PageReference.WasteBasket.ID;
        }
    }

    public class PageNotFoundException : Exception
    {
        public PageNotFoundException(PageReference pr) : base("Page not found: " + pr) { }
    }
}

namespace EPiServer.DataAccess
{
    public enum SaveAction { Save, CheckIn, Publish }

    public class PageListDB
    {
        /// <summary>Every page below pr, pr included.</summary>
        public List<PageReference> ListAll(PageReference pr)
        {
            List<PageReference> list = new List<PageReference> { pr };
            foreach (PageData child in DataFactory.Instance.GetChildren(pr))
                list.AddRange(ListAll(child.PageLink));
            return list;
        }
    }
}

namespace EPiServer.DataAbstraction
{
    public class PageType
    {
        private static readonly List<PageType> _types = new List<PageType>();

        public int ID { get; private set; }
        public string Name { get; private set; }
        public string FileName { get; private set; }
        internal Dictionary<string, string> Definitions { get; private set; }

        internal static void Clear() { lock (_types) _types.Clear(); }

        internal static void Add(string name, string template, Dictionary<string, string> definitions)
        {
            lock (_types)
                _types.Add(new PageType { ID = _types.Count + 1, Name = name, FileName = template, Definitions = definitions });
        }

        public static List<PageType> List() { lock (_types) return _types.ToList(); }
        public static PageType Load(string name) { lock (_types) return _types.FirstOrDefault(t => t.Name == name); }
        public static PageType Load(int id) { lock (_types) return _types.FirstOrDefault(t => t.ID == id); }
    }

    public class Category
    {
        private static readonly List<Category> _categories = new List<Category>();

        public int ID { get; private set; }
        public string Name { get; private set; }

        internal static void Clear() { lock (_categories) _categories.Clear(); }
        internal static void Add(string name) { lock (_categories) _categories.Add(new Category { ID = _categories.Count + 1, Name = name }); }

        public static Category Find(string name) { lock (_categories) return _categories.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)); }
        public static Category Find(int id) { lock (_categories) return _categories.FirstOrDefault(c => c.ID == id); }
    }

    /// <summary>One language branch, enabled.</summary>
    public class LanguageBranch
    {
        public string LanguageID { get; private set; }
        /// <summary>
        /// This always gives exactly one branch, "en", while EPiServer lists the branches enabled
        /// in its language settings.
        /// </summary>
        public static List<LanguageBranch> ListEnabled() { return new List<LanguageBranch> { new LanguageBranch { LanguageID = "en" } }; }
        public static LanguageBranch Load(string languageBranch) { return new LanguageBranch { LanguageID = languageBranch }; }
    }

    public enum VersionStatus { PreviouslyPublished, Published }

    public class PageVersion
    {
        public PageReference ID { get; private set; }
        public DateTime Saved { get; private set; }
        public string SavedBy { get; private set; }
        public VersionStatus Status { get; private set; }
        public string Name { get; private set; }

        /// <summary>The page's versions, oldest first.</summary>
        public static PageVersionCollection List(PageReference pr)
        {
            List<PageData> versions = DataFactory.Instance.GetVersions(pr);
            PageVersionCollection pvc = new PageVersionCollection();
            for (int i = 0; i < versions.Count; i++)
                pvc.Add(new PageVersion
                {
                    ID = versions[i].PageLink,
                    Saved = (DateTime)versions[i]["PageSaved"],
                    SavedBy = versions[i].ChangedBy,
                    Status = i == versions.Count - 1 ? VersionStatus.Published : VersionStatus.PreviouslyPublished,
                    Name = versions[i].PageName
                });
            return pvc;
        }
    }

    public class PageVersionCollection : List<PageVersion> { }
}

namespace EPiServer.Filters
{
    public enum CompareCondition { Equal }

    public enum FilterSortDirection { Ascending, Descending }

    public class FilterPropertySort
    {
        private readonly string _name;
        private readonly FilterSortDirection _direction;

        public FilterPropertySort(string name, FilterSortDirection direction) { _name = name; _direction = direction; }

        /// <summary>Sorts the collection in place by the property's value (stable).</summary>
        public void Filter(PageDataCollection pages)
        {
            List<PageData> sorted = _direction == FilterSortDirection.Ascending
                ? pages.OrderBy(p => p[_name] as IComparable).ToList()
                : pages.OrderByDescending(p => p[_name] as IComparable).ToList();
            pages.Clear();
            pages.AddRange(sorted);
        }
    }

    /// <summary>Keeps the pages the visitor may read, and only published ones.</summary>
    public static class FilterForVisitor
    {
        public static PageDataCollection Filter(PageDataCollection pages)
        {
            // Only StartPublish is checked, so pages past their StopPublish date stay in the list.
            // EPiServer's FilterForVisitor removes those pages as well.
            return new PageDataCollection(pages.Where(p => p.QueryDistinctAccess(AccessLevel.Read) && p.StartPublish <= DateTime.Now));
        }
    }

    public class FilterEventArgs : EventArgs
    {
        public FilterEventArgs(PageDataCollection pages) { Pages = pages; }
        public PageDataCollection Pages { get; private set; }
    }

    public delegate void FilterEventHandler(object sender, FilterEventArgs e);
}
