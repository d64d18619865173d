using System;
using System.Web;
using System.Web.Routing;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.AspNet.FriendlyUrls.Resolvers;
using Microsoft.AspNet.FriendlyUrls;

namespace ZonosApp
{
    public partial class ViewSwitcher : System.Web.UI.UserControl
    {
        /// <summary>
        /// CurrentView and AlternateView are always opposites; SwitchUrl stays null when the switch
        /// route is missing.
        /// </summary>
        protected string CurrentView { get; private set; }
        protected string AlternateView { get; private set; }
        protected string SwitchUrl { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            var isMobileView = WebFormsFriendlyUrlResolver.IsMobileView(new HttpContextWrapper(Context));
            CurrentView = isMobileView ? "Mobile" : "Desktop";
            AlternateView = isMobileView ? "Desktop" : "Mobile";

            // Get the current route; if the dynamic route can't be located, then hide the control
            var route = RouteTable.Routes[WebFormsFriendlyUrlResolver.SwitchViewRouteName];
            if (route == null)
            {
                Visible = false;
                return;
            }

            // Update the view switch url and redirect back the current page
            var switchUrl = GetRouteUrl(WebFormsFriendlyUrlResolver.SwitchViewRouteName, new { newView = AlternateView, decorate = true });
            // The raw URL is encoded so its own query string stays inside the single ReturnUrl
            // value.
            switchUrl = switchUrl + "?ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl);
            SwitchUrl = switchUrl;
        }
    }
}
