using System;

namespace ZalviRen.VLP.Camera {
    /// <summary>
    /// Wraps the platform camera for light sends. Open releases the camera again when it fails;
    /// Close may be called any number of times (the send closes it when done and the page again
    /// when popped). Switching and closing share one lock, so a close from the page cannot come
    /// between a sender's switch and the camera's release.
    /// </summary>
    public class CameraHelper {
        private ICamera camera;
        private readonly object sync = new object();

        public bool IsOpened { get; private set; }

        public CameraHelper(ICamera camera) {
            this.camera = camera;
        }

        /// <summary>
        /// False when no camera is registered or it can't be opened or has no torch.
        /// </summary>
        public bool Open() {
            lock (sync) {
                if (camera == null) {
                    return false;
                }
                try {
                    IsOpened = camera.Open();
                } catch (Exception) {
                    IsOpened = false;
                }
                if (!IsOpened) {
                    camera.Close();
                }
                return IsOpened;
            }
        }

        public void Close() {
            lock (sync) {
                if (IsOpened) {
                    IsOpened = false;
                    camera.Close();
                }
            }
        }

        public void TurnFlashLightOn() {
            lock (sync) {
                if (IsOpened) {
                    camera.TurnFlashLightOn();
                }
            }
        }

        public void TurnFlashLightOff() {
            lock (sync) {
                if (IsOpened) {
                    camera.TurnFlashLightOff();
                }
            }
        }
    }
}
