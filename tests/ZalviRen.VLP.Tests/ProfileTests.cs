/*
 * Checks saved profiles through the app. SaveOffice programs the dimming wall sensor with
 * LightTests' helpers and saves the result as Office, after which tests open the Profiles list
 * from the menu, a profile's overview by tapping its name, or a sensor's profile selector. Sync is
 * tested by copying only the backend state file into a fresh home, and the rule tests cover name
 * clashes and which profiles a selector offers. ProfileProgrammingTests flashes a loaded profile,
 * so it shares the light tests' non-parallel collection and reads the result with DecodeTorch.
 */
using System.IO;
using System.Linq;
using Xunit;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Tests
{
    /// <summary>
    /// Profiles: save, list, overview, duplicate, delete, program a saved one, and the sync that
    /// brings them to another phone; then the rules they rest on.
    /// </summary>
    public class ProfileTests
    {
        /// <summary>
        /// Signs in and saves the dimming wall sensor's light settings (PIN 123, 5 min, high trim
        /// 70) as "Office" from the push page, which is then shown.
        /// </summary>
        internal static AppSession SaveOffice()
        {
            var app = LightTests.OpenLightSettings();
            LightTests.StartProfile(app);
            // Save stays disabled until a name is entered.
            Assert.Contains("[" + Localization.Save + "] (disabled)", app.Do("tap " + Localization.SaveProfile));
            app.Do("set 1 Office");
            app.Do("tap " + Localization.Save);
            return app;
        }

        static string OpenProfiles(AppSession app)
        {
            app.Do("menu");
            app.Do("tap " + Localization.NavigationTargetProfiles);
            // The screen after a one-second wait is the one returned and checked.
            return app.Do("wait 1");
        }

        /// <summary>The Profiles tab of a sensor's settings page opens the selector first.</summary>
        internal static string Selector(AppSession app)
        {
            app.Do("tap " + Localization.SensorSettingsTabProfiles);
            return app.Do("wait 1");
        }

        static string Overview(AppSession app, string name)
        {
            app.Do("tap " + name);
            return app.Do("wait 1");
        }

        // ---- jobs

        [Fact]
        public void SaveNamesTheProgrammedSettingsAndReturnsToThePushPage()
        {
            using var app = SaveOffice();
            // Saving returns to the push page.
            Assert.Contains(Localization.PushVlpDescription, app.Do("wait 1"));

            Assert.Contains("- Office", OpenProfiles(app));
        }

        [Fact]
        public void TheListGroupsProfilesBySensorAndTheOverviewShowsTheValues()
        {
            using var app = SaveOffice();

            // Profiles are grouped under a heading for the sensor they were saved from, here the
            // dimming wall sensor.
            Assert.Contains("## WSX PDT D / MW Series\n- Office", OpenProfiles(app));
            string overview = Overview(app, "Office");
            // The overview shows the PIN, the delay and the trim entered in StartProfile.
            Assert.Contains("123", overview);
            Assert.Contains("5 min", overview);
            Assert.Contains("70%", overview);
        }

        [Fact]
        public void DeleteAfterConfirmingPopsTheOverviewAndTheListDropsTheProfile()
        {
            using var app = SaveOffice();
            OpenProfiles(app);
            Overview(app, "Office");

            // The first Delete only asks for confirmation, and the second one confirms it.
            Assert.Contains(Localization.DeleteProfileDialogDescription, app.Do("tap " + Localization.Delete));
            app.Do("tap " + Localization.Delete);
            string list = app.Do("wait 1");
            // The app is back on the list, which no longer has Office.
            Assert.Contains("== " + Localization.ProfileListSubtitle + " ==", list);
            Assert.DoesNotContain("Office", list);
        }

        [Fact]
        public void DuplicateSavesAnEditedCopyAndEachProfileLoadsItsOwnSettings()
        {
            using var app = SaveOffice();
            OpenProfiles(app);
            Overview(app, "Office");
            app.Do("tap " + Localization.Duplicate);
            app.Do("wait 1");
            // The copy gets a new name and field 6 set to 40, while the original must keep its
            // 70%.
            app.Do("set 1 Office 2");
            app.Do("set 6 40");
            app.Do("tap " + Localization.SaveNewProfile);

            string list = app.Do("wait 1");
            // Both profiles are listed, with the original first.
            Assert.Contains("- Office\n- Office 2", list);
            Assert.Contains("40%", Overview(app, "Office 2"));
            app.Do("back");
            Assert.Contains("70%", Overview(app, "Office"));
        }

        [Fact]
        public void DuplicatingAProfileWithAutomaticCalibrationKeepsIt()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            app.Do("tap " + Localization.SensorNameWallMountOnOff);
            app.Do("set 1 123");
            app.Do("set 4 on");
            // These settings give a profile whose overview shows automatic calibration.
            app.Do("set 4 " + Localization.PhotoCellModeInhibitOnly);
            app.Do("set 7 on");
            app.Do("tap Start");
            app.Do("tap " + Localization.SaveProfile);
            app.Do("set 1 Auto");
            app.Do("tap " + Localization.Save);
            OpenProfiles(app);
            Overview(app, "Auto");
            app.Do("tap " + Localization.Duplicate);
            app.Do("wait 1");
            app.Do("set 1 Auto 2");
            app.Do("tap " + Localization.SaveNewProfile);

            Assert.Contains("- Auto\n- Auto 2", app.Do("wait 1"));
            // The copy's overview keeps both automatic calibration lines, one after the other.
            Assert.Contains(Localization.SettingsCalibrationAuto + "\n" + Localization.SettingsCalibrationAutoEnable, Overview(app, "Auto 2"));
        }

        [Fact]
        public void ProfilesFollowTheUserToANewPhone()
        {
            string backend;
            using (var app = SaveOffice())
            {
                app.Do("wait 1");
                // The saved profile is held in the first home's backend state file.
                backend = File.ReadAllText(Path.Combine(app.Home, ".zalviren", "backend-state.json"));
            }

            // A new phone: only the backend's state comes along.
            string home = AppSession.NewHome();
            Directory.CreateDirectory(Path.Combine(home, ".zalviren"));
            File.WriteAllText(Path.Combine(home, ".zalviren", "backend-state.json"), backend);
            using var phone = AppSession.Start(home);
            // Signing in as the same user on the fresh home lists and loads the profile from that
            // state alone.
            phone.SignIn("alice");

            Assert.Contains("- Office", OpenProfiles(phone));
            Assert.Contains("70%", Overview(phone, "Office"));
        }

        // ---- rules

        [Fact]
        public void ANameAlreadyUsedInAnyCaseIsRefused()
        {
            using var app = SaveOffice();
            app.Do("tap " + Localization.SaveProfile);
            // This name differs from Office only in case and is still refused.
            app.Do("set 1 oFFICE");

            Assert.Contains(Localization.ErrorDuplicateProfile, app.Do("tap " + Localization.Save));
        }

        [Fact]
        public void TheSelectorListsOnlyTheSensorsProfilesOfTheProgrammingType()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            app.Do("tap Integrated end mount");
            // Hall is saved for Integrated end mount when it is programmed by light.
            app.Do("tap " + Localization.DeviceTypeVLP);
            app.Do("set 1 123");
            app.Do("tap Start");
            app.Do("tap " + Localization.SaveProfile);
            app.Do("set 1 Hall");
            app.Do("tap " + Localization.Save);
            app.Do("back");
            app.Do("back");

            app.Do("tap " + Localization.DeviceTypeBLE);
            // The Bluetooth selector of the same sensor does not offer Hall, its light selector
            // does, and another sensor's selector does not.
            string bluetooth = Selector(app);
            Assert.Contains(Localization.ProfileListTitle, bluetooth);
            Assert.DoesNotContain("Hall", bluetooth);
            app.Do("back");
            app.Do("back");
            app.Do("tap " + Localization.DeviceTypeVLP);
            Assert.Contains("- Hall", Selector(app));
            app.Do("back");
            app.Do("back");
            app.Do("back");
            app.Do("tap Wall mount dimming");
            string otherSensor = Selector(app);
            Assert.Contains(Localization.ProfileListTitle, otherSensor);
            Assert.DoesNotContain("Hall", otherSensor);
        }
    }

    /// <summary>
    /// Programming a saved profile flashes the torch, so it runs in the light tests' collection.
    /// </summary>
    [Collection(nameof(LightTests))]
    public class ProfileProgrammingTests
    {
        [Fact]
        public void ASelectedProfileIsLoadedInFullAndItsSettingsAreFlashed()
        {
            using var app = ProfileTests.SaveOffice();
            app.Do("back");
            app.Do("back");
            app.Do("tap Wall mount dimming");
            // The selector on the same sensor lists Office, and tapping it fills in all of its
            // settings.
            ProfileTests.Selector(app);
            app.Do("tap Office");
            string presets = app.Do("wait 1");
            Assert.Contains("5 min", presets);
            Assert.Contains("70%", presets);
            app.Do("tap Start");
            app.Do("tap " + Localization.PushVlpSend);
            app.Do("tap Allow");
            LightTests.WaitForTorch(app);

            // Sync, unlock with 123, then a group of the two settings (trim high 7, delay 2).
            Assert.Equal(new byte[] { 1, 0, 0, 0, 2, 0x7B, 0, 0, 4, 2, 0, 0, 0x0F, 7, 0, 0, 7, 2, 0, 0 }, LightTests.DecodeTorch(app.Home));
        }
    }
}
