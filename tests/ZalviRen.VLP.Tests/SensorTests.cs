/*
 * Drives the running app through AppSession with text commands ("menu", "tap …", "set n value",
 * "wait seconds", "back") and asserts on the rendered screen text, then calls SensorsData directly
 * for its reorder and visibility rules. SensorList opens the sensor list, Line and Lines read the
 * screen row by row, and AssertOrder checks that texts appear top to bottom. The persistence tests
 * hand one session's Home directory to a later AppSession.Start(home), so the later session sees
 * what the earlier one saved; copying only backend-state.json into a fresh home acts as a
 * different phone. The last two tests change the shared SensorsData.Instance in place and read
 * positions from its current list.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalviRen.VLP.Models;

namespace ZalviRen.VLP.Tests
{
    /// <summary>
    /// The sensor list, its order and hidden sensors, the sensor settings page and the
    /// communication type picker, driven through the app; then the ordering rules of SensorsData.
    /// </summary>
    public class SensorTests
    {
        /// <summary>
        /// Opens the side menu and taps Sensors, returning the same session so callers can chain
        /// .Screen or further commands.
        /// </summary>
        static AppSession SensorList(AppSession app)
        {
            app.Do("menu");
            app.Do("tap Sensors");
            return app;
        }

        /// <summary>
        /// Gives the index of the first row that contains the text, or -1 when none does; because
        /// the match is a substring, a short text can hit an earlier, longer row.
        /// </summary>
        static int Line(string screen, string text)
        {
            var lines = screen.Split('\n');
            return Array.FindIndex(lines, l => l.Contains(text));
        }

        /// <summary>
        /// Rows are trimmed here, so Assert.Contains on the array needs a whole-row match, unlike
        /// the substring checks made on the raw screen.
        /// </summary>
        static string[] Lines(string screen) => screen.Split('\n').Select(l => l.Trim()).ToArray();

        /// <summary>
        /// Checks neighbours pairwise: for A, B, C it asserts A before B and B before C; with a
        /// single text the loop never runs and nothing is checked.
        /// </summary>
        static void AssertOrder(string screen, params string[] texts)
        {
            for (int i = 1; i < texts.Length; i++)
            {
                // The earlier text must be found (index 0 or more); a missing later text yields
                // -1, which is never greater, so either absence fails the assertion.
                Assert.True(Line(screen, texts[i - 1]) >= 0 && Line(screen, texts[i - 1]) < Line(screen, texts[i]),
                    texts[i - 1] + " before " + texts[i] + ":\n" + screen);
            }
        }

        [Fact]
        public void SensorListShowsTheSensorsInOrderAndTheDemoSensorOnlyWithDemoPermission()
        {
            using (var app = AppSession.Start())
            {
                app.SignIn("alice");
                string screen = SensorList(app).Screen;
                // An account without demo permission gets these eight series in this order.
                AssertOrder(screen, "WSX PDT Series", "WSX PDT D / MW Series", "CM, CMR Series", "LSXR Series", "SBG Series", "SBO Series", "MSOD, nES Series", "MSD, nES Series");
                Assert.DoesNotContain("CMB, CMRB Series", screen);
            }
            // A fresh session and home for an account that has the demo permission, so nothing
            // carries over from the first sign-in.
            using (var app = AppSession.Start())
            {
                app.SignIn("dana");
                Assert.Contains("CMB, CMRB Series", SensorList(app).Screen);
            }
        }

        [Fact]
        public void ReorderedAndHiddenSensorsAreKeptAndComeBackOnANewPhone()
        {
            string home;
            using (var app = AppSession.Start())
            {
                home = app.Home;
                app.SignIn("alice");
                SensorList(app);
                app.Do("tap Edit");
                // ic_down swaps the first series with the one below it, and ic_minus on the CM row
                // hides it; nothing is kept until Save.
                app.Do("tap WSX PDT Series > ic_down");
                app.Do("tap CM, CMR Series > ic_minus");
                app.Do("tap Save");
                // The wait gives the save time to finish; [Edit] on the result shows the list has
                // left edit mode.
                string screen = app.Do("wait 1");
                Assert.Contains("[Edit]", screen);
                AssertOrder(screen, "WSX PDT D / MW Series", "WSX PDT Series", "LSXR Series");
                Assert.DoesNotContain("CM, CMR Series", screen);
            }
            // Same home: the session is still signed in, so no SignIn call is needed.
            using (var app = AppSession.Start(home))
            {
                // Leaving edit mode without saving keeps the saved order.
                SensorList(app);
                app.Do("tap Edit");
                app.Do("tap LSXR Series > ic_up");
                // Back from the unsaved edit ends the app, as WaitForEnd confirms; the next
                // session then shows the ic_up move was not kept.
                app.Do("back");
                Assert.True(app.WaitForEnd());
            }
            using (var app = AppSession.Start(home))
            {
                string screen = SensorList(app).Screen;
                AssertOrder(screen, "WSX PDT D / MW Series", "WSX PDT Series", "LSXR Series");
                Assert.DoesNotContain("CM, CMR Series", screen);
            }
            // A new home directory with no local settings; only the backend file is copied in, so
            // the order must come back through sign-in and the pull that follows.
            using (var app = AppSession.Start())
            {
                // A new phone: only the backend's data comes along.
                Directory.CreateDirectory(Path.Combine(app.Home, ".zalviren"));
                // The first session's backend-state.json already holds the saved order and hidden
                // flag that the app sent to the backend.
                File.Copy(Path.Combine(home, ".zalviren", "backend-state.json"), Path.Combine(app.Home, ".zalviren", "backend-state.json"));
                app.SignIn("alice");
                app.Do("wait 1");
                string screen = SensorList(app).Screen;
                AssertOrder(screen, "WSX PDT D / MW Series", "WSX PDT Series", "LSXR Series");
                Assert.DoesNotContain("CM, CMR Series", screen);
            }
        }

        [Fact]
        public void TappingASensorOpensItsSettingsOrTheCommunicationTypePicker()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            // A series with one communication type opens its settings page straight away; HALEON /
            // LSX below opens the type picker first.
            string screen = app.Do("tap LSXR Series");
            Assert.Contains("== LSXR Series - Light (VLP) ==", screen);
            Assert.Contains("[Custom]", screen);
            Assert.Contains("#1 entry \"PIN\"", app.Do("tap Factory reset"));
            Assert.Contains("== Saved profiles - Profiles ==", app.Do("tap Profiles"));
            // Two backs close the profiles page and then the settings page, returning to the
            // sensor list.
            app.Do("back");
            app.Do("back");

            Assert.Contains("== HALEON / LSX Series - Communication type ==", app.Do("tap HALEON / LSX Series"));
            Assert.Contains("== HALEON / LSX Series - Bluetooth ==", app.Do("tap Bluetooth"));
            app.Do("back");
            Assert.Contains("== HALEON / LSX Series - Light (VLP) ==", app.Do("tap Light (VLP)"));
            app.Do("back");
            Assert.Contains("Determine device type", app.Do("tap Not sure which type your sensor is?"));
        }

        [Fact]
        public void StartHandsOnOnlyTheEnabledOptionsAndResetRestoresTheDefaults()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            app.Do("tap LSXR Series");
            // Entry 1 is the PIN: a three-digit value leaves Start enabled, while the two-digit
            // "12" disables it.
            app.Do("set 1 123");
            Assert.DoesNotContain("[Start] (disabled)", app.Screen);
            Assert.Contains("[Start] (disabled)", app.Do("set 1 12"));
            app.Do("set 1 123");
            // Entries 3 and 5 are switched on and given values, so their values should reach the
            // push page.
            app.Do("set 3 on");
            app.Do("set 3 5 min");
            app.Do("set 5 on");
            app.Do("set 5 70");
            Assert.Contains("== LSXR Series - Push programming ==", app.Do("tap Start"));

            // The save page lists the profile the push page got.
            var saved = Lines(app.Do("tap Save profile"));
            // Only values of switched-on options appear: 123, 5 min and 70%, and no row for the
            // groups left off.
            Assert.Contains("123", saved);
            Assert.Contains("5 min", saved);
            Assert.Contains("70%", saved);
            Assert.DoesNotContain("Trim low", saved);
            Assert.DoesNotContain("Testing", saved);
            Assert.DoesNotContain("Occupancy dimming", saved);
            Assert.DoesNotContain("Photocell", saved);

            // Test mode leaves out the timing options even while they are switched on.
            app.Do("back");
            app.Do("back");
            // Entry 2 switches on Testing; the save page then shows Testing but drops the 5 min
            // and 70% values even though those switches stay on.
            app.Do("set 2 on");
            app.Do("tap Start");
            saved = Lines(app.Do("tap Save profile"));
            Assert.Contains("Testing", saved);
            Assert.DoesNotContain("5 min", saved);
            Assert.DoesNotContain("70%", saved);

            app.Do("back");
            app.Do("back");
            // The PIN goes back to the one stored when the page opened: none on a new phone.
            string screen = app.Do("tap Reset");
            // After Reset the trimmed PIN row ends at the colon, so it is empty, and no switch is
            // left on.
            Assert.Contains("#1 entry \"PIN\":", Lines(screen));
            Assert.DoesNotContain("switch: on", screen);
        }

        [Fact]
        public void MovingTheSecurityGroupKeepsTheTypedPinAndResetBringsBackTheDefault()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            app.Do("tap LSXR Series");
            app.Do("set 1 456");
            app.Do("tap Edit");
            // ic_down moves the first group (Security) down one place, so after Save its PIN
            // becomes entry 2 and keeps the typed 456.
            app.Do("tap ic_down");
            app.Do("tap Save");
            Assert.Contains("#2 entry \"PIN\": 456", Lines(app.Do("wait 1")));
            Assert.Contains("[Start]", Lines(app.Screen));
            // Reset clears the PIN again but keeps the saved group order, since the empty PIN is
            // still entry 2.
            Assert.Contains("#2 entry \"PIN\":", Lines(app.Do("tap Reset")));
        }

        [Fact]
        public void HiddenSettingGroupsStayHiddenAfterARestart()
        {
            string home;
            using (var app = AppSession.Start())
            {
                home = app.Home;
                app.SignIn("alice");
                app.Do("tap LSXR Series");
                app.Do("tap Edit");
                // After ic_down moves Security down, ic_minus hides the group now on top, which
                // the test expects to be Testing.
                app.Do("tap ic_down");
                app.Do("tap ic_minus");
                app.Do("tap Save");
                var screen = Lines(app.Do("wait 1"));
                Assert.DoesNotContain("Testing", screen);
            }
            using (var app = AppSession.Start(home))
            {
                SensorList(app);
                string screen = app.Do("tap LSXR Series");
                Assert.DoesNotContain("Testing", Lines(screen));
                // After the restart the remaining groups keep this order and Testing stays hidden.
                AssertOrder(screen, "Security", "Occupancy", "Trim", "Photocell");
            }
        }

        [Fact]
        public void MovingSwapsPositionsAndTheFirstAndLastMarks()
        {
            var sensors = SensorsData.Instance.Sensors;
            // Index of the last visible sensor, since hidden sensors sit after the visible ones at
            // the end of the list.
            int last = sensors.FindLastIndex(s => s.UIIsVisible);
            Sensor first = sensors[0], second = sensors[1], beforeLast = sensors[last - 1], lastOne = sensors[last];

            // Swaps the top two and the bottom two visible sensors; the test then reads the same
            // list object, so the moves must change it in place.
            SensorsData.Instance.MoveSensor(0, 1);
            SensorsData.Instance.MoveSensor(last - 1, last);

            Assert.Same(second, sensors[0]);
            Assert.True(second.UIIsFirstItem);
            Assert.False(first.UIIsFirstItem);
            // The moved sensor takes the smaller UIOrder, and the first and last flags follow the
            // new positions instead of staying with the old objects.
            Assert.True(second.UIOrder < first.UIOrder);
            Assert.Same(beforeLast, sensors[last]);
            Assert.True(beforeLast.UIIsLastItem);
            Assert.False(lastOne.UIIsLastItem);
        }

        [Fact]
        public void HidingMovesASensorBehindTheVisibleOnesAndShowingBringsItToTheFront()
        {
            var sensors = SensorsData.Instance.Sensors;
            Sensor hidden = sensors[2];

            // Hiding the sensor at index 2 moves it to the end of the list and renumbers UIOrder
            // to 0, 1, …, Count-1 without gaps.
            SensorsData.Instance.SetVisibility(2, false);

            Assert.Same(hidden, sensors[sensors.Count - 1]);
            Assert.False(hidden.UIIsVisible);
            Assert.True(sensors.Where(s => s.UIIsVisible).Last().UIIsLastItem);
            Assert.Equal(Enumerable.Range(0, sensors.Count), sensors.Select(s => s.UIOrder));

            // Showing it again from the last index brings it to index 0, marked as visible and as
            // the first item.
            SensorsData.Instance.SetVisibility(sensors.Count - 1, true);

            Assert.Same(hidden, sensors[0]);
            Assert.True(hidden.UIIsVisible && hidden.UIIsFirstItem);
        }
    }
}
