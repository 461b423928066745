/*
 * Builds VLP commands for each profile setting, as required by ICommandFactory<VLPCommand>. Most
 * settings become a VLPFourByteCommand built from a command-type byte and one value byte,
 * converted through ProtocolValues. PIN handling uses dedicated lock and unlock command types that
 * take the PIN as a number.
 */
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;
using System.Collections.Generic;

namespace ZalviRen.VLP.LightProtocol
{
    public class VLPCommandFactory :
        ICommandFactory<VLPCommand>
    {
        /// <summary>
        /// The value byte is the table index from ConvertGDHFootCandleToVLPTransmittableByte. A
        /// value not in the table is sent as 0.
        /// </summary>
        public VLPCommand CreateGDHDaylightSetPoint(double value)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.GDH_DAYLIGHT_SET_POINT,
                ProtocolValues.ConvertGDHFootCandleToVLPTransmittableByte(value));
        }

        public VLPCommand CreateGDHDarknessSetPoint(double value)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.GDH_DARKNESS_SET_POINT,
                ProtocolValues.ConvertGDHFootCandleToVLPTransmittableByte(value));
        }

        /// <summary>
        /// Same command type as curtsy and automatic calibration; only the value byte distinguishes
        /// them.
        /// </summary>
        public VLPCommand CreateFactoryResetCommand()
        {
            return new VLPFourByteCommand((byte)VLPCommandType.RESET_COMMAND, ProtocolValues.VLP_RESTORE_DEFAULT_PARAMETERS_VALUE);
        }

        public VLPCommand CreateCurtsyCommand()
        {
            return new VLPFourByteCommand((byte)VLPCommandType.RESET_COMMAND, ProtocolValues.CURTSY_COMMAND_VALUE);
        }

        public VLPCommand CreateDarknessSetpointCommand(float fc)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.DARK_SET, ProtocolValues.ConvertFootCandleToVLPTransmittableByte(fc));
        }

        public VLPCommand CreateDimToOffDelayCommand(TimeDelay timeDelay)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.DIM_TO_OFF_DELAY_COMMAND_VALUE, timeDelay.ProtocolValue);
        }

        public VLPCommand CreateOccupancyTimeDelayCommand(TimeDelay timeDelay)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.OCCUPANCY_DELAY_COMMAND, timeDelay.ProtocolValue);
        }

        public VLPCommand CreatePhotocellModeCommand(PhotoCellMode photoCellMode)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.PHOTOCELL_MODE_COMMAND, ProtocolValues.ConvertPhotoCellMode(photoCellMode));
        }

        public VLPCommand CreateSetOnModeCommand(OnMode onMode)
        {
            // The OnMode protocol value is narrowed to a byte, so only its low eight bits are
            // sent.
            return new VLPFourByteCommand((byte)VLPCommandType.ON_DIM_LEVEL_COMMAND_VALUE, (byte)onMode.ProtocolValue);
        }

        public VLPCommand CreateStartAutomaticCalibrationCommand()
        {
            return new VLPFourByteCommand((byte)VLPCommandType.RESET_COMMAND, ProtocolValues.START_AUTOMATIC_CALIBRATION_VALUE);
        }

        public VLPCommand CreateTestModeDisableCommand()
        {
            return new VLPFourByteCommand((byte)VLPCommandType.TEST_MODE_COMMAND, ProtocolValues.EXIT_TEST_MODE_VALUE);
        }

        public VLPCommand CreateTestModeEnableCommand()
        {
            return new VLPFourByteCommand((byte)VLPCommandType.TEST_MODE_COMMAND, ProtocolValues.ENTER_TEST_MODE_VALUE);
        }

        /// <summary>
        /// The PIN text is parsed as a 16-bit signed number. Non-numeric text throws
        /// FormatException and values outside -32768..32767 throw OverflowException, before any
        /// command exists.
        /// </summary>
        public VLPCommand CreateUnlockCommand(string pinCode)
        {
            return new VLPUnlockCommand(short.Parse(pinCode));
        }

        public VLPCommand CreateLockCommand(string pinCode)
        {
            return new VLPLockCommand(short.Parse(pinCode));
        }

        public VLPCommand CreateWriteSetPointCommand(float calibrationFc)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.WRITE_SET_POINT_COMMAND, ProtocolValues.ConvertFootCandleToVLPTransmittableByte(calibrationFc));
        }

        /// <summary>
        /// The list has zero, one or two commands, with max before min when both are given; a null
        /// side is skipped.
        /// </summary>
        public List<VLPCommand> CreateMaxAndLowDimLevelCommands(int? trimHigh, int? trimLow)
        {
            var list = new List<VLPCommand>();
            if (trimHigh != null)
            {
                list.Add(CreateMaxDimLevelCommand((int)trimHigh));
            }
            if (trimLow != null)
            {
                list.Add(CreateMinDimLevelCommand((int)trimLow));
            }
            return list;
        }

        /// <summary>
        /// Trim percentages are sent in tens via ConvertToDimLevel, so 75 is sent as 7.
        /// </summary>
        private VLPCommand CreateMaxDimLevelCommand(int trimHigh)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.MAX_DIM_LEVEL_COMMAND_VALUE, ProtocolValues.ConvertToDimLevel(trimHigh));
        }

        private VLPCommand CreateMinDimLevelCommand(int trimLow)
        {
            return new VLPFourByteCommand((byte)VLPCommandType.MIN_DIM_LEVEL_COMMAND_VALUE, ProtocolValues.ConvertToDimLevel(trimLow));
        }
    }
}
