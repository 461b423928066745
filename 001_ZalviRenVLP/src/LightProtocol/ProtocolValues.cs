/*
 * Holds the byte values and conversions shared by the command factories. It turns percentages,
 * foot-candles and modes into the single value byte each command carries.
 */
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;
using System;

namespace ZalviRen.VLP.LightProtocol
{
    public static class ProtocolValues
    {
        /// <summary>
        /// Sentinel set-point value. It sits at index 0 of the GDH lookup table, so it maps to byte
        /// 0.
        /// </summary>
        public static readonly int DARKNES_DAYLIGHT_SET_POINT_SET_NOW = -1000;

        /// <summary>
        /// Curtsy, factory reset (VLP) and automatic calibration all use the RESET_COMMAND type in
        /// VLPCommandFactory. They are told apart only by these values: 0x00, 0x02 and 0x01.
        /// </summary>
        public static byte CURTSY_COMMAND_VALUE = 0x00;
        public static byte ENTER_TEST_MODE_VALUE = 0x00;
        public static byte EXIT_TEST_MODE_VALUE = 0x01;
        public static byte START_AUTOMATIC_CALIBRATION_VALUE = 0x01;
        public static byte TOGGLE_TEST_MODE_COMMAND = 0x02;
        public static byte BLE_RESTORE_DEFAULT_PARAMETERS_VALUE = 0x01;
        public static byte VLP_RESTORE_DEFAULT_PARAMETERS_VALUE = 0x02;

        /// <summary>
        /// Integer division truncates: 75 becomes 7 and 100 becomes 10.
        /// </summary>
        public static byte ConvertToDimLevel(int dimPercentage)
        {
            return (byte)(dimPercentage / 10);
        }

        /// <summary>
        /// Only the first byte is used and scaled back: 7 becomes 70, so 75 written and read back
        /// returns 70. Null or empty input gives 0.
        /// </summary>
        public static int ConvertFromDimLevel(byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                return 0;
            }
            return value[0] * 10;
        }

        public static byte ConvertPhotoCellMode(PhotoCellMode mode)
        {
            return (byte)mode;
        }

        /// <summary>
        /// Piecewise scale. Example: 0.05 gives 1, 2.34 gives 23, 50 gives 140, 150 gives 195, and
        /// 1000 is capped at 200. The middle branch truncates through the byte cast, so 10.5 gives
        /// 100.
        /// </summary>
        public static byte ConvertFootCandleToVLPTransmittableByte(float footCandle)
        {
            if (footCandle <= 0.1) return 1;
            if (footCandle < 10) return (byte) Math.Round(footCandle * 10);
            if (footCandle <= 100) return (byte) (100 + footCandle - 10);
            return (byte) Math.Min(200, 190 + (footCandle - 100) / 10);
        }

        public static byte ConvertGDHFootCandleToVLPTransmittableByte(double footCandle)
        {
            // Daylight/Darkness calibration
            var fcVLPAllowedValues = new double[] {
                DARKNES_DAYLIGHT_SET_POINT_SET_NOW, //Now
                0.1,
                1,
                4,
                8,
                16,
                24,
                32,
                48,
                64,
                80,
                96,
                128,
                192,
                256
            };

            // The result is the index of the exact match, e.g. 16 gives 5 and the "now" sentinel
            // gives 0. Values between entries, such as 20, are not matched.
            for(int fc = 0; fc < fcVLPAllowedValues.Length; fc++) {
                if(fcVLPAllowedValues[fc] == footCandle) {
                    return (byte) fc;
                }
            }
            return 0; // Return 0 if there is no match
        }
    }
}
