// Stand-in for a Bluetooth light fixture (a device, not rebuilt): one fixture of
// BLE/fixtures.json as Plugin.BLE would show it, with its one service and characteristics.
// The fixture's side of the link, as the fixture firmware would do it:
// - key exchange characteristic: the phone writes its P-256 public key (X then Y, 32 bytes each,
//   big-endian) in frames that are joined until 64 bytes arrived; the fixture answers with its own
//   public key in the same form by notification. The AES-256 key is the X coordinate of the ECDH
//   shared point (32 bytes, big-endian).
// - from then on every value travels as a 4-byte big-endian counter followed by the data in
//   AES-256-CTR, the first counter block being that counter followed by 12 zero bytes.
// - the PIN characteristic takes the PIN as ASCII digits; a wrong PIN is refused, and only after
//   the right one does the fixture accept other writes.
// Every accepted write is printed as "[fixture NAME] <characteristic> = <bytes>" and kept in
// $HOME/.zalviren/ble-fixtures.json, so a renamed fixture keeps its name; reads answer from what
// was written, else from the data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Encoders;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    class SimulatedFixture : IDevice
    {
        public const string ServiceUuid = "71040000-7686-466d-a0d1-127a092f410c";
        const string KeyExchange = "eacfd0d7-0556-4dec-99a3-a86f213e093d";
        const string Pin = "71040001-7686-466d-a0d1-127a092f410c";
        const string DeviceName = "58feaad1-d0b0-4585-8cb8-6a09031cce2d";
        const string TrimHigh = "7104447b-7686-466d-a0d1-127a092f410c";
        const string TrimLow = "7104f6a7-7686-466d-a0d1-127a092f410c";

        static readonly Dictionary<string, string> characteristicNames = new Dictionary<string, string>
        {
            { KeyExchange, "key exchange" },
            { Pin, "pin" },
            { DeviceName, "device name" },
            { "7104e873-7686-466d-a0d1-127a092f410c", "factory reset" },
            { "7104d4b9-7686-466d-a0d1-127a092f410c", "identify" },
            { "7104e8f1-7686-466d-a0d1-127a092f410c", "darkness set point" },
            { "7104f3a3-7686-466d-a0d1-127a092f410c", "dim-to-off delay" },
            { "71041bbe-7686-466d-a0d1-127a092f410c", "occupancy time delay" },
            { "710495a8-7686-466d-a0d1-127a092f410c", "photocell mode" },
            { "71048df9-7686-466d-a0d1-127a092f410c", "on mode" },
            { "7104fb5e-7686-466d-a0d1-127a092f410c", "automatic calibration" },
            { "71047c4f-7686-466d-a0d1-127a092f410c", "test mode" },
            { "71048bec-7686-466d-a0d1-127a092f410c", "set point" },
            { TrimHigh, "trim high" },
            { TrimLow, "trim low" },
            { "7104a7df-7686-466d-a0d1-127a092f410c", "lifetime usage" },
            { "7104f759-7686-466d-a0d1-127a092f410c", "temperature" },
            { "710481f2-7686-466d-a0d1-127a092f410c", "thermal foldback" },
            { "7104146b-7686-466d-a0d1-127a092f410c", "firmware MCU" },
            { "7104b675-7686-466d-a0d1-127a092f410c", "firmware BLE module" },
            { "71044b53-7686-466d-a0d1-127a092f410c", "firmware sensor" },
            { "7104f6ed-7686-466d-a0d1-127a092f410c", "hardware part smart hub" },
            { "71049994-7686-466d-a0d1-127a092f410c", "hardware part sensor" },
        };

        static readonly string statePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalviren", "ble-fixtures.json");
        static readonly ECDomainParameters curve = new ECDomainParameters(NistNamedCurves.GetByName("P-256"));

        readonly string originalName;
        readonly string pin;
        readonly bool canRename;
        readonly Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();
        readonly Dictionary<string, byte[]> written = new Dictionary<string, byte[]>();
        readonly List<FixtureCharacteristic> characteristics;

        // The link: reset on every connection.
        List<byte> receivedKey = new List<byte>();
        byte[] key;
        bool unlocked;

        public SimulatedFixture(JObject data)
        {
            originalName = (string)data["name"];
            pin = (string)data["pin"];
            canRename = (bool)data["canRename"];
            Rssi = (int)data["rssi"];

            values[TrimHigh] = new[] { (byte)((int)data["trimHigh"] / 10) };
            values[TrimLow] = new[] { (byte)((int)data["trimLow"] / 10) };
            var d = (JObject)data["diagnostics"];
            values["7104a7df-7686-466d-a0d1-127a092f410c"] = littleEndianShortest((int)d["lifetimeUsage"]);
            values["7104f759-7686-466d-a0d1-127a092f410c"] = new[] { (byte)(int)d["temperature"] };
            values["710481f2-7686-466d-a0d1-127a092f410c"] = new[] { (byte)(int)d["thermalFoldback"] };
            values["7104146b-7686-466d-a0d1-127a092f410c"] = ((string)d["firmwareMcu"]).Split('.').Select(byte.Parse).ToArray();
            values["7104b675-7686-466d-a0d1-127a092f410c"] = Encoding.ASCII.GetBytes((string)d["firmwareBle"]);
            values["71044b53-7686-466d-a0d1-127a092f410c"] = ((string)d["firmwareSensor"]).Split('.').Select(byte.Parse).ToArray();
            values["7104f6ed-7686-466d-a0d1-127a092f410c"] = Encoding.ASCII.GetBytes((string)d["partSmartHub"]);
            values["71049994-7686-466d-a0d1-127a092f410c"] = Encoding.ASCII.GetBytes((string)d["partSensor"]);

            var saved = loadState()[originalName] as JObject;
            if (saved != null)
            {
                foreach (var p in saved.Properties())
                    values[p.Name] = written[p.Name] = Hex.Decode((string)p.Value);
            }

            characteristics = characteristicNames.Select(c => new FixtureCharacteristic(this, c.Key, c.Value)).ToList();
        }

        public string Name
        {
            get { lock (this) return values.ContainsKey(DeviceName) ? Encoding.UTF8.GetString(values[DeviceName]) : originalName; }
        }

        /// <summary>
        /// This stays fixed at the data file's value for the whole run, whereas Plugin.BLE devices
        /// refresh it through UpdateRssiAsync, which this stub lacks.
        /// </summary>
        public int Rssi { get; }

        /// <summary>
        /// The fixture service's UUID (least significant byte first, as sent over the air), and as
        /// manufacturer data one byte saying whether the name can change (1) followed by the
        /// fixture's original name in UTF-8.
        /// </summary>
        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords
        {
            get
            {
                byte[] uuid = Hex.Decode(ServiceUuid.Replace("-", "")).Reverse().ToArray();
                byte[] manufacturer = new[] { (byte)(canRename ? 1 : 0) }.Concat(Encoding.UTF8.GetBytes(originalName)).ToArray();
                return new List<AdvertisementRecord>
                {
                    new AdvertisementRecord(AdvertisementRecordType.UuidsComplete128Bit, uuid),
                    new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, manufacturer)
                };
            }
        }

        public Task<IService> GetServiceAsync(Guid id)
        {
            IService service = id == new Guid(ServiceUuid) ? new FixtureService(characteristics) : null;
            return Task.FromResult(service);
        }

        public void OnConnected()
        {
            lock (this)
            {
                receivedKey.Clear();
                key = null;
                unlocked = false;
            }
        }

        public void OnDisconnected()
        {
            OnConnected();
        }

        public byte[] Read(string uuid)
        {
            lock (this)
            {
                values.TryGetValue(uuid, out byte[] value);
                value = value ?? new byte[0];
                return key == null ? value : encrypt(value);
            }
        }

        /// <summary>
        /// Returns false for a write the fixture refuses.
        /// </summary>
        public bool Write(FixtureCharacteristic characteristic, byte[] data)
        {
            byte[] reply = null;
            lock (this)
            {
                string uuid = characteristic.Uuid;
                if (uuid == KeyExchange)
                {
                    receivedKey.AddRange(data);
                    print(characteristic, data);
                    if (receivedKey.Count >= 64)
                    {
                        reply = exchangeKeys(receivedKey.Take(64).ToArray());
                        receivedKey.Clear();
                    }
                }
                else
                {
                    // Everything but the key exchange travels encrypted.
                    if (key == null)
                        return false;
                    byte[] plain = decrypt(data);

                    if (uuid == Pin)
                    {
                        unlocked = Encoding.ASCII.GetString(plain) == pin;
                        if (!unlocked)
                            return false;
                    }
                    else
                    {
                        if (!unlocked || (uuid == DeviceName && !canRename))
                            return false;
                        values[uuid] = written[uuid] = plain;
                        saveState();
                    }
                    print(characteristic, plain);
                }
            }

            if (reply != null)
            {
                // The answer comes a moment later, as a notification does.
                Task.Run(async () =>
                {
                    await Task.Delay(50);
                    characteristic.Notify(reply);
                });
            }
            return true;
        }

        byte[] exchangeKeys(byte[] remote)
        {
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(curve, new SecureRandom()));
            AsymmetricCipherKeyPair own = generator.GenerateKeyPair();

            var point = curve.Curve.CreatePoint(new BigInteger(1, remote, 0, 32), new BigInteger(1, remote, 32, 32));
            var agreement = new ECDHBasicAgreement();
            agreement.Init(own.Private);
            key = BigIntegers.AsUnsignedByteArray(32, agreement.CalculateAgreement(new ECPublicKeyParameters(point, curve)));

            var q = ((ECPublicKeyParameters)own.Public).Q.Normalize();
            return q.AffineXCoord.GetEncoded().Concat(q.AffineYCoord.GetEncoded()).ToArray();
        }

        byte[] encrypt(byte[] plain)
        {
            byte[] counter = new byte[4];
            new SecureRandom().NextBytes(counter);
            return counter.Concat(ctr(counter, plain)).ToArray();
        }

        byte[] decrypt(byte[] data)
        {
            return ctr(data.Take(4).ToArray(), data.Skip(4).ToArray());
        }

        byte[] ctr(byte[] counter, byte[] data)
        {
            IBufferedCipher cipher = CipherUtilities.GetCipher("AES/CTR/NoPadding");
            cipher.Init(true, new ParametersWithIV(new KeyParameter(key), counter.Concat(new byte[12]).ToArray()));
            return cipher.DoFinal(data);
        }

        void print(FixtureCharacteristic characteristic, byte[] data)
        {
            Console.WriteLine($"[fixture {originalName}] {characteristic.Name} = {BitConverter.ToString(data).Replace('-', ' ')}");
        }

        static byte[] littleEndianShortest(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            int length = 4;
            while (length > 1 && bytes[length - 1] == 0)
                length--;
            return bytes.Take(length).ToArray();
        }

        static JObject loadState()
        {
            return File.Exists(statePath) ? JObject.Parse(File.ReadAllText(statePath)) : new JObject();
        }

        void saveState()
        {
            lock (statePath)
            {
                JObject state = loadState();
                state[originalName] = new JObject(written.Select(v => new JProperty(v.Key, Hex.ToHexString(v.Value))));
                Directory.CreateDirectory(Path.GetDirectoryName(statePath));
                File.WriteAllText(statePath, state.ToString());
            }
        }
    }

    class FixtureService : IService
    {
        readonly IReadOnlyList<ICharacteristic> characteristics;

        public FixtureService(IReadOnlyList<ICharacteristic> characteristics)
        {
            this.characteristics = characteristics;
        }

        public string Name => "fixture";

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync()
        {
            return Task.FromResult(characteristics);
        }
    }

    class FixtureCharacteristic : ICharacteristic
    {
        readonly SimulatedFixture fixture;

        public FixtureCharacteristic(SimulatedFixture fixture, string uuid, string name)
        {
            this.fixture = fixture;
            Uuid = uuid;
            Name = name;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public string Name { get; }
        public string Uuid { get; }
        public byte[] Value { get; private set; }

        /// <summary>
        /// Any characteristic can be read here, including the key exchange and PIN, and a value
        /// never set reads as empty bytes, whereas Plugin.BLE throws InvalidOperationException for
        /// a characteristic that cannot be read.
        /// </summary>
        public Task<byte[]> ReadAsync()
        {
            Value = fixture.Read(Uuid);
            return Task.FromResult(Value);
        }

        /// <summary>
        /// Every characteristic accepts the call here and a refusal comes back as false, whereas
        /// Plugin.BLE throws InvalidOperationException for a characteristic that cannot be written.
        /// </summary>
        public Task<bool> WriteAsync(byte[] data)
        {
            return Task.FromResult(fixture.Write(this, data));
        }

        /// <summary>
        /// This does nothing in this stub: Notify raises ValueUpdated whether or not updates were
        /// started, whereas Plugin.BLE delivers notifications only after StartUpdatesAsync has
        /// enabled them on the device.
        /// </summary>
        public Task StartUpdatesAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// This also does nothing here, so notifications keep arriving after it is called.
        /// </summary>
        public Task StopUpdatesAsync()
        {
            return Task.CompletedTask;
        }

        public void Notify(byte[] value)
        {
            Value = value;
            ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }
    }
}
