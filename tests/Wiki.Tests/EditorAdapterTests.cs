/*
 * Runs requests against the running site through Browser to check the editor adapter page and the
 * bare editor page. A signed-in editor who passes a page id gets back only that page's address.
 * The same editor gets a dialog that shows only the tab for the requested type. An anonymous
 * request gets the access-denied text instead.
 */
using Xunit;

namespace WikiTests
{
    [Collection("wiki")]
    public class EditorAdapterTests
    {
        /// <summary>
        /// Path of the adapter page that each test extends with its own query string.
        /// </summary>
        private const string Adapter = "/EPiServer.Research.TinyMCEAdapter/WrapServerObjectBrowser.aspx";
        private readonly SiteFixture site;

        public EditorAdapterTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void ThePageIdAnswersThePagesLinkToEditorsOnly()
        {
            // The whole response body is the article's address, so the assertion compares for
            // equality rather than containment.
            Assert.Equal("/Templates/WikiX/Pages/Article.aspx?id=5", Browser.SignedIn(site, "editor").Get(Adapter + "?pageID=5"));
            Assert.Equal("You do not have access rights to this page", new Browser(site).Get(Adapter + "?pageID=5"));
        }

        [Fact]
        public void TheDialogShowsTheTabOfTheAskedKindToEditorsOnly()
        {
            Assert.Equal("You do not have access rights to this page", new Browser(site).Get(Adapter + "?type=file"));

            // The file and page tabs are checked in turn, and each dialog must hold only its own
            // tab id.
            Browser editor = Browser.SignedIn(site, "editor");
            string file = editor.Get(Adapter + "?type=file");
            Assert.Contains("id=\"TabSelectFile\">File</span>", file);
            Assert.DoesNotContain("TabSelectPage", file);
            string page = editor.Get(Adapter + "?type=page");
            Assert.Contains("id=\"TabSelectPage\">Page</span>", page);
            Assert.DoesNotContain("TabSelectFile", page);
        }

        [Fact]
        public void TheEmptyEditorPageOpens()
        {
            Browser b = new Browser(site);
            // No sign-in is needed for the empty editor page, and the status must still be OK.
            Assert.Contains("<body></body>", b.Get("/EPiServer.Research.Wiki/EPiServer/editor/tmp.aspx"));
            Assert.Equal(System.Net.HttpStatusCode.OK, b.Status);
        }
    }
}
