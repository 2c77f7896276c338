/*
 * Drives WikiManager and EditManager in process against the shared wiki from WikiFixture, signed
 * in as "editor". Each test makes its own article with a Guid in the name and then checks the
 * stored pages through DataFactory and PageVersion. Name lookup, section peer order, version
 * lookup and restore, edit locks, and when an update saves are all covered. Some tests sleep
 * briefly so that version times differ and a moment between two saves can be captured.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Research.Wiki;
using EPiServer.Research.Wiki.Core;
using Xunit;

namespace WikiTests
{
    [Collection("wiki")]
    public class ManagerTests
    {
        private readonly WikiFixture fixture;
        private static WikiManager Wiki { get { return WikiManager.Instance; } }

        public ManagerTests(WikiFixture fixture)
        {
            this.fixture = fixture;
            WikiFixture.SignIn("editor");
        }

        [Fact]
        public void NamesAndSegmentsFindArticlesInAnyCase()
        {
            PageReference started = WikiFixture.Page("/wiki/getting-started/").PageLink;
            Assert.Equal(started, Wiki.FindWikiArticle(fixture.Wiki, "Getting Started"));
            // The first argument here is the article itself rather than the wiki root, and the URL
            // segment still resolves.
            Assert.Equal(started, Wiki.FindWikiArticle(started, "getting-started"));
            // "First steps" is a section, not an article, so the lookup returns EmptyReference.
            Assert.Equal(PageReference.EmptyReference, Wiki.FindWikiArticle(fixture.Wiki, "first steps"));
            // A prefix returns both the lowercase name and the segment, sorted here because their
            // order is not asserted.
            Assert.Equal(new[] { "editing pages", "editing-pages" }, Wiki.FindWikiArticleArray(fixture.Wiki, "editing").OrderBy(s => s));
        }

        [Fact]
        public void SectionsGetPeerOrdersAtTheEndAndBetween()
        {
            PageReference article = fixture.NewArticle("Peer order " + Guid.NewGuid().ToString("N"));
            PageReference first = Wiki.CreateNewSection(article, "One", "Section", "1", "", PageReference.EmptyReference);
            PageReference last = Wiki.CreateNewSection(article, "Three", "Section", "3", "", PageReference.EmptyReference);
            PageReference middle = Wiki.CreateNewSection(article, "Two", "Section", "2", "", first);
            PageReference top = Wiki.CreateNewSection(article, "Zero", "Section", "0", "", article);
            PageReference end = Wiki.CreateNewSection(article, "Four", "Section", "4", "", last);

            Func<PageReference, int> order = pr => (int)DataFactory.Instance.GetPage(pr)["PagePeerOrder"];
            // Appending with EmptyReference gives 10000 and then 20000. Inserting after "One"
            // takes the midpoint, (10000 + 20000) / 2 = 15000. Inserting after the article gives
            // half of the first order, 5000. Inserting after the last section adds 10000, which
            // gives 30000.
            Assert.Equal(new[] { 5000, 10000, 15000, 20000, 30000 }, new[] { top, first, middle, last, end }.Select(order));
            Assert.Equal(new[] { "Zero", "One", "Two", "Three", "Four" }, Wiki.GetSections(article).Select(p => p.PageName));
        }

        [Fact]
        public void VersionsAreFoundByTimeAndRestored()
        {
            PageReference article = fixture.NewArticle("Versions " + Guid.NewGuid().ToString("N"));
            Thread.Sleep(20);
            Wiki.UpdateArticle(article, "", "second", "", false, new int[0]);
            // The sleeps place afterSecond strictly between the second and third saves.
            DateTime afterSecond = DateTime.Now;
            Thread.Sleep(20);
            Wiki.UpdateArticle(article, "", "third", "", false, new int[0]);

            // Asking with afterSecond returns the second version, and asking with the current time
            // returns the latest one. A time a day before the article existed, with false, gives
            // null.
            PageVersion second = Wiki.GetVersion(article, afterSecond, true);
            Assert.Equal("second", DataFactory.Instance.GetPage(second.ID)["MainBody"]);
            Assert.Equal(PageVersion.List(article).Last().ID, Wiki.GetVersion(article, DateTime.Now, true).ID);
            Assert.Null(Wiki.GetVersion(article, DateTime.Now.AddDays(-1), false));

            // The restore publishes a new version, so three versions become four, and its
            // EditComment records the date it came from.
            Wiki.RestoreToVersion(second.ID, second.Saved);
            PageData restored = DataFactory.Instance.GetPage(article);
            Assert.Equal("second", restored["MainBody"]);
            Assert.StartsWith("Changed to version from date", (string)restored["EditComment"]);
            Assert.Equal(4, PageVersion.List(article).Count);
        }

        [Fact]
        public void ALockRefusesOthersUntilItExpires()
        {
            EditManager locks = new EditManager();
            PageReference pr = WikiFixture.Page("/wiki/editing-pages/").PageLink;
            // The editor takes the lock and another user is refused. The editor can take it again
            // while holding it.
            Assert.True(locks.GetLock(pr));
            WikiFixture.SignIn("other");
            Assert.False(locks.GetLock(pr));
            Assert.Equal("editor", locks.WhoLocked(pr).UserName);
            WikiFixture.SignIn("editor");
            Assert.True(locks.GetLock(pr));

            // The private _locks dictionary is read by reflection, and the lock's timestamp is
            // moved 30 seconds back to make it count as expired. The entry is written back into
            // the dictionary so the change applies even if EditData is a value type.
            FieldInfo field = typeof(EditManager).GetField("_locks", BindingFlags.NonPublic | BindingFlags.Instance);
            var all = (System.Collections.Generic.Dictionary<PageReference, EditData>)field.GetValue(locks);
            EditData held = all[pr];
            held.Timestamp = DateTime.Now.AddSeconds(-30);
            all[pr] = held;
            Assert.False(locks.IsLocked(pr));
            WikiFixture.SignIn("other");
            Assert.True(locks.GetLock(pr));
        }

        [Fact]
        public void UpdatesSaveOnlyOnAChangeOrAComment()
        {
            PageReference article = fixture.NewArticle("Updates " + Guid.NewGuid().ToString("N"));
            PageReference section = Wiki.CreateNewSection(article, "Part", "Section", "text", "", PageReference.EmptyReference);
            Func<PageReference, int> versions = pr => PageVersion.List(pr).Count;

            // An unchanged body with no comment saves nothing. Repeating the section's values, or
            // passing empty or null for its style and comment, saves nothing either, so each page
            // keeps one version.
            Wiki.UpdateArticle(article, "", DataFactory.Instance.GetPage(article)["MainBody"] as string, "", false, new int[0]);
            Wiki.UpdateSection(section, "Part", "", "text", "");
            Wiki.UpdateSection(section, "", null, "text", null);
            Assert.Equal(1, versions(article));
            Assert.Equal(1, versions(section));

            // A comment alone, a new body with ShowTOC, and a category change each save, so 1 + 3
            // = 4 versions. Changing the section's style saves a second section version.
            Wiki.UpdateArticle(article, "", DataFactory.Instance.GetPage(article)["MainBody"] as string, "just a comment", false, new int[0]);
            Wiki.UpdateArticle(article, "", "changed", "", true, new int[] { 1 });
            Wiki.UpdateArticle(article, "", "changed", "", true, new int[] { 2 });
            Wiki.UpdateSection(section, "Part", "Note", "text", "");
            Assert.Equal(4, versions(article));
            Assert.True(DataFactory.Instance.GetPage(article).Category.MemberOf(2));
            Assert.Equal(2, versions(section));
            Assert.Equal("Note", DataFactory.Instance.GetPage(section)["Style"]);
            Assert.Equal(true, DataFactory.Instance.GetPage(article)["ShowTOC"]);
        }

        [Fact]
        public void DeletedSectionsLeaveTheArticleButNotItsHistory()
        {
            PageReference article = fixture.NewArticle("Deleting " + Guid.NewGuid().ToString("N"));
            PageReference first = Wiki.CreateNewSection(article, "First", "Section", "1", "", PageReference.EmptyReference);
            PageReference middle = Wiki.CreateNewSection(article, "Middle", "Section", "2", "", PageReference.EmptyReference);
            PageReference last = Wiki.CreateNewSection(article, "Last", "Section", "3", "", PageReference.EmptyReference);
            // The first section cannot move up and the last cannot move down.
            Assert.False(Wiki.CanMoveUpSection(first));
            Assert.True(Wiki.CanMoveDownSection(first));
            Assert.True(Wiki.CanMoveUpSection(last));
            Assert.False(Wiki.CanMoveDownSection(last));

            Wiki.DeleteSection(last);
            Assert.Equal(new[] { "First", "Middle" }, Wiki.GetSections(article).Select(p => p.PageName));
            Assert.False(Wiki.CanMoveDownSection(middle));
            Assert.Contains(Wiki.ListAllArticleVersions(article), v => v.Name == "Last");
            // The deleted section leaves the current list but stays in the version list and in
            // GetSections with true, which counts all three sections.
            Assert.Equal(3, Wiki.GetSections(article, true).Count);
        }

        [Fact]
        public void RestoringTheWholeArticleHidesLaterSections()
        {
            PageReference article = fixture.NewArticle("Whole " + Guid.NewGuid().ToString("N"));
            PageReference early = Wiki.CreateNewSection(article, "Early", "Section", "early", "", PageReference.EmptyReference);
            Thread.Sleep(20);
            DateTime then = DateTime.Now;
            Thread.Sleep(20);
            Wiki.CreateNewSection(article, "Late", "Section", "late", "", PageReference.EmptyReference);
            Wiki.UpdateSection(early, "Early", "Section", "early, edited", "");

            // Restoring the whole article to "then", passed in through a section, hides the
            // section created later and brings back the earlier section body.
            Wiki.RestoreEntireArticle(early, then);
            Assert.Equal(new[] { "Early" }, Wiki.GetSections(article).Select(p => p.PageName));
            Assert.Equal("early", DataFactory.Instance.GetPage(early)["MainBody"]);
        }
    }
}
