/*
 * Turns raw byte values read from BLE diagnostics characteristics, keyed by their UUID strings,
 * into typed properties. CreateDiagnosticsCharacteristics gives the UUID list to read. The
 * constructor looks each UUID up in the returned dictionary and decodes it with one of four
 * readers: little-endian integer, single byte, ASCII text or dotted version. A missing key, a null
 * array or a wrong length leaves that property null rather than throwing.
 */
using System;
using System.Collections.Generic;
using ZalviRen.VLP.Utils;
using System.Text;

namespace ZalviRen.VLP.Models
{
	internal class BLEDiagnosticsProperties
	{
		public static List<string> CreateDiagnosticsCharacteristics()
		{

			// A new list is built on each call, so callers may change it freely. Its UUIDs must
			// stay the same strings as the keys the constructor reads.
			return new List<string>()
			{
				/*Fixture Lifetime Usage*/
				"7104a7df-7686-466d-a0d1-127a092f410c",
				/*Current Fixture Temperature*/
				"7104f759-7686-466d-a0d1-127a092f410c",
				/*Thermal FoldBack Engaged*/
				"710481f2-7686-466d-a0d1-127a092f410c",
				/*Firmware Version (Renesas MCU)*/
				"7104146b-7686-466d-a0d1-127a092f410c",
				/*Firmware Version (BLE Module)*/
				"7104b675-7686-466d-a0d1-127a092f410c",
				/*Firmware Version (Sensor)*/
				"71044b53-7686-466d-a0d1-127a092f410c",
				/*Hardware Part # (Smart Hub)*/
				"7104f6ed-7686-466d-a0d1-127a092f410c",
				/*Hardware Part # (Sensor)*/
				"71049994-7686-466d-a0d1-127a092f410c"
			};
		}

		public BLEDiagnosticsProperties(Dictionary<string, byte[]> values)
		{
			// A null dictionary leaves every property null.
			if (values != null)
			{
				LifetimeUsage = readIntBytes(values, "7104a7df-7686-466d-a0d1-127a092f410c");
				CurrentFixtureTemperature = readByte(values, "7104f759-7686-466d-a0d1-127a092f410c");
				TermalFoldbackEngaged = readByte(values, "710481f2-7686-466d-a0d1-127a092f410c");
				FirmwareRenesasMcu = readVersion4Bytes(values, "7104146b-7686-466d-a0d1-127a092f410c");
				FirmwareBleModule = readAsciiBytes(values, "7104b675-7686-466d-a0d1-127a092f410c");
				FirmwareSensor = readVersion4Bytes(values, "71044b53-7686-466d-a0d1-127a092f410c");
				HardwarePartSmartHub = readAsciiBytes(values, "7104f6ed-7686-466d-a0d1-127a092f410c");
				HardwarePartSensor = readAsciiBytes(values, "71049994-7686-466d-a0d1-127a092f410c");
			}
		}

		public int? LifetimeUsage { get; }
		public int? CurrentFixtureTemperature { get; }
		public int? TermalFoldbackEngaged { get; }
		public string FirmwareRenesasMcu { get; }
		public string FirmwareBleModule { get; }
		public string FirmwareSensor { get; }
		public string HardwarePartSmartHub { get; }
		public string HardwarePartSensor { get; }

		private int? readIntBytes(Dictionary<string, byte[]> values, string key)
		{
			if (values.ContainsKey(key))
			{
				byte[] bytes = values[key];
				if (bytes != null)
				{
					// Little-endian, so a short value is padded with zeros at the end.
					byte[] padded = new byte[Math.Max(4, bytes.Length)];
					// An array of four bytes or more is copied unchanged, while a two-byte value
					// {0x10, 0x02} becomes {0x10, 0x02, 0x00, 0x00}.
					Array.Copy(bytes, padded, bytes.Length);
					return BytesUtils.ConverFromLittleEndian(padded);
				}
			}
			return null;
		}

		private int? readByte(Dictionary<string, byte[]> values, string key)
		{
			if (values.ContainsKey(key))
			{
				byte[] bytes = values[key];
				// Only a one-byte value is accepted, read as 0 to 255; any other length gives
				// null.
				if (bytes != null && bytes.Length == 1)
				{
					return (int)(bytes[0]);
				}
			}
			return null;
		}

		private string readAsciiBytes(Dictionary<string, byte[]> values, string key)
		{
			if (values.ContainsKey(key))
			{
				byte[] bytes = values[key];
				// An empty array gives null, not an empty string.
				if (bytes != null && bytes.Length > 0)
				{
					return Encoding.GetEncoding("ASCII").GetString(bytes, 0, bytes.Length);
				}
			}
			return null;
		}

		private string readVersion4Bytes(Dictionary<string, byte[]> values, string key)
		{
			if (values.ContainsKey(key))
			{
				byte[] bytes = values[key];
				if (bytes != null && bytes.Length > 0)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < bytes.Length; i++)
					{
						sb.Append((int)(bytes[i]));
						if (i < bytes.Length - 1)
						{
							sb.Append(".");
						}
					}
					return sb.ToString();
				}
			}
			return null;
		}
	}
}
