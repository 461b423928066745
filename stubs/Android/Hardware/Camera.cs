// Stand-in for Android.Hardware.Camera (the older camera API) playing the phone's torch. Every
// switch of the torch is appended to $HOME/.zalviren/torch-switches.log as "<unix ms> on|off"
// (buffered, so the disk does not stretch the flashes, and written out on Release); Release prints
// "[torch] N switches" for the session. ZALVIREN_TORCH=none gives a phone whose
// camera has no flash (no flash mode, no supported flash modes).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Graphics;

namespace Android.Hardware
{
    public class Camera
    {
        private static readonly string LogPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalviren", "torch-switches.log");

        private readonly bool hasTorch = Environment.GetEnvironmentVariable("ZALVIREN_TORCH") != "none";
        private bool torchOn;
        private bool released;
        private int switches;
        private StreamWriter log;

        public static Camera Open()
        {
            return new Camera();
        }

        public void StartPreview()
        {
        }

        public void StopPreview()
        {
        }

        public void SetPreviewTexture(SurfaceTexture texture)
        {
        }

        public Parameters GetParameters()
        {
            if (!hasTorch)
            {
                return new Parameters(null, null);
            }
            return new Parameters(torchOn ? Parameters.FlashModeTorch : Parameters.FlashModeOff,
                new List<string> { Parameters.FlashModeOff, Parameters.FlashModeTorch });
        }

        public void SetParameters(Parameters parameters)
        {
            bool on = hasTorch && parameters.FlashMode == Parameters.FlashModeTorch;
            if (on != torchOn)
            {
                Switch(on);
            }
        }

        /// <summary>
        /// Releasing the camera puts a lit torch out, as on a phone.
        /// </summary>
        public void Release()
        {
            if (released)
            {
                return;
            }
            released = true;
            if (torchOn)
            {
                Switch(false);
            }
            log?.Dispose();
            if (hasTorch)
            {
                Console.WriteLine($"[torch] {switches} switches");
            }
        }

        private void Switch(bool on)
        {
            long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            torchOn = on;
            switches++;
            if (log == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
                log = new StreamWriter(LogPath, true);
            }
            log.Write(ms + (on ? " on" : " off") + "\n");
        }

        public class Parameters
        {
            public const string FlashModeOff = "off";
            public const string FlashModeTorch = "torch";

            internal Parameters(string flashMode, IList<string> supportedFlashModes)
            {
                FlashMode = flashMode;
                SupportedFlashModes = supportedFlashModes;
            }

            public string FlashMode { get; set; }

            public IList<string> SupportedFlashModes { get; }
        }
    }
}
