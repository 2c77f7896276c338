using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.Web.WebControls;
using EPiServer.Security;
using System.Threading;
using System.Text;
using System.Globalization;
using System.Web.Routing;
using EPiServer.Research.Wiki.Core;
using EPiServer.DataAccess;

namespace EPiServer.Research.Wiki
{
    /// <summary>
    /// Centralized methods to work with the Wiki.
    /// </summary>
    public class WikiManager
    {
        /// <summary>
        /// Name of the Wiki Root Pagetype.
        /// </summary>
        public const string WIKIROOTNAME = "[Wiki] Root";

        /// <summary>
        /// Name of the Wiki Article Pagetype.
        /// </summary>
        public const string WIKIARTICLENAME = "[Wiki] Article";

        /// <summary>
        /// Name of the Wiki Section Pagetype.
        /// </summary>
        public const string WIKISECTIONNAME = "[Wiki] Section";

        /// <summary>
        /// Name of the Wiki Discussion Pagetype.
        /// </summary>
        public const string WIKIDISCUSSIONNAME = "[Wiki] Discussion";

        /// <summary>
        /// The distance between sections (default 10000), should be changed only when initializing the solution.
        /// </summary>
        public const int SECTIONDIST = 10000;

        private const int _previewTextLength = 150;
        protected static ReaderWriterLock pagenameslock = new ReaderWriterLock();

        /// <summary>
        /// Construct a propertycriteria. Shortcut method.
        /// </summary>
        /// <param name="condition">Operator</param>
        /// <param name="name">Property to search</param>
        /// <param name="dataType">PropertyDataType of the property</param>
        /// <param name="value">Value you are looking for</param>
        /// <param name="required">Search operator is AND or OR</param>
        /// <returns>The constructed property criteria.</returns>
        public PropertyCriteria CreateCriteria(CompareCondition condition, string name, PropertyDataType dataType, string value, bool required)
        {
            return new PropertyCriteria()
            {
                Condition = condition,
                Name = name,
                Type = dataType,
                Value = value,
                Required = required
            };
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static WikiManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new WikiManager();
                return _instance;
            }
        }
        private static WikiManager _instance;

        /// <summary>
        /// Dictionary of Wiki metadata (currently only contains all article names to resolve links quickly).
        /// </summary>
        public Dictionary<PageReference, Dictionary<string, PageReference>> WikiPageNames;

        /// <summary>
        /// Pageref and the name array will be loaded in
        /// </summary>
        public void InitRootWikis()
        {
            // The reader lock makes the common case cheap once the dictionary exists.
            pagenameslock.AcquireReaderLock(Timeout.Infinite);
            if (null == WikiPageNames)
            {
                // Upgrading can let another writer run first, so the null check is repeated under
                // the writer lock.
                LockCookie lky = pagenameslock.UpgradeToWriterLock(Timeout.Infinite);
                if (null == WikiPageNames)
                {
                    // The name lists of the roots are filled on thread-pool threads (see
                    // AddWikiRoot). They can still be empty when this method returns.
                    WikiPageNames = new Dictionary<PageReference, Dictionary<string, PageReference>>();

                    // If the root page type does not exist, the dictionary stays empty and no
                    // routes are registered.
                    if (PageType.Load(WIKIROOTNAME) != null)
                    {
                        PropertyCriteriaCollection cols = new PropertyCriteriaCollection();
                        cols.Add(CreateCriteria(CompareCondition.Equal, "PageTypeID", PropertyDataType.PageType, PageType.Load(WIKIROOTNAME).ID.ToString(), true));
                        // Only roots below the start page are found.
                        PageDataCollection cur = DataFactory.Instance.FindPagesWithCriteria(PageReference.StartPage, cols);
                        foreach (PageData pd in cur)
                        {
                            AddWikiRoot(pd);
                        }
                    }
                }
                // Downgrading gives back the reader lock, so the single ReleaseReaderLock below
                // balances both paths.
                pagenameslock.DowngradeFromWriterLock(ref lky);
            }
            pagenameslock.ReleaseReaderLock();
        }

        /// <summary>
        /// Gets the wiki root page (only for pages under a Wiki)
        /// </summary>
        /// <param name="pr">One of the wiki pages</param>
        /// <returns>Wiki root page (Wiki[Wiki]Root)</returns>
        public PageData GetWikiRoot(PageReference pr)
        {
            return GetWikiRoot(DataFactory.Instance.GetPage(pr));
        }

        /// <summary>
        /// Gets the wiki root page (only for pages under a Wiki)
        /// </summary>
        /// <param name="pd">One of the wiki pages</param>
        /// <returns>Wiki root page (Wiki[Wiki]Root)</returns>
        public PageData GetWikiRoot(PageData pd)
        {
            if (pd.PageTypeName == WIKIROOTNAME)
                return pd;
            else
                if (pd.ParentLink == PageReference.RootPage)
                    return null;
                else
                    return GetWikiRoot(pd.ParentLink);
        }

        /// <summary>
        /// Return the closest article pageref to the current wikipage. This can be only a wikiarticle or any Sections on it.
        /// </summary>
        /// <param name="pr">Pagereference to the PageRef act as a source</param>
        /// <returns>Wiki article page</returns>
        public PageData GetWikiArticle(PageReference pr)
        {
            return GetWikiArticle(DataFactory.Instance.GetPage(pr));
        }

        /// <summary>
        /// Return the closest article pageref to the current wikipage. This can be only a wikiarticle or any Sections on it.
        /// </summary>
        /// <param name="pd">Pagedata to the PageRef act as a source</param>
        /// <returns>Wiki article page</returns>
        public PageData GetWikiArticle(PageData pd)
        {
            if (pd.PageTypeName == WIKIARTICLENAME || pd.PageTypeName == WIKIROOTNAME)
                return pd;
            else
                if (pd.ParentLink == PageReference.RootPage)
                    return null;
                else
                    return GetWikiArticle(pd.ParentLink);
        }

        /// <summary>
        /// Subscribes to EPiServer's page events. 
        /// </summary>
        public void Initialize()
        {
            // Each call attaches the handlers again, so call this once. The handlers read
            // WikiPageNames, so InitRootWikis must have run first.
            DataFactory.Instance.PublishedPage += Instance_PublishedPage;
            DataFactory.Instance.MovingPage += Instance_MovingPage;
        }

