/*
 * A Regex subclass preset with a wiki markup pattern. Its constructor fills the base Regex's
 * protected fields (pattern, options, runner factory and group-name tables) rather than passing a
 * pattern to a base constructor. The pattern matches redirects, double-bracketed image, file,
 * local, internal and external links, headlines and bold or italic styles.
 */
namespace EPiServer.Research.Wiki
{
    using System;
    using System.Collections;
    using System.Text.RegularExpressions;
    using EPiServer.Research;

internal class WikiSyntaxFactory1 : RegexRunnerFactory
{
	/// <summary>
	/// The base Regex asks this factory for a runner whenever it matches.
	/// </summary>
	protected override RegexRunner CreateInstance() {return new WikiSyntaxRunner1();}
}
    /// <summary>
    /// Represents a syntax for Wikipgrapher
    /// </summary>
    public class WikiSyntax : Regex
    {
        public WikiSyntax()
        {
// The closing backreference needs the same count, so "==Intro==" matches with txt "Intro", but
// "==Intro===" does not.
this.pattern = 
@"(?:
\#REDIRECT\s\[{2}(?<redirect>[^\]]+)\]{2}
|
\[{2} (?:
image:\s*(?<image>[\w-]+.\w+)(?:\|(?<imageloc>left|center|right))?(?:\|(?<imagealt>[^\]]+))? #Image Link
|
file:\s*(?<file>[\w-\s]+.\w+)(?:\|(?<filealt>[^\]]+))? #File Link
|
\#(?<local>[\w\s]+) #Local link
|
(?<internal>[\w\s,\-\(\)\.\=\?\!\&\;\@\#_']+)(?:\|(?<title>[^\]]+))? #Internal link
|
(?<external>\w+://[\w\./\-%\+\?\=\&\#_]+)(?:\s(?<title>[^\]]+))? #External link
)\]{2}
|
(?<headcnt>={2,5})(?<txt>[^\=]+)\k<headcnt> #headline
|
(?<stylecnt>'{2,3})(?<txt>[^']+(?:'[^']+)*)\k<stylecnt> #style
)



";
this.roptions = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant;
this.factory = new WikiSyntaxFactory1();
this.capnames = new Hashtable();
// Each number must equal the name's index in capslist, for example "internal" is 8 in both.
this.capnames.Add("internal", 8);
this.capnames.Add("headcnt", 11);
this.capnames.Add("0", 0);
this.capnames.Add("local", 7);
this.capnames.Add("imageloc", 3);
this.capnames.Add("redirect", 1);
this.capnames.Add("imagealt", 4);
this.capnames.Add("title", 9);
this.capnames.Add("file", 5);
this.capnames.Add("image", 2);
this.capnames.Add("filealt", 6);
this.capnames.Add("external", 10);
this.capnames.Add("stylecnt", 13);
this.capnames.Add("txt", 12);
this.capslist = new String[] {
"0",
"redirect",
"image",
"imageloc",
"imagealt",
"file",
"filealt",
"local",
"internal",
"title",
"external",
"headcnt",
"txt",
"stylecnt"};
// Equals the group count, 0 through 13.
this.capsize = 14;
InitializeReferences();
        }
    }
}
