/*
 * Builds the BLE commands for each sensor setting: each method pairs a fixed identifier string
 * with a one-byte or byte-array payload. Models such as TimeDelay, OnMode and PhotoCellMode, and
 * foot-candle values, are converted to that payload through their protocol values or
 * ProtocolValues. Settings this transport lacks come back as BLEUnsupportedCommand, while
 * unlocking and trim levels use dedicated BLECommand subclasses.
 */
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;
using System.Collections.Generic;
using System.Text;

namespace ZalviRen.VLP.LightProtocol
{
    public class BLECommandFactory : ICommandFactory<BLECommand>
    {
        public BLECommand CreateChangeDeviceName(string name)
        {
            // The name is sent as its UTF-8 bytes, so the payload length is the byte count, not
            // the character count; a name with accented letters yields more bytes than characters.
            return new BLECommand("58feaad1-d0b0-4585-8cb8-6a09031cce2d",   System.Text.Encoding.UTF8.GetBytes(name));
        }

        public BLECommand CreateGDHDaylightSetPoint(double value)
        {
            // No payload is built for either GDH set point; callers get a BLEUnsupportedCommand
            // whatever the value.
            return new BLEUnsupportedCommand();
        }

        public BLECommand CreateGDHDarknessSetPoint(double value)
        {
            return new BLEUnsupportedCommand();
        }

        public BLECommand CreateFactoryResetCommand()
        {
            return new BLECommand("7104e873-7686-466d-a0d1-127a092f410c", ProtocolValues.BLE_RESTORE_DEFAULT_PARAMETERS_VALUE);
        }

        public BLECommand CreateCurtsyCommand()
        {
            return new BLECommand("7104d4b9-7686-466d-a0d1-127a092f410c", (byte)1);
        }

        public BLECommand CreateDarknessSetpointCommand(float fc)
        {
            return new BLECommand("7104e8f1-7686-466d-a0d1-127a092f410c", ProtocolValues.ConvertFootCandleToVLPTransmittableByte(fc));
        }

        public BLECommand CreateDimToOffDelayCommand(TimeDelay timeDelay)
        {
            return new BLECommand("7104f3a3-7686-466d-a0d1-127a092f410c", timeDelay.ProtocolValue);
        }

        public BLECommand CreateOccupancyTimeDelayCommand(TimeDelay timeDelay)
        {
            return new BLECommand("71041bbe-7686-466d-a0d1-127a092f410c", timeDelay.ProtocolValue);
        }

        public BLECommand CreatePhotocellModeCommand(PhotoCellMode photoCellMode)
        {
            return new BLECommand("710495a8-7686-466d-a0d1-127a092f410c", ProtocolValues.ConvertPhotoCellMode(photoCellMode));
        }

        public BLECommand CreateSetOnModeCommand(OnMode onMode)
        {
            return new BLECommand("71048df9-7686-466d-a0d1-127a092f410c", (byte) onMode.ProtocolValue);
        }

        public BLECommand CreateStartAutomaticCalibrationCommand()
        {
            return new BLECommand("7104fb5e-7686-466d-a0d1-127a092f410c", ProtocolValues.START_AUTOMATIC_CALIBRATION_VALUE);
        }

        public BLECommand CreateTestModeDisableCommand()
        {
            // Enable and disable share one identifier and differ only in the payload value taken
            // from ProtocolValues.
            return new BLECommand("71047c4f-7686-466d-a0d1-127a092f410c", ProtocolValues.EXIT_TEST_MODE_VALUE);
        }

        public BLECommand CreateTestModeEnableCommand()
        {
            return new BLECommand("71047c4f-7686-466d-a0d1-127a092f410c", ProtocolValues.ENTER_TEST_MODE_VALUE);
        }

        public BLECommand CreateUnlockCommand(string pinCode)
        {
            return new BLEUnlockAndEncryptCommand(pinCode);
        }

        public BLECommand CreateLockCommand(string pinCode)
        {
            // Locking yields the same command as unlocking: a BLEUnlockAndEncryptCommand built
            // from the PIN.
            return CreateUnlockCommand(pinCode);
        }

        public BLECommand CreateWriteSetPointCommand(float calibrationFc)
        {
            return new BLECommand("71048bec-7686-466d-a0d1-127a092f410c", ProtocolValues.ConvertFootCandleToVLPTransmittableByte( calibrationFc));
        }

        public List<BLECommand> CreateMaxAndLowDimLevelCommands(int? trimHigh, int? trimLow)
        {
            // Both trim levels, either of which may be null, go into one BLESetTrimCommand, so the
            // list always holds exactly one command.
            return new List< BLECommand>() {  new BLESetTrimCommand(trimHigh, trimLow) };
        }


    }
}
