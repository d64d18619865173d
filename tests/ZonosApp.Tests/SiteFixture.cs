using System.Diagnostics;
using System.Xml.Linq;
using Xunit;

namespace ZonosApp.Tests
{
    /// <summary>
    /// Starts the site with the README's start command for the tests, and stops it after them.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        /// <summary>
        /// The repository root is five levels up from the test output folder. For example,
        /// tests/ZonosApp.Tests/bin/Debug/&lt;tfm&gt;/ goes up to the folder that holds start.sh
        /// and src.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        public static readonly string SiteFolder = Path.Combine(Root, "src/ZonosApp");
        private Process start;

        public SiteFixture()
        {
            Start();
        }

        /// <summary>
        /// Runs start.sh and waits until the site answers.
        /// </summary>
        public void Start()
        {
            start = Process.Start(Path.Combine(Root, "start.sh"));
            using var client = new HttpClient();
            // 180 tries one second apart gives about three minutes. Connection errors while the
            // site is still starting are swallowed.
            for (var tries = 0; tries < 180; tries++)
            {
                try
                {
                    if (client.PostAsync("http://127.0.0.1:8080/", null).Result.IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
            throw new TimeoutException("The site did not answer within three minutes of start.sh");
        }

        /// <summary>
        /// The value of an appSetting in the site's Web.config.
        /// </summary>
        public static string Setting(string key)
        {
            // First throws when the key is missing. Web.config is read again on every call.
            return XDocument.Load(Path.Combine(SiteFolder, "Web.config")).Descendants("add").First(add => (string)add.Attribute("key") == key).Attribute("value").Value;
        }

        public void Dispose()
        {
            // Kill(true) stops the whole process tree, so everything start.sh launched goes down
            // with it.
            start.Kill(true);
            start.WaitForExit();
        }
    }

    /// <summary>
    /// Test classes in the "site" collection share one fixture, so the site starts only once and
    /// those classes never run in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
