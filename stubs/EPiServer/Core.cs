// Stand-in for the CMS host (not the real product): page references, page data and their
// properties, kept in memory by DataFactory. Only what the wiki's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using EPiServer.Security;
using EPiServer.Web.Hosting;
using EPiServer.Web.PropertyControls;

namespace EPiServer.Core
{
    [Serializable]
    public class PageReference
    {
        public int ID { get; private set; }
        public int WorkID { get; private set; }

        public PageReference() { }
        public PageReference(int id) { ID = id; }
        public PageReference(int id, bool ignoreWorkID) { ID = id; }
        public PageReference(int id, int workID) { ID = id; WorkID = workID; }

        public static readonly PageReference EmptyReference = new PageReference(0);
        public static readonly PageReference RootPage = new PageReference(1);
        public static readonly PageReference WasteBasket = new PageReference(2);
        public static readonly PageReference StartPage = new PageReference(3);

        public static PageReference Parse(string s)
        {
            string[] parts = s.Split('_');
            return new PageReference(int.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 0);
        }

        public static bool IsNullOrEmpty(PageReference pr) { return pr == null || pr.ID == 0; }
        public bool CompareToIgnoreWorkID(PageReference other) { return other != null && other.ID == ID; }

        public override bool Equals(object obj)
        {
            PageReference o = obj as PageReference;
            return o != null && o.ID == ID && o.WorkID == WorkID;
        }

        public override int GetHashCode() { return ID; }
        public override string ToString() { return WorkID == 0 ? ID.ToString() : ID + "_" + WorkID; }

        public static bool operator ==(PageReference a, PageReference b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(PageReference a, PageReference b) { return !(a == b); }
    }

    /// <summary>A page: every value, built-in ones too, is a property in Property.</summary>
    [Serializable]
    public class PageData
    {
        private PropertyDataCollection _property = new PropertyDataCollection();
        public PropertyDataCollection Property { get { return _property; } }

        public object this[string name]
        {
            get { PropertyData p = Property[name]; return p == null ? null : p.Value; }
            set { SetValue(name, value); }
        }

        public void SetValue(string name, object value)
        {
            PropertyData p = Property[name];
            if (p == null)
                Property.Add(name, p = PropertyData.ForValue(value));
            p.Value = value;
        }

        public PageReference PageLink { get { return (PageReference)this["PageLink"] ?? PageReference.EmptyReference; } }
        public PageReference ParentLink { get { return (PageReference)this["PageParentLink"] ?? PageReference.EmptyReference; } }
        public string PageName { get { return (string)this["PageName"]; } }
        public int PageTypeID { get { return (int)this["PageTypeID"]; } }
        public string PageTypeName { get { return (string)this["PageTypeName"]; } }
        public Guid PageGuid { get { return (Guid?)this["PageGUID"] ?? Guid.Empty; } }
        public string URLSegment { get { return (string)this["PageURLSegment"]; } }
        public DateTime Changed { get { return (DateTime?)this["PageChanged"] ?? DateTime.MinValue; } }
        public DateTime Created { get { return (DateTime?)this["PageCreated"] ?? DateTime.MinValue; } }
        public DateTime StartPublish { get { return (DateTime?)this["StartPublish"] ?? DateTime.MinValue; } }
        public string CreatedBy { get { return (string)this["PageCreatedBy"]; } }
        public string ChangedBy { get { return (string)this["PageChangedBy"]; } }
        /// <summary>
        /// Always "en" in this stub, whereas the CMS's PageData gives the language of the page
        /// version it holds; LanguageBranch below is fixed the same way.
        /// </summary>
        public string LanguageID { get { return "en"; } }
        public string LanguageBranch { get { return "en"; } }

        public CategoryList Category
        {
            get
            {
                CategoryList cl = this["PageCategory"] as CategoryList;
                if (cl == null)
                    SetValue("PageCategory", cl = new CategoryList());
                return cl;
            }
        }

        /// <summary>Template path plus "?id=N" (N_W for an older version).</summary>
        public string LinkURL
        {
            get { return DataAbstraction.PageType.Load(PageTypeID).FileName + "?id=" + PageLink; }
        }

        /// <summary>
        /// Only the current principal's access level is checked here, so the page's own access
        /// rules are never read; the CMS checks this page's access control list for the current
        /// user.
        /// </summary>
        public bool QueryDistinctAccess(AccessLevel level)
        {
            return PrincipalInfo.HasAccess(level);
        }

