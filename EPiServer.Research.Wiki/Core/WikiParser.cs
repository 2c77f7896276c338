/*
 * Turns wiki markup inside a text buffer into HTML. WikiSyntax finds the markup, and each match is
 * rewritten according to which named group it filled, checked in this order: image, file,
 * redirect, internal link, local anchor, external link, headline, bold or italic. Attachment links
 * resolve against the directory of the wiki article that owns the given page, and internal links
 * are looked up through WikiManager. Titles, headline text and styled text are parsed again
 * recursively, so markup can nest. A redirect match ends the current response instead of producing
 * text.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;

using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Security;
using EPiServer.Web.WebControls;
using EPiServer.Personalization;

namespace EPiServer.Research.Wiki.Core
{
	public class WikiParser
	{
		WikiSyntax ws;
		PageReference pr;

		/// <summary>
		/// Copies the string into a builder, rewrites it in place and returns the result; the
		/// recursive calls for titles, headlines and styled text use this overload.
		/// </summary>
		public string Parse(string s, PageReference pr)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder(s);
			Parse(builder, pr);
			return builder.ToString();
		}

		public void Parse(System.Text.StringBuilder txt, PageReference pr)
		{
			MatchCollection matches = ws.Matches(txt.ToString());
			// Walks the matches from last to first, so replacing one match never shifts the Index
			// of the matches still to be handled, which all lie before it.
			for (int i = matches.Count - 1; i >= 0; i--)
			{
				Match m = matches[i];

				string sRep = null;
				// The title is HTML-encoded once here; internal links parse it further, while
				// external links use it as it is.
				string name = HttpUtility.HtmlEncode(m.Groups["title"].Value);

				if (!string.IsNullOrEmpty(m.Groups["image"].Value))
				{
					// image link
					PageData article = WikiManager.Instance.GetWikiArticle(pr);
					EPiServer.Web.Hosting.UnifiedDirectory ud = article.GetPageDirectory(false);
					// Without a page directory the image markup falls back to its HTML-encoded
					// file name.
					if (ud != null)
					{
						string css = "";
						// Example: imageloc "left" gives "float:left; padding: 4px 4px 4px 4px; ",
						// while "center" drops the float and gives "display: block; margin: 0
						// auto; padding: 4px 4px 4px 4px; ". With no imageloc the style stays
						// empty.
						if (!string.IsNullOrEmpty(m.Groups["imageloc"].Value))
						{
							css = "float:" + m.Groups["imageloc"].Value;
							if (m.Groups["imageloc"].Value == "center")
							{
								css = "display: block; margin: 0 auto";
							}
							css += "; padding: 4px 4px 4px 4px; ";
						}
						string txtAlt = "";

						if (! string.IsNullOrEmpty( m.Groups["imagealt"].Value ) )
							txtAlt = m.Groups["imagealt"].Value;

						sRep = string.Format("<img src=\"{0}\"/ style=\"{1}\" alt=\"{2}\"/>", HttpUtility.HtmlAttributeEncode(ud.VirtualPath + m.Groups["image"].Value), HttpUtility.HtmlAttributeEncode(css), HttpUtility.HtmlAttributeEncode(txtAlt));
					}
					else
						sRep = HttpUtility.HtmlEncode(m.Groups["image"].Value);
				}
				else if (!string.IsNullOrEmpty(m.Groups["file"].Value))
				{ // file link...
					PageData article = WikiManager.Instance.GetWikiArticle(pr);
					EPiServer.Web.Hosting.UnifiedDirectory ud = article.GetPageDirectory(false);
					if (ud != null)
					{
						// The link text defaults to the file name and is replaced by filealt when
						// that group is set.
						string txtAlt = m.Groups["file"].Value;
						if (!string.IsNullOrEmpty(m.Groups["filealt"].Value))
							txtAlt = m.Groups["filealt"].Value;

						sRep = string.Format("<a href=\"{0}\">{1}</a>", HttpUtility.HtmlAttributeEncode(ud.VirtualPath + m.Groups["file"].Value), HttpUtility.HtmlEncode(txtAlt));
					}
					else
						sRep = HttpUtility.HtmlEncode(m.Groups["file"].Value);
				}
				else if (!string.IsNullOrEmpty(m.Groups["redirect"].Value))
				{
					// Article names are matched in lower case. A found article redirects with
					// endResponse true, which ends the request; an unknown target removes the
					// markup by replacing it with an empty string.
					PageReference prLink = WikiManager.Instance.FindWikiArticle(pr, m.Groups["redirect"].Value.ToLower());
					if (prLink != PageReference.EmptyReference)
					{
						HttpContext.Current.Response.Redirect(DataFactory.Instance.GetPage(prLink).LinkURL, true);
					}
					else
						sRep = string.Empty;
				}
				else if (!string.IsNullOrEmpty(m.Groups["internal"].Value))
				{
					//text = name = contains title, what we want to show initially
					//internal = contains the actual url to test against

					string internaltext = HttpUtility.HtmlEncode(m.Groups["internal"].Value);
					// With no title the encoded link target is shown; otherwise the title is
					// parsed recursively, so it may hold further markup.
					if (string.IsNullOrEmpty(name))
						name = internaltext;
					else
						name = Parse(name, pr);

					// The target is decoded again before the lookup, so the search uses the raw
					// lower-cased name rather than its HTML-encoded form.
					PageReference prLink = WikiManager.Instance.FindWikiArticle(pr, HttpUtility.HtmlDecode(internaltext).ToLower());
					string classTxt = "";

					// A missing article still gets a link, pointing to the create-article URL for
					// that name and marked with the ArticleNew class.
					if (prLink == PageReference.EmptyReference )
					{
						// hmm, no link, we want to link anyway, but with a certain css style
						internaltext = WikiManager.Instance.CreateNewArticleUrl(pr, HttpUtility.HtmlDecode(internaltext));
						classTxt = "class=\"ArticleNew\"";
					}
					else
						internaltext = WikiManager.GetFriendlyURL(prLink, DataFactory.Instance.GetPage(prLink).LinkURL);

					sRep = "<A HREF=\"" + internaltext + "\" " + classTxt + ">" + name + "</A>";

					//a missing article is shown as plain text to those who can't create it
					if (prLink == PageReference.EmptyReference && !WikiManager.Instance.GetWikiRoot(pr).QueryDistinctAccess(AccessLevel.Create))
						sRep = name;
				}
				else if (!string.IsNullOrEmpty(m.Groups["local"].Value))
				{
					sRep = "<A HREF=\"#" + HttpUtility.HtmlAttributeEncode(m.Groups["local"].Value) + "\">" + HttpUtility.HtmlEncode(m.Groups["local"].Value) + "</A>";
				}
				else if (!string.IsNullOrEmpty(m.Groups["external"].Value))
				{
					string link = m.Groups["external"].Value;
					if (string.IsNullOrEmpty(name))
						name = HttpUtility.HtmlEncode(link);

					sRep = "<A HREF=\"" + HttpUtility.HtmlAttributeEncode(link) + "\">" + name + "</A>";
				}
				else if (!string.IsNullOrEmpty(m.Groups["headcnt"].Value))
				{
					//we have a headline
					int cnt = m.Groups["headcnt"].Value.Length;
					// The number of marker characters sets the heading level; for example, a
					// headcnt of "==" produces H2. The inner text is parsed again.
					sRep = "<H" + cnt + ">" + Parse(m.Groups["txt"].Value, pr) + "</H" + cnt + ">";
				}
				else if (!string.IsNullOrEmpty(m.Groups["stylecnt"].Value))
				{
					//we have bold or italic text
					int cnt = m.Groups["stylecnt"].Value.Length;
					string styletag = "";
					// Three markers give bold and two give italic; any other count leaves sRep
					// null, so the markup stays in the text unchanged.
					if (cnt == 3)
						styletag = "font-weight:bold";
					if (cnt == 2)
						styletag = "font-style:italic";

					if (styletag != "")
						sRep = "<span style=\"" + styletag + "\">" + Parse(m.Groups["txt"].Value, pr) + "</span> ";
				}

				//replace the entire match with the wiki link we've created
				if( sRep != null ){
					// The replace is limited to the match's own span, so identical text elsewhere
					// in the buffer is left alone.
					txt = txt.Replace(m.Value, sRep, m.Index, m.Length);
				}
			}

			return ;
		}



		public WikiParser()
		{
			// Each parser owns its own WikiSyntax instance, which supplies the patterns Parse
			// matches against.
			ws = new WikiSyntax();
		}
	}
}
