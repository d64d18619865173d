using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace ZonosApp.Tests
{
    [Collection("site")]
    public class PageTests
    {
        [Fact]
        public void FriendlyUrlsServeThePagesInSiteMaster()
        {
            using var client = new HttpClient();
            foreach (var page in new[] { "About", "Contact" })
            {
                var html = client.GetStringAsync("http://127.0.0.1:8080/" + page).Result;
                Assert.Contains("<title>" + page + "</title>", html);
                Assert.Contains("<h2>" + page + "</h2>", html);
                Assert.DoesNotContain("viewSwitcher", html);
            }
            // There is no Nope.aspx, so the friendly route does not match and the request ends in
            // a 404.
            Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("http://127.0.0.1:8080/Nope").Result.StatusCode);
        }

        [Fact]
        public void MobileBrowserGetsSiteMobileMasterAndTheSwitchReturnsToTheDesktopPage()
        {
            using var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
            // An iPhone user agent makes the browser count as a mobile device while no view cookie
            // has been set.
            client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/4.0 (iPhone; U; CPU like Mac OS X; en)");

            var mobile = client.GetStringAsync("About").Result;
            Assert.Contains("Mobile view", mobile);
            var link = Regex.Match(mobile, "<a href=\"([^\"]+)\">Switch to Desktop</a>");
            Assert.True(link.Success, mobile);

            // The switch route stores the chosen view in a cookie and redirects to ReturnUrl.
            // HttpClient follows the redirect and keeps the cookie, so /About is then served in
            // the desktop view despite the iPhone agent.
            var desktop = client.GetAsync(link.Groups[1].Value).Result;
            Assert.Equal("/About", desktop.RequestMessage.RequestUri.AbsolutePath);
            var html = desktop.Content.ReadAsStringAsync().Result;
            Assert.Contains("<h2>About</h2>", html);
            Assert.DoesNotContain("viewSwitcher", html);
        }
    }
}