        public PageData CreateWritableClone()
        {
            PageData pd = new PageData();
            foreach (PropertyData p in Property)
                pd.Property.Add(p.Name, p.Clone());
            return pd;
        }

        /// <summary>The page's folder site/PageFiles/&lt;id&gt;/, served at /PageFiles/&lt;id&gt;/.</summary>
        public UnifiedDirectory GetPageDirectory(bool create)
        {
            return UnifiedDirectory.ForPage(PageLink.ID, create);
        }
    }

    public class PageDataCollection : List<PageData>
    {
        public PageDataCollection() { }
        public PageDataCollection(IEnumerable<PageData> pages) : base(pages) { }

        public void Add(PageDataCollection pages) { AddRange(pages); }

        public int Find(PageReference pr)
        {
            return FindIndex(p => p.PageLink.CompareToIgnoreWorkID(pr));
        }
    }

    public class LanguageSelector
    {
        public LanguageSelector(string languageBranch) { LanguageBranch = languageBranch; }
        public string LanguageBranch { get; private set; }
    }

    public enum PropertyDataType { Number, String, LongString, Category, PageType, Date, Boolean, PageReference }

    /// <summary>A page property. Value is null when the property is empty.</summary>
    [Serializable]
    public abstract class PropertyData
    {
        public string Name { get; set; }
        public virtual object Value { get; set; }

        public virtual void ParseToSelf(string value)
        {
            Value = string.IsNullOrEmpty(value) ? null : value;
        }

        public override string ToString()
        {
            return Value == null ? string.Empty : Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every property type gets the string control in this stub, because no subclass overrides
        /// this; the CMS's property types each create a control of their own kind, such as a
        /// checkbox for a boolean.
        /// </summary>
        public virtual IPropertyControl CreatePropertyControl()
        {
            return new PropertyStringControl();
        }

        public virtual PropertyData Clone()
        {
            PropertyData p = (PropertyData)MemberwiseClone();
            CategoryList cl = Value as CategoryList;
            if (cl != null)
                p.Value = new CategoryList(cl);
            return p;
        }

        internal static PropertyData ForValue(object value)
        {
            if (value is bool) return new PropertyBoolean();
            if (value is int) return new PropertyNumber();
            if (value is DateTime) return new PropertyDate();
            if (value is CategoryList) return new PropertyCategory();
            if (value is PageReference) return new PropertyPageReference();
            if (value is Guid) return new PropertyGuid();
            return new PropertyLongString();
        }

        /// <summary>Creates a property from the type name a page type definition gives.</summary>
        public static PropertyData Create(string typeName)
        {
            Type t = Type.GetType("EPiServer.Core." + typeName) ?? Type.GetType("EPiServer.SpecializedProperties." + typeName);
            if (t == null)
                t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(x => x != null);
            return (PropertyData)Activator.CreateInstance(t);
        }
    }

    [Serializable]
    public class PropertyString : PropertyData
    {
        public PropertyString() { }
        public string String { get { return (string)Value ?? string.Empty; } set { Value = value; } }
        public override object Value
        {
            get { return base.Value; }
            set { base.Value = value == null || value as string == string.Empty ? null : value.ToString(); }
        }
    }

    [Serializable]
    public class PropertyLongString : PropertyString { }

    [Serializable]
    public class PropertyXhtmlString : PropertyLongString
    {
        public EPiServer.Editor.EditorToolOption EditorToolOptions { get; set; }
    }

