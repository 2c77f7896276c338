// Stand-in for the CMS host (not the real product): the web controls the wiki's markup uses
// (Translate, PageList, Property, SearchDataSource), property edit controls, dynamic content and
// link collections. Only what the wiki's code and markup call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.DynamicContent;
using EPiServer.Filters;
using EPiServer.Web.PropertyControls;

namespace EPiServer.Web.WebControls
{
    /// <summary>Writes the language text of the key in Text.</summary>
    public class Translate : Control
    {
        public string Text
        {
            get { return (string)ViewState["Text"]; }
            set { ViewState["Text"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(LanguageManager.Instance.Translate(Text));
        }
    }

    /// <summary>Lists the pages of DataSource (else the children of PageLink) through its templates.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class PageList : Control, INamingContainer
    {
        public PageList() { MaxCount = -1; }

        public object DataSource { get; set; }
        public int MaxCount { get; set; }
        public PageReference PageLink { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate HeaderTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate ItemTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(PageTemplateContainer))]
        public ITemplate FooterTemplate { get; set; }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            Controls.Clear();
            IEnumerable<PageData> pages = DataSource as IEnumerable<PageData>;
            if (pages == null && !PageReference.IsNullOrEmpty(PageLink))
                pages = DataFactory.Instance.GetChildren(PageLink);
            List<PageData> list = (pages ?? new PageData[0]).ToList();
            if (MaxCount >= 0)
                list = list.Take(MaxCount).ToList();
            AddTemplate(HeaderTemplate, null);
            foreach (PageData pd in list)
                AddTemplate(ItemTemplate, pd);
            AddTemplate(FooterTemplate, null);
        }

        private void AddTemplate(ITemplate template, PageData pd)
        {
            if (template == null)
                return;
            PageTemplateContainer container = new PageTemplateContainer(pd ?? NearestPage(this));
            template.InstantiateIn(container);
            Controls.Add(container);
        }

        /// <summary>Does not bind the items again: OnDataBinding built and bound them.</summary>
        protected override void DataBindChildren()
        {
            foreach (Control c in Controls)
                c.DataBind();
        }

        internal static PageData NearestPage(Control c)
        {
            for (Control p = c.Parent; p != null; p = p.Parent)
            {
                IPageSource source = p as IPageSource;
                if (source != null && source.CurrentPage != null)
                    return source.CurrentPage;
            }
            IPageSource page = (c.Page as IPageSource) ?? (HttpContext.Current == null ? null : HttpContext.Current.Handler as IPageSource);
            return page == null ? null : page.CurrentPage;
        }
    }

    public class PageTemplateContainer : Control, INamingContainer, IDataItemContainer, IPageSource
    {
        public PageTemplateContainer(PageData page) { CurrentPage = page; }

        public PageData CurrentPage { get; private set; }
        public object DataItem { get { return CurrentPage; } }
        public int DataItemIndex { get { return 0; } }
        public int DisplayIndex { get { return 0; } }
    }

    /// <summary>
    /// Renders a property of PageLink's page or of the nearest page source. An XHTML value's
    /// dynamic-content markers (&lt;dynamiccontent type="..." state="..." /&gt;) become the
    /// controls that IDynamicContent.GetControl gives, data-bound.
    /// </summary>
    public class Property : Control, INamingContainer
    {
        private static readonly Regex Marker = new Regex(@"<dynamiccontent\s+type=""([^""]+)""\s+state=""([^""]*)""\s*/>", RegexOptions.IgnoreCase);
        private PropertyData _data;

        public Property() { }
        public Property(PropertyData data) { _data = data; }

        public string PropertyName
        {
            get { return (string)ViewState["PropertyName"]; }
            set { ViewState["PropertyName"] = value; }
        }

