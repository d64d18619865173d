// Stand-in for Microsoft.AspNet.FriendlyUrls, which NuGet does not serve here. Written from ZonosApp's
// callers (RouteConfig.cs, ViewSwitcher.ascx.cs) with only the members they use: each page served at its
// URL without ".aspx", the route that switches between the desktop and the mobile view, and in the mobile
// view a page's X.Master swapped for X.Mobile.Master where that file exists.
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;
using System.Web.UI;
using Microsoft.AspNet.FriendlyUrls.Resolvers;

namespace Microsoft.AspNet.FriendlyUrls
{
    /// <summary>
    /// Whether a page's .aspx URL is redirected to its friendly URL; Off serves both.
    /// </summary>
    public enum RedirectMode
    {
        Off
    }

    /// <summary>
    /// Settings for EnableFriendlyUrls.
    /// </summary>
    public class FriendlyUrlSettings
    {
        public RedirectMode AutoRedirectMode { get; set; }
    }

    public static class RouteCollectionExtensions
    {
        /// <summary>
        /// Adds the view switch route and serves each page at its URL without ".aspx".
        /// </summary>
        public static void EnableFriendlyUrls(this RouteCollection routes, FriendlyUrlSettings settings)
        {
            // The settings argument is ignored in this stub; the library reads AutoRedirectMode
            // from it.
            routes.Add(WebFormsFriendlyUrlResolver.SwitchViewRouteName, new Route("__FriendlyUrls_SwitchView/{newView}/{decorate}", new SwitchViewHandler()));
            routes.Add(new FriendlyUrlRoute());
        }
    }

    /// <summary>
    /// Matches "~/Name" where "~/Name.aspx" exists; other URLs are left to the rest of the pipeline.
    /// </summary>
    internal class FriendlyUrlRoute : RouteBase
    {
        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            var path = httpContext.Request.AppRelativeCurrentExecutionFilePath;
            var page = path + ".aspx";
            // Only an exact "~/Name" matches in this stub. The library also serves
            // "~/Name/more/segments" from Name.aspx and passes the rest on as URL segments.
            if (Path.HasExtension(path) || !HostingEnvironment.VirtualPathProvider.FileExists(page))
            {
                return null;
            }
            return new RouteData(this, new MobileMasterPageRouteHandler(page));
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }
    }

    /// <summary>
    /// Serves a page, in the mobile view with X.Mobile.Master in place of its X.Master where that file exists.
    /// </summary>
    internal class MobileMasterPageRouteHandler : PageRouteHandler
    {
        public MobileMasterPageRouteHandler(string virtualPath) : base(virtualPath)
        {
        }

        public override IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            var page = (Page)base.GetHttpHandler(requestContext);
            if (WebFormsFriendlyUrlResolver.IsMobileView(requestContext.HttpContext))
            {
                page.PreInit += (sender, e) =>
                {
                    var mobileMaster = Path.ChangeExtension(page.MasterPageFile, ".Mobile.Master");
                    if (mobileMaster != null && HostingEnvironment.VirtualPathProvider.FileExists(mobileMaster))
                    {
                        page.MasterPageFile = mobileMaster;
                    }
                };
            }
            return page;
        }
    }

    /// <summary>
    /// Remembers the view named in the route in a cookie and redirects to the ReturnUrl.
    /// </summary>
    internal class SwitchViewHandler : IRouteHandler, IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return this;
        }

        public void ProcessRequest(HttpContext context)
        {
            var newView = (string)context.Request.RequestContext.RouteData.Values["newView"];
            context.Response.Cookies.Add(new HttpCookie(WebFormsFriendlyUrlResolver.ViewCookieName, newView));
            context.Response.Redirect(context.Request.QueryString["ReturnUrl"] ?? "~/");
        }
    }
}

namespace Microsoft.AspNet.FriendlyUrls.Resolvers
{
    public class WebFormsFriendlyUrlResolver
    {
        public const string SwitchViewRouteName = "AspNet.FriendlyUrls.SwitchView";
        internal const string ViewCookieName = "AspNet.FriendlyUrls.View";

        /// <summary>
        /// The view the visitor chose with the switch, else whether the browser is a mobile device.
        /// </summary>
        public static bool IsMobileView(HttpContextBase httpContext)
        {
            var cookie = httpContext.Request.Cookies[ViewCookieName];
            return cookie != null ? cookie.Value == "Mobile" : httpContext.Request.Browser.IsMobileDevice;
        }
    }
}
