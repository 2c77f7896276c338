/*
 * Hooks for an HTML rewrite pipeline that apply the wiki parser to page text. The name handler
 * raises a flag on entering a textarea, link or noparse element, and the value handler clears it
 * at the matching end tag. Text nodes are parsed only while no flag is set, so editor contents,
 * existing links and noparse blocks keep their raw markup.
 */
using System;
using EPiServer.Core;
using EPiServer.Web;
using System.Xml;

namespace EPiServer.Research.Wiki
{
	public class WikiRewrite
	{
		public EventHandler<HtmlRewriteEventArgs> HtmlRewriteValueEventHandler;
		public EventHandler<HtmlRewriteEventArgs> HtmlRewriteNameEventHandler;

		bool inEditSection = false;
		bool inLink = false;
		bool inNoParse = false;

		private void RewritePipe_HtmlRewriteValue(object sender, HtmlRewriteEventArgs e)
		{
			if (inEditSection && e.NodeType == XmlNodeType.EndElement && e.Name.ToLower() == "textarea")
				inEditSection = false;
			if (inLink && e.NodeType == XmlNodeType.EndElement && e.Name.ToLower() == "a")
				inLink = false;
			if (inNoParse && e.NodeType == XmlNodeType.EndElement && e.Name.ToLower() == "noparse")
				inNoParse = false;

			if (e.NodeType == XmlNodeType.Text && !inEditSection && !inLink && !inNoParse)
			{
				// Text is parsed only when the rewritten URL resolves to a page, because links and
				// attachments are resolved relative to that page.
				PageReference pr = PermanentLinkUtility.GetPageReference(e.Context.InternalUrl);
				if (pr != PageReference.EmptyReference)
					WikiManager.Instance.Parser.Parse(e.ValueBuilder, pr);
			}
		}

		private void RewritePipe_HtmlRewriteName(object sender, HtmlRewriteEventArgs e)
		{
			// Inside a textarea no other element raises a flag.
			if (!inEditSection && e.NodeType == XmlNodeType.Element)
			{
				if (e.Name.ToLower() == "textarea")
					inEditSection = true;
				else if (e.Name.ToLower() == "a")
					inLink = true;
				else if (e.Name.ToLower() == "noparse")
					inNoParse = true;
			}
		}

		public WikiRewrite()
		{
			this.HtmlRewriteValueEventHandler = new EventHandler<HtmlRewriteEventArgs>(RewritePipe_HtmlRewriteValue);
			this.HtmlRewriteNameEventHandler = new EventHandler<HtmlRewriteEventArgs>(RewritePipe_HtmlRewriteName);
		}

	}
}