        public PageReference PageLink
        {
            get { return (PageReference)ViewState["PageLink"]; }
            set { ViewState["PageLink"] = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            PropertyData data = _data;
            if (data == null && !string.IsNullOrEmpty(PropertyName))
            {
                PageData pd = PageReference.IsNullOrEmpty(PageLink) ? PageList.NearestPage(this) : DataFactory.Instance.GetPage(PageLink);
                data = pd == null ? null : pd.Property[PropertyName];
            }
            if (data == null || data.Value == null)
                return;
            if (!(data is PropertyLongString))
            {
                Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(data.ToString())));
                return;
            }
            string html = data.ToString();
            int at = 0, n = 0;
            foreach (Match m in Marker.Matches(html))
            {
                Controls.Add(new LiteralControl(html.Substring(at, m.Index - at)));
                IDynamicContent dc = (IDynamicContent)Activator.CreateInstance(Type.GetType(HttpUtility.HtmlDecode(m.Groups[1].Value), true));
                dc.State = HttpUtility.HtmlDecode(m.Groups[2].Value);
                Control c = dc.GetControl((PageBase)Page);
                c.ID = "dc" + n++;
                Controls.Add(c);
                c.DataBind();
                at = m.Index + m.Length;
            }
            Controls.Add(new LiteralControl(html.Substring(at)));
        }
    }

    /// <summary>Pages below PageLink (the current page unless set) whose name or body holds the query.</summary>
    public class SearchDataSource : Control
    {
        public string SearchQuery { get; set; }
        public PageReference PageLink { get; set; }
        public event FilterEventHandler Filter;

        public object Select(DataSourceSelectArguments arguments)
        {
            PageReference root = PageReference.IsNullOrEmpty(PageLink) ? PageList.NearestPage(this).PageLink : PageLink;
            // This stub treats the query as one plain, case-insensitive substring and looks for it
            // only in PageName and the MainBody property. The host's SearchDataSource runs a
            // full-text search over page content instead.
            string q = SearchQuery ?? "";
            PageDataCollection pages = FilterForVisitor.Filter(new PageDataCollection(
                DataFactory.Instance.FindPagesWithCriteria(root, new PropertyCriteriaCollection()).Where(p =>
                    (p.PageName ?? "").IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    ((p["MainBody"] as string) ?? "").IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)));
            if (Filter != null)
                Filter(this, new FilterEventArgs(pages));
            return pages;
        }
    }
}

namespace EPiServer.Web.PropertyControls
{
    public interface IPropertyControl
    {
        PropertyData PropertyData { get; set; }
        void CreateEditControls();
        void ApplyEditChanges();
    }

    /// <summary>Edits a property's value as text.</summary>
    public class PropertyStringControl : Control, IPropertyControl
    {
        private TextBox _box;

        public PropertyData PropertyData { get; set; }

        public virtual void CreateEditControls()
        {
            _box = new TextBox { ID = "value" };
            Controls.Add(_box);
            SetupEditControls();
        }

        protected virtual void SetupEditControls()
        {
            _box.Text = PropertyData.ToString();
        }

        public virtual void ApplyEditChanges()
        {
            PropertyData.ParseToSelf(_box.Text);
        }
    }
}

namespace EPiServer.DynamicContent
{
    /// <summary>Content the host creates from its State and shows inside an XHTML property.</summary>
    public interface IDynamicContent
    {
        Control GetControl(PageBase hostPage);
        PropertyDataCollection Properties { get; }
        string Render(PageBase hostPage);
        bool RendersWithControl { get; }
        string State { get; set; }
    }
}

namespace EPiServer.SpecializedProperties
{
    public class LinkItem
    {
        public string Href { get; set; }
        public string Target { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public class LinkItemCollection : List<LinkItem> { }

    /// <summary>Links, written and read as HTML anchors.</summary>
    [Serializable]
    public class PropertyLinkCollection : PropertyData
    {
        private static readonly Regex Anchor = new Regex(@"<a\s+href=""([^""]*)""\s+target=""([^""]*)""\s+title=""([^""]*)"">(.*?)</a>", RegexOptions.Singleline);

        public PropertyLinkCollection() { Value = new LinkItemCollection(); }

        public LinkItemCollection Links { get { return (LinkItemCollection)Value; } }

        public override void ParseToSelf(string value)
        {
            LinkItemCollection links = new LinkItemCollection();
            foreach (Match m in Anchor.Matches(value ?? ""))
                links.Add(new LinkItem { Href = HttpUtility.HtmlDecode(m.Groups[1].Value), Target = HttpUtility.HtmlDecode(m.Groups[2].Value), Title = HttpUtility.HtmlDecode(m.Groups[3].Value), Text = HttpUtility.HtmlDecode(m.Groups[4].Value) });
            Value = links;
        }

        public override string ToString()
        {
            return string.Concat(Links.Select(l => "<a href=\"" + HttpUtility.HtmlAttributeEncode(l.Href) + "\" target=\"" + HttpUtility.HtmlAttributeEncode(l.Target) + "\" title=\"" + HttpUtility.HtmlAttributeEncode(l.Title) + "\">" + HttpUtility.HtmlEncode(l.Text) + "</a>").ToArray());
        }
    }
}
