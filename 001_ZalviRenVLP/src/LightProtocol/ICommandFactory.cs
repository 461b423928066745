/*
 * Generic factory for light-protocol commands of type T: set points, factory reset, curtsy, PIN
 * lock and unlock, test mode, calibration, time delays, photocell and on modes. Only
 * CreateMaxAndLowDimLevelCommands returns a list, and both of its trim values are nullable. With
 * no access modifier, the interface is internal to its assembly.
 */
using ZalviRen.VLP.Models;
using System.Collections.Generic;

namespace ZalviRen.VLP.LightProtocol {
    interface ICommandFactory<T> {
        T CreateGDHDaylightSetPoint(double value);
        T CreateGDHDarknessSetPoint(double value);
        T CreateFactoryResetCommand();
        T CreateCurtsyCommand();
        T CreateUnlockCommand(string pinCode);
        T CreateLockCommand(string pinCode);
        T CreateTestModeDisableCommand();
        T CreateTestModeEnableCommand();
        T CreateStartAutomaticCalibrationCommand();
        T CreateOccupancyTimeDelayCommand(TimeDelay timeDelay);
        List<T> CreateMaxAndLowDimLevelCommands(int? trimHigh, int? trimLow);
        T CreateDimToOffDelayCommand(TimeDelay timeDelay);
        T CreatePhotocellModeCommand(PhotoCellMode photoCellMode);
        T CreateWriteSetPointCommand(float calibrationFc);
        T CreateDarknessSetpointCommand(float calibrationFcDarkness);
        T CreateSetOnModeCommand(OnMode onMode);
    }
}
