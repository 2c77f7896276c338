/*
 * Checks the wiki parser's HTML output in-process by passing wiki text, and the page it belongs
 * to, to WikiManager.Instance.Parser.Parse. The constructor looks up two start-up articles by URL
 * path through WikiFixture.Page. It also signs in as "editor" on the test thread, so every test
 * starts with that identity. One test switches to an anonymous principal, which turns a link to a
 * missing article into plain text. Expected strings are compared exactly, so spacing, such as the
 * extra space after a bold span, is part of each expectation.
 */
using System.IO;
using EPiServer;
using EPiServer.Core;
using EPiServer.Research.Wiki;
using Xunit;

namespace WikiTests
{
    [Collection("wiki")]
    public class ParserTests
    {
        private readonly PageReference article;
        private readonly PageReference other;

        /// <summary>
        /// xUnit builds a new instance for every test, so the editor sign-in is restored before
        /// each test, even after one signs out. Taking the fixture makes xUnit build the shared
        /// WikiFixture first, which loads the content that Page walks.
        /// </summary>
        public ParserTests(WikiFixture fixture)
        {
            article = WikiFixture.Page("/wiki/getting-started/").PageLink;
            other = WikiFixture.Page("/wiki/editing-pages/").PageLink;
            WikiFixture.SignIn("editor");
        }

        /// <summary>
        /// The second argument is the page being rendered, and the image and file tests show that
        /// it decides which page folder relative file names resolve against.
        /// </summary>
        private static string Parse(string text, PageReference pr)
        {
            return WikiManager.Instance.Parser.Parse(text, pr);
        }

        [Fact]
        public void InternalLinksResolveOrOfferANewArticle()
        {
            // The display name and the URL segment both resolve to the same article. Text after a
            // bar replaces the article name as the link text.
            Assert.Equal("<A HREF=\"/wiki/editing-pages/\" >Editing pages</A>", Parse("[[Editing pages]]", article));
            Assert.Equal("<A HREF=\"/wiki/editing-pages/\" >how to edit</A>", Parse("[[editing-pages|how to edit]]", article));
            // An unknown title links to the new-article page, with spaces form-encoded as plus
            // signs and the ArticleNew class, while the constructor's editor is signed in.
            Assert.Equal("<A HREF=\"/wiki/newarticle/Missing+article\" class=\"ArticleNew\">Missing article</A>", Parse("[[Missing article]]", article));
        }

        [Fact]
        public void MissingArticleIsPlainTextWithoutCreateAccess()
        {
            // A null user becomes an identity with an empty name in SignIn, and GenericIdentity
            // treats that as not authenticated.
            WikiFixture.SignIn(null);
            Assert.Equal("Missing article", Parse("[[Missing article]]", article));
        }

        [Fact]
        public void LocalAndExternalLinks()
        {
            // A leading hash makes an in-page anchor that keeps the text as typed, space included.
            // In an external link the first space separates the URL from its text, and an
            // ampersand in the URL is HTML-encoded in the attribute. Without text, the URL itself
            // is shown.
            Assert.Equal("<A HREF=\"#Next steps\">Next steps</A>", Parse("[[#Next steps]]", article));
            Assert.Equal("<A HREF=\"http://example.org/a?b=1&amp;c=2\">the site</A>", Parse("[[http://example.org/a?b=1&c=2 the site]]", article));
            Assert.Equal("<A HREF=\"http://example.org/\">http://example.org/</A>", Parse("[[http://example.org/]]", article));
        }

        [Fact]
        public void HeadingsNeedMatchingMarks()
        {
            // The heading level equals the count of equals signs on each side, so two give H2 and
            // five give H5. Bold inside a heading is parsed too. Unbalanced marks followed by
            // other text are left unchanged.
            Assert.Equal("<H2>Title</H2>", Parse("==Title==", article));
            Assert.Equal("<H5>Deep</H5>", Parse("=====Deep=====", article));
            Assert.Equal("<H3><span style=\"font-weight:bold\">Bold</span> </H3>", Parse("==='''Bold'''===", article));
            Assert.Equal("==Title= x", Parse("==Title= x", article));
        }

        [Fact]
        public void BoldAndItalic()
        {
            // Three quotes make bold and two make italic. An apostrophe inside italics stays
            // literal, and each span is followed by one extra space.
            Assert.Equal("a <span style=\"font-weight:bold\">b</span>  c", Parse("a '''b''' c", article));
            Assert.Equal("<span style=\"font-style:italic\">it's</span> ", Parse("''it's''", article));
        }

        [Fact]
        public void ImagesAndFilesNeedThePageFolder()
        {
            // The other article's folder is fetched with GetPageDirectory(true), and its virtual
            // path prefixes every image and file link below.
            PageData withFolder = DataFactory.Instance.GetPage(other);
            string folder = withFolder.GetPageDirectory(true).VirtualPath;
            // Options after the image name give alignment and alt text: "left" becomes a float
            // style with 4px padding. Without options, style and alt are empty. A file link shows
            // its text or, if it has none, the file name.
            Assert.Equal("<img src=\"" + folder + "pic.png\"/ style=\"float:left; padding: 4px 4px 4px 4px; \" alt=\"A picture\"/>", Parse("[[image:pic.png|left|A picture]]", other));
            Assert.Equal("<img src=\"" + folder + "pic.png\"/ style=\"\" alt=\"\"/>", Parse("[[image:pic.png]]", other));
            Assert.Equal("<a href=\"" + folder + "my-doc.pdf\">The document</a>", Parse("[[file:my-doc.pdf|The document]]", other));
            Assert.Equal("<a href=\"" + folder + "my-doc.pdf\">my-doc.pdf</a>", Parse("[[file:my-doc.pdf]]", other));

            // This article has no folder, so image and file markup collapses to the bare file name
            // and the link text is dropped.
            Assert.Null(DataFactory.Instance.GetPage(article).GetPageDirectory(false));
            Assert.Equal("pic.png", Parse("[[image:pic.png|left]]", article));
            Assert.Equal("my-doc.pdf", Parse("[[file:my-doc.pdf|The document]]", article));
        }
    }
}
