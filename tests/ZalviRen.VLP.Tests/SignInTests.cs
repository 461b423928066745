/*
 * Checks sign-in, sign-up, the side menu, My Account, version notices, permissions and sync by
 * starting the app through AppSession and asserting on screen text, often against Localization
 * strings. A test can reuse a home directory from an earlier session to check what survives a
 * restart, or write backend-state.json before starting to seed the backend. DataWith starts the
 * app against a copy of backend-data.json with one key replaced, passed in through the
 * ZALVIREN_BACKEND_DATA environment variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Tests
{
    /// <summary>
    /// Signing in and out, the side menu, My Account, the version check, permissions and the sync
    /// of the user's data, through the running app and the sign-in and backend stand-ins.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void SignInReachesTheMainScreenAndIsKeptAcrossARestart()
        {
            string home;
            using (var app = AppSession.Start())
            {
                home = app.Home;
                Assert.Contains(AppSession.MainScreen, app.SignIn("alice"));
            }

            // Same home and no SignIn call: reaching the main screen after the wait shows the
            // signed-in state was stored on disk.
            using var again = AppSession.Start(home);
            Assert.Contains(AppSession.MainScreen, again.Do("wait 1"));
        }

        [Fact]
        public void SignUpReachesTheMainScreen()
        {
            using var app = AppSession.Start();
            // Allow answers the location prompt that covers the landing page before its buttons
            // are used.
            app.Do("tap Allow");

            // Sign up runs the sign-up policy; set 1 fills the account name, and Sign in finishes
            // the flow.
            Assert.Contains("Policy: B2C_1_SignUp", app.Do("tap Sign up"));
            app.Do("set 1 bob");
            app.Do("tap Sign in");
            Assert.Contains(AppSession.MainScreen, app.Do("wait 1"));
        }

        [Fact]
        public void TheSideMenuOpensItsPagesAndSignOutReturnsToTheLanding()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");

            Assert.Contains("[My Account]", app.Do("menu"));
            app.Do("tap Profiles");
            // The short waits let each page load before its title is checked.
            Assert.Contains("== " + Localization.ProfileListSubtitle + " ==", app.Do("wait 0.5"));
            app.Do("menu");
            app.Do("tap About");
            Assert.Contains("== " + Localization.AboutTitle + " ==", app.Do("wait 0.5"));
            app.Do("menu");
            app.Do("tap Sensors");
            Assert.Contains(AppSession.MainScreen, app.Do("wait 0.5"));
            app.Do("menu");
            // Sign out returns to the landing page, recognised by its [Sign up] button.
            Assert.Contains("[Sign up]", app.Do("tap Sign out"));
        }

        [Fact]
        public void MyAccountShowsTheAccountAndEditProfileRunsItsPolicy()
        {
            using var app = AppSession.Start();
            app.SignIn("dana");
            app.Do("menu");
            app.Do("tap My Account");

            string account = app.Do("wait 0.5");
            // Each label must be followed on the next line by its value, in exactly this order,
            // for the account that is signed in.
            Assert.Contains("Surname\nDraper\nGiven name\nDana\nDisplay name\nDana Draper\nEmail\ndana@example.com\n", account);
            Assert.Contains("Policy: B2C_1_Profile", app.Do("tap Edit profile"));
            app.Do("set 1 dana");
            // Completing the profile policy returns to My Account instead of the main screen.
            Assert.Contains("== " + Localization.NavigationTargetMyAccount + " ==", app.Do("tap Sign in"));
            Assert.Contains("Policy: B2C_1_PwdReset", app.Do("tap Reset password"));
        }

        [Fact]
        public void ANewerApiVersionSignsOutToTheUpdateRequiredLanding()
        {
            // The raised apiVersion is seen right after the location prompt; its button leads to a
            // landing page that offers Support but no sign-in.
            using var app = AppSession.Start(AppSession.NewHome(), DataWith("apiVersion", 4));

            Assert.Contains(Localization.NewApiVersionDescription, app.Do("tap Allow"));
            string landing = app.Do("tap " + Localization.NewVersionButton);
            Assert.Contains("[Support]", landing);
            Assert.DoesNotContain("[Sign in]", landing);
        }

        [Fact]
        public void ANewerAppVersionOnlyGivesTheNotice()
        {
            // A higher appVersion shows only a notice; after it the landing page still offers
            // sign-in.
            using var app = AppSession.Start(AppSession.NewHome(), DataWith("appVersion", "99.0"));

            Assert.Contains(Localization.NewApplicationVersionDescription, app.Do("tap Allow"));
            Assert.Contains("[Sign in]", app.Do("tap " + Localization.NewVersionButton));
        }

        [Fact]
        public void OnlyAnAccountWithTheDemoActionSeesAllSensors()
        {
            // Two sessions run at once, each with its own new home, so their stores cannot mix.
            using var alice = AppSession.Start();
            using var dana = AppSession.Start();
            alice.SignIn("alice");
            dana.SignIn("dana");

            // The wait lets the user's details arrive, since the demo sensors are added only after
            // that.
            Assert.DoesNotContain(Localization.SensorNameBoxEndMount, alice.Do("wait 1"));
            Assert.Contains(Localization.SensorNameBoxEndMount, dana.Do("wait 1"));
        }

        [Fact]
        public void TheAccountsDataIsPulledAndAnotherAccountStartsWithAnEmptyStore()
        {
            string home = AppSession.NewHome();
            Directory.CreateDirectory(Path.Combine(home, ".zalviren"));
            // Alice has hidden the ceiling mount (sensor 8) on another phone.
            File.WriteAllText(Path.Combine(home, ".zalviren", "backend-state.json"),
                "{\"sessions\":{},\"tables\":{\"alice\":{\"SensorOrder\":{\"o1\":{\"id\":\"o1\",\"SensorId\":8,\"Order\":2,\"Visible\":false,\"updatedAt\":\"2026-01-01T00:00:00.000Z\",\"deleted\":false}}}}}");
            using var app = AppSession.Start(home);

            app.SignIn("alice");
            Assert.DoesNotContain(Localization.SensorNameCeilingMount, app.Do("wait 2"));
            app.Do("menu");
            app.Do("tap Sign out");
            // A second account in the same home starts with an empty store, so the hidden row of
            // the first account must not apply.
            app.SignIn("bob");
            Assert.Contains(Localization.SensorNameCeilingMount, app.Do("wait 2"));
        }

        [Fact]
        public void ARefusedTokenSignsInAgainAndTheSyncGoesOn()
        {
            string home;
            using (var app = AppSession.Start())
            {
                home = app.Home;
                app.SignIn("alice");
            }

            // A new signing key makes the stored token one the backend refuses (401).
            using var again = AppSession.Start(home, DataWith("tokenSigningKey", "a new key"));
            Assert.Contains(AppSession.MainScreen, again.Do("wait 2"));
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(home, ".zalviren", "settings.json")));
            // The cast needs the key to be present in settings.json; false shows the pull went
            // ahead after the new sign-in.
            Assert.False((bool)settings["AzurePullFailed_0"]);
        }

        [Fact]
        public void ACancelledSignInStaysOnTheLandingWithoutAnError()
        {
            using var app = AppSession.Start();
            app.Do("tap Allow");
            app.Do("tap Sign in");

            string landing = app.Do("tap Cancel");
            Assert.Contains("[Sign in]", landing);
            // Dialogs are drawn with a "-- " title line, so its absence shows the cancel raised no
            // error dialog.
            Assert.DoesNotContain("-- ", landing);
        }

        [Fact]
        public void ForgotPasswordRunsThePasswordResetPolicyAndSignsIn()
        {
            using var app = AppSession.Start();
            app.Do("tap Allow");
            app.Do("tap Sign in");

            // Forgot password switches the running flow to the password reset policy, and
            // finishing it signs in.
            Assert.Contains("Policy: B2C_1_PwdReset", app.Do("tap Forgot password"));
            app.Do("set 1 alice");
            app.Do("tap Sign in");
            Assert.Contains(AppSession.MainScreen, app.Do("wait 1"));
        }

        /// <summary>
        /// The backend data file with one value changed, for the sign-in and backend stand-ins.
        /// </summary>
        private static IDictionary<string, string> DataWith(string name, JToken value)
        {
            // Reads the backend-data.json next to the test binaries and adds or replaces the named
            // key.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "backend-data.json")));
            data[name] = value;
            // Writes the copy into its own new directory, apart from the app's home, and returns
            // it as an environment variable for the session.
            string path = Path.Combine(AppSession.NewHome(), "backend-data.json");
            File.WriteAllText(path, data.ToString());
            return new Dictionary<string, string> { ["ZALVIREN_BACKEND_DATA"] = path };
        }
    }
}
