/*
 * Serves routed requests with a page compiled from a configured virtual path, always bound to a
 * fixed wiki root page. GetHttpHandler first checks the current user's access on the root page. It
 * then copies the route values into the request's Items, creates the page and points it at the
 * root.
 */
using EPiServer.Core;
using EPiServer.Security;
using System.Web.Routing;
using System.Web.Compilation;
using EPiServer;
using System.Web;

namespace EPiServer.Research.Wiki.Core
{
    public class WikiRouteHandler : IRouteHandler
    {
        public PageReference WikiRoot { get; private set; }
        public string VirtualPath { get; set; }
        public AccessLevel ReqAccess { get; set; }

        public WikiRouteHandler(PageReference WikiRoot, string VirtualPath, AccessLevel ReqAccess)
        {
            this.WikiRoot = WikiRoot;
            this.VirtualPath = VirtualPath;
            this.ReqAccess = ReqAccess;
        }

        #region IRouteHandler Members

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // AccessLevel.Undefined skips the check; a user lacking the required level gets a 404,
            // the same answer as a missing page.
            if((ReqAccess != AccessLevel.Undefined) && !DataFactory.Instance.GetPage(WikiRoot).QueryDistinctAccess(ReqAccess))
                throw new HttpException(404, "Page Not Found");
            foreach (var item in requestContext.RouteData.Values)
            {
                // Route values become readable per request through HttpContext.Items under their
                // route keys.
                requestContext.HttpContext.Items[item.Key] = item.Value;
            }
            PageBase handler = BuildManager.CreateInstanceFromVirtualPath(VirtualPath, typeof(EPiServer.PageBase)) as PageBase;
            handler.CurrentPageLink = WikiRoot;
            return handler;
        }

        #endregion
    }
}