    [Serializable]
    public class PropertyNumber : PropertyData
    {
        public PropertyNumber() { }
        public PropertyNumber(int value) { Value = value; }
        public override object Value
        {
            get { return base.Value; }
            set { base.Value = value == null ? null : (object)Convert.ToInt32(value, CultureInfo.InvariantCulture); }
        }
        public override void ParseToSelf(string value)
        {
            Value = string.IsNullOrEmpty(value) ? null : (object)int.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A checkbox: false is kept as null, as an unset box.</summary>
    [Serializable]
    public class PropertyBoolean : PropertyData
    {
        public override object Value
        {
            get { return base.Value; }
            set { base.Value = false.Equals(value) ? null : value; }
        }

        public override void ParseToSelf(string value)
        {
            Value = string.IsNullOrEmpty(value) ? null : (object)bool.Parse(value);
        }
    }

    [Serializable]
    public class PropertyDate : PropertyData
    {
        public override void ParseToSelf(string value)
        {
            Value = string.IsNullOrEmpty(value) ? null : (object)DateTime.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class PropertyPageReference : PropertyData
    {
        public override void ParseToSelf(string value)
        {
            Value = string.IsNullOrEmpty(value) ? null : PageReference.Parse(value);
        }
    }

    [Serializable]
    public class PropertyGuid : PropertyData { }

    /// <summary>A category list; ParseToSelf takes a comma list of category names or ids.</summary>
    [Serializable]
    public class PropertyCategory : PropertyData
    {
        public override void ParseToSelf(string value)
        {
            CategoryList cl = new CategoryList();
            foreach (string s in (value ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                cl.Add(int.TryParse(s, out id) ? id : DataAbstraction.Category.Find(s.Trim()).ID);
            }
            Value = cl;
        }

        public override string ToString()
        {
            CategoryList cl = Value as CategoryList;
            return cl == null ? string.Empty : string.Join(",", cl.Select(i => i.ToString()).ToArray());
        }
    }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private List<PropertyData> _list = new List<PropertyData>();

        public int Count { get { return _list.Count; } }
        public PropertyData this[int index] { get { return _list[index]; } }
        public PropertyData this[string name] { get { return Get(name); } }

        public PropertyData Get(string name)
        {
            return _list.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(PropertyData p) { _list.Add(p); }

        public void Add(string name, PropertyData p)
        {
            p.Name = name;
            _list.RemoveAll(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            _list.Add(p);
        }

        public IEnumerator<PropertyData> GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
    }

    [Serializable]
    public class CategoryList : List<int>
    {
        public CategoryList() { }
        public CategoryList(IEnumerable<int> ids) : base(ids) { }

        public bool MemberOf(int id) { return Contains(id); }

        public string GetCategoryName(int id)
        {
            DataAbstraction.Category c = DataAbstraction.Category.Find(id);
            return c == null ? string.Empty : c.Name;
        }

        public override string ToString() { return string.Join(",", this.Select(i => i.ToString()).ToArray()); }
    }

    public class PropertyCriteria
    {
        public EPiServer.Filters.CompareCondition Condition { get; set; }
        public string Name { get; set; }
        public PropertyDataType Type { get; set; }
        public string Value { get; set; }
        public bool Required { get; set; }
    }

    public class PropertyCriteriaCollection : List<PropertyCriteria> { }

    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(PageReference pageLink, PageData page) { PageLink = pageLink; Page = page; }
        public PageReference PageLink { get; private set; }
        public PageData Page { get; private set; }
        public PageReference TargetLink { get; set; }
    }

    public delegate void PageEventHandler(object sender, PageEventArgs e);

    public class ChildrenEventArgs : EventArgs
    {
        public ChildrenEventArgs(PageReference pageLink, PageDataCollection children) { PageLink = pageLink; Children = children; }
        public PageReference PageLink { get; private set; }
        public PageDataCollection Children { get; private set; }
    }

    public delegate void ChildrenEventHandler(object sender, ChildrenEventArgs e);

    /// <summary>Reads the language XML files in ~/lang/ (or the folder Load names).</summary>
    public class LanguageManager
    {
        private static LanguageManager _instance;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    LanguageManager lm = new LanguageManager();
                    string dir = HttpRuntime.AppDomainAppPath != null ? System.IO.Path.Combine(HttpRuntime.AppDomainAppPath, "lang") : null;
                    if (dir != null && System.IO.Directory.Exists(dir))
                        lm.Load(dir);
                    _instance = lm;
                }
                return _instance;
            }
        }

        public void Load(string folder)
        {
            foreach (string file in System.IO.Directory.GetFiles(folder, "*.xml"))
            {
                System.Xml.Linq.XElement language = System.Xml.Linq.XDocument.Load(file).Root.Elements("language").First();
                foreach (System.Xml.Linq.XElement e in language.Descendants().Where(x => !x.HasElements))
                {
                    string key = string.Join("/", e.AncestorsAndSelf().TakeWhile(x => x != language).Reverse().Select(x => x.Name.LocalName).ToArray());
                    _texts["/" + key] = e.Value;
                }
            }
        }

        public string Translate(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : "[Missing text " + key + "]";
        }
    }
}

namespace EPiServer.Core.Html
{
    public static class TextIndexer
    {
        public static string StripHtml(string html, int maxLength)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            string text = HttpUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " "));
            text = Regex.Replace(text, @"\s+", " ").Trim();
            return maxLength > 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }
    }
}
