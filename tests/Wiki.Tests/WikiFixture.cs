/*
 * Builds the in-process wiki shared by every class in the "wiki" collection. It loads the site's
 * content and language files, points UnifiedDirectory at a new temporary folder, and initialises
 * WikiManager and its root wikis. Tests find pages by URL path with Page, choose the current user
 * with SignIn and create articles with NewArticle. WikiCollection attaches this fixture and
 * SiteFixture to the collection, so xUnit creates each once for all its classes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using EPiServer;
using EPiServer.Core;
using EPiServer.Research.Wiki;
using EPiServer.Web.Hosting;
using Xunit;

namespace WikiTests
{
    /// <summary>The site's start-up content in the in-memory host, with the wiki's names built.</summary>
    public class WikiFixture
    {
        /// <summary>
        /// Static, so it is found before the constructor loads files from it. SiteFixture also uses
        /// it to locate the start script.
        /// </summary>
        public static readonly string Root = FindRoot();

        public WikiFixture()
        {
            DataFactory.Instance.LoadContent(Path.Combine(Root, "site", "App_Data", "Content.xml"));
            LanguageManager.Instance.Load(Path.Combine(Root, "site", "lang"));
            // A unique folder per run keeps page folders apart from earlier runs.
            UnifiedDirectory.RootPath = Path.Combine(Path.GetTempPath(), "wiki-tests-" + Guid.NewGuid().ToString("N"));
            WikiManager.Instance.Initialize();
            WikiManager.Instance.InitRootWikis();
            Wiki = WikiManager.Instance.GetWikiRoot(Page("/wiki/").PageLink).PageLink;
            // Once the article named "wiki" can be found, the name lists are ready for the tests.
            WaitFor(() => WikiManager.Instance.FindWikiArticle(Wiki, "wiki") != PageReference.EmptyReference);
        }

        public PageReference Wiki { get; private set; }

        /// <summary>Creates an article below the wiki root and waits until its name resolves.</summary>
        public PageReference NewArticle(string name)
        {
            PageReference pr = WikiManager.Instance.CreateNewArticle(Wiki, name, "<p>" + name + "</p>", "", "", false, new int[0]);
            WaitFor(() => WikiManager.Instance.FindWikiArticle(Wiki, name) == pr);
            return pr;
        }

        public static PageData Page(string path)
        {
            PageData pd = DataFactory.Instance.GetPage(PageReference.StartPage);
            // Walks from the start page one URL segment at a time, dropping the empty segments
            // left by slashes, so "/" returns the start page. An unknown segment makes First
            // throw.
            foreach (string segment in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                pd = DataFactory.Instance.GetChildren(pd.PageLink).First(p => p.URLSegment == segment);
            return pd;
        }

        public static void SignIn(string user, params string[] roles)
        {
            // Only the current thread's principal changes. A null user becomes an empty name,
            // which GenericIdentity treats as not authenticated.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(user ?? ""), roles);
        }

        /// <summary>Waits for the condition; the name lists fill on another thread, so a read may fail meanwhile.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            // An exception while waiting counts as not met. After up to 100 tries 50 ms apart,
            // about five seconds, the condition runs once more outside the catch, so a final
            // exception or false fails the test.
            Func<bool> met = () => { try { return condition(); } catch (Exception) { return false; } };
            for (int i = 0; i < 100 && !met(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent folders from the test binaries until one holds the project file.
            // TrimEnd lets GetDirectoryName step up from a path ending in a separator.
            while (!File.Exists(Path.Combine(dir, "EPiServer.Research.Wiki.csproj")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    [CollectionDefinition("wiki")]
    public class WikiCollection : ICollectionFixture<WikiFixture>, ICollectionFixture<SiteFixture> { }
}
