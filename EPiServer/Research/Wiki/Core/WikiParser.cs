/*
 * Turns wiki markup inside text into HTML. Parse runs the WikiSyntax regex over the text and walks
 * the matches from last to first. For each match it builds a replacement for one kind of token:
 * image, file, redirect, internal link, local anchor, external link, heading, or bold and italic
 * text. It then splices that replacement in at the match's recorded index. Images, files and
 * internal links resolve through WikiManager against the article given by the page reference.
 * Headings, styled text and internal link titles are parsed again recursively. A redirect token
 * ends the current request through Response.Redirect.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using EPiServer.PlugIn;
using System.Web.UI;

using EPiServer.Security;
using EPiServer;
using System.Web.SessionState;
using EPiServer.Web;
using EPiServer.Web.Hosting;
using EPiServer.Core;
using System.Web;
using EPiServer.Research.Wiki.Core;


namespace EPiServer.Research.Wiki.Core
{
    public class WikiParser
    {
        /// <summary>
        /// The syntax matcher is created once in the constructor and shared by every call,
        /// including the recursive ones.
        /// </summary>
        WikiSyntax ws;
        PageReference pr;

        /// <summary>
        /// Copies the string into a StringBuilder, parses it in place and returns the text. The
        /// recursive calls for nested markup use this overload.
        /// </summary>
        public string Parse(string s, PageReference pr)
        {
            StringBuilder txt = new StringBuilder(s);
            Parse(txt, pr);
            return txt.ToString();
        }

        public void Parse(StringBuilder txt, PageReference pr)
        {
            // The matches are taken once from the text as it is now, so each Index points into
            // this unmodified text.
            MatchCollection mc = ws.Matches(txt.ToString());

            // start at the end and parse backwards so the sting indexes we recorded are maintained
            for (int i = mc.Count - 1; i >= 0; i--)
            {
                System.Text.RegularExpressions.Match m = mc[i];
                // rtrn stays null when no branch produces output, for example a style marker of
                // one character. A null rtrn leaves the token's text unchanged.
                string rtrn = null;
                // The title is HTML-encoded here, so later branches insert it as it is. Internal
                // links parse this encoded title again for nested markup.
                string title = HttpUtility.HtmlEncode(m.Groups["title"].Value);

                // image
                if (!string.IsNullOrEmpty(m.Groups["image"].Value))
                {
                    PageData pd = WikiManager.Instance.GetWikiArticle(pr);
                    // Images are looked up in the article's page directory. When no directory
                    // comes back, the image name is written as encoded plain text instead.
                    UnifiedDirectory ud = pd.GetPageDirectory(false);

                    if (ud != null)
                    {
                        string wwww = "";
                        if (!string.IsNullOrEmpty(m.Groups["imageloc"].Value))
                        {
                            // imageloc becomes a CSS float. For example, "right" gives
                            // "float:right; padding: 4px 4px 4px 4px; ". "center" instead gives a
                            // centred block with the same padding.
                            wwww = "float:" + HttpUtility.HtmlAttributeEncode(m.Groups["imageloc"].Value);
                            if (m.Groups["imageloc"].Value == "center")
                            {
                                wwww = "display: block; margin: 0 auto";
                            }
                            wwww += "; padding: 4px 4px 4px 4px; ";
                        }
                        string alt = "";
                        if (!string.IsNullOrEmpty(m.Groups["imagealt"].Value))
                            alt = HttpUtility.HtmlAttributeEncode(m.Groups["imagealt"].Value);

                        // The src is the directory's virtual path joined with the image name, and
                        // the whole value is attribute-encoded.
                        rtrn = string.Format("<img src=\"{0}\"/ style=\"{1}\" alt=\"{2}\"/>",
                                HttpUtility.HtmlAttributeEncode(ud.VirtualPath + m.Groups["image"].Value),
                                wwww, alt);
                    }
                    else
                        rtrn = HttpUtility.HtmlEncode(m.Groups["image"].Value);
                }


                // file
                else if (!string.IsNullOrEmpty(m.Groups["file"].Value))
                {
                    PageData pd = WikiManager.Instance.GetWikiArticle(pr);
                    UnifiedDirectory ud = pd.GetPageDirectory(false);

                    if (ud != null)
                    {
                        // The link text is the file name unless a filealt value is given.
                        string linktext = m.Groups["file"].Value;
                        if (!string.IsNullOrEmpty(m.Groups["filealt"].Value))
                            linktext = m.Groups["filealt"].Value;
                        rtrn = string.Format("<a href=\"{0}\">{1}</a>",
                                HttpUtility.HtmlAttributeEncode(ud.VirtualPath + m.Groups["file"].Value),
                                HttpUtility.HtmlEncode(linktext));
                    }
                    else
                        rtrn = HttpUtility.HtmlEncode(m.Groups["file"].Value);
                }

                // redirect
                else if (!string.IsNullOrEmpty(m.Groups["redirect"].Value))
                {
                    // The target name is lowercased before lookup. When the article is found,
                    // Redirect with true stops this request; otherwise the token is removed from
                    // the text.
                    PageReference target = WikiManager.Instance.FindWikiArticle(pr, m.Groups["redirect"].Value.ToLower());
                    if (target != PageReference.EmptyReference)
                    {
                        HttpContext.Current.Response.Redirect(EPiServer.DataFactory.Instance.GetPage(target).LinkURL, true);
                    }
                    else
                    {
                        rtrn = string.Empty;
                    }
                }


                // internal link
                else if (!string.IsNullOrEmpty(m.Groups["internal"].Value))
                {
                    // The name is encoded for display but decoded again for the lookup and for the
                    // new-article URL, so lookups use the raw name.
                    string href = HttpUtility.HtmlEncode(m.Groups["internal"].Value);
                    if (string.IsNullOrEmpty(title))
                        title = href;
                    else
                        title = Parse(title, pr);

                    PageReference pref = WikiManager.Instance.FindWikiArticle(pr, HttpUtility.HtmlDecode(href).ToLower()); // Find this article
                    string cls = "";
                    if (pref == PageReference.EmptyReference) // did not find article
                    {
                        // create a link to a new article
                        href = WikiManager.Instance.CreateNewArticleUrl(pr, HttpUtility.HtmlDecode(href));
                        // This class marks links that point to articles that do not exist yet.
                        cls = "class=\"ArticleNew\"";
                    }
                    else
                        // create a link to an existing article                  
                        href = WikiManager.GetFriendlyURL(pref, EPiServer.DataFactory.Instance.GetPage(pref).LinkURL);

                    // The anchor is built from the resolved href, the optional class and the
                    // title, which was already encoded or parsed.
                    rtrn = "<A HREF=\"" + href + "\" " + cls + ">" + title + "</A>";

                    // if its an internal wiki redlink, convert it to plain text if user does not have create access
                    if (pref == PageReference.EmptyReference && !WikiManager.Instance.GetWikiRoot(pr).QueryDistinctAccess(AccessLevel.Create))
                    {
                        rtrn = title;
                    }
                }

                // local link
                else if (!string.IsNullOrEmpty(m.Groups["local"].Value))
                {
                    // A local token becomes a same-page "#name" anchor.
                    rtrn = "<A HREF=\"#" + HttpUtility.HtmlAttributeEncode(m.Groups["local"].Value) + "\">" + HttpUtility.HtmlEncode(m.Groups["local"].Value) + "</A>";
                }

                // external link
                else if (!string.IsNullOrEmpty(m.Groups["external"].Value))
                {
                    // When no title is given, the link text is the encoded URL itself.
                    string href = m.Groups["external"].Value;
                    if (string.IsNullOrEmpty(title))
                        title = HttpUtility.HtmlEncode(href);
                    rtrn = "<A HREF=\"" + HttpUtility.HtmlAttributeEncode(href) + "\">" + title + "</A>";
                }

                // heading
                else if (!string.IsNullOrEmpty(m.Groups["headcnt"].Value))
                {
                    // The heading level is the number of marker characters, so three characters
                    // give an H3 element. The inner text is parsed recursively.
                    int level = m.Groups["headcnt"].Value.Length;
                    rtrn = "<H" + level + ">" + Parse(m.Groups["txt"].Value, pr) + "</H" + level + ">";
                }

                // bold / italic / ignore 4th and more
                else if (!string.IsNullOrEmpty(m.Groups["stylecnt"].Value))
                {
                    // Three marker characters give bold and two give italic. Any other count
                    // leaves rtrn null, so the token stays as written. A trailing space is
                    // appended after the span.
                    int level = m.Groups["stylecnt"].Value.Length;
                    string style = "";
                    if (level == 3)
                        style = "font-weight:bold";
                    if (level == 2)
                        style = "font-style:italic";
                    if (style != "")
                    {
                        rtrn = "<span style=\"" + style + "\">" + Parse(m.Groups["txt"].Value, pr) + "</span> ";
                    }
                }

                // replace the token with the translated html code using the start and index values we recorded earlier of the token
                if (rtrn != null)
                {
                    // The replacement is limited to this match's span, so identical text elsewhere
                    // is not touched. The later spans were already replaced, which keeps this
                    // Index valid.
                    txt = txt.Replace(m.Value, rtrn, m.Index, m.Length);
                }
            }
        }

        public WikiParser()
        {
            ws = new WikiSyntax();
        }
    }
}
