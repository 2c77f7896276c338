/*
 * Reads articles from the running site over HTTP through Browser and checks the rendered HTML, the
 * feeds, section redirects and an admin-only debug page. Nothing runs in-process here. Each
 * Browser keeps its own cookies, so a new one reads anonymously, while Browser.SignedIn gives a
 * logged-in session. Expected text comes from the site's start-up content, such as the
 * getting-started article and its sections.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace WikiTests
{
    [Collection("wiki")]
    public class ReadingTests
    {
        private readonly SiteFixture site;

        public ReadingTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void AnArticleShowsItsWikiSyntaxAsHtml()
        {
            // Wiki markup in the body is rendered. An anonymous reader sees the missing article as
            // plain text, while the editor session further down gets the new-article link instead.
            string html = new Browser(site).Get("/wiki/getting-started/");
            Assert.Contains("<span style=\"font-weight:bold\">easy</span>", html);
            Assert.Contains("<A HREF=\"/wiki/editing-pages/\" >how to edit</A>", html);
            Assert.Contains("and then write Missing article.", html);
            Assert.Contains("<H2>Tips</H2>", html);
            Assert.Contains("<H3>Details</H3>", html);
            // Sections keep their order, and the table of contents links to anchors made from the
            // section names, so "Next steps" becomes #next-steps. The editing-pages article shows
            // no table of contents.
            Assert.True(html.IndexOf("<h2>First steps</h2>") < html.IndexOf("<h2>Next steps</h2>"));
            Assert.Contains("<div class=\"ArticleTOC\"><ol><li><a href=\"#first-steps\">First steps</a></li><li><a href=\"#next-steps\">Next steps</a></li></ol></div>", html);
            Assert.DoesNotContain("ArticleTOC", new Browser(site).Get("/wiki/editing-pages/"));

            string editor = Browser.SignedIn(site, "editor").Get("/wiki/getting-started/");
            Assert.Contains("<A HREF=\"/wiki/newarticle/Missing+article\" class=\"ArticleNew\">Missing article</A>", editor);
        }

        [Fact]
        public void ASectionUrlLandsOnItsArticle()
        {
            Browser b = new Browser(site);
            // A section's own URL redirects to the article page with the section as the fragment,
            // and the page finally shown is the article itself.
            b.Get("/wiki/getting-started/next-steps/");
            Assert.EndsWith("/Templates/WikiX/Pages/Article.aspx?id=5#next-steps", b.Redirects.First().ToString());
            Assert.Contains("<h1>Getting started</h1>", b.Html);
        }

        [Fact]
        public void AnArticleHasRssAndAtomFeeds()
        {
            // The feed query value picks the format. RSS items link to section URLs on the
            // fixture's port and carry the article's category. An Atom entry is titled after a
            // section.
            string rss = new Browser(site).Get("/wiki/getting-started/?feed=RSS");
            Assert.Contains("<title>Getting started</title>", rss);
            Assert.Contains("<link>http://127.0.0.1:" + site.Port + "/wiki/getting-started/next-steps/</link>", rss);
            Assert.Contains("<category>Howto</category>", rss);
            string atom = new Browser(site).Get("/wiki/getting-started/?feed=ATOM");
            Assert.Contains("<feed xmlns=\"http://www.w3.org/2005/Atom\">", atom);
            Assert.Contains("<entry><title>First steps</title>", atom);
        }

        [Fact]
        public void DebugWikiListsTheNamesForAnAdministratorOnly()
        {
            // An administrator sees the name list, where one article is known both by its name in
            // lower case and by its URL segment.
            string html = Browser.SignedIn(site, "admin").Get("/EPiServer.Research.Wiki/Pages/DebugWiki.aspx");
            Assert.Contains("<li>getting started</li><li>getting-started</li>", html);

            // An anonymous request is first redirected to the site root, and the root then lands
            // on /wiki/.
            Browser anonymous = new Browser(site);
            anonymous.Get("/EPiServer.Research.Wiki/Pages/DebugWiki.aspx");
            Assert.Equal(site.Url("/"), anonymous.Redirects.First().ToString());
            Assert.Equal(site.Url("/wiki/"), anonymous.Url.ToString());
        }
    }
}
