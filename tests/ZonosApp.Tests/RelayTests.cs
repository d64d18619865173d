/*
 * Checks how the site relays a form-encoded POST to the endpoint named by zonosurl, and what it
 * answers when that call fails or the body is empty. Send posts a raw body to the site root and
 * returns the response, and Post returns only its text.
 */
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Xunit;

namespace ZonosApp.Tests
{
    [Collection("site")]
    public class RelayTests
    {
        private readonly SiteFixture site;

        public RelayTests(SiteFixture site)
        {
            this.site = site;
        }

        private static HttpResponseMessage Send(string body)
        {
            using var client = new HttpClient();
            var content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
            return client.PostAsync("http://127.0.0.1:8080/", content).Result;
        }

        private static string Post(string body)
        {
            return Send(body).Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void PostIsDecodedLoggedAndForwardedWithTheConfiguredHeaders()
        {
            // The ticks make the JSON differ on each run, so the log check cannot match an entry
            // left by an earlier run.
            var json = "{\"a\":" + DateTime.Now.Ticks + "}";

            // The body goes out URL-escaped, for example {"a":1} as %7B%22a%22%3A1%7D, and the
            // site must decode it before forwarding it.
            var answer = Post(Uri.EscapeDataString(json));

            Assert.Equal("{\"version\":\"" + SiteFixture.Setting("zonosversionvalue") + "\",\"received\":" + json + "}", answer);
            var logs = Directory.GetFiles(SiteFixture.SiteFolder, "*InfoLog_*", SearchOption.AllDirectories);
            Assert.Contains(logs, log => File.ReadAllText(log).Contains("Message: " + json));
            var zonosPort = new Uri(SiteFixture.Setting("zonosurl")).Port;
            // No connection to the zonosurl port may still be established after the answer.
            Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(), connection => connection.RemoteEndPoint.Port == zonosPort && connection.State == TcpState.Established);
        }

        [Fact]
        public void ErrorStatusFromZonosIsRelayed()
        {
            // "not json" reaches the endpoint unparsable, the endpoint answers 400, and the site
            // must pass that status on.
            Assert.Equal(HttpStatusCode.BadRequest, Send("not json").StatusCode);
        }

        [Fact]
        public void EmptyPostGetsTheCode400Answer()
        {
            Assert.Equal("{\"code\":400,\"message\":\"Unable to process JSON\"}", Post(""));
        }

        [Fact]
        public void FailedCallGetsTheErrorAnswer()
        {
            // Stopping the endpoint process makes the site's outgoing call fail.
            Process.Start("pkill", "-f ZonosHook.dll").WaitForExit();
            try
            {
                var answer = Send("%7B%7D");
                Assert.Equal(HttpStatusCode.BadGateway, answer.StatusCode);
                var error = System.Text.Json.JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement[0].GetProperty("Error").GetString();
                Assert.DoesNotContain(" at ", error);
            }
            finally
            {
                // Restarting through the fixture lets the later tests in the collection run
                // against a newly started site.
                site.Dispose();
                site.Start();
            }
        }
    }
}
