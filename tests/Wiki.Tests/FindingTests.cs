/*
 * Checks how articles are found: search, category listings, autocomplete, the edit-mode tree and
 * name lookup. FindingTests goes through Browser sessions on the running site and follows
 * redirects and routes such as /wiki/search/... and /wiki/category/.... FindingRuleTests calls
 * WikiManager, DataFactory and the Search page's filter directly, signed in as "editor" through
 * WikiFixture. Some tests create, rename or bin pages on the shared site, so each one uses its own
 * unique names or puts the property it changed back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Filters;
using EPiServer.Research.Wiki;
using EPiServer.Research.Wiki.Pages;
using System.Web.Routing;
using Xunit;

namespace WikiTests
{
    [Collection("wiki")]
    public class FindingTests
    {
        private readonly SiteFixture site;

        public FindingTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void TheSearchBoxListsMatchingArticlesAndSections()
        {
            Browser b = new Browser(site);
            b.Get("/wiki/getting-started/");
            // Posting the Search link button with txtSearch set redirects to /wiki/search/<query>.
            // Sections are listed as "Article > Section", with the > HTML-encoded.
            b.Post(new Dictionary<string, string> { { "txtSearch", "steps" } }, b.LinkButton("Search"));
            Assert.Equal(site.Url("/wiki/search/steps"), b.Url.ToString());
            Assert.Contains(">Getting started &gt; First steps</a></li><li><a href=\"/EPiServer.Research.Wiki/Pages/Section.aspx?id=7\">Getting started &gt; Next steps</a>", b.Html);
            // Search.aspx called directly with a quicksearchquery parameter must return the same
            // section hit.
            Assert.Contains("Getting started &gt; First steps", b.Get("/EPiServer.Research.Wiki/Pages/Search.aspx?id=4&quicksearchquery=steps"));
            Assert.Contains("Nothing was found.", b.Get("/wiki/search/nowhere+to+be+found"));
        }

        [Fact]
        public void CategoryListingsShowArticlesInAllTheNamedCategories()
        {
            Browser b = new Browser(site);
            // "Editing pages" must come directly before "Getting started" in the Howto list. A
            // path naming two categories keeps only articles that are in both, and an unknown
            // category gives the empty-list text.
            string howto = b.Get("/wiki/category/Howto");
            Assert.Contains(">Editing pages</a></li><li><a href=\"/Templates/WikiX/Pages/Article.aspx?id=5\">Getting started</a>", howto);
            string both = b.Get("/wiki/category/Howto/Science");
            Assert.Contains("Articles in all of the categories", both);
            Assert.Contains(">Editing pages</a>", both);
            Assert.DoesNotContain(">Getting started</a>", both);
            Assert.Contains("No articles in this category.", b.Get("/wiki/category/Nope"));
        }

        [Fact]
        public void AutocompleteAnswersNamesInAnyCase()
        {
            // An uppercase query must return the lowercase article name and its URL segment, each
            // on its own line ending in a newline.
            Assert.Equal("editing pages\nediting-pages\n", new Browser(site).Get("/wiki/autocomplete?q=EDITING"));
        }

        [Fact]
        public void TheEditPageHidesWikiChildrenAndTheContextMenuFollowsTheRoot()
        {
            Browser admin = Browser.SignedIn(site, "admin");
            // The admin gets an edit link to the article, and the editor's context menu div is
            // rendered empty.
            Assert.Contains("<a href=\"/ui/edit.aspx?id=5\">Edit page</a>", admin.Get("/wiki/getting-started/"));
            Assert.Contains("<div id=\"contextmenu\"></div>", Browser.SignedIn(site, "editor").Get("/wiki/getting-started/"));

            Assert.Contains(">Getting started</a>", admin.Get("/ui/edit.aspx?id=4"));
            // Setting the root's HideArticles to "true" removes the article from the root's child
            // list in edit mode, while the article's own edit view still lists its section. Saving
            // an empty value brings the article back.
            admin.Get("/ui/edit.aspx?id=4&property=HideArticles");
            admin.Post(new Dictionary<string, string> { { "value", "true" }, { "SaveProperty", "Save" } });
            Assert.DoesNotContain(">Getting started</a>", admin.Html);
            Assert.Contains(">First steps</a>", admin.Get("/ui/edit.aspx?id=5"));
            admin.Get("/ui/edit.aspx?id=4&property=HideArticles");
            admin.Post(new Dictionary<string, string> { { "value", "" }, { "SaveProperty", "Save" } });
            Assert.Contains(">Getting started</a>", admin.Html);
        }

        [Fact]
        public void TheEditPageCreatesAWikiAndBinsAnArticle()
        {
            Browser admin = Browser.SignedIn(site, "admin");
            admin.Get("/ui/edit.aspx?id=3");
            // Creating a "[Wiki] Root" page named "Other wiki" must make its search and newarticle
            // routes answer at once, and the newarticle page fills in the title from the path.
            admin.Post(new Dictionary<string, string> { { "NewPageType", "[Wiki] Root" }, { "NewPageName", "Other wiki" }, { "CreatePage", "Create" } });
            Assert.Contains("Nothing was found.", admin.Get("/other-wiki/search/anything"));
            Assert.Contains("value=\"Other topic\"", admin.Get("/other-wiki/newarticle/Other+topic"));

            string id = WritingTests.CreateArticle(admin, "Binned topic", "<p>Binned</p>");
            admin.Get("/ui/edit.aspx?id=" + id);
            // After the article is moved to the wastebasket, a link to its name renders with the
            // ArticleNew class, the same as for a name no article has.
            admin.Post(new Dictionary<string, string> { { "MoveToWastebasket", "Move to wastebasket" } });
            WritingTests.CreateArticle(admin, "Bin linker", "<p>[[Binned topic]]</p>");
            Assert.Contains("class=\"ArticleNew\">Binned topic</A>", admin.Html);
        }
    }

    [Collection("wiki")]
    public class FindingRuleTests
    {
        private readonly WikiFixture fixture;
        private static WikiManager Wiki { get { return WikiManager.Instance; } }

        public FindingRuleTests(WikiFixture fixture)
        {
            this.fixture = fixture;
            WikiFixture.SignIn("editor");
        }

        [Fact]
        public void UnknownCategoryNamesAreDropped()
        {
            // The lowercase "howto" still matches Howto. The unknown "Nope" is ignored rather than
            // emptying the result, so the first two names are the Howto articles.
            Assert.Equal(new[] { "Editing pages", "Getting started" }, Wiki.FindArticlesInCategory(fixture.Wiki, "howto", "Nope").Select(p => p.PageName).Take(2));
        }

        [Fact]
        public void SearchFilterRemovesEveryDiscussion()
        {
            PageReference article = fixture.NewArticle("Filtered " + Guid.NewGuid().ToString("N"));
            Wiki.AddDicussionPost(article, "one");
            Wiki.AddDicussionPost(article, "two");
            // Searching with an empty criteria collection returns the article's two discussion
            // posts. Putting the article itself in front gives three pages, and the filter must
            // leave only the article.
            PageDataCollection pages = DataFactory.Instance.FindPagesWithCriteria(article, new PropertyCriteriaCollection());
            pages.Insert(0, DataFactory.Instance.GetPage(article));
            Assert.Equal(3, pages.Count);
            new Search().Filter(null, new FilterEventArgs(pages));
            Assert.Equal(new[] { article }, pages.Select(p => p.PageLink));
        }

        [Fact]
        public void RecentListsPutTheNewestFirst()
        {
            PageReference older = fixture.NewArticle("Older " + Guid.NewGuid().ToString("N"));
            // The short sleeps make the creation and update times differ, so the ordering is not a
            // tie.
            System.Threading.Thread.Sleep(20);
            PageReference newer = fixture.NewArticle("Newer " + Guid.NewGuid().ToString("N"));
            Assert.Equal(new[] { newer, older }, Wiki.RecentlyCreatedArticles(fixture.Wiki).Take(2).Select(p => p.PageLink));
            System.Threading.Thread.Sleep(20);
            // Updating the older article moves it to the top of the recently updated list, while
            // the recently created list still starts with the newer one.
            Wiki.UpdateArticle(older, "", "changed", "", false, new int[0]);
            Assert.Equal(new[] { older, newer }, Wiki.RecentlyUpdatedArticles(fixture.Wiki).Take(2).Select(p => p.PageLink));
            Assert.Equal(newer, Wiki.RecentlyCreatedArticles(fixture.Wiki).First().PageLink);
        }

        [Fact]
        public void PageEventsKeepNamesAndRoutesCurrent()
        {
            string oldName = "Renamed " + Guid.NewGuid().ToString("N");
            PageReference article = fixture.NewArticle(oldName);
            PageData pd = DataFactory.Instance.GetPage(article);
            // After the rename is published, the lowercase new name finds the article and the old
            // name finds nothing.
            pd.SetValue("PageName", "Now called " + article.ID);
            DataFactory.Instance.Save(pd, SaveAction.Publish);
            Assert.Equal(article, Wiki.FindWikiArticle(fixture.Wiki, "now called " + article.ID));
            Assert.Equal(PageReference.EmptyReference, Wiki.FindWikiArticle(fixture.Wiki, oldName));

            // Moving the article to the wastebasket drops its name, so the parser renders a link
            // to it with the ArticleNew class.
            DataFactory.Instance.Move(article, PageReference.WasteBasket);
            Assert.Equal(PageReference.EmptyReference, Wiki.FindWikiArticle(fixture.Wiki, "now called " + article.ID));
            Assert.Contains("class=\"ArticleNew\"", Wiki.Parser.Parse("[[Now called " + article.ID + "]]", fixture.Wiki));

            // Publishing a second wiki root named "Second wiki" registers SearchRoute<id> with the
            // URL second-wiki/search/{*Query}. Binning that root removes the route and its
            // WikiPageNames entry.
            PageData root = DataFactory.Instance.GetDefaultPageData(PageReference.StartPage, WikiManager.WIKIROOTNAME);
            root.SetValue("PageName", "Second wiki");
            PageReference second = DataFactory.Instance.Save(root, SaveAction.Publish);
            Assert.NotNull(RouteTable.Routes["SearchRoute" + second.ID]);
            Assert.Equal("second-wiki/search/{*Query}", ((Route)RouteTable.Routes["SearchRoute" + second.ID]).Url);
            DataFactory.Instance.Move(second, PageReference.WasteBasket);
            Assert.Null(RouteTable.Routes["SearchRoute" + second.ID]);
            Assert.False(Wiki.WikiPageNames.ContainsKey(second));
        }
    }
}
