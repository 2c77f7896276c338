/*
 * Hooks the wiki into site startup and rendering. Start, called once, initialises the wiki
 * manager, defers root-wiki setup to the first request, and subscribes to HTML rewriting and
 * child-page loading. When children of a wiki page are loaded for a request under the UI URL,
 * child pages of the article, section or discussion page types are hidden according to flags on
 * the page's wiki root. Each HTML rewrite pipe gets its own WikiRewrite instance for attribute
 * values and names.
 */
using System;
using EPiServer.PlugIn;
using EPiServer.Web;
using EPiServer.DataAbstraction;
using EPiServer.Core;
using EPiServer.Web.Routing;
using System.Web.Routing;
using EPiServer.Security;
using System.Web.Compilation;

using System.Web;
using EPiServer.Configuration;
using EPiServer.Data.Dynamic;
using System.Xml.Serialization;

namespace EPiServer.Research.Wiki.Core
{
    public class WikiInit : PlugInAttribute
    {
        public static void Start()
        {
            // Root wikis are set up on the first request rather than here, through InitRootWikis.
            EPiServer.Web.InitializationModule.FirstBeginRequest += new EventHandler(InitializationModule_FirstBeginRequest);
            WikiManager.Instance.Initialize();

            HtmlRewriteToExternal.HtmlRewriteInit += HtmlRewriteToExternal_HtmlRewriteInit;
            DataFactory.Instance.FinishedLoadingChildren += Instance_FinishedLoadingChildren;
        }

        static void InitializationModule_FirstBeginRequest(object sender, EventArgs e)
        {
            WikiManager.Instance.InitRootWikis();
        }

        static void Instance_FinishedLoadingChildren(object sender, ChildrenEventArgs e)
        {
            string path = Settings.Instance.UIUrl.ToString();
            // Children can load outside any request, for example in background work; then there is
            // no URL to check and nothing is filtered.
            if (HttpContext.Current == null)
                return;

            // Filtering applies only to requests whose URL starts with the UI URL, compared
            // case-insensitively; other requests see all children.
            if (HttpContext.Current.Request.Url.AbsoluteUri.ToLower().StartsWith(path.ToLower()))
            {
                if (DataFactory.Instance.GetPage(e.PageLink).PageTypeName.StartsWith("[Wiki]"))
                {
                    PageData Wiki = WikiManager.Instance.GetWikiRoot(e.PageLink);
                    // A page outside any wiki (in the wastebasket) has no settings to hide by.
                    if (Wiki == null)
                        return;

                    // A hide flag counts as set whenever the wiki root has any value for that
                    // property, whatever the value is.
                    bool hideArticles = Wiki["HideArticles"] != null;
                    bool hideSections = Wiki["HideSections"] != null;
                    bool hideComments = Wiki["HideComments"] != null;

                    if (hideArticles || hideSections || hideComments)
                    {
                        // Walking backwards means RemoveAt never shifts an item that has not been
                        // checked yet.
                        for (int i = e.Children.Count-1; i >=0 ; i--)
                        {
                            if ((e.Children[i].PageTypeName == "[Wiki] Article" && hideArticles) ||
                                (e.Children[i].PageTypeName == "[Wiki] Section" && hideSections) ||
                                (e.Children[i].PageTypeName == "[Wiki] Discussion" && hideComments)
                                )
                            {
                                e.Children.RemoveAt(i);
                            }
                        }
                    }
                }
            }
        }


        static void HtmlRewriteToExternal_HtmlRewriteInit(object sender, HtmlRewriteEventArgs e)
        {
            WikiRewrite wr = new WikiRewrite();
            // One WikiRewrite handles both value and name events for this pipe, so both events
            // share that instance's state.
            e.RewritePipe.HtmlRewriteValue += new EventHandler<HtmlRewriteValueEventArgs>(wr.HtmlRewriteValueEventHandler);
            e.RewritePipe.HtmlRewriteName += new EventHandler<HtmlRewriteNameEventArgs>(wr.HtmlRewriteNameEventHandler);


        }
    }
}
