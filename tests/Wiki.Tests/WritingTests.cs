/*
 * Drives the site's editing features as signed-in users: creating articles, the edit lock,
 * sections, the discussion, history restore and the ajax save endpoint. CreateArticle and Article
 * are helpers that TaggingTests also uses. CreateArticle posts the new-article form and takes the
 * new id from the URL the browser ends on after its redirects. Each test creates its own article
 * under a distinct name, so tests sharing the running site work on separate pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace WikiTests
{
    [Collection("wiki")]
    public class WritingTests
    {
        private readonly SiteFixture site;

        public WritingTests(SiteFixture site) { this.site = site; }

        /// <summary>Creates an article through the new-article form and returns its id.</summary>
        public static string CreateArticle(Browser b, string name, string body)
        {
            // The name is form-encoded into the path, with spaces as plus signs, and the form
            // opens with the name prefilled.
            b.Get("/wiki/newarticle/" + System.Web.HttpUtility.UrlEncode(name));
            b.Post(new Dictionary<string, string> { { "EditName", name }, { "BodyText", body }, { "EditComment", "created" }, { "SaveBtn", "Save" } });
            // Returns an empty string if the final URL has no id parameter.
            return Regex.Match(b.Url.ToString(), @"id=(\d+)").Groups[1].Value;
        }

        public static string Article(string id) { return "/Templates/WikiX/Pages/Article.aspx?id=" + id; }

        [Fact]
        public void ANewArticleIsPublishedFromTheForm()
        {
            Browser b = Browser.SignedIn(site, "editor");
            string html = b.Get("/wiki/newarticle/Fresh+topic");
            Assert.Contains("value=\"Fresh topic\"", html);
            // The name field carries a required-field validator that runs in the page's script.
            Assert.Matches("NameValidator.controltovalidate = \"[^\"]*EditName\"", html);
            Assert.Contains("NameValidator.evaluationfunction = \"RequiredFieldValidatorEvaluateIsValid\"", html);
            Assert.Contains("A name is required.", html);

            // The checkbox value "on" turns the table of contents on. The chosen category then
            // shows up in the article's RSS feed.
            b.Post(new Dictionary<string, string> { { "EditName", "Fresh topic" }, { "BodyText", "<p>All '''fresh'''.</p>" }, { "EditComment", "new one" }, { "EditShowTOC", "on" }, { "EditCategories", "1" }, { "SaveBtn", "Save" } });
            Assert.Contains("<h1>Fresh topic</h1>", b.Html);
            Assert.Contains("<span style=\"font-weight:bold\">fresh</span>", b.Html);
            Assert.Contains("ArticleTOC", b.Html);
            Assert.Contains("<category>Science</category>", b.Get("/wiki/fresh-topic/?feed=RSS"));
            Assert.Contains("new one", b.Get("/wiki/fresh-topic/?mode=history"));
            CreateArticle(b, "Linking topic", "<p>See [[Fresh topic]].</p>");
            Assert.Contains("<A HREF=\"/wiki/fresh-topic/\" >Fresh topic</A>", b.Html);
            // A non-ASCII name survives the round trip and is shown as a numeric character
            // reference in the heading.
            CreateArticle(b, "Café topic", "<p>Escaped name</p>");
            Assert.Contains("<h1>Caf&#233; topic</h1>", b.Html);
        }

        [Fact]
        public void EditingTakesALockThatOthersRespect()
        {
            Browser editor = Browser.SignedIn(site, "editor");
            string id = CreateArticle(editor, "Locked topic", "<p>Before</p>");
            // The edit view opened with the article's own id takes the lock, and the body appears
            // HTML-encoded inside the textarea.
            editor.Get(Article(id) + "&edit=" + id);
            Assert.Contains("&lt;p&gt;Before&lt;/p&gt;</textarea>", editor.Html);

            Browser writer = Browser.SignedIn(site, "writer");
            // While the lock is held, another user gets no edit link and sees the lock notice, and
            // an edit URL leaves them on the plain article URL. An anonymous editCallback request
            // returns an empty body.
            Assert.DoesNotContain("&amp;edit=" + id + "\"", writer.Get(Article(id)));
            Assert.Contains("Being edited", writer.Html);
            writer.Get(Article(id) + "&edit=" + id);
            Assert.Equal(site.Url(Article(id)), writer.Url.ToString());
            Assert.Equal("", new Browser(site).Get(Article(id) + "&editCallback=" + id));

            // Saving releases the lock, so the writer sees the edit link again. The writer's
            // Cancel later releases it too, without changing the text.
            editor.Post(new Dictionary<string, string> { { "EditName", "Locked topic" }, { "BodyText", "<p>After</p>" }, { "EditComment", "" }, { "SaveBtn", "Save" } });
            Assert.Contains("<p>After</p>", editor.Html);
            Assert.Contains("&amp;edit=" + id + "\"", writer.Get(Article(id)));

            writer.Get(Article(id) + "&edit=" + id);
            writer.Post(new Dictionary<string, string> { { "CancelBtn", "Cancel" } });
            Assert.Contains("&amp;edit=" + id + "\"", editor.Get(Article(id)));
            Assert.Contains("<p>After</p>", editor.Html);
        }

        [Fact]
        public void SectionsAreAddedMovedAndDeleted()
        {
            Browser b = Browser.SignedIn(site, "editor");
            string id = CreateArticle(b, "Sectioned topic", "<p>Top</p>");
            // The add parameter names the item the new section follows: the article itself first,
            // then the Alpha section.
            b.Get(Article(id) + "&add=" + id);
            b.Post(new Dictionary<string, string> { { "EditName", "Alpha" }, { "BodyText", "alpha text" }, { "SaveBtn", "Save" } });
            // Takes the id from the last Edit link before the Alpha heading, with no other heading
            // or edit link between them.
            string alpha = Regex.Match(b.Html, @"edit=(\d+)"">Edit</a>(?:(?!<h2>|edit=).)*<h2>Alpha</h2>", RegexOptions.Singleline).Groups[1].Value;
            b.Get(Article(id) + "&add=" + alpha);
            b.Post(new Dictionary<string, string> { { "EditName", "Beta" }, { "BodyText", "beta text" }, { "TypeList", "Quote" }, { "SaveBtn", "Save" } });
            Assert.Contains("<div class='Section Quote'>", b.Html);
            Assert.True(b.Html.IndexOf("<h2>Alpha</h2>") < b.Html.IndexOf("<h2>Beta</h2>"));
            // The first section has no Move up and the last has no Move down.
            Assert.DoesNotContain("Move up", b.Html.Substring(0, b.Html.IndexOf("<h2>Alpha</h2>")));
            Assert.DoesNotContain("Move down", b.Html.Substring(b.Html.IndexOf("<h2>Beta</h2>")));

            b.Get(Article(id) + "&edit=" + alpha);
            // A new section defaults to the Section type, and changing the type to Note changes
            // its CSS class.
            Assert.Contains("<option selected=\"selected\" value=\"Section\">", b.Html);
            b.Post(new Dictionary<string, string> { { "EditName", "Alpha" }, { "BodyText", "alpha text" }, { "TypeList", "Note" }, { "SaveBtn", "Save" } });
            Assert.Contains("<div class='Section Note'>", b.Html);

            // Only Alpha, the first section, has Move down, so the first match swaps the two
            // sections. Alpha, now second, then holds the only Move up, which swaps them back.
            b.Post(new Dictionary<string, string>(), b.LinkButton("Move down"));
            Assert.True(b.Html.IndexOf("<h2>Beta</h2>") < b.Html.IndexOf("<h2>Alpha</h2>"));
            b.Post(new Dictionary<string, string>(), b.LinkButton("Move up"));
            Assert.True(b.Html.IndexOf("<h2>Alpha</h2>") < b.Html.IndexOf("<h2>Beta</h2>"));

            // The first Delete link removes Alpha, and the history still lists it.
            b.Post(new Dictionary<string, string>(), b.LinkButton("Delete"));
            Assert.DoesNotContain("<h2>Alpha</h2>", b.Html);
            Assert.Contains("<h2>Beta</h2>", b.Html);
            Assert.Contains("<td>Alpha</td>", b.Get(Article(id) + "&mode=history"));
        }

        [Fact]
        public void SignedInUsersPostToTheDiscussion()
        {
            Browser b = Browser.SignedIn(site, "editor");
            string id = CreateArticle(b, "Talked topic", "<p>Talk</p>");
            b.Get(Article(id) + "&mode=talk");
            // Comments are shown oldest first with a timestamp and the author, and the browser
            // stays on the talk view.
            b.Post(new Dictionary<string, string> { { "NewComment", "First post" }, { "SubmitBtn", "Post" } });
            b.Post(new Dictionary<string, string> { { "NewComment", "Second post" }, { "SubmitBtn", "Post" } });
            Assert.EndsWith("&mode=talk", b.Url.ToString());
            Assert.True(b.Html.IndexOf("First post") < b.Html.IndexOf("Second post"));
            Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d editor", b.Html);

            // Anonymous readers see the discussion but get no comment box.
            string anonymous = new Browser(site).Get(Article(id) + "&mode=talk");
            Assert.Contains("First post", anonymous);
            Assert.DoesNotContain("NewComment", anonymous);
        }

        [Fact]
        public void HistoryRestoresAVersionOrTheWholeArticle()
        {
            Browser b = Browser.SignedIn(site, "editor");
            string id = CreateArticle(b, "Restored topic", "<p>Version one</p>");
            b.Get(Article(id) + "&add=" + id);
            // Adding a section and then editing the article leave three history rows, newest
            // first.
            b.Post(new Dictionary<string, string> { { "EditName", "Later section" }, { "BodyText", "later" }, { "SaveBtn", "Save" } });
            b.Get(Article(id) + "&edit=" + id);
            b.Post(new Dictionary<string, string> { { "EditName", "Restored topic" }, { "BodyText", "<p>Version two</p>" }, { "EditComment", "second" }, { "SaveBtn", "Save" } });

            string history = b.Get(Article(id) + "&mode=history");
            List<string> rows = Regex.Matches(history, "<tr class=\"Version\">.*?</tr>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Value).ToList();
            Assert.Equal(3, rows.Count);
            Assert.Contains("<td>second</td>", rows[0]);
            Assert.Contains("<td>Published</td>", rows[0]);
            // rows[2] is the oldest version, marked as previously published.
            Assert.Contains("<td>PreviouslyPublished</td>", rows[2]);

            // Restoring the oldest version's text keeps the section added later. Restoring the
            // whole article from the last row returns it to its state before that section existed.
            b.Post(new Dictionary<string, string>(), b.LinkButton("Restore this version", 2));
            Assert.Contains("<p>Version one</p>", b.Html);
            Assert.Contains("<h2>Later section</h2>", b.Html);

            b.Get(Article(id) + "&mode=history");
            b.Post(new Dictionary<string, string>(), b.LinkButton("Restore the article as it was", Regex.Matches(b.Html, "<tr class=\"Version\">").Count - 1));
            Assert.Contains("<p>Version one</p>", b.Html);
            Assert.DoesNotContain("<h2>Later section</h2>", b.Html);

            // Anonymous readers are offered no restore links.
            Assert.DoesNotContain("Restore this version", new Browser(site).Get(Article(id) + "&mode=history"));
        }

        [Fact]
        public void AjaxCallSavesTheArticle()
        {
            Browser b = Browser.SignedIn(site, "editor");
            string id = CreateArticle(b, "Ajax topic", "<p>Old</p>");
            // The endpoint takes the page id, name, comment, TOC flag, semicolon-separated
            // categories and text. The anonymous post that follows leaves the article unchanged.
            b.Send(HttpMethod.Post, "/EPiServer.Research.Wiki/Pages/ajaxcall.aspx", new Dictionary<string, string>
            {
                { "Pr", id }, { "Name", "Ajax topic renamed" }, { "Comment", "by ajax" }, { "TOC", "true" }, { "Categories", "2;3" }, { "Text", "<p>New</p>" }
            });
            new Browser(site).Send(HttpMethod.Post, "/EPiServer.Research.Wiki/Pages/ajaxcall.aspx", new Dictionary<string, string>
            {
                { "Pr", id }, { "Name", "Anonymous name" }, { "Comment", "" }, { "TOC", "true" }, { "Categories", "" }, { "Text", "<p>Anonymous</p>" }
            });
            string html = b.Get(Article(id));
            Assert.Contains("<h1>Ajax topic renamed</h1>", html);
            Assert.Contains("<p>New</p>", html);
            Assert.Contains("ArticleTOC", html);
            // Both categories sent in the ajax call appear in the article's RSS feed.
            Assert.Contains("<category>History</category><category>Howto</category>", b.Get(Article(id) + "&feed=RSS"));
        }
    }
}
