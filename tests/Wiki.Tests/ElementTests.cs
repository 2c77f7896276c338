/*
 * Checks the wiki's page elements and their rules in two ways. ElementTests uses Browser sessions
 * against the running site, anonymous or signed in as "editor" or "admin", and reads the rendered
 * HTML of each element. ElementRuleTests calls the element, property and manager classes directly,
 * with WikiFixture supplying the wiki root and the signed-in user. Both classes belong to the
 * "wiki" collection, so they share one site. Any test that changes the root's properties sets them
 * back before it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EPiServer;
using EPiServer.Core;
using EPiServer.Research.Wiki;
using EPiServer.Research.Wiki.Properties;
using EPiServer.Research.Wiki.Units;
using EPiServer.Security;
using EPiServer.SpecializedProperties;
using Xunit;

namespace WikiTests
{
    [Collection("wiki")]
    public class ElementTests
    {
        private readonly SiteFixture site;

        public ElementTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Returns the inner HTML of the first div whose class is "WikiElement " plus the name. The
        /// match is lazy, so it stops at the first closing div, and an element with a nested div
        /// comes back cut short. When nothing matches, Groups[1].Value is an empty string, so
        /// callers can still use Contains and DoesNotContain on it.
        /// </summary>
        private static string Element(string html, string name)
        {
            return Regex.Match(html, "<div class=\"WikiElement " + name + "\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value;
        }

        [Fact]
        public void ToolboxOffersARandomArticleAndANewOneToCreators()
        {
            Browser b = new Browser(site);
            // An anonymous visitor gets the toolbox without the new-article link.
            string toolbox = Element(b.Get("/wiki/getting-started/"), "Toolbox");
            Assert.DoesNotContain("NewArticle", toolbox);
            // The random-article href is HTML-encoded in the markup, so it is decoded before it is
            // requested, and the page it leads to must render an article.
            b.Get(WebUtility(Regex.Match(toolbox, "class=\"RandomArticle\" href=\"([^\"]*)\"").Groups[1].Value));
            Assert.Contains("<div class=\"Article\">", b.Html);

            string editor = Element(Browser.SignedIn(site, "editor").Get("/wiki/getting-started/"), "Toolbox");
            Assert.Contains("<a class=\"NewArticle\" href=\"/wiki/newarticle/New+article\">New article</a>", editor);
        }

        private static string WebUtility(string s) { return System.Net.WebUtility.HtmlDecode(s); }

        [Fact]
        public void ListsShowWhatTheWikiHoldsUpToTheirMaximum()
        {
            Browser editor = Browser.SignedIn(site, "editor");
            // The new article gets two talk posts, and the editor then opens its edit view. The
            // EditedNow assertion below relies on that edit view being open.
            string id = WritingTests.CreateArticle(editor, "Discussed topic", "<p>Much talk</p>");
            editor.Get(WritingTests.Article(id) + "&mode=talk");
            editor.Post(new Dictionary<string, string> { { "NewComment", "one" }, { "SubmitBtn", "Post" } });
            editor.Post(new Dictionary<string, string> { { "NewComment", "two" }, { "SubmitBtn", "Post" } });
            editor.Get(WritingTests.Article(id) + "&edit=" + id);

            // The lists are read as admin. MostDiscussed shows the post count in brackets, so two
            // posts give "(2)".
            string html = Browser.SignedIn(site, "admin").Get("/wiki/getting-started/");
            Assert.Contains(">Discussed topic</a> (2)</li>", Element(html, "MostDiscussed"));
            Assert.Contains(">Discussed topic</a> (editor)</li>", Element(html, "EditedNow"));
            Assert.Contains("<ul><li><a href=\"" + WritingTests.Article(id) + "\">Discussed topic</a>", Element(html, "CreatedArticle"));
            // UpdatedListing must hold exactly three items, however many articles the shared wiki
            // has by then.
            Assert.Equal(3, Regex.Matches(Element(html, "UpdatedListing"), "<li>").Count);
            Assert.Contains("<a href=\"/wiki/category/Science\">Science</a>", Element(html, "ToolCategories"));
            Assert.Contains("<span class=\"Date\">", Element(html, "UpdatedListing"));
        }

        [Fact]
        public void LinksBoxesAndFeedsShowTheirState()
        {
            string html = new Browser(site).Get("/wiki/editing-pages/");
            Assert.Contains("Useful links</span></h3>", Element(html, "CustomLinks"));
            Assert.Contains("<li><a href=\"http://example.org/\" target=\"_blank\" title=\"An example\">Example site</a></li>", Element(html, "CustomLinks"));
            Assert.Contains("<div class=\"WikiElement LinkBox\"><p>Ask the <strong>wiki team</strong> for help.</p></div>", html);
            // Feed links are absolute URLs built by site.Url, one with feed=RSS and one with
            // feed=ATOM.
            Assert.Contains("href=\"" + site.Url("/wiki/editing-pages/?feed=RSS") + "\"", Element(html, "Feed"));
            Assert.Contains("href=\"" + site.Url("/wiki/editing-pages/?feed=ATOM") + "\"", Element(html, "Feed"));
        }

        [Fact]
        public void FilesAreUploadedLinkedAndDeleted()
        {
            Browser editor = Browser.SignedIn(site, "editor");
            // Before any upload, the file and image markup renders as the bare file name. After
            // the upload, the same markup becomes a link and an img pointing at
            // /PageFiles/<id>/notes.txt, and that file can be fetched anonymously.
            string id = WritingTests.CreateArticle(editor, "Filed topic", "<p>See [[file:notes.txt|the notes]] and [[image:notes.txt]].</p>");
            Assert.Contains("<p>See notes.txt and notes.txt.</p>", editor.Html);
            editor.Upload("NewFile", "notes.txt", Encoding.UTF8.GetBytes("hello file"), "UploadBtn");
            Assert.Contains("<a href=\"/PageFiles/" + id + "/notes.txt\">notes.txt</a>", Element(editor.Html, "ToolFileUpload"));
            Assert.Contains("<a href=\"/PageFiles/" + id + "/notes.txt\">the notes</a>", editor.Html);
            Assert.Contains("<img src=\"/PageFiles/" + id + "/notes.txt\"/", editor.Html);
            Assert.Equal("hello file", new Browser(site).Get("/PageFiles/" + id + "/notes.txt"));

            // Posting back the Delete link button with no other fields removes the file from the
            // upload element's list.
            editor.Post(new Dictionary<string, string>(), editor.LinkButton("Delete"));
            Assert.DoesNotContain("notes.txt</a>", Element(editor.Html, "ToolFileUpload"));
            editor.Upload("NewFile", "it's.txt", Encoding.UTF8.GetBytes("quoted"), "UploadBtn");
            Assert.Contains("{title:'it\\u0027s.txt', onclick:function(){insertContent('[[file:it\\u0027s.txt]]');}}", editor.Get(WritingTests.Article(id) + "&edit=" + id));
        }

        [Fact]
        public void ElementsNeedTheirMinimumAccess()
        {
            // Elements that need a minimum access level are left out for anonymous visitors and
            // rendered for the editor.
            string anonymous = new Browser(site).Get("/wiki/getting-started/");
            Assert.DoesNotContain("ToolFileUpload", anonymous);
            Assert.DoesNotContain("EditedNow", anonymous);
            string editor = Browser.SignedIn(site, "editor").Get("/wiki/getting-started/");
            Assert.Contains("WikiElement ToolFileUpload", editor);
            Assert.Contains("WikiElement EditedNow", editor);
        }

        [Fact]
        public void TheAccessLevelPropertyGovernsDiscussionAndRestore()
        {
            Browser admin = Browser.SignedIn(site, "admin");
            Browser editor = Browser.SignedIn(site, "editor");
            string talk = "/wiki/editing-pages/?mode=talk", history = "/wiki/editing-pages/?mode=history";
            Assert.Contains("NewComment", editor.Get(talk));
            Assert.Contains("Restore this version", editor.Get(history));

            // The Replace strips any selected attribute, so the "Logged in" option matches whether
            // or not it is the current value. Both properties are then raised to Administer.
            foreach (string property in new[] { "DiscussionAccess", "VersionManagement" })
            {
                Assert.Contains("<option value=\"Logged in\">", admin.Get("/ui/edit.aspx?id=4&property=" + property).Replace("selected=\"selected\" ", ""));
                SaveAccessLevel(admin, property, "Administer");
            }
            Assert.DoesNotContain("NewComment", editor.Get(talk));
            Assert.DoesNotContain("Restore this version", editor.Get(history));
            Assert.Contains("NewComment", admin.Get(talk));
            // The editor loads the talk page and then posts with the field names taken from the
            // admin's copy, because the editor's page no longer renders the comment box. The
            // comment must still not be stored.
            editor.Get(talk);
            editor.Post(new Dictionary<string, string> { { admin.FieldName("NewComment"), "Hidden form post" }, { admin.FieldName("SubmitBtn"), "Post" } });
            Assert.DoesNotContain("Hidden form post", admin.Get(talk));
            Assert.Contains("Restore this version", admin.Get(history));

            // With VersionManagement at Read, an anonymous visitor can post the restore button,
            // and the response is a server error.
            SaveAccessLevel(admin, "VersionManagement", "Read");
            Browser visitor = new Browser(site);
            visitor.Get(history);
            visitor.Post(new Dictionary<string, string>(), visitor.LinkButton("Restore this version"));
            Assert.Equal(System.Net.HttpStatusCode.InternalServerError, visitor.Status);

            // Puts both properties back to the levels the editor started with, because later tests
            // on the shared site expect them.
            SaveAccessLevel(admin, "DiscussionAccess", "Logged in");
            SaveAccessLevel(admin, "VersionManagement", "Edit");
            Assert.Contains("NewComment", editor.Get(talk));
        }

        /// <summary>Sets the wiki root's access-level property through the edit page.</summary>
        private static void SaveAccessLevel(Browser admin, string property, string level)
        {
            // The select's name is read from the freshly loaded edit form, so this Get must come
            // before the Post.
            admin.Get("/ui/edit.aspx?id=4&property=" + property);
            admin.Post(new Dictionary<string, string> { { Regex.Match(admin.Html, "<select name=\"([^\"]*)\"").Groups[1].Value, level }, { "SaveProperty", "Save" } });
        }
    }

    /// <summary>
    /// Tests the element, property and manager rules in process, without HTTP. xUnit builds a new
    /// instance for each test, so every test starts signed in as "editor".
    /// </summary>
    [Collection("wiki")]
    public class ElementRuleTests
    {
        private readonly WikiFixture fixture;

        public ElementRuleTests(WikiFixture fixture)
        {
            this.fixture = fixture;
            WikiFixture.SignIn("editor");
        }

        [Fact]
        public void StateKeepsEveryPropertyType()
        {
            // The values are chosen with commas, quotes, ampersands, a query string and a
            // non-ASCII letter. Copying State into a new instance must bring every one of them
            // back unchanged, including the access level held in Properties[0].
            CustomLinks links = new CustomLinks();
            ((PropertyAccessLevel)links.Properties[0]).AccessLevel = AccessLevel.Edit;
            links.Properties["Title"].Value = "Café links, and more";
            ((PropertyLinkCollection)links.Properties["Links"]).Links.Add(new LinkItem { Href = "/a?b=1&c=2", Target = "_blank", Title = "A \"title\"", Text = "A & B" });
            CustomLinks copy = new CustomLinks { State = links.State };
            Assert.Equal(AccessLevel.Edit, ((PropertyAccessLevel)copy.Properties[0]).AccessLevel);
            Assert.Equal("Café links, and more", copy.Properties["Title"].Value);
            LinkItem link = ((PropertyLinkCollection)copy.Properties["Links"]).Links.Single();
            Assert.Equal(new[] { "/a?b=1&c=2", "_blank", "A \"title\"", "A & B" }, new[] { link.Href, link.Target, link.Title, link.Text });

            LinkBox box = new LinkBox();
            // A bar character in LinkBox contents must also survive the State round trip.
            box.Properties["Contents"].Value = "<p>Box|with a bar</p>";
            Assert.Equal("<p>Box|with a bar</p>", new LinkBox { State = box.State }.Properties["Contents"].Value);
        }

        [Fact]
        public void AccessLevelPropertyChecksSignInOrTheLevel()
        {
            PageData page = WikiFixture.Page("/wiki/");
            // Signed in as editor on /wiki/, the "Logged in" and "Edit" levels pass and
            // "Administer" fails. After SignIn(null), even the first two fail.
            PropertyAccessLevel loggedIn = new PropertyAccessLevel { String = "Logged in" };
            PropertyAccessLevel edit = new PropertyAccessLevel { String = "Edit" };
            PropertyAccessLevel administer = new PropertyAccessLevel { String = "Administer" };
            Assert.True(loggedIn.CheckAllowed(page));
            Assert.True(edit.CheckAllowed(page));
            Assert.False(administer.CheckAllowed(page));
            WikiFixture.SignIn(null);
            Assert.False(loggedIn.CheckAllowed(page));
            Assert.False(edit.CheckAllowed(page));
        }

        [Fact]
        public void MostDiscussedCountsPostsPerPage()
        {
            WikiManager wiki = WikiManager.Instance;
            // Guid suffixes keep the names unique, since the shared wiki keeps every article
            // created in earlier tests.
            PageReference quiet = wiki.CreateNewArticle(fixture.Wiki, "Quiet " + Guid.NewGuid().ToString("N"), "q", "", "", false, new int[0]);
            PageReference loud = wiki.CreateNewArticle(fixture.Wiki, "Loud " + Guid.NewGuid().ToString("N"), "l", "", "", false, new int[0]);
            wiki.AddDicussionPost(quiet, "1");
            for (int i = 0; i < 3; i++)
                wiki.AddDicussionPost(loud, i.ToString());
            // With room for 100 pages, the page with three posts comes before the page with one,
            // and each carries its count in DiscussionCount. A limit of 1 returns a single page
            // and a limit of 0 returns none.
            PageDataCollection most = wiki.MostDiscussed(fixture.Wiki, 100);
            int loudAt = most.Find(loud), quietAt = most.Find(quiet);
            Assert.True(loudAt < quietAt);
            Assert.Equal(3, most[loudAt]["DiscussionCount"]);
            Assert.Equal(1, most[quietAt]["DiscussionCount"]);
            Assert.Single(wiki.MostDiscussed(fixture.Wiki, 1));
            Assert.Empty(wiki.MostDiscussed(fixture.Wiki, 0));
        }
    }
}
