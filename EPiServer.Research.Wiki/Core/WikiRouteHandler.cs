using System.Web.Routing;
using EPiServer.Core;
using System.Web.UI;
using EPiServer;
using System.Web.Compilation;
using System.Web;
using EPiServer.Configuration;
using EPiServer.Web.Routing;
using EPiServer.Security;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Core.Html;
using System.Web.UI.HtmlControls;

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

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // Undefined means no check. A user without the required level gets a 404 rather than
            // an access-denied response.
            if (ReqAccess != AccessLevel.Undefined)
            {
                PageData pd = DataFactory.Instance.GetPage(WikiRoot);
                if (!pd.QueryDistinctAccess(ReqAccess))
                    throw new HttpException(404, "Page Not Found");
            }
            

            // Route values are copied into HttpContext.Items so the page can read them by key. A
            // key that is already present is overwritten.
            foreach (var pair in requestContext.RouteData.Values)
            {
                requestContext.HttpContext.Items[pair.Key] = pair.Value;
            }

            // Just load the file via PageBase since the page isn't based on a PageData object
            // which EPiServer requires for most pages.
            var page = BuildManager.CreateInstanceFromVirtualPath(VirtualPath, typeof(PageBase)) as PageBase;

            // Setting the CurrentPageLink necessary for masterpage to show correct page properties in template
            page.CurrentPageLink = WikiRoot;

            return page;
        }
    }
}
