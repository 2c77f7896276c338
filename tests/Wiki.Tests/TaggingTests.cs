/*
 * Tests page tags and page entities, mixing browser runs against the site with direct calls into
 * the tagging and entity APIs. The constructor points the in-process DatabaseHandler at the site's
 * own database and registers the PageEntity provider. It also initialises TagEventHandler, so
 * entities written in-process and by the site are in one store. The tag box is driven by posting
 * its hidden list and typed text through the "Save tags" link button. Hidden reads that list back
 * from the last page, so the next save keeps the tags saved before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer;
using EPiServer.Common;
using EPiServer.Common.Data;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Research.Wiki;
using EPiServer.Templates.RelatePlus.Templates.PageEntity;
using EPiServer.Templates.RelatePlus.Templates.PageEntity.TagBox;
using Xunit;

namespace WikiTests
{
    [Collection("wiki")]
    public class TaggingTests
    {
        private const string Button = "AutocompleteInputButton";
        private readonly SiteFixture site;
        private readonly WikiFixture fixture;

        public TaggingTests(SiteFixture site, WikiFixture fixture)
        {
            this.site = site;
            this.fixture = fixture;
            // Set before any entity handler is used, so in-process calls read and write the
            // database the running site uses.
            DatabaseHandler.ConnectionString = site.ConnectionString;
            EntityProviderHandler.RegisterEntityProvider(typeof(PageEntity), PageEntityProvider.GetProviderInstance());
            // Init receives null. The deletion test relies on the in-process page delete removing
            // the page's entity.
            new TagEventHandler().Init(null);
            WikiFixture.SignIn("editor");
        }

        /// <summary>
        /// Returns an empty string when the page has no InputHidden field, since a failed match's
        /// group value is empty.
        /// </summary>
        private static string Hidden(Browser b) { return Regex.Match(b.Html, "InputHidden\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value; }

        /// <summary>
        /// The hidden list holds the tags already saved and the typed text adds one more. Posting
        /// an empty list with no text drops every tag.
        /// </summary>
        private static string SaveTags(Browser b, string hidden, string typed)
        {
            return b.Post(new Dictionary<string, string> { { "InputHidden", hidden }, { "AutocompleteInputText", typed } }, b.LinkButton("Save tags"));
        }

        [Fact]
        public void AnEditorTagsAnArticleThroughTheTagBox()
        {
            Browser editor = Browser.SignedIn(site, "editor");
            string id = WritingTests.CreateArticle(editor, "Tagged topic", "<p>Tags here</p>");
            string article = WritingTests.Article(id);
            editor.Get("/ui/edit.aspx?id=" + id + "&plugin=TagBox");
            // Each save reads the hidden list again, so the second tag is added to the first, and
            // tags are listed in the order saved.
            SaveTags(editor, Hidden(editor), "gardening");
            SaveTags(editor, Hidden(editor), "cooking");
            Assert.Contains("Tags:&nbsp; <a href=\"/wiki/search/gardening\" title=\"gardening\">gardening</a>, <a href=\"/wiki/search/cooking\" title=\"cooking\">cooking</a>", editor.Get(article));

            editor.Get("/ui/edit.aspx?id=" + id + "&plugin=TagBox");
            // Entries in the hidden list are comma-separated, each ending in a bar and the tag.
            // Removing the entry ending in |gardening and saving leaves only cooking.
            SaveTags(editor, string.Join(",", Hidden(editor).Split(',').Where(e => !e.EndsWith("|gardening"))), "");
            Assert.Contains("Tags:&nbsp; <a href=\"/wiki/search/cooking\" title=\"cooking\">cooking</a></div>", editor.Get(article));

            editor.Get("/ui/edit.aspx?id=" + id + "&plugin=TagBox");
            // An empty list with no text clears every tag but keeps the Tags div.
            SaveTags(editor, "", "");
            Assert.Contains("<div class=\"Tags\"></div>", editor.Get(article));

            // On the start page the tag box still answers 200 and shows no saved tag list.
            editor.Get("/ui/edit.aspx?id=" + PageReference.StartPage + "&plugin=TagBox");
            SaveTags(editor, "", "gardening");
            Assert.Equal(System.Net.HttpStatusCode.OK, editor.Status);
            Assert.Equal("", Hidden(editor));
        }

        [Fact]
        public void SuggestionsCloudAndVisits()
        {
            Browser editor = Browser.SignedIn(site, "editor");
            string first = WritingTests.CreateArticle(editor, "Cloudy topic", "<p>One</p>");
            string second = WritingTests.CreateArticle(editor, "Sunny topic", "<p>Two</p>");
            editor.Get("/ui/edit.aspx?id=" + first + "&plugin=TagBox");
            SaveTags(editor, "", "weather");
            SaveTags(editor, Hidden(editor), "howto");
            editor.Get("/ui/edit.aspx?id=" + second + "&plugin=TagBox");
            SaveTags(editor, "", "weather");

            // The anonymous suggestion reply has one line per tag, each starting with the tag and
            // a bar. Tags containing "w" anywhere appear, such as howto, and weather, used on two
            // articles, is listed once.
            string suggestions = new Browser(site).Get("/Templates/PageEntity/TagBox/TagBoxAjax.aspx?q=w");
            Assert.Contains("howto|", suggestions);
            Assert.Contains("wiki|", suggestions);
            Assert.Single(Regex.Matches(suggestions, "^weather\\|", RegexOptions.Multiline).Cast<Match>());
            Assert.DoesNotContain("cooking", suggestions);

            Browser visitor = new Browser(site);
            string html = visitor.Get(WritingTests.Article(first));
            // In the cloud, weather (tagged twice) gets h1 and howto (tagged once) a smaller
            // heading. The title carries the count.
            Assert.Contains("<h1><a rel=\"rel\" href=\"/wiki/search/weather\" title=\"2 tagged items\">weather</a></h1>", html);
            Assert.Matches("<h[2-6]><a rel=\"rel\" href=\"/wiki/search/howto\" title=\"1 tagged items\">howto</a></h[2-6]>", html);
            // Reads the number from the Views counter on an article page.
            Func<string, int> views = page => int.Parse(Regex.Match(page, "Views: <span class=\"Count\">(\\d+)</span>").Groups[1].Value);
            int seen = views(html);
            // A second visit from the same browser is not counted, while a new browser is: for
            // example 5, then 5 again, then 6.
            Assert.Equal(seen, views(visitor.Get(WritingTests.Article(first))));
            Assert.Equal(seen + 1, views(new Browser(site).Get(WritingTests.Article(first))));
        }

        /// <summary>
        /// A GUID suffix keeps names unique between tests sharing the fixture. The entity is added
        /// by hand and checked to exist before the test acts on the page.
        /// </summary>
        private PageData NewArticleWithEntity(string name)
        {
            PageReference pr = WikiManager.Instance.CreateNewArticle(fixture.Wiki, name + " " + Guid.NewGuid().ToString("N"), "x", "", "", false, new int[0]);
            PageData pd = DataFactory.Instance.GetPage(pr);
            PageEntityHandler.AddPageEntity(new WikiArticlePageEntity(pd.PageGuid, SiteHandler.CurrentSite));
            Assert.NotNull(PageEntityHandler.GetPageEntityByGUID(pd.PageGuid));
            return pd;
        }

        [Fact]
        public void DeletingAPageRemovesItsEntity()
        {
            PageData deleted = NewArticleWithEntity("Deleted");
            // An in-process delete removes the entity at once. Moving a page to the waste basket
            // keeps its entity until the basket is emptied.
            DataFactory.Instance.Delete(deleted.PageLink, true);
            Assert.Null(PageEntityHandler.GetPageEntityByGUID(deleted.PageGuid));

            PageData binned = NewArticleWithEntity("Binned");
            DataFactory.Instance.Move(binned.PageLink, PageReference.WasteBasket);
            Assert.NotNull(PageEntityHandler.GetPageEntityByGUID(binned.PageGuid));
            DataFactory.Instance.Delete(PageReference.WasteBasket, true);
            Assert.Null(PageEntityHandler.GetPageEntityByGUID(binned.PageGuid));

            // Collects the first column of every row returned by spGetPageEntities, so an entity
            // the site adds can be found by difference.
            Func<List<string>> rows = () => { List<string> l = new List<string>(); using (var r = DatabaseHandler.GetReader("spGetPageEntities")) while (r.Read()) l.Add(r.GetValue(0).ToString()); return l; };
            Browser editor = Browser.SignedIn(site, "editor");
            // A second article is put in the bin first, so deleting the other binned page can be
            // shown to leave it in place.
            editor.Get("/ui/edit.aspx?id=" + WritingTests.CreateArticle(editor, "Kept in the bin", "<p>Stays</p>"));
            editor.Post(new Dictionary<string, string> { { "MoveToWastebasket", "Move to wastebasket" } });
            List<string> before = rows();
            string id = WritingTests.CreateArticle(editor, "Deleted topic", "<p>Viewed once</p>");
            // Exactly one new row appears for the new article, and that row identifies its entity.
            string entity = rows().Except(before).Single();
            editor.Get("/ui/edit.aspx?id=" + id);
            // Delete is not offered while the page is still outside the waste basket.
            Assert.DoesNotContain("DeletePage", editor.Html);
            editor.Post(new Dictionary<string, string> { { "MoveToWastebasket", "Move to wastebasket" } });
            editor.Get("/ui/edit.aspx?id=" + id);
            editor.Post(new Dictionary<string, string> { { "DeletePage", "Delete" } });
            Assert.Contains(">Kept in the bin</a>", editor.Html);
            Assert.DoesNotContain(">Deleted topic</a>", editor.Html);
            // Deleting through the site's edit view also removes the entity row.
            Assert.DoesNotContain(entity, rows());
        }

        [Fact]
        public void TheEntityStoreAddsFindsListsUpdatesAndRemoves()
        {
            // Uses a fresh GUID that belongs to no page. Adding assigns a positive ID, and the
            // lookups by ID, by GUID, through the factory and in the full list all agree.
            Guid guid = Guid.NewGuid();
            PageEntity added = PageEntityHandler.AddPageEntity(new WikiArticlePageEntity(guid, SiteHandler.CurrentSite));
            Assert.True(added.ID > 0);
            Assert.Equal(guid, PageEntityHandler.GetPageEntity(added.ID).PageGUID);
            Assert.Equal(added.ID, PageEntityHandler.GetPageEntityByGUID(guid).ID);
            Assert.IsType<WikiArticlePageEntity>(PageEntityFactory.GetPageEntity(guid));
            Assert.Contains(PageEntityHandler.GetPageEntities(), e => e.ID == added.ID);

            // A clone is changed and saved, and both lookups then return the new site ID, so
            // neither serves the old value.
            PageEntity changed = (PageEntity)PageEntityHandler.GetPageEntityByGUID(guid).Clone();
            changed.SiteID = 7;
            PageEntityHandler.UpdatePageEntity(changed);
            Assert.Equal(7, PageEntityHandler.GetPageEntity(added.ID).SiteID);
            Assert.Equal(7, PageEntityHandler.GetPageEntityByGUID(guid).SiteID);

            // After removal, both lookups return null and the full list no longer holds the ID.
            PageEntityHandler.RemovePageEntity(changed);
            Assert.Null(PageEntityHandler.GetPageEntity(added.ID));
            Assert.Null(PageEntityHandler.GetPageEntityByGUID(guid));
            Assert.DoesNotContain(PageEntityHandler.GetPageEntities(), e => e.ID == added.ID);
        }
    }
}
