/*
 * Exercises programming by light. UI tests drive the dimming wall sensor or the light test page,
 * let the app flash the torch, and read the torch's switch log back into bytes with DecodeTorch,
 * while rule tests call the value conversions, CommandGenerator and VLPTransmitter directly.
 * ProfileTests reuses the helpers: OpenLightSettings and StartProfile set up a push, and
 * WaitForTorch blocks until the send reports its end. The expected byte strings are built from
 * four-byte frames, each string led by Sync, and by Unlock123 where a PIN comes before settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalviRen.VLP.LightProtocol;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Tests
{
    /// <summary>
    /// The torch's flashes are timed by a busy-waiting sender; run alone so other apps don't
    /// stretch them.
    /// </summary>
    [CollectionDefinition(nameof(LightTests), DisableParallelization = true)]
    public class LightTestsCollection
    {
    }

    /// <summary>
    /// Programming by light: pushing settings, factory reset and the device-type test through the
    /// torch, whose switch log is decoded back into bytes; then the protocol's rules.
    /// </summary>
    [Collection(nameof(LightTests))]
    public class LightTests
    {
        static readonly byte[] Sync = { 0x01, 0, 0, 0 };
        /// <summary>
        /// Unlock123 carries the PIN 123 as 0x7B.
        /// </summary>
        static readonly byte[] Unlock123 = { 0x02, 0x7B, 0, 0 };

        /// <summary>
        /// Joins frames, in order, into the single byte string that the torch or the generator
        /// should produce.
        /// </summary>
        static byte[] Frames(params byte[][] frames) => frames.SelectMany(f => f).ToArray();

        /// <summary>
        /// Flattens the generated commands to their bytes so that they compare directly with
        /// Frames.
        /// </summary>
        static byte[] Bytes(List<VLPCommand> commands) => commands.SelectMany(c => c.Data).ToArray();

        /// <summary>
        /// Reads the torch's switch log: each on/off pair is one bit, about 140 ms on a 1 and about
        /// 40 ms a 0, least significant bit first. The sender busy-waits at least the time asked,
        /// so a busy machine only ever stretches a flash: from 120 ms it is a 1.
        /// </summary>
        internal static byte[] DecodeTorch(string home)
        {
            string log = Path.Combine(home, ".zalviren", "torch-switches.log");
            // A missing log means the torch never switched, and the tests that expect no flash
            // check for this empty array.
            if (!File.Exists(log))
                return new byte[0];
            var lines = File.ReadAllLines(log).Select(l => l.Split(' ')).ToList();
            var bytes = new List<byte>();
            // Lines pair up as on then off, and the loop bound ignores a trailing unpaired line.
            for (int bit = 0; 2 * bit + 1 < lines.Count; bit++)
            {
                Assert.Equal("on", lines[2 * bit][1]);
                Assert.Equal("off", lines[2 * bit + 1][1]);
                // Each line holds a millisecond stamp and a state, so the on time is the off stamp
                // minus the on stamp.
                long onMs = long.Parse(lines[2 * bit + 1][0]) - long.Parse(lines[2 * bit][0]);
                // Every eighth bit opens a new zero byte, so a send of n bytes takes 16n lines.
                if (bit % 8 == 0)
                    bytes.Add(0);
                // For example, a 150 ms flash for bit 10 sets bit 2 of the second byte.
                if (onMs >= 120)
                    bytes[bytes.Count - 1] |= (byte)(1 << (bit % 8));
            }
            return bytes.ToArray();
        }

        /// <summary>Waits for the send to end (the torch's summary line), returning that screen.</summary>
        internal static string WaitForTorch(AppSession app)
        {
            // Up to 120 half-second waits, about a minute, before giving up.
            for (int i = 0; i < 120; i++)
            {
                string screen = app.Do("wait 0.5");
                if (screen.Contains("[torch]"))
                    return screen;
            }
            throw new TimeoutException("the torch never finished:\n" + app.Screen);
        }

        /// <summary>Signs in, opens the light settings of the dimming wall sensor.</summary>
        internal static AppSession OpenLightSettings(IDictionary<string, string> env = null)
        {
            // Each call gets a new home, so its torch log holds only this session's flashes; env
            // is passed on to the app.
            var app = AppSession.Start(AppSession.NewHome(), env);
            app.SignIn("alice");
            app.Do("tap Wall mount dimming");
            return app;
        }

        /// <summary>PIN 123, time delay 5 min, high trim 70, then Start: the push page.</summary>
        internal static void StartProfile(AppSession app)
        {
            // Each optional setting's field is switched on before its value is set.
            app.Do("set 1 123");
            app.Do("set 3 on");
            app.Do("set 3 5 min");
            app.Do("set 5 on");
            app.Do("set 5 70");
            app.Do("tap Start");
        }

        static void SendProfile(AppSession app)
        {
            StartProfile(app);
            // Send raises the camera permission prompt, and the caller answers it.
            app.Do("tap Send");
        }

        /// <summary>From the sensor list to the light test page of a Bluetooth-capable sensor.</summary>
        static AppSession OpenLightTest()
        {
            var app = AppSession.Start();
            app.SignIn("alice");
            app.Do("tap Integrated end mount");
            app.Do("tap " + Localization.DeviceTypeDetermineHelpLink);
            app.Do("wait 1");
            // The assertion confirms that the not-listed link ends on the light push page.
            Assert.Contains(Localization.PushVlpDescription, app.Do("tap " + Localization.SesnorIsNotListerTryVLP));
            return app;
        }

        // ---- jobs

        [Fact]
        public void PushedSettingsFlashSyncUnlockAndBothSettings()
        {
            using var app = OpenLightSettings();
            SendProfile(app);
            // Send first asks for camera access, and nothing flashes before Allow.
            Assert.Contains("[Allow] [Deny]", app.Screen);
            app.Do("tap Allow");

            Assert.Contains(Localization.VLPSentSuccess, WaitForTorch(app));
            // After sync and unlock, 0x04 with 2 opens a group of the two settings: 0x0F 7 is the
            // high trim of 70 in tenths, followed by the delay frame.
            Assert.Equal(Frames(Sync, Unlock123, new byte[] { 0x04, 2, 0, 0 }, new byte[] { 0x0F, 7, 0, 0 }, new byte[] { 0x07, 2, 0, 0 }),
                DecodeTorch(app.Home));
        }

        [Fact]
        public void FactoryResetNeedsThreeDigitsThenFlashesTheResetFrame()
        {
            using var app = OpenLightSettings();
            app.Do("tap Factory reset");
            // A two-digit PIN keeps Start disabled, because three digits are needed.
            Assert.Contains("[Start] (disabled)", app.Do("set 1 12"));
            app.Do("set 1 123");
            app.Do("tap Start");
            app.Do("tap Send");
            app.Do("tap Allow");

            WaitForTorch(app);
            // A reset sends only sync, unlock and the reset frame, with no settings group.
            Assert.Equal(Frames(Sync, Unlock123, new byte[] { 0x05, 2, 0, 0 }), DecodeTorch(app.Home));
        }

        [Fact]
        public void LightTestFlashesTheCurtsyAndANoLeadsToTheIncompatiblePage()
        {
            using var app = OpenLightTest();
            app.Do("tap Send");
            app.Do("set 1 123");
            app.Do("tap OK");
            app.Do("tap Allow");

            Assert.Contains(Localization.VLPTestDialogMessage, WaitForTorch(app));
            Assert.Equal(Frames(Sync, Unlock123, new byte[] { 0x05, 0, 0, 0 }), DecodeTorch(app.Home));
            // Answering No in the test dialog leads to the incompatible page, and Return home goes
            // back to the sensor list.
            Assert.Contains(Localization.IncompatibleDeviceDescription, app.Do("tap No"));
            Assert.Contains(Localization.SensorListHeaderText, app.Do("tap " + Localization.ReturnHome));
        }

        [Fact]
        public void NoCameraPermissionOrNoTorchFlashesNothing()
        {
            using (var app = OpenLightSettings())
            {
                SendProfile(app);
                // Denying camera access shows the permission message and leaves no torch log.
                Assert.Contains(Localization.NoCameraPermission, app.Do("tap Deny"));
                Assert.Empty(DecodeTorch(app.Home));
            }
            // Setting ZALVIREN_TORCH to none starts the app without a usable torch, so Allow ends
            // in the camera failure message.
            using (var app = OpenLightSettings(new Dictionary<string, string> { ["ZALVIREN_TORCH"] = "none" }))
            {
                SendProfile(app);
                Assert.Contains(Localization.CameraFail, app.Do("tap Allow"));
                Assert.Empty(DecodeTorch(app.Home));
            }
        }

        [Fact]
        public void LightTestRefusesAShortOrNonNumericPin()
        {
            using var app = OpenLightTest();
            app.Do("tap Send");
            app.Do("set 1 12");
            // A two-digit PIN is refused before anything flashes, and OK closes the message so
            // that a second try can start.
            Assert.Contains(Localization.PinDialogTooShortEntry, app.Do("tap OK"));
            app.Do("tap OK");
            app.Do("tap Send");
            app.Do("set 1 abc");
            // Letters are refused with the generic error, and the permission prompt never appears.
            Assert.Contains(Localization.GenericError, app.Do("tap OK"));
            Assert.DoesNotContain("[Allow] [Deny]", app.Screen);
        }

        [Fact]
        public void FinishedDuringASendPutsTheTorchOut()
        {
            using var app = OpenLightSettings();
            SendProfile(app);
            app.Do("tap Allow");

            // The Finished button ends the send and still prints the torch summary.
            Assert.Contains("[torch]", app.Do("tap " + Localization.PushVlpFinishedButton));
            string log = Path.Combine(app.Home, ".zalviren", "torch-switches.log");
            int switches = File.ReadAllLines(log).Length;
            app.Do("wait 1");
            // A second later the log has not grown, so the torch has stopped switching.
            Assert.Equal(switches, File.ReadAllLines(log).Length);
            // A full send is 5 frames × 4 bytes × 8 bits × 2 switches = 320 lines, so fewer lines
            // show that it was cut short.
            Assert.True(switches < 20 * 16);
        }

        // ---- rules

        [Theory]
        [InlineData(0.05f, 1)]
        [InlineData(2.5f, 25)]
        [InlineData(50f, 140)]
        [InlineData(150f, 195)]
        [InlineData(5000f, 200)]
        public void FootCandlesBecomeThePiecewiseByte(float fc, int expected)
        {
            // For example, 0.05 fc gives 1, 50 gives 140, and 5000 still gives 200.
            Assert.Equal(expected, ProtocolValues.ConvertFootCandleToVLPTransmittableByte(fc));
        }

        [Fact]
        public void TrimsAreSentInTenthsTruncated()
        {
            Assert.Equal(10, ProtocolValues.ConvertToDimLevel(100));
            // 45.9 goes out as 4, not 5, so the tenths are truncated; a low trim alone travels in
            // a 0x10 frame.
            Assert.Equal(Frames(Sync, new byte[] { 0x10, 4, 0, 0 }),
                Bytes(CommandGenerator.GenerateVLPCommands(new Profile { TrimLow = 45.9 })));
        }

        [Fact]
        public void APinAloneLocksAndAPinBeforeSettingsUnlocks()
        {
            // A PIN without settings uses 0x03 with the same 0x7B byte in place of the unlock
            // frame.
            Assert.Equal(Frames(Sync, new byte[] { 0x03, 0x7B, 0, 0 }),
                Bytes(CommandGenerator.GenerateVLPCommands(new Profile { Pin = "123" })));
            Assert.Equal(Frames(Sync, Unlock123, new byte[] { 0x0F, 7, 0, 0 }),
                Bytes(CommandGenerator.GenerateVLPCommands(new Profile { Pin = "123", TrimHigh = 70 })));
        }

        [Fact]
        public void OneSettingGoesAloneAndSeveralGoInAGroup()
        {
            // A single setting follows sync directly, with no group frame.
            Assert.Equal(Frames(Sync, new byte[] { 0x0F, 7, 0, 0 }),
                Bytes(CommandGenerator.GenerateVLPCommands(new Profile { TrimHigh = 70 })));
            // Two settings are preceded by 0x04 with their count, 2.
            Assert.Equal(Frames(Sync, new byte[] { 0x04, 2, 0, 0 }, new byte[] { 0x0F, 7, 0, 0 }, new byte[] { 0x05, 1, 0, 0 }),
                Bytes(CommandGenerator.GenerateVLPCommands(new Profile { TrimHigh = 70, CalibrationMode = CalibrationMode.Auto })));
        }

        class RecordingSender : ILightDataSender
        {
            /// <summary>
            /// Holds the last sequence passed in, and SendAsync does no timing, so the test runs
            /// without a torch.
            /// </summary>
            public List<int> Sequence;

            public Task SendAsync(List<int> sequence)
            {
                Sequence = sequence;
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void TheTransmitterFlashesEachBitLeastSignificantFirst()
        {
            var sender = new RecordingSender();

            // 0x81 has bits 0 and 7 set.
            new VLPTransmitter(sender).Transmit(new List<VLPCommand> { new VLPFourByteCommand(0x81, 0) });

            // 4 bytes × 8 bits × 2 durations = 64 entries.
            Assert.Equal(64, sender.Sequence.Count);
            // Each bit is an on time followed by a 40 ms off: bit 0 gives 140, 40, bits 1 to 6
            // give 40, 40, and bit 7 gives 140, 40 again, so the least significant bit goes first.
            Assert.Equal(new[] { 140, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 140, 40 }, sender.Sequence.Take(16));
            // The three zero bytes of the frame are all short flashes.
            Assert.All(sender.Sequence.Skip(16), ms => Assert.Equal(40, ms));
        }
    }
}
