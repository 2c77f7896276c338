/*
 * Sets up the wiki at startup. Start subscribes a handler that creates the root wikis on the first
 * request, initializes WikiManager and hooks into two pipelines. The first is outgoing HTML link
 * rewriting, which gets wiki-specific name and value handlers. The second is DataFactory child
 * loading, where article, section and discussion pages are hidden from listings shown under the
 * configured UI URL, according to flags on the owning wiki root.
 */
using System;
using EPiServer.PlugIn;
using EPiServer;
using EPiServer.Core;
using EPiServer.Configuration;
using System.Web;
using EPiServer.Templates.RelatePlus.Templates.PageEntity;
using EPiServer.Web;

namespace EPiServer.Research.Wiki.Core
{
    public class WikiInit : PlugInAttribute
    {
        
        public static void Start()
        {
            // Root wiki creation is deferred to the first request instead of running inside Start.
            InitializationModule.FirstBeginRequest += new EventHandler(InitializationModule_FirstBeginRequest);
            WikiManager.Instance.Initialize();
            HtmlRewriteToExternal.HtmlRewriteInit += new EventHandler<HtmlRewriteEventArgs>(HtmlRewriteToExternal_HtmlRewriteInit);
            DataFactory.Instance.FinishedLoadingChildren += new ChildrenEventHandler(Instance_FinishedLoadingChildren);
        }

        static void InitializationModule_FirstBeginRequest(object sender, EventArgs e)
        {
            WikiManager.Instance.InitRootWikis();
        }

        static void Instance_FinishedLoadingChildren(object sender, ChildrenEventArgs e)
        {
            // Filters a child list in place, but only inside a web request whose absolute URL
            // starts with the UI URL. The comparison ignores case. The parent page's type name
            // must also start with "[Wiki]".
            String uiUrl = Configuration.Settings.Instance.UIUrl.ToString();
            // Loads outside a request have no context and leave the list unchanged.
            if (HttpContext.Current == null)
                return;
            if (HttpContext.Current.Request.Url.AbsoluteUri.ToLower().StartsWith(uiUrl.ToLower()))
            {
                if (DataFactory.Instance.GetPage(e.PageLink).PageTypeName.StartsWith("[Wiki]"))
                {
                    PageData wikiRoot = WikiManager.Instance.GetWikiRoot(e.PageLink);

                    // A flag counts as set whenever the property has any non-null value on the
                    // wiki root.
                    bool bHideArt = null != wikiRoot["HideArticles"];
                    bool bHideSec = null != wikiRoot["HideSections"];
                    bool bHideDis = null != wikiRoot["HideComments"];
                    
                    if (bHideArt || bHideSec || bHideDis)
                    {
                        // Walks backwards so that RemoveAt does not shift the items still to be
                        // checked.
                        for (int i = e.Children.Count - 1; i >= 0; i--)
                        {
                            if ((e.Children[i].PageTypeName == "[Wiki] Article" && bHideArt) ||
                               (e.Children[i].PageTypeName == "[Wiki] Section" && bHideSec) ||
                               (e.Children[i].PageTypeName == "[Wiki] Discussion" && bHideDis))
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
            // Each rewrite pipe gets its own WikiRewrite instance, which handles both attribute
            // values and names.
            WikiRewrite rw = new WikiRewrite();
            e.RewritePipe.HtmlRewriteValue += rw.HtmlRewriteValueEventHandler;
            e.RewritePipe.HtmlRewriteName += rw.HtmlRewriteNameEventHandler;
        }
    }
}
