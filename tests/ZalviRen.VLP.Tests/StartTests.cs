/*
 * Checks startup with the location prompt over the landing page, what Deny and Allow do now and at
 * the next start, and how recreate and quit treat a reorder left unsaved. Restarts reuse the first
 * session's home directory. RowOrder reduces a screen to its sensor rows so two screens can be
 * compared by order alone.
 */
using System.Linq;
using Xunit;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Tests
{
    /// <summary>The start from MainActivity, the location permission gate, the activity rebuild and closing.</summary>
    public class StartTests
    {
        [Fact]
        public void StartsToTheLandingPageUnderTheLocationPrompt()
        {
            using var app = AppSession.Start();

            // The landing page is already drawn under the prompt before any answer is given.
            Assert.Contains(Localization.LoginLandingInternetRequiredDescription, app.Screen);
            Assert.Contains("[Sign in]", app.Screen);
            Assert.Contains("[Sign up]", app.Screen);
            Assert.Contains("[Support]", app.Screen);
            Assert.Contains("access this device's location?\n[Allow] [Deny]", app.Screen);
        }

        [Fact]
        public void DeniedLocationShowsTheDialogWhoseOkEndsTheAppAndIsAskedAgain()
        {
            string home;
            using (var app = AppSession.Start())
            {
                home = app.Home;
                Assert.Contains("-- BLE Permission Denied --", app.Do("tap Deny"));
                // OK on the denial dialog closes the app; the new session in the same home shows
                // the prompt again, so a denial is not stored.
                Assert.Contains("== app closed ==", app.Do("tap Ok"));
                Assert.True(app.WaitForEnd());
            }
            using (var again = AppSession.Start(home))
                Assert.Contains("[Allow] [Deny]", again.Screen);
        }

        [Fact]
        public void AllowedLocationIsNotAskedAgain()
        {
            string home;
            using (var app = AppSession.Start())
            {
                home = app.Home;
                // Allow is stored in the home directory, so the restart opens directly on the
                // landing page.
                app.Do("tap Allow");
            }
            using (var again = AppSession.Start(home))
            {
                Assert.Contains("[Sign in]", again.Screen);
                Assert.DoesNotContain("[Allow]", again.Screen);
            }
        }

        [Fact]
        public void RecreateKeepsThePageAndAHalfDoneReorder()
        {
            using var app = AppSession.Start();
            app.SignIn("dana");
            app.Do("wait 1");
            app.Do("tap Edit");
            string moved = app.Do("tap ic_up");

            // Recreate must give back the exact screen, including the unsaved move still in edit
            // mode.
            Assert.Equal(moved, app.Do("recreate"));
        }

        [Fact]
        public void QuitDropsAHalfDoneReorder()
        {
            string home, original;
            using (var app = AppSession.Start())
            {
                home = app.Home;
                app.SignIn("dana");
                // The user's details arrive after the main screen and add the demo sensors.
                original = app.Do("wait 1");
                app.Do("tap Edit");
                // Confirms the tap really changed the order, so the equality after restart would
                // catch a move that was kept by mistake.
                Assert.NotEqual(RowOrder(original), RowOrder(app.Do("tap ic_up")));
                app.Do("quit");
            }
            using (var again = AppSession.Start(home))
            {
                Assert.Equal(RowOrder(original), RowOrder(again.WaitForMainScreen()));
            }
        }

        /// <summary>The sensor rows in order, by the sensor's name and series.</summary>
        private static string RowOrder(string screen)
        {
            // Sensor rows start with "- "; each row is cut from its last '[' and only its first
            // two " | " fields are kept, so "- x [Name | Series | more" becomes "[Name | Series".
            return string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("- "))
                .Select(l => string.Join(" | ", l.Substring(l.LastIndexOf('[')).Split(" | ").Take(2))));
        }

        [Fact]
        public void QuitEndsTheApp()
        {
            using var app = AppSession.Start();

            // Quit shows the closed marker, and the process then ends.
            Assert.Contains("== app closed ==", app.Do("quit"));
            Assert.True(app.WaitForEnd());
        }
    }
}
