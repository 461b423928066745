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
        // ---- rules ----

        [Fact]
        public void KeyExchangeGivesBothSidesTheKeyAndTheLinkWorksBothWays()
        {
            DataManager.TestSetup();
            var phone = new BLEAuthentication();
            var fixture = new BLEAuthentication();
            var phoneKeys = phone.GenerateKeyPair();
            var fixtureKeys = fixture.GenerateKeyPair();
            byte[] phonePublic = phone.GeneratePublicKeyDataPackage((ECPublicKeyParameters)phoneKeys.Public);
            byte[] fixturePublic = fixture.GeneratePublicKeyDataPackage((ECPublicKeyParameters)fixtureKeys.Public);
            Assert.Equal(64, phonePublic.Length);
            Assert.Single(phone.GenerateFrames(phonePublic, 118));

            byte[] key = phone.GenerateSharedKey(phoneKeys, fixturePublic);
            Assert.Equal(key, fixture.GenerateSharedKey(fixtureKeys, phonePublic));

            var phoneLink = new EncryptionCTR(phone, key);
            var fixtureLink = new EncryptionCTR(fixture, key);
            byte[] pin = { 0x31, 0x32, 0x33, 0x34, 0x35, 0x36 };
            byte[] sent = phoneLink.Encrypt(pin);
            Assert.NotEqual(pin, sent.Skip(4).ToArray());
            Assert.Equal(pin, fixtureLink.Decrypt(sent));
            Assert.Equal(pin, phoneLink.Decrypt(fixtureLink.Encrypt(pin)));
            Assert.NotEqual(phoneLink.Encrypt(pin), sent);
        }

        [Fact]
        public async Task TrimsAreWrittenSoLowNeverExceedsHigh()
        {
            // Raising low above the current high: high goes first.
            var writes = await writeTrims(currentHigh: 5, currentLow: 3, newHigh: 80, newLow: 60);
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

            Assert.Equal(1234, get("LifetimeUsage"));
            Assert.Equal(41, get("CurrentFixtureTemperature"));
            Assert.Equal("2.1.0.5", get("FirmwareRenesasMcu"));
            Assert.Equal("BLE", get("FirmwareBleModule"));
            Assert.Null(get("TermalFoldbackEngaged"));
            Assert.Null(get("HardwarePartSensor"));
        }

        private static async Task<List<string>> writeTrims(int currentHigh, int currentLow, int? newHigh, int? newLow)
        {
            var writes = new List<string>();
            var link = new PlainLink();
            var characteristics = new List<ICharacteristic>
            {
                new TrimCharacteristic("7104447b-7686-466d-a0d1-127a092f410c", "high", (byte)currentHigh, writes),
                new TrimCharacteristic("7104f6a7-7686-466d-a0d1-127a092f410c", "low", (byte)currentLow, writes),
            };
            Assert.True(await new BLESetTrimCommand(newHigh, newLow).WriteAsync(link, characteristics));
            return writes;
        }

        private class PlainLink : Connection, IEncryption
        {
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
                Value = data;
                writes.Add(name + " " + data[0]);
                return Task.FromResult(true);
            }
        }
    }
}
