/*
 * Drives the app through AppSession's text commands to check Bluetooth fixture work end to end,
 * then tests the key exchange, encrypted link, trim write order and diagnostics decoding directly.
 * The UI tests share three helpers: openPushPage fills in the sensor page and starts the scan,
 * waitForFixtures polls until the list is complete, and doUntil gathers every screen printed while
 * an operation finishes, so the fixture lines logged along the way can still be checked. The rule
 * tests either pair two BLEAuthentication objects or replace the radio with PlainLink and
 * TrimCharacteristic, which record each write in one shared list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.LightProtocol.Commands;

namespace ZalviRen.VLP.Tests
{
    /// <summary>Bluetooth: discovering fixtures, PIN and encrypted link, push, identify, factory reset, diagnostics, rename, device-type test.</summary>
    public class BluetoothTests
    {
        // ---- jobs ----

        [Fact]
        public void ListsTheFixturesInRangeStrongestSignalFirst()
        {
            // Each test runs in its own session, which is disposed when the test returns.
            using var app = AppSession.Start();
            app.SignIn("alice");
            string screen = openPushPage(app);

            // IndexOf gives -1 for a missing name, so hall >= 0 together with the two strict
            // comparisons proves that all three rows are present and in this order; the screen
            // text serves as the failure message.
            int hall = screen.IndexOf("[ZR-Hall-01]"), office = screen.IndexOf("[ZR-Office-02]"), garage = screen.IndexOf("[ZR-Garage-03]");
            Assert.True(hall >= 0 && hall < office && office < garage, screen);
        }

        [Fact]
        public void WithBluetoothOffTheListSaysItIsNotEnabled()
        {
            // Setting ZALVIREN_BLUETOOTH to off starts the app as if the phone's Bluetooth were
            // disabled, so the scan lists no fixtures.
            using var app = AppSession.Start(AppSession.NewHome(), new Dictionary<string, string> { { "ZALVIREN_BLUETOOTH", "off" } });
            app.SignIn("alice");
            string screen = openPushPage(app);

            Assert.Contains("Bluetooth is turned off", screen);
            Assert.DoesNotContain("ZR-Hall-01", screen);
        }

        [Fact]
        public void PushUnlocksEachFixtureWithThePinAndWritesTheTrims()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            openPushPage(app);
            app.Do("tap Select all");
            // doUntil keeps every screen since the tap, so the per-fixture lines printed before
            // the summary are still in screen.
            string screen = doUntil(app, "tap Send to selected devices", "fixtures programmed");

            // The fixture receives the PIN entered in openPushPage, and the high trim of 80
            // arrives as 08, one tenth of it.
            Assert.Contains("[fixture ZR-Hall-01] pin = 31 32 33 34 35 36", screen);
            Assert.Contains("[fixture ZR-Hall-01] trim high = 08", screen);
            Assert.Contains("[fixture ZR-Office-02] trim high = 08", screen);
            // ZR-Garage-03 has another PIN: it takes nothing and its row fails with an error.
            Assert.DoesNotContain("[fixture ZR-Garage-03] pin", screen);
            Assert.DoesNotContain("[fixture ZR-Garage-03] trim", screen);
            // Two of the three fixtures count as programmed, and ZR-Garage-03's refusal is
            // reported as its own error.
            Assert.Contains("2 of 3 fixtures programmed", screen);
            Assert.Contains("did not accept the PIN", screen);
        }

        [Fact]
        public void IdentifyMakesTheFixtureSignal()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            openPushPage(app);

            // The identify write lands on ZR-Hall-01 with the value 01.
            Assert.Contains("[fixture ZR-Hall-01] identify = 01", doUntil(app, "tap Identify", "identify ="));
        }

        [Fact]
        public void FactoryResetWithTheSixDigitPinResetsTheSelectedFixture()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            app.Do("tap HALEON");
            app.Do("tap Bluetooth");
            app.Do("tap Factory reset");
            // Field 1 takes the six-digit PIN that the test name refers to.
            app.Do("set 1 123456");
            waitForFixtures(app, "tap Start");
            // Switching on field 2 selects ZR-Office-02 alone, as the two assertions below check.
            app.Do("set 2 on");

            string screen = doUntil(app, "tap Send to selected devices", "fixtures programmed");
            Assert.Contains("[fixture ZR-Office-02] factory reset = 01", screen);
            Assert.DoesNotContain("[fixture ZR-Hall-01] factory reset", screen);
        }

        [Fact]
        public void DiagnosticsShowTheFixturesValuesAfterThePin()
        {
            using var app = AppSession.Start();
            // dana signs in because, unlike alice in
            // WithoutTheDiagnosticsPermissionBluetoothOpensTheSettings, her account reaches Get
            // diagnostics.
            app.SignIn("dana");
            app.Do("tap HALEON");
            app.Do("tap Bluetooth");
            // Get diagnostics starts the scan here, so the list is awaited before a fixture's
            // Diagnostics is tapped.
            waitForFixtures(app, "tap Get diagnostics");
            app.Do("tap Diagnostics");
            app.Do("set 1 123456");
            // The PIN unlocks the fixture, and Read at shows up together with the values that were
            // read.
            string screen = doUntil(app, "tap OK", "Read at");

            Assert.Contains("Fixture diagnostics", screen);
            foreach (var value in new[] { "ZR-Hall-01", "1234", "41", "2.1.0.5", "BLE 1.8", "1.0.4.0", "SH-2041", "SN-119", "Read at" })
                Assert.Contains(value, screen);
        }

        [Fact]
        public void WithoutTheDiagnosticsPermissionBluetoothOpensTheSettings()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            app.Do("tap HALEON");
            string screen = app.Do("tap Bluetooth");

            // Without the permission, the Bluetooth tap goes straight to the sensor's settings
            // page and offers no diagnostics.
            Assert.Contains("HALEON / LSX Series - Bluetooth", screen);
            Assert.DoesNotContain("Get diagnostics", screen);
        }

        [Fact]
        public void RenamedFixtureKeepsItsNameAfterRefreshAndRestart()
        {
            // home is kept outside both sessions so that the second session starts on the same
            // data directory.
            string home;
            using (var app = AppSession.Start())
            {
                home = app.Home;
                app.SignIn("alice");
                openPushPage(app);
                // The first ic_arrow belongs to ZR-Hall-01, the strongest fixture, as the name
                // write below shows.
                app.Do("tap ic_arrow");
                app.Do("set 1 Kitchen");
                string screen = doUntil(app, "tap Done", "[Kitchen]");

                // The rename is written to the fixture itself as its device name.
                Assert.Contains("[fixture ZR-Hall-01] device name = 4B 69 74 63 68 65 6E", screen);
                // A fresh scan still shows the new name.
                Assert.Contains("[Kitchen]", waitForFixtures(app, "tap Refresh"));
            }
            using (var app = AppSession.Start(home))
            {
                // There is no SignIn here: restarted on the same home, the app reaches the main
                // screen by itself, and the rename must survive the restart.
                app.WaitForMainScreen();
                Assert.Contains("[Kitchen]", openPushPage(app));
            }
        }

        [Fact]
        public void DeviceTypeTestIdentifiesAFixtureThenLeadsToBluetoothOrLight()
        {
            using var app = AppSession.Start();
            app.SignIn("alice");
            app.Do("tap HALEON");
            // Not sure opens the device-type test, which scans for fixtures before Identify can be
            // tapped.
            waitForFixtures(app, "tap Not sure");
            app.Do("tap Identify");
            app.Do("set 1 123456");
            Assert.Contains("[fixture ZR-Hall-01] identify = 01", doUntil(app, "tap OK", "identify ="));

            // Both answers lead on: a listed sensor goes to its Bluetooth settings, and an
            // unlisted one goes to the light-programming page.
            Assert.Contains("HALEON / LSX Series - Bluetooth", app.Do("tap My sensor is listed"));
            app.Do("back");
            Assert.Contains("Light (VLP)", app.Do("tap My sensor is not listed"));
        }

        /// <summary>A Bluetooth sensor, PIN 123456, custom high trim 80, Start: the fixtures in range.</summary>
        private static string openPushPage(AppSession app)
        {
            app.Do("tap HALEON");
            app.Do("tap Bluetooth");
            app.Do("set 1 123456");
            // Switching field 4 on enables the custom high trim so that the 80 set next takes
            // effect.
            app.Do("set 4 on");
            app.Do("set 4 80");
            return waitForFixtures(app, "tap Start");
        }

        private static string waitForFixtures(AppSession app, string command)
        {
            // Only the last screen is returned. Polling stops when ZR-Garage-03, the weakest and
            // last row, appears, when the error banner shows, or after ten half-second waits,
            // about five seconds.
            string screen = app.Do(command);
            for (int i = 0; i < 10 && !screen.Contains("ZR-Garage-03") && !screen.Contains("-- Error --"); i++)
                screen = app.Do("wait 0.5");
            return screen;
        }

        /// <summary>The command, then waits until the text shows; returns all that was printed meanwhile.</summary>
        private static string doUntil(AppSession app, string command, string text)
        {
            string screen = app.Do(command);
            // Up to ten one-second waits follow, and each screen is appended so that nothing
            // printed along the way is lost.
            for (int i = 0; i < 10 && !screen.Contains(text); i++)
                screen += app.Do("wait 1");
            return screen;
        }


        // ---- rules ----

        [Fact]
        public void KeyExchangeGivesBothSidesTheKeyAndTheLinkWorksBothWays()
        {
            DataManager.TestSetup();
            // Two BLEAuthentication objects play the phone and the fixture, and each makes its own
            // elliptic-curve key pair.
            var phone = new BLEAuthentication();
            var fixture = new BLEAuthentication();
            var phoneKeys = phone.GenerateKeyPair();
            var fixtureKeys = fixture.GenerateKeyPair();
            byte[] phonePublic = phone.GeneratePublicKeyDataPackage((ECPublicKeyParameters)phoneKeys.Public);
            byte[] fixturePublic = fixture.GeneratePublicKeyDataPackage((ECPublicKeyParameters)fixtureKeys.Public);
            // The public key package is 64 bytes, and with 118 as the second argument
            // GenerateFrames returns it as a single frame.
            Assert.Equal(64, phonePublic.Length);
            Assert.Single(phone.GenerateFrames(phonePublic, 118));

            // Each side combines its own key pair with the other's public package, and both must
            // arrive at the same shared key.
            byte[] key = phone.GenerateSharedKey(phoneKeys, fixturePublic);
            Assert.Equal(key, fixture.GenerateSharedKey(fixtureKeys, phonePublic));

            var phoneLink = new EncryptionCTR(phone, key);
            var fixtureLink = new EncryptionCTR(fixture, key);
            byte[] pin = { 0x31, 0x32, 0x33, 0x34, 0x35, 0x36 };
            // The payload of an encrypted message starts at its fifth byte, so the comparison
            // skips four bytes to show that the PIN does not travel in plain form.
            byte[] sent = phoneLink.Encrypt(pin);
            Assert.NotEqual(pin, sent.Skip(4).ToArray());
            Assert.Equal(pin, fixtureLink.Decrypt(sent));
            // The link works both ways with the same key.
            Assert.Equal(pin, phoneLink.Decrypt(fixtureLink.Encrypt(pin)));
            // A second encryption of the same PIN gives different bytes, so repeated messages do
            // not look alike.
            Assert.NotEqual(phoneLink.Encrypt(pin), sent);
        }

        [Fact]
        public async Task TrimsAreWrittenSoLowNeverExceedsHigh()
        {
            // Raising low above the current high: high goes first.
            var writes = await writeTrims(currentHigh: 5, currentLow: 3, newHigh: 80, newLow: 60);
            // The levels 80 and 60 are written in tenths, as 8 and 6.
            Assert.Equal(new[] { "high 8", "low 6" }, writes);

            // Otherwise low goes first, so a lowered high never falls below the old low.
            writes = await writeTrims(currentHigh: 9, currentLow: 5, newHigh: 40, newLow: 20);
            Assert.Equal(new[] { "low 2", "high 4" }, writes);

            // Only high, below the current low: low is pulled down to it first.
            writes = await writeTrims(currentHigh: 9, currentLow: 5, newHigh: 30, newLow: null);
            Assert.Equal(new[] { "low 3", "high 3" }, writes);
        }

        [Fact]
        public void DiagnosticsAreDecodedLittleEndianAndByKind()
        {
            // The properties type is looked up by name in the assembly that holds BLECommand and
            // built by reflection from a map of UUIDs to raw bytes.
            var type = typeof(BLECommand).Assembly.GetType("ZalviRen.VLP.Models.BLEDiagnosticsProperties");
            var values = new Dictionary<string, byte[]>
            {
                { "7104a7df-7686-466d-a0d1-127a092f410c", new byte[] { 0xD2, 0x04 } },
                { "7104f759-7686-466d-a0d1-127a092f410c", new byte[] { 41 } },
                { "7104146b-7686-466d-a0d1-127a092f410c", new byte[] { 2, 1, 0, 5 } },
                { "7104b675-7686-466d-a0d1-127a092f410c", new byte[] { 0x42, 0x4C, 0x45 } },
                { "710481f2-7686-466d-a0d1-127a092f410c", new byte[] { 1, 2 } },
            };
            object properties = Activator.CreateInstance(type, values);
            object get(string name) => type.GetProperty(name).GetValue(properties);

            // D2 04 read little-endian is 0x04D2 = 210 + 4 × 256 = 1234.
            Assert.Equal(1234, get("LifetimeUsage"));
            Assert.Equal(41, get("CurrentFixtureTemperature"));
            // The four bytes 2, 1, 0, 5 become a dotted version string, and the three bytes of the
            // next entry come back as text.
            Assert.Equal("2.1.0.5", get("FirmwareRenesasMcu"));
            Assert.Equal("BLE", get("FirmwareBleModule"));
            Assert.Null(get("TermalFoldbackEngaged"));
            Assert.Null(get("HardwarePartSensor"));
        }

        private static async Task<List<string>> writeTrims(int currentHigh, int currentLow, int? newHigh, int? newLow)
        {
            // One list records the writes of both characteristics in call order, and that order is
            // what the trim tests compare.
            var writes = new List<string>();
            var link = new PlainLink();
            var characteristics = new List<ICharacteristic>
            {
                new TrimCharacteristic("7104447b-7686-466d-a0d1-127a092f410c", "high", (byte)currentHigh, writes),
                new TrimCharacteristic("7104f6a7-7686-466d-a0d1-127a092f410c", "low", (byte)currentLow, writes),
            };
            // WriteAsync must report success, and the order of the levels is then read from
            // writes.
            Assert.True(await new BLESetTrimCommand(newHigh, newLow).WriteAsync(link, characteristics));
            return writes;
        }

        private class PlainLink : Connection, IEncryption
        {
            /// <summary>
            /// The link serves as its own encryption and passes bytes through unchanged, so the
            /// characteristics receive the trim levels exactly as written.
            /// </summary>
            public PlainLink() { Encryption = this; }
            public IEncryption Encryption { get; set; }
            public event Action DisconnectedEvent;
            public void DestroyAsync() { }
            public byte[] Encrypt(byte[] plainData) => plainData;
            public byte[] Decrypt(byte[] encryptedData) => encryptedData;
        }

        private class TrimCharacteristic : ICharacteristic
        {
            private readonly string name;
            private readonly List<string> writes;

            public TrimCharacteristic(string uuid, string name, byte level, List<string> writes)
            {
                Uuid = uuid;
                this.name = name;
                // Value starts as the current level, held in a single byte.
                Value = new[] { level };
                this.writes = writes;
            }

            public string Name => name;
            public string Uuid { get; }
            public byte[] Value { get; private set; }
            public event ValueUpdatedEvent ValueUpdated;
            public Task<byte[]> ReadAsync() => Task.FromResult(Value);
            public Task StartUpdatesAsync() => Task.CompletedTask;
            public Task StopUpdatesAsync() => Task.CompletedTask;

            public Task<bool> WriteAsync(byte[] data)
            {
                // Value is replaced so that a later ReadAsync returns the written level; the entry
                // records the name and the first byte, for example high 8.
                Value = data;
                writes.Add(name + " " + data[0]);
                return Task.FromResult(true);
            }
        }
    }
}
