/*
 * Registers the site's URL routes in the global route table once, when the application starts.
 */
using System;
using System.Web;
using System.Web.Routing;

namespace ZonosApp
{
    public class Global : HttpApplication
    {
        void Application_Start(object sender, EventArgs e)
        {
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
