/*
 * Turns a Profile, or a single action such as curtsy, factory reset or rename, into an ordered
 * list of commands for one of two transports: BLE characteristic writes or VLP light-pulse
 * commands. Both paths share generateCommands and addPinCommand through the generic
 * ICommandFactory<T>, so a profile yields the same settings in the same order for either
 * transport. The payload is built first, then the helpers insert at index 0. For VLP the final
 * order is therefore sync, PIN command, payload. VLP profile payloads of more than one command are
 * wrapped in a single VLPMessageGroupCommand.
 */
using System.Collections.Generic;
using ZalviRen.VLP.LightProtocol.Commands;
using ZalviRen.VLP.Models;

namespace ZalviRen.VLP.LightProtocol
{
    public static class CommandGenerator
    {
        /// <summary>
        /// Returns only the unlock command, with no settings attached, unlike the list-producing
        /// methods below.
        /// </summary>
        public static BLECommand GenerateBLEUnlockCommand(string pinCode)
        {
            return new BLECommandFactory().CreateUnlockCommand(pinCode);
        }

        /// <summary>
        /// Gives [unlock, curtsy]: the curtsy goes in first and addPinCommand then inserts the
        /// unlock at index 0. With a null pin the list holds only the curtsy.
        /// </summary>
        public static List<BLECommand> CreateIdentificationModeToggleCommand(string pinCode)
        {
            var factory = new BLECommandFactory();
            var lightCommands = new List<BLECommand>();
            lightCommands.Add(factory.CreateCurtsyCommand());
            addPinCommand(factory, lightCommands, pinCode);

            return lightCommands;
        }

        public static List<BLECommand> GenerateBLEFactoryResetCommands(string pinCode)
        {
            var factory = new BLECommandFactory();
            var lightCommands = new List<BLECommand>();
            lightCommands.Add(factory.CreateFactoryResetCommand());
            addPinCommand(factory, lightCommands, pinCode);
            
            return lightCommands;
        }

        public static List<BLECommand> GenerateBLEChangeNameCommand(string name, string pinCode)
        {
            var factory = new BLECommandFactory();
            var lightCommands = new List<BLECommand>();
            lightCommands.Add(factory.CreateChangeDeviceName(name));
            addPinCommand(factory, lightCommands, pinCode);
            
            return lightCommands;
        }

        /// <summary>
        /// Order comes out as sync, unlock, curtsy, because each helper inserts at index 0 and the
        /// last insert lands first.
        /// </summary>
        public static List<VLPCommand> GenerateVLPCurtsyCommand(string pinCode)
        {
            VLPCommandFactory factory = new VLPCommandFactory();
            var lightCommands = new List<VLPCommand>();
            lightCommands.Add(factory.CreateCurtsyCommand());
            addPinCommand(factory, lightCommands, pinCode);
            addVLPSyncCommand(lightCommands);

            return lightCommands;
        }

        public static List<VLPCommand> GenerateVLPFactoryReset(string pinCode)
        {
            VLPCommandFactory factory = new VLPCommandFactory();
            var lightCommands = new List<VLPCommand>();
            lightCommands.Add(factory.CreateFactoryResetCommand());
            addPinCommand(factory, lightCommands, pinCode);
            addVLPSyncCommand(lightCommands);

            return lightCommands;
        }

        /// <summary>
        /// With an empty profile the payload is empty, so addPinCommand inserts a lock rather than
        /// an unlock, giving [sync, lock]. With a null pin as well, only [sync] is returned.
        /// </summary>
        public static List<VLPCommand> GenerateVLPCommands(Profile profile)
        {
            var lightCommands = new List<VLPCommand>();
            VLPCommandFactory factory = new VLPCommandFactory();

            var commands = generateCommands(profile, factory);

            // A single command is sent as is. Two or more become one group command, so the list
            // that follows sync and PIN always has at most one payload entry.
            if (commands.Count == 1)
            {
                lightCommands.Add(commands[0]);
            }
            else if (commands.Count > 0)
            {
                VLPMessageGroupCommand groupCommand = new VLPMessageGroupCommand();

                foreach (var lightCommand in commands)
                {
                    groupCommand.AddCommandToGroup(lightCommand);
                }

                lightCommands.Add(groupCommand);
            }

            // Must run before addVLPSyncCommand: both insert at the front, and swapping them would
            // put the PIN command ahead of the sync.
            addPinCommand(factory, lightCommands, profile.Pin);
            addVLPSyncCommand(lightCommands);

            return lightCommands;
        }

        /// <summary>
        /// BLE commands are not grouped and get no sync command. Each stays a separate
        /// characteristic write, preceded only by the PIN command.
        /// </summary>
        public static List<BLECommand> GenerateBLECommands(Profile profile)
        {
            var factory = new BLECommandFactory();
            var lightCommands = generateCommands(profile, new BLECommandFactory());
            addPinCommand(factory, lightCommands, profile.Pin);
            return lightCommands;
        }

