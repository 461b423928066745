/*
 * Drives the host app through AppSession to check the About and Help screens and the pages they
 * open. Each test starts a fresh install. About is reached by allowing the permission prompt and
 * tapping Support, while Help needs a signed-in account. The expected version and the help file
 * are both looked up in the test output folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ZalviRen.VLP.Tests
{
    /// <summary>About, Help and the web pages.</summary>
    public class AboutHelpTests
    {
        private static AppSession OpenAbout()
        {
            var app = AppSession.Start();
            app.Do("tap Allow");
            app.Do("tap Support");
            return app;
        }

        [Fact]
        public void AboutShowsTheVersionAndContactSupportOpensTheDialer()
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // versionName is an attribute in the Android XML namespace, so it is looked up with
            // that namespace; without it, Attribute gives null and reading Value throws.
            string version = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"))
                .Root.Attribute(android + "versionName").Value;
            using var app = OpenAbout();

            Assert.Contains("== About ==", app.Screen);
            Assert.Contains("Version\n" + version + "\n", app.Screen);
            Assert.Contains("== opened tel:" + Constants.SUPPORT_PHONE_NUMBER + " ==", app.Do("tap Contact support"));
        }

        [Fact]
        public void PrivacyPolicyOpensTheWebPageWithItsTitleAndAddress()
        {
            using var app = OpenAbout();

            Assert.Contains("== Privacy policy ==\nweb: " + Constants.WEB_URL_PRIVACY_POLICY + "\n", app.Do("tap Privacy policy"));
            Assert.Contains("== About ==", app.Do("back"));
        }

        [Fact]
        public void HelpOnAPageWithAHelpFileShowsTheHelpAssetShippedWithTheHead()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");

            string screen = app.Do("tap Help");
            // Single fails the test if the screen has no "web: " line or more than one; the
            // address is what follows that prefix.
            string address = screen.Split('\n').Single(line => line.StartsWith("web: ")).Substring("web: ".Length);

            Assert.Contains("== Help ==", screen);
            Assert.EndsWith("/Assets/Help/vlp_legacy.html", address);
            Assert.True(File.Exists(new Uri(address).LocalPath));
        }
    }
}
