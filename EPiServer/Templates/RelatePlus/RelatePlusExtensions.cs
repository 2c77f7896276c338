using System;
using System.Web;
using EPiServer.Common.Tags;
using EPiServer.Research.Wiki;

namespace EPiServer.Templates.RelatePlus
{
    /// <summary>
    /// Formatting helpers for texts and tags shown on the wiki's pages.
    /// </summary>
    public static class RelatePlusExtensions
    {
        /// <summary>
        /// Gets the text HTML-encoded, ready to write into a page.
        /// </summary>
        public static string FormatContentText(this string text)
        {
            return HttpUtility.HtmlEncode(text);
        }

        /// <summary>
        /// Gets the wiki search for the tag's name, in the wiki of the page being shown.
        /// </summary>
        public static Uri GetTagsUri(this Tag tag)
        {
            PageBase page = (PageBase)HttpContext.Current.Handler;
            return new Uri(WikiManager.Instance.CreateSearchUrl(page.CurrentPageLink, tag.Name), UriKind.Relative);
        }
    }
}