        /// <summary>
        /// A null pin adds nothing. When the list is empty the lock command is inserted; otherwise
        /// the unlock command is. Either way it goes to index 0 so it is sent before everything
        /// already in the list.
        /// </summary>
        private static void addPinCommand<T>(ICommandFactory<T> factory, List<T> cmds, string pinCode)
        {
            if (pinCode != null)
            {
                if (cmds.Count == 0)
                {
                    cmds.Insert(0, factory.CreateLockCommand(pinCode));
                }
                else
                {
                    cmds.Insert(0, factory.CreateUnlockCommand(pinCode));
                }
            }
        }

        /// <summary>
        /// Always inserted at index 0, so it must be the last insert for the sync to be sent first.
        /// </summary>
        private static void addVLPSyncCommand(List<VLPCommand> cmds)
        {
            cmds.Insert(0, new VLPSyncCommand());
        }

        /// <summary>
        /// Appends commands in a fixed order: trims, test mode, occupancy delay, dim-to-off delay,
        /// photocell mode, manual set points, on mode, and automatic calibration last. Each setting
        /// that is null is skipped, so an all-null profile yields an empty list.
        /// </summary>
        private static List<T> generateCommands<T>(Profile profile, ICommandFactory<T> factory)
        {
            List<T> cmds = new List<T>();

            double? trimHigh = profile.TrimHigh;
            double? trimLow = profile.TrimLow;

            if (trimHigh.HasValue || trimLow.HasValue)
            {
                // Doubles are truncated, not rounded: a TrimHigh of 75.9 is passed as 75. A side
                // whose value is null is passed as null, so the factory emits only the trims that
                // are set.
                foreach (var cmd in factory.CreateMaxAndLowDimLevelCommands(trimHigh != null ? (int?) (int) trimHigh : null,
                             trimLow != null ? (int?) (int) trimLow : null))
                {
                    cmds.Add(cmd);
                }
            }

            // Only Disable and Enable produce a command; any other TestMode value adds nothing.
            if (profile.TestMode != null)
            {
                if (profile.TestMode == TestMode.Disable)
                {
                    cmds.Add(factory.CreateTestModeDisableCommand());
                }
                else if (profile.TestMode == TestMode.Enable)
                {
                    cmds.Add(factory.CreateTestModeEnableCommand());
                }
            }

            if (profile.OccupancyTimeDelay != null)
            {
                cmds.Add(factory.CreateOccupancyTimeDelayCommand((TimeDelay) profile.OccupancyTimeDelay));
            }

            if (profile.DimToOfDelay != null)
            {
                cmds.Add(factory.CreateDimToOffDelayCommand((TimeDelay) profile.DimToOfDelay));
            }

            if (profile.PhotoCellMode != null)
            {
                cmds.Add(factory.CreatePhotocellModeCommand((PhotoCellMode) profile.PhotoCellMode));
            }

            // With lifted nullable comparison, a null PhotoCellMode counts as "not Disabled".
            // Manual set points are therefore still sent when no photocell mode is set, and are
            // skipped only for an explicit Disabled.
            if (profile.PhotoCellMode != PhotoCellMode.Disabled &&
                profile.CalibrationMode == CalibrationMode.Manual)
            {
                if (profile.CalibrationFc.HasValue)
                {
                    // GDH sensors take the set point through a lookup table of allowed values,
                    // keeping the double. Other sensors go through the float foot-candle scale.
                    if (profile.Sensor.IsGDH)
                    {
                        cmds.Add(factory.CreateGDHDaylightSetPoint((double) profile.CalibrationFc));
                    }
                    else
                    {
                        cmds.Add(factory.CreateWriteSetPointCommand((float) profile.CalibrationFc));    
                    }    
                }

                if (profile.CalibrationFcDarkness.HasValue)
                {
                    if (profile.Sensor.IsGDH)
                    {
                        cmds.Add(factory.CreateGDHDarknessSetPoint((double) profile.CalibrationFcDarkness));
                    }
                    else
                    {
                        cmds.Add(factory.CreateDarknessSetpointCommand((float) profile.CalibrationFcDarkness));    
                    }
                }
            }

            if (profile.OnMode != null)
            {
                cmds.Add(factory.CreateSetOnModeCommand(profile.OnMode));
            }

            // Comes after all other settings, so the automatic calibration request is the last
            // payload command.
            if (profile.CalibrationMode == CalibrationMode.Auto)
            {
                cmds.Add(factory.CreateStartAutomaticCalibrationCommand());
            }

            return cmds;
        }
    }
}