        /// <summary>
        /// If a page is deleted and it is under a wiki, the page name array will be modified accordingly
        /// </summary>
        /// <param name="sender">DataFactory instance</param>
        /// <param name="e">Page Event Args</param>
        private void Instance_MovingPage(object sender, PageEventArgs e)
        {
            // Only a move to the waste basket is treated as a delete. Other moves leave the names
            // unchanged.
            pagenameslock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                if (e.TargetLink == PageReference.WasteBasket)
                {
                    // Only wiki roots are keys of the outer dictionary.
                    if (WikiPageNames.ContainsKey(e.PageLink))
                    {
                        //Case 1. Deleted a WIKIROOT object
                        WikiPageNames.Remove(e.PageLink);
                        // Route names are the prefix plus this ID, matching AddWikiRoutes.
                        string ID = e.PageLink.ID.ToString();
                        RemoveRootRoutes(ID);
                    }
                    else
                    {
                        //Case 2. Deleted a WIKIARTICLE object
                        PageData del = DataFactory.Instance.GetPage(e.PageLink);
                        // Sections and discussions have no entries, so nothing is removed for them.
                        if (del.PageTypeName != WIKIARTICLENAME) return; //only remove from name-list if articles was deleted
                        var curWiki = GetWikiRoot(del);
                        if (curWiki != null && WikiPageNames.ContainsKey(curWiki.PageLink))
                        {
                            // Keys are copied to a list first. Removing entries while enumerating the
                            // dictionary would throw InvalidOperationException.
                            var deletethem = WikiPageNames[curWiki.PageLink].Where(kv => kv.Value == e.PageLink).Select(kv => kv.Key).ToList();
                            deletethem.ForEach(s => WikiPageNames[curWiki.PageLink].Remove(s));
                        }
                    }
                }
            }
            finally
            {
                pagenameslock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Adds all the names on a page to the name-list
        /// </summary>
        /// <param name="nameList">Name list of the wiki</param>
        /// <param name="article">Page whose names are added</param>
        private void AddNamesToList(Dictionary<string, PageReference> nameList, PageData article)
        {
            // Keys are lower-cased. If a key is already taken, the earlier page keeps it. Name and
            // URL segment both map to the same page, so one page usually has two keys.
            if (!nameList.ContainsKey(article.PageName.ToLower()))
            {
                nameList.Add(article.PageName.ToLower(), article.PageLink);
            }

            // PageURLSegment must be set on the page, or ToString fails.
            if (!nameList.ContainsKey(article["PageURLSegment"].ToString().ToLower()))
            {
                nameList.Add(article["PageURLSegment"].ToString().ToLower(), article.PageLink);
            }
        }

        /// <summary>
        /// Adds the new wiki root, registers its routes and builds its name list in the background
        /// </summary>
        /// <param name="pd">Wiki root page</param>
        private void AddWikiRoot(PageData pd)
        {
            // Without this check a republished root would register its routes a second time, and
            // RouteCollection.Add throws on a duplicate route name.
            if (WikiPageNames.ContainsKey(new PageReference(pd.PageLink.ID))) return;
            AddWikiRoutes(pd);

            // The key is rebuilt from the page ID rather than taken from the published page's
            // link. The empty list exists at once, so lookups succeed and find nothing until
            // BuildNameList finishes.
            WikiPageNames.Add(new PageReference(pd.PageLink.ID, true), new Dictionary<string, PageReference>());
            // Runs in the background; it waits for the writer lock that the caller holds.
            ThreadPool.QueueUserWorkItem(BuildNameList, pd);
        }

        private void BuildNameList(object o)
        {
            PageData pd = o as PageData;

            // Runs on a thread-pool thread, so it takes the writer lock like every other change of the
            // name lists, and readers wait until the list is whole.
            pagenameslock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                var nameList = WikiPageNames[new PageReference(pd.PageLink.ID, true)];

                foreach (PageData article in DataFactory.Instance.GetChildren(pd.PageLink))
                {
                    // Only direct children of article type are listed. Sections and discussions are
                    // not.
                    if (article.PageTypeName != WIKIARTICLENAME) continue;

                    AddNamesToList(nameList, article);
                }
                // The root's own names go in last. Because the first entry for a key wins, an article
                // with the same name or segment keeps that key.
                AddNamesToList(nameList, pd);
            }
            finally
            {
                pagenameslock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Used to add new wiki Root to the routing table and the page name array and if a wiki article is published then the names are updated
        /// </summary>
        /// <param name="sender">DataFactory instance</param>
        /// <param name="e">PageEventArgs</param>
        private void Instance_PublishedPage(object sender, PageEventArgs e)
        {
            // A root publish registers the root and then returns at the article check below.
            // Republishing a known root is ignored by AddWikiRoot.
            pagenameslock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                if (e.Page.PageTypeName == WIKIROOTNAME)
                {
                    AddWikiRoot(e.Page);
                }

                if (e.Page.PageTypeName != WIKIARTICLENAME) return;
                //Also if route of an existing wiki article is modified it is also here

                PageData curWiki = GetWikiRoot(e.Page);
                if (curWiki != null && WikiPageNames.ContainsKey(curWiki.PageLink))
                {
                    var existing = WikiPageNames[curWiki.PageLink];
                    // Matching ignores the work ID, so the entry for any version of this page is
                    // found.
                    var searchForThis = existing.Where(vp => e.PageLink.CompareToIgnoreWorkID(vp.Value)).Select(vp => vp.Key);
                    // Every old key of this page (name and segment) is removed, as on a move to the
                    // waste basket. The new name and segment are then added, and taken keys keep their page.
                    searchForThis.ToList().ForEach(s => WikiPageNames[curWiki.PageLink].Remove(s));

                    AddNamesToList(WikiPageNames[curWiki.PageLink], e.Page);
                }
            }
            finally
            {
                pagenameslock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Return the pageref of the wiki page, if it finds the Name. If not returns EmptyReference.
        /// </summary>
        /// <param name="sender">Reference page</param>
        /// <param name="Name">Name or URLSegment use lowercase</param>
        /// <returns>Reference to the article or EmptyReference</returns>
        public PageReference FindWikiArticle(PageReference sender, string Name)
        {
            var curWiki = GetWikiRoot(sender);
            pagenameslock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (curWiki != null)
                {
                    if (WikiPageNames.ContainsKey(curWiki.PageLink))
                    {
                        // The name is lower-cased here, so callers may pass any case. A missing root,
                        // wiki or name returns EmptyReference.
                        if (WikiPageNames[curWiki.PageLink].ContainsKey(Name.ToLower()))
                        {
                            return WikiPageNames[curWiki.PageLink][Name.ToLower()];
                        }
                    }
                }
            }
            finally
            {
                pagenameslock.ReleaseReaderLock();
            }
            return PageReference.EmptyReference;
        }

        /// <summary>
        /// returns the available page names on the wiki by string search
        /// </summary>
        /// <param name="sender">Page inside the wiki</param>
        /// <param name="query">Text the names must contain</param>
        /// <returns>Matching page names</returns>
        public List<string> FindWikiArticleArray(PageReference sender, string query)
        {
            var tor = new List<string>();
            var curWiki = GetWikiRoot(sender);
            pagenameslock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (curWiki != null)
                {
                    if (WikiPageNames.ContainsKey(curWiki.PageLink))
                    {
                        foreach(string s in WikiPageNames[curWiki.PageLink].Keys)
                        {
                            // The keys are lower-case, so the query is lower-cased to match in any case.
                            if(s.Contains(query.ToLower()))
                            {
                                tor.Add(s);
                            }
                        }
                    }
                }
            }
            finally
            {
                pagenameslock.ReleaseReaderLock();
            }
            return tor;
        }

        /// <summary>
        /// Add routes for custom route map
        /// </summary>
        /// <param name="pd">Wiki Root page</param>
        private static void AddWikiRoutes(PageData pd)
        {
            // Example: a root at start page, then "docs", then "wiki" gives "docs/wiki". With more
            // than one enabled language the pattern becomes "{lang}/docs/wiki".
            string url = ConstructAppRelativePath(pd.PageLink).TrimStart('/');
            if (LanguageBranch.ListEnabled().Count > 1)
            {
                url = "{lang}/" + url;
            }

            // Route patterns are language-resource texts with route placeholders filled in. The
            // same texts are filled with real values in the Create...Url methods.
            RouteTable.Routes.Add("CategoryRoute" + pd.PageLink.ID.ToString(), new Route(url + GetRoutemapFromXml("/wiki/urlroutes/category", "{Category1}", "{*Category2}"), new WikiRouteHandler(pd.PageLink, "~/EPiServer.Research.Wiki/Pages/CategoryList.aspx", AccessLevel.Read)));
            RouteTable.Routes.Add("AutoComplete" + pd.PageLink.ID.ToString(), new Route(url + GetRoutemapFromXml("/wiki/urlroutes/autocomplete"), new WikiRouteHandler(pd.PageLink, "~/EPiServer.Research.Wiki/Pages/autocomplete.aspx", AccessLevel.Undefined)));
            RouteTable.Routes.Add("SearchRoute" + pd.PageLink.ID.ToString(), new Route(url + GetRoutemapFromXml("/wiki/urlroutes/search", "{*Query}"), new WikiRouteHandler(pd.PageLink, "~/EPiServer.Research.Wiki/Pages/Search.aspx", AccessLevel.Read)));
            RouteTable.Routes.Add("NewArticleRoute" + pd.PageLink.ID.ToString(), new Route(url + GetRoutemapFromXml("/wiki/urlroutes/newarticle", "{ArticleName}"), new WikiRouteHandler(pd.PageLink, "~/EPiServer.Research.Wiki/Pages/NewArticle.aspx", AccessLevel.Create)));
        }

        /// <summary>
        /// Remove Routes that are registered to the root
        /// </summary>
        /// <param name="WikiID">ID of the wiki root page</param>
        private static void RemoveRootRoutes(string WikiID)
        {
            RouteTable.Routes.Remove(RouteTable.Routes["NewArticleRoute" + WikiID]);
            RouteTable.Routes.Remove(RouteTable.Routes["CategoryRoute" + WikiID]);
            RouteTable.Routes.Remove(RouteTable.Routes["AutoComplete" + WikiID]);
            RouteTable.Routes.Remove(RouteTable.Routes["SearchRoute" + WikiID]);
        }

        /// <summary>
        /// Gets the xml and replaces the element and return the constructed string
        /// </summary>
        /// <param name="key">Language key of the route map</param>
        /// <param name="elements">Values inserted into the route map</param>
        /// <returns>Constructed route string</returns>
        private static string GetRoutemapFromXml(string key, params string[] elements)
        {
            // A call with no extra arguments passes an empty array, not null, so the text still
            // goes through string.Format. Literal braces in it must be doubled.
            if (elements != null)
                return string.Format(LanguageManager.Instance.Translate(key), elements);
            else
                return LanguageManager.Instance.Translate(key);
        }

        /// <summary>
        /// Create category listing url for the current page (Wiki root)
        /// </summary>
        /// <param name="cur">Current PageReference</param>
        /// <param name="Category1">Category Lowliest category</param>
        /// <param name="Category2">Package of Parent Categories</param>
        /// <returns>Generated link</returns>
        public string CreateCategoryListingUrl(PageReference cur, string Category1, string Category2)
        {
            return GetUrlRelativeToWikiRoot(cur, GetRoutemapFromXml("/wiki/urlroutes/category", Category1, Category2));
        }

        /// <summary>
        /// Create Search url for the current page (Wiki root)
        /// </summary>
        /// <param name="cur">Current PageReference</param>
        /// <param name="Query">Search query</param>
        /// <returns>Generated link</returns>
        public string CreateSearchUrl(PageReference cur, string Query)
        {
            // The query is URL-encoded before insertion; spaces become '+'.
            return GetUrlRelativeToWikiRoot(cur, GetRoutemapFromXml("/wiki/urlroutes/search", HttpUtility.UrlEncode(Query)));
        }

        /// <summary>
        /// Create autocomplete url for the current page (Wiki root)
        /// </summary>
        /// <param name="cur">Current PageReference</param>
        /// <returns>Generated link</returns>
        public string CreateAutocompleteUrl(PageReference cur)
        {
            return GetUrlRelativeToWikiRoot(cur, GetRoutemapFromXml("/wiki/urlroutes/autocomplete"));
        }

        /// <summary>
        /// Create New Article Url for the current page (Wiki root)
        /// </summary>
        /// <param name="cur">Current PageReference</param>
        /// <param name="ArticleName">Article name to create</param>
        /// <returns>Generated link</returns>
        public string CreateNewArticleUrl(PageReference cur, string ArticleName)
        {
            return GetUrlRelativeToWikiRoot(cur, GetRoutemapFromXml("/wiki/urlroutes/newarticle", HttpUtility.UrlEncode(ArticleName)));
        }

        /// <summary>
        /// Used on a Wiki Page, clears the context menu unless the user has administer access.
        /// </summary>
        /// <param name="wikiroot">Current Page</param>
        public void RemoveRightClick(PageBase wikiroot)
        {
            if (!wikiroot.CurrentPage.QueryDistinctAccess(AccessLevel.Administer))
            {
                wikiroot.ContextMenu.Menu.Items.Clear();
            }
        }

        #region PageRefs
        /// <summary>
        /// Creates a new article page
        /// </summary>
        /// <param name="CurrentPage">Page above article on the wiki, should be wiki root.</param>
        /// <param name="Name">Name of the article</param>
        /// <param name="Body">Content of the article in Wiki Syntax</param>
        /// <param name="Comment">Edit comment</param>
        /// <param name="UrlSegment">URLsegment of the article without the parent authors, if it is empty or the URLSegmen already taken, it will be calculated</param>
        /// <param name="ShowTOC">Is the table of contents visible to the user</param>
        /// <param name="Categories">An array of category id's</param>
        /// <returns>PageReference of the created article</returns>
        public PageReference CreateNewArticle(PageReference CurrentPage, string Name, string Body, string Comment, string UrlSegment, bool ShowTOC, int[] Categories)
        {
            // CurrentPage must be inside a wiki, or GetWikiRoot returns null and this line throws.
            PageReference parent = GetWikiRoot(CurrentPage).PageLink;
            PageData pd;
            // With several languages the article is created in the language branch of CurrentPage.
            if (LanguageBranch.ListEnabled().Count == 1)
            {
                pd = DataFactory.Instance.GetDefaultPageData(parent, WIKIARTICLENAME);
            }
            else
            {
                pd = DataFactory.Instance.GetDefaultPageData(parent, WIKIARTICLENAME, new LanguageSelector(LanguageBranch.Load(DataFactory.Instance.GetPage(CurrentPage).LanguageBranch).LanguageID));
            }
            pd.SetValue("PageName", Name);
            pd.SetValue("MainBody", Body);
            if (string.IsNullOrEmpty(Comment))
            {
                Comment = "Page Created";
            }
            pd.SetValue("EditComment", Comment);
            // ShowTOC is stored as true or null, never false. UpdateArticle relies on this when
            // comparing against null.
            pd.SetValue("ShowTOC", ShowTOC ? true : (bool?)null);

            pd.Category.Clear();
            // Categories must not be null. An empty array leaves the article without categories.
            Categories.ToList().ForEach(id => pd.Category.Add(id));

            // With an empty segment the CMS calculates one. Example: "Café" becomes "Cafe".
            if (!string.IsNullOrEmpty(UrlSegment))
            {
                UrlSegment = RemoveDiacritics(UrlSegment);
                pd.SetValue("PageURLSegment", UrlSegment);
            }

            return DataFactory.Instance.Save(pd, SaveAction.Publish);
        }

        /// <summary>
        /// Update an existing wiki page (article or section)
        /// </summary>
        /// <param name="article">PageReference of the article to edit</param>
        /// <param name="Name">Name of the page, but only used for the Articles</param>
        /// <param name="Body">New text of the article or section</param>
        /// <param name="Comment">Edit comment</param>
        /// <param name="ShowTOC">Is the table of contents visible to the user</param>
        /// <param name="Categories">An array of category id's</param>
        public void UpdateArticle(PageReference article, string Name, string Body, string Comment, bool ShowTOC, int[] Categories)
        {
            PageData pd = DataFactory.Instance.GetPage(article).CreateWritableClone();
            bool hasChanged = false;
            // An empty Name keeps the current name.
            if (!string.IsNullOrEmpty(Name) && pd.PageName != Name)
            {
                pd.SetValue("PageName", Name);
                hasChanged = true;
            }

            if (Body != (string)pd["MainBody"])
            {
                pd.SetValue("MainBody", Body);
                hasChanged = true;
            }

            // A change is detected by comparing with null, because true is the only stored value.
            if ((ShowTOC && pd["ShowTOC"] == null) || (!ShowTOC && pd["ShowTOC"] != null))
            {
                hasChanged = true;
                pd.SetValue("ShowTOC", ShowTOC ? true : (bool?)null);
            }

            if (pd.Category.Count != Categories.Length || !Categories.All(id => pd.Category.MemberOf(id)))
            {
                pd.Category.Clear();
                Categories.ToList().ForEach(id => pd.Category.Add(id));
                hasChanged = true;
            }

            // A non-empty comment alone forces a save, so a comment-only edit creates a new
            // version. An empty comment is saved only together with other changes.
            if (!string.IsNullOrEmpty(Comment))
            {
                hasChanged = true;
            }
            pd.SetValue("EditComment", Comment);

            if (hasChanged)
            {
                DataFactory.Instance.Save(pd, SaveAction.Publish);
            }
        }

        /// <summary>
        /// Returns all the pages (article or redirect, normal or chapter) whose name satisfies the predicate function.
        /// </summary>
        /// <param name="cur">PageReference that is near the wiki (Use RecomendationControl.FindPageNode for separating url)</param>
        /// <param name="predicate">Function that says if the page should be returned or not with a given name.</param>
        /// <returns>PageReference array that satisfies the name</returns>
        public PageReference[] FindArticlesByName(PageReference cur, Func<string, bool> predicate)
        {
            // The root must be in WikiPageNames, or the indexer throws KeyNotFoundException.
            PageReference rt = GetWikiRoot(cur).PageLink;
            // A page whose name and URL segment both match appears twice.
            return WikiPageNames[rt].Keys.Where(predicate).Select(s => WikiPageNames[rt][s]).ToArray();
        }
        #endregion

        /// <summary>
        /// Gets a random page reference from the article names. Only for the current wiki language.
        /// </summary>
        /// <param name="cur">current page</param>
        /// <returns>random pageref from name list</returns>
        public PageReference GetRandomArticle(PageReference cur)
        {
            // A new Random per call is seeded from the clock, so calls within the same tick pick
            // the same key.
            Random rnd = new Random();
            PageReference rt = GetWikiRoot(cur).PageLink;
            pagenameslock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (WikiPageNames.ContainsKey(rt) && WikiPageNames[rt].Count > 0)
                {
                    string[] arrayOfKeys = WikiPageNames[rt].Keys.ToArray();
                    // Pages with two keys (name and segment) are twice as likely to be picked.
                    return WikiPageNames[rt][arrayOfKeys[rnd.Next(0, arrayOfKeys.Length)]];
                }
                else
                    return cur;
            }
            finally
            {
                pagenameslock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns all the pages in the given wiki
        /// </summary>
        /// <param name="root">page to search below</param>
        /// <returns>pagedatacollection with all articles</returns>
        public PageDataCollection GetAllArticles(PageReference root)
        {
            PropertyCriteriaCollection cols = new PropertyCriteriaCollection();
            cols.Add(Instance.CreateCriteria(CompareCondition.Equal, "PageTypeID", PropertyDataType.PageType, PageType.Load(WIKIARTICLENAME).ID.ToString(), false));

            PageDataCollection cur = DataFactory.Instance.FindPagesWithCriteria(root, cols);
            return cur;
        }

        /// <summary>
        /// Returns recently updated pages in a given wiki
        /// </summary>
        /// <param name="cur">current page</param>
        /// <returns>pagedatacollection with articles</returns>
        public PageDataCollection RecentlyUpdatedArticles(PageReference cur)
        {
            PageData curWiki = GetWikiRoot(cur);

            PropertyCriteriaCollection cols = new PropertyCriteriaCollection();
            // Both criteria are not required, so the search combines them with OR: articles or
            // sections.
            cols.Add(Instance.CreateCriteria(CompareCondition.Equal, "PageTypeID", PropertyDataType.PageType, PageType.Load(WIKIARTICLENAME).ID.ToString(), false));
            cols.Add(Instance.CreateCriteria(CompareCondition.Equal, "PageTypeID", PropertyDataType.PageType, PageType.Load(WIKISECTIONNAME).ID.ToString(), false));

            PageDataCollection pages = DataFactory.Instance.FindPagesWithCriteria(curWiki.PageLink, cols);
            // Sorts the collection in place, newest change first.
            new FilterPropertySort("PageChanged", FilterSortDirection.Descending).Filter(pages);
            return pages;
        }

        /// <summary>
        /// Finds all articles in the given categories, ordered by name.
        /// </summary>
        /// <param name="cur">current page</param>
        /// <param name="CategoryNames">Category names</param>
        /// <returns>pagedatacollection with the articles</returns>
        public PageDataCollection FindArticlesInCategory(PageReference cur, params string[] CategoryNames)
        {
            PageData curWiki = GetWikiRoot(cur);
            PropertyCriteriaCollection cols = new PropertyCriteriaCollection();
            // Unknown category names are dropped. The remaining IDs are joined with commas, for
            // example "3,7".
            string[] ids = CategoryNames.Where(cn => Category.Find(cn) != null).Select(cn => Category.Find(cn).ID.ToString()).ToArray();
            cols.Add(CreateCriteria(CompareCondition.Equal, "PageCategory", PropertyDataType.Category, string.Join(",", ids), true));
            PageDataCollection pages = DataFactory.Instance.FindPagesWithCriteria(curWiki.PageLink, cols);
            // A new collection, ordered by name.
            return new PageDataCollection(pages.OrderBy(p => p.PageName).ToArray());
        }

        /// <summary>
        /// Returns the most recent created pages in a given wiki.
        /// </summary>
        /// <param name="cur">current page</param>
        /// <returns>pagedatepllection with the articles</returns>
        public PageDataCollection RecentlyCreatedArticles(PageReference cur)
        {
            PageData curWiki = GetWikiRoot(cur);

            PropertyCriteriaCollection cols = new PropertyCriteriaCollection();
            cols.Add(CreateCriteria(CompareCondition.Equal, "PageTypeID", PropertyDataType.PageType, PageType.Load(WIKIARTICLENAME).ID.ToString(), true));

            PageDataCollection pages = DataFactory.Instance.FindPagesWithCriteria(curWiki.PageLink, cols);
            new FilterPropertySort("PageCreated", FilterSortDirection.Descending).Filter(pages);
            return pages;
        }

        /// <summary>
        /// Gets the pages of the given wiki with the most discussion posts, each with a DiscussionCount property.
        /// </summary>
        /// <param name="cur">current page</param>
        /// <param name="MaxCount">max number of pages returned</param>
        /// <returns>pagedatacollection with the discussed pages</returns>
        public PageDataCollection MostDiscussed(PageReference cur, int MaxCount)
        {
            PageData curWiki = GetWikiRoot(cur);

            PropertyCriteriaCollection cols = new PropertyCriteriaCollection();
            cols.Add(CreateCriteria(CompareCondition.Equal, "PageTypeID", PropertyDataType.PageType, PageType.Load(WIKIDISCUSSIONNAME).ID.ToString(), false));

            PageDataCollection pages = DataFactory.Instance.FindPagesWithCriteria(curWiki.PageLink, cols);
            
            // Discussion posts are grouped by their parent page and counted.
            IEnumerable<ParentCount<PageReference, int>> counts = pages.GroupBy(p => p.ParentLink).Select(g => new ParentCount<PageReference, int>(g.Key, g.Count()));

            // Ascending then reversed gives the highest count first. A negative or zero MaxCount
            // returns nothing.
            counts = counts.OrderBy(a => a.Count).Reverse().Take(MaxCount);
            PageDataCollection rt = new PageDataCollection();
            foreach (ParentCount<PageReference, int> q in counts)
            {
                // The count is added to a writable copy and lives only on the returned page. It is
                // never saved here.
                PageData pd = DataFactory.Instance.GetPage(q.Parent).CreateWritableClone();
                pd.Property.Add("DiscussionCount", new PropertyNumber(q.Count));
                rt.Add(pd);
            }
            return rt;
        }

        #region Sections

        /// <summary>
        /// Creates a new section and adds it below a given section or article
        /// </summary>
        /// <param name="BelowThis">Add it below this </param>
        /// <returns>section page id</returns>
        public PageReference CreateNewSection(PageReference Article, string Name, string Type, string Body, string Comment, PageReference BelowThis)
        {
            PageReference parent = GetWikiArticle(Article).PageLink;
            PageData pd = DataFactory.Instance.GetDefaultPageData(parent, WIKISECTIONNAME);
            pd.SetValue("PageName", Name);
            pd.SetValue("Style", Type);
            pd.SetValue("MainBody", Body);
            // Sections start with an empty category list.
            pd.SetValue("PageCategory", new CategoryList());
            if (string.IsNullOrEmpty(Comment))
            {
                Comment = "Page Created";
            }
            pd.SetValue("EditComment", Comment);

            PageDataCollection sections = GetSections(parent);
            if (BelowThis == PageReference.EmptyReference)
            {
                // With no target the new section goes after the last one, one SECTIONDIST further
                // on. Example: sections at 10000 and 20000 give 30000; with no sections it gets
                // 10000.
                pd["PagePeerOrder"] = sections.Count > 0 ? (sections[sections.Count - 1]["PagePeerOrder"] as int?) + SECTIONDIST : SECTIONDIST;
            }
            else
            {
                //find range
                int start, finish;
                if (parent == BelowThis)
                {
                    // Inserting directly under the article uses the range from 0 to the first
                    // section's order. Example: first section at 10000 gives 5000. With no
                    // sections, twice SECTIONDIST is used, so the midpoint is SECTIONDIST.
                    start = 0;
                    finish = sections.Count > 0 ? (sections[0]["PagePeerOrder"] as int?).Value : 2 * SECTIONDIST;
                }
                else
                {
                    // BelowThis must be one of the article's non-deleted sections. The range logic
                    // treats the list from GetSections as ordered by PagePeerOrder.
                    start = (DataFactory.Instance.GetPage(BelowThis)["PagePeerOrder"] as int?).Value;
                    if (BelowThis == sections[sections.Count - 1].PageLink)
                    {
                        // With twice SECTIONDIST the midpoint lands one SECTIONDIST after the last
                        // section, as when appending.
                        finish = start + 2 * SECTIONDIST;
                    }
                    else
                    {
                        // The upper bound is the order of the section that follows BelowThis in
                        // the list.
                        finish = (sections[sections.Find(BelowThis) + 1]["PagePeerOrder"] as int?).Value;
                    }
                }

                // The new order is the midpoint of the gap, using integer division. Example: start
                // 10000 and finish 20000 give 15000. Each further insert at the same spot halves
                // the gap again (5000, then 2500, and so on).
                pd["PagePeerOrder"] = start + ((finish - start) / 2);
            }

            return DataFactory.Instance.Save(pd, SaveAction.Publish);
        }

        /// <summary>
        /// Updates the section if any of the properties value was changed.
        /// </summary>
        /// <param name="Section">Section to update</param>
        /// <param name="Name">New name of the section</param>
        /// <param name="Type">New style of the section</param>
        /// <param name="Body">New text of the section</param>
        /// <param name="Comment">Edit comment</param>
        public void UpdateSection(PageReference Section, string Name, string Type, string Body, string Comment)
        {
            PageData pd = DataFactory.Instance.GetPage(Section).CreateWritableClone();
            bool hasChanged = false;
            if (!string.IsNullOrEmpty(Name) && pd.PageName != Name)
            {
                pd.SetValue("PageName", Name);
                hasChanged = true;
            }

            if (!string.IsNullOrEmpty(Type) && (string)pd["Style"] != Type)
            {
                pd.SetValue("Style", Type);
                hasChanged = true;
            }

            if (Body != (string)pd["MainBody"])
            {
                pd.SetValue("MainBody", Body);
                hasChanged = true;
            }

            if (!string.IsNullOrEmpty(Comment))
            {
                hasChanged = true;
            }
            pd.SetValue("EditComment", Comment);

            if (hasChanged)
            {
                DataFactory.Instance.Save(pd, SaveAction.Publish);
            }
        }

        /// <summary>
        /// Swap the paginations of the 2 given sections.
        /// </summary>
        /// <param name="s1">Section 1</param>
        /// <param name="s2">Section 2</param>
        private void SwitchSections(PageData s1, PageData s2)
        {
            // Cached pages are read-only, so the swap is done on writable clones.
            PageData s11 = s1.CreateWritableClone();
            PageData s22 = s2.CreateWritableClone();

            object s = s11["PagePeerOrder"];
            s11["PagePeerOrder"] = s22["PagePeerOrder"];
            s22["PagePeerOrder"] = s;

            s11["EditComment"] = "Section Moved";
            s22["EditComment"] = "Section Moved";

            // Each save publishes a new version of that section.
            DataFactory.Instance.Save(s11, SaveAction.Publish);
            DataFactory.Instance.Save(s22, SaveAction.Publish);
        }

        /// <summary>
        /// Gets all the not deleted sections for a given article or section
        /// </summary>
        /// <param name="pr">Article or section pageref</param>
        /// <returns>Sections of the article</returns>
        public PageDataCollection GetSections(PageReference pr)
        {
            PageReference article = Instance.GetWikiArticle(pr).PageLink;
            PageDataCollection chps = DataFactory.Instance.GetChildren(article);
            // A missing Deleted value counts as not deleted.
            IEnumerable<PageData> fchps = chps.Where(p => p.PageTypeName == WIKISECTIONNAME && !((bool?)p["Deleted"] ?? false));
            return new PageDataCollection(fchps.ToArray());
        }

        /// <summary>
        /// Indicates if the given section can move up (not the first section)
        /// </summary>
        /// <param name="Section">one of the sections</param>
        /// <returns>true if can be moved up</returns>
        public bool CanMoveUpSection(PageReference Section)
        {
            PageDataCollection sections = GetSections(Section);
            int idx = sections.Find(Section);
            // True only from the second section on.
            return idx > 0;
        }

        /// <summary>
        /// Move up for a section.
        /// </summary>
        /// <param name="Section">The section to be moved</param>
        public void MoveUpSection(PageReference Section)
        {
            PageDataCollection sections = GetSections(Section);
            int idx = sections.Find(Section);
            // Precondition: CanMoveUpSection is true, otherwise idx - 1 is out of range.
            SwitchSections(sections[idx - 1], sections[idx]);
        }
        /// <summary>
        /// Move down for a section
        /// </summary>
        /// <param name="Section">The section to be moved</param>
        public void MoveDownSection(PageReference Section)
        {
            PageDataCollection sections = GetSections(Section);
            int idx = sections.Find(Section);
            // Precondition: CanMoveDownSection is true, otherwise idx + 1 is out of range.
            SwitchSections(sections[idx], sections[idx + 1]);
        }

        /// <summary>
        /// Indicates if the given section can move down (not the last section)
        /// </summary>
        /// <param name="Section">one of the sections</param>
        /// <returns>true if can be moved down</returns>
        public bool CanMoveDownSection(PageReference Section)
        {
            PageDataCollection sections = GetSections(Section);
            int idx = sections.Find(Section);
            return idx < sections.Count - 1;
        }

        /// <summary>
        /// Deletes a section. (Does not remove it from the name list, but this is fine as a deleted section will appear to the outside world as an invalid link).
        /// </summary>
        /// <param name="Section">Section to be deleted</param>
        public void DeleteSection(PageReference Section)
        {
            PageData pd = DataFactory.Instance.GetPage(Section).CreateWritableClone();
            // A soft delete. The section stays in the tree and its history. GetSections(pr) hides
            // it; GetSections(pr, true) still returns it.
            pd["Deleted"] = true;
            pd["EditComment"] = "Deleted";
            DataFactory.Instance.Save(pd, SaveAction.Publish);
        }

        #endregion

        #region Discussions

        /// <summary>
        /// Gets the discussions below the given page.
        /// </summary>
        /// <param name="cur">Page to search below</param>
        /// <param name="MaxCount">If negative there is no limit, else specifies the size of the list</param>
        /// <param name="SkipCount">Number of discussions to skip</param>
        /// <returns>Discussion posts ordered by publish date</returns>
        public PageDataCollection GetDiscussions(PageReference cur, int MaxCount, int SkipCount)
        {
            PropertyCriteriaCollection cols = new PropertyCriteriaCollection();
            cols.Add(Instance.CreateCriteria(CompareCondition.Equal, "PageTypeID", PropertyDataType.PageType, PageType.Load(WIKIDISCUSSIONNAME).ID.ToString(), true));

            PageDataCollection rawFilter = DataFactory.Instance.FindPagesWithCriteria(cur, cols);
            // Oldest first. Example: SkipCount 10 and MaxCount 5 give posts 11 to 15. Skipping
            // past the end gives an empty list.
            new FilterPropertySort("StartPublish", FilterSortDirection.Ascending).Filter(rawFilter);
            IEnumerable<PageData> paged = rawFilter.Skip(SkipCount);
            if (MaxCount >= 0) paged = paged.Take(MaxCount);
            return new PageDataCollection(paged.ToArray());
        }

        /// <summary>
        /// Adds a new discussion post under the closest wiki article
        /// </summary>
        /// <param name="cur">Current page</param>
        /// <param name="Text">Discussion post</param>
        public void AddDicussionPost(PageReference cur, string Text)
        {
            PageData pd = DataFactory.Instance.GetDefaultPageData(GetWikiArticle(cur).PageLink, WIKIDISCUSSIONNAME);
            // The post name is the server's local time in the current culture's format.
            pd.SetValue("PageName", System.DateTime.Now.ToString());
            pd.SetValue("MainBody", Text);
            pd.SetValue("PageCategory", new CategoryList());
            DataFactory.Instance.Save(pd, SaveAction.Publish);
        }

        #endregion

        /// <summary>
        /// Gets the preview text for an article for the Previews
        /// </summary>
        /// <param name="dataItem">Page to preview</param>
        /// <param name="cur">Current page used by the parser</param>
        /// <returns>Plain preview text</returns>
        public string GetPreviewText(object dataItem, PageReference cur)
        {
            PageData pd = dataItem as PageData;
            if (pd == null)
            {
                return string.Empty;
            }
            else
            {
                string body = pd["MainBody"] as string;
                if (string.IsNullOrEmpty(body))
                {
                    return string.Empty;
                }
                else
                    return EPiServer.Core.Html.TextIndexer.StripHtml(Parser.Parse(body, cur), _previewTextLength);
            }
        }

        /// <summary>
        /// Based on EPiservers GetFriendlyURL it returns the internal mapped URL instead of the route_map mapped one
        /// </summary>
        /// <param name="PageLink">Page what you want to get route to</param>
        /// <param name="URL">Route used for the pageref</param>
        /// <returns>Internal URL of the pageref</returns>
        public static string GetFriendlyURL(PageReference PageLink, string URL)
        {
            UrlBuilder urlBuilder = new UrlBuilder(URL);
            Global.UrlRewriteProvider.ConvertToExternal(urlBuilder, PageLink, Encoding.UTF8);

            // Spaces left in the built URL become '+'.
            return urlBuilder.ToString().Replace(" ", "+");
        }

        /// <summary>
        /// Removes all diacritics from input string (already existing route would not be modified)
        /// </summary>
        /// <param name="s">Input text</param>
        /// <returns>Text without diacritics</returns>
        public static string RemoveDiacritics(string s)
        {
            string nd = s.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();
            for (int ch = 0; ch < nd.Length; ch++)
            {
                char c = nd[ch];
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Constructs an ToApplication relative path from a given pagereference.
        /// </summary>
        /// <param name="PageLink">PageRef to create relative path</param>
        /// <returns>Url</returns>
        public static string ConstructAppRelativePath(PageReference PageLink)
        {
            // The recursion ends at the start page, so the page must lie below it. Example: start,
            // then "docs", then "wiki" gives "/docs/wiki".
            if (PageLink == PageReference.StartPage) return "";
            PageData pd = DataFactory.Instance.GetPage(PageLink);
            return ConstructAppRelativePath(pd.ParentLink) + "/" + pd["PageURLSegment"].ToString();
        }

        /// <summary>
        /// Get the internal url for the wiki root
        /// </summary>
        /// <param name="cur">page inside wiki</param>
        /// <returns>routable url</returns>
        public string GetWikiRootFriendlyUrl(PageReference cur)
        {
            PageData curWiki = GetWikiRoot(cur);
            return GetFriendlyURL(curWiki.PageLink, curWiki.LinkURL);
        }

        /// <summary>
        /// Gets an url which points to the wiki root + a relative url is concatenated
        /// </summary>
        /// <param name="cur">Input pageref to determine the wiki root</param>
        /// <param name="RelativeUrl">Relative url after the root</param>
        /// <returns>Combined url</returns>
        public string GetUrlRelativeToWikiRoot(PageReference cur, string RelativeUrl)
        {
            // Leading slashes are trimmed so the relative part follows the root URL directly.
            return GetWikiRootFriendlyUrl(cur) + RelativeUrl.TrimStart('/');
        }

        /// <summary>
        /// Creates the manager and its parser
        /// </summary>
        public WikiManager()
        {
            Parser = new WikiParser();
        }

        /// <summary>
        /// Contains the <see cref="WikiParser"/> instance used in the by all wikis contained under the current site.
        /// </summary>
        public WikiParser Parser;

        /// <summary>
        /// Gets all the article and section versions in a listing of <see cref="PageVersion"/>.
        /// </summary>
        /// <param name="article">Wiki article to list versions for.</param>
        /// <returns>Listing of <see cref="PageVersion"/> objects with versions for wiki sections and the article.</returns>
        public PageVersionCollection ListAllArticleVersions(PageReference article)
        {
            // Deleted sections are included, so their history is listed too.
            PageVersionCollection pvc = PageVersion.List(article);
            foreach (PageData section in GetSections(article, true))
            {
                pvc.AddRange(PageVersion.List(section.PageLink));
            }
            // Newest first across the article and all sections.
            pvc.Sort(CompareVersionDates);
            return pvc;
        }

        /// <summary>
        /// Sorting helper method.
        /// </summary>
        /// <param name="x">First element of comparison</param>
        /// <param name="y">Second element of comparison</param>
        /// <returns>First result date is greater or second result date is greater or they are the same</returns>
        public static int CompareVersionDates(PageVersion x, PageVersion y)
        {
            // Null or equal dates compare as equal. Example: x saved after y returns -1, so x
            // comes first.
            if (x == null || y == null || x.Saved == y.Saved) return 0;
            return (x.Saved < y.Saved) ? 1 : -1;
        }

        /// <summary>
        /// Gets all sections below a given Pagereference, deleted ones included
        /// </summary>
        /// <param name="pr">Article or Section pageref</param>
        /// <returns>All sections as pagedatacollection</returns>
        public PageDataCollection GetSections(PageReference pr, bool includeDeleted)
        {
            // No filter on Deleted, so deleted sections are returned. The search covers all pages
            // below pr.
            PropertyCriteriaCollection cols = new PropertyCriteriaCollection();
            cols.Add(Instance.CreateCriteria(CompareCondition.Equal, "PageTypeID", PropertyDataType.PageType, PageType.Load(WIKISECTIONNAME).ID.ToString(), true));
            return DataFactory.Instance.FindPagesWithCriteria(pr, cols);
        }

        /// <summary>
        /// Restores the article to the version indicated by the timestamp.
        /// </summary>
        /// <param name="Versiontime">Timestamp of the article version.</param>
        public void RestoreEntireArticle(PageReference SectionOrArticle, DateTime Versiontime)
        {
            PageReference article = GetWikiArticle(SectionOrArticle).PageLink;
            // The article version in effect at Versiontime. If none is found, nothing is restored.
            PageVersion artvers = GetVersion(article, Versiontime, true);
            if (null == artvers) return;

            // Publishing the old version's data creates a new version. The intervening versions
            // stay in history.
            PageData artpg = DataFactory.Instance.GetPage(artvers.ID).CreateWritableClone();
            artpg["EditComment"] = "Changed to version from date: " + Versiontime;
            DataFactory.Instance.Save(artpg, SaveAction.Publish);

            foreach (PageData secpg in GetSections(article, true))
            {
                // isArticle is false, so a section first saved after Versiontime gives null and is
                // hidden below.
                PageVersion secvers = GetVersion(secpg.PageLink, Versiontime, false);
                PageData secedit;
                if (secvers == null)
                {
                    secedit = secpg.CreateWritableClone();
                    secedit["Deleted"] = true;
                    secedit["EditComment"] = "Not visible in version from date: " + Versiontime;
                }
                else
                {
                    // The old version also brings back its Deleted value, so a section deleted
                    // later reappears.
                    secedit = DataFactory.Instance.GetPage(secvers.ID).CreateWritableClone();
                    secedit["EditComment"] = "Changed to version from date: " + Versiontime;
                }
                // Sections pass AccessLevel.NoAccess as the required access level; the article
                // save above passes none.
                DataFactory.Instance.Save(secedit, SaveAction.Publish, AccessLevel.NoAccess);
            }
        }

        /// <summary>
        /// Restores the selected section or article to the selected version.
        /// </summary>
        /// <param name="Versiontime">Timestamp of the page version.</param>
        public void RestoreToVersion(PageReference SectionOrArticle, DateTime Versiontime)
        {
            PageVersion vers = GetVersion(SectionOrArticle, Versiontime, true);
            // Publishes the chosen version's data as a new version.
            PageData pg = DataFactory.Instance.GetPage(vers.ID).CreateWritableClone();
            pg["EditComment"] = "Changed to version from date: " + Versiontime;
            DataFactory.Instance.Save(pg, SaveAction.Publish);
        }

        /// <summary>
        /// Finds the closest historical version of the page that was published before the selected time.
        /// </summary>
        /// <param name="pf">Pagereference of the section or article to get historic version for.</param>
        /// <param name="VersionTime">Time to look for.</param>
        /// <param name="isArticle">Is this version for an article?</param>
        /// <returns><see cref="PageVersion"/> object representing the most correct article version.</returns>
        public PageVersion GetVersion(PageReference pf, DateTime VersionTime, bool isArticle)
        {
            // The list is read oldest first.
            PageVersionCollection pvc = PageVersion.List(pf);
            for (int i = 0; i < pvc.Count; i++)
            {
                PageVersion pv = pvc[i];
                // The first version saved after VersionTime marks the boundary; the one before it
                // is returned. Example: saves at 10:00, 11:00 and 12:00 with VersionTime 11:30
                // give 11:00. A save exactly at VersionTime counts as before.
                if (pv.Saved > VersionTime)
                {
                    // For a section, a first version already later than VersionTime means the
                    // section did not exist then.
                    if (i == 0 && !isArticle)
                    {
                        return null;
                    }
                    pv = pvc[i - 1];
                    return pv;
                }
            }
            // No version is later than VersionTime, so the newest one is returned.
            return pvc[pvc.Count - 1];
        }
    }
}
