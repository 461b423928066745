/*
 * Writes the high and low trim values to two separate characteristics. It first reads the current
 * values, then orders the writes so the low value never exceeds the high one between them. Writes
 * are separated by a one-second pause, and any failed write throws.
 */
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalviRen.VLP.LightProtocol.Commands
{
    public class BLESetTrimCommand : BLECommand
    {
        private const string BLE_TRIM_CHAR_UUID = "trim";
        private const string BLE_TRIM_HIGH_CHAR_UUID = "7104447b-7686-466d-a0d1-127a092f410c";
        private const string BLE_TRIM_LOW_CHAR_UUID = "7104f6a7-7686-466d-a0d1-127a092f410c";

        private int? trimHigh;
        private int? trimLow;

        /// <summary>
        /// The base command's UUID is a placeholder that is never written; WriteAsync targets the
        /// high and low characteristics directly.
        /// </summary>
        public BLESetTrimCommand(int? trimHigh, int? trimLow)
            : base(BLE_TRIM_CHAR_UUID, null)
        {
            this.trimHigh = trimHigh;
            this.trimLow = trimLow;
        }

        public override async Task<bool> WriteAsync(Connection connection, List<ICharacteristic> characteristics)
        {
            // -1 marks "not read". ConvertFromDimLevel never returns a negative, so -1 after the
            // loop means the characteristic was absent from the list.
            int currentTrimHigh = -1;
            int currentTrimLow = -1;

            foreach (var characteristic in characteristics)
            {
                if (characteristic.Uuid == BLE_TRIM_HIGH_CHAR_UUID)
                {
                    currentTrimHigh = ProtocolValues.ConvertFromDimLevel(await characteristic.ReadAsync());
                }
                else if (characteristic.Uuid == BLE_TRIM_LOW_CHAR_UUID)
                {
                    currentTrimLow = ProtocolValues.ConvertFromDimLevel(await characteristic.ReadAsync());
                }
            }

            // If either trim characteristic is missing, the method throws before writing anything.
            if (currentTrimHigh == -1 || currentTrimLow == -1)
            {
                throw new Exception("couldn't receive trim values from sensor");
            }

            Logger.D("Current values, trimHigh: " + currentTrimHigh + ", trimLow: " + currentTrimLow);
            if (trimHigh != null && trimLow != null)
            {
                // If the new low is above the current high, the high is written first. Example:
                // current 50/20, target 90/60 writes high 90, waits, then low 60. Target 40/10
                // writes low 10 first, then high 40.
                if (trimLow > currentTrimHigh)
                {
                    throwIfNotTrue(await writeHighTrim(connection, characteristics, trimHigh));
                    await waitBetweenTrimWrites();
                    throwIfNotTrue(await writeLowTrim(connection, characteristics, trimLow));
                }
                else
                {
                    throwIfNotTrue(await writeLowTrim(connection, characteristics, trimLow));
                    await waitBetweenTrimWrites();
                    throwIfNotTrue(await writeHighTrim(connection, characteristics, trimHigh));
                }
            }
            else if (trimHigh != null)
            {
                // If the new high is below the current low, the low is first lowered to the same
                // value. Example: current low 40, target high 30 writes low 30, waits, then high
                // 30.
                if (trimHigh < currentTrimLow)
                {
                    throwIfNotTrue(await writeLowTrim(connection, characteristics, trimHigh));
                    await waitBetweenTrimWrites();
                }
                throwIfNotTrue(await writeHighTrim(connection, characteristics, trimHigh));
            }
            else if (trimLow != null)
            {
                // Mirror case: for a new low of 70 against a current high of 50, the high is
                // raised to 70 before the low is written as 70.
                if (trimLow > currentTrimHigh)
                {
                    throwIfNotTrue(await writeHighTrim(connection, characteristics, trimLow));
                    await waitBetweenTrimWrites();
                }
                throwIfNotTrue(await writeLowTrim(connection, characteristics, trimLow));
            }
            
            return true;
        }

        private void throwIfNotTrue(bool value)
        {
            if (!value)
            {
                throw new Exception("Writing to characteristic fail");
            }
        }

        private Task<bool> writeHighTrim(Connection connection, List<ICharacteristic> characteristics, int? value)
        {
            Logger.D("Write high trim: " + value.ToString());
            return writeCharacteristicAsync(connection, characteristics, BLE_TRIM_HIGH_CHAR_UUID,
                new[] { ProtocolValues.ConvertToDimLevel((int)value) });
        }
        private Task<bool> writeLowTrim(Connection connection, List<ICharacteristic> characteristics, int? value)
        {
            Logger.D("Write low trim: " + value.ToString());
            return writeCharacteristicAsync(connection, characteristics, BLE_TRIM_LOW_CHAR_UUID,
                new[] { ProtocolValues.ConvertToDimLevel((int)value) });
        }

        /// <summary>
        /// Fixed one-second pause between two trim writes.
        /// </summary>
        private async Task waitBetweenTrimWrites()
        {
            await Task.Delay(1000);
        }
    }
}
