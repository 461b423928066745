/*
 * Plays an alternating on/off duration list on the camera flash, on a background task. Timing
 * comes from busy-waiting on a shared Stopwatch rather than sleeping.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using ZalviRen.VLP.Camera;
using ZalviRen.VLP.Exceptions;

namespace ZalviRen.VLP.LightProtocol
{
    public class LightDataSender : ILightDataSender
    {
        private CameraHelper camera;
        private Stopwatch waitWatch = new Stopwatch();

        public LightDataSender(CameraHelper camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// Spins until the stopwatch reaches the requested time, keeping the thread busy for the
        /// whole duration. Zero or negative durations return at once.
        /// </summary>
        private void waitMs(int ms)
        {
            if (ms > 0)
            {
                waitWatch.Reset();
                waitWatch.Start();
                while (waitWatch.ElapsedMilliseconds < ms) { }
                waitWatch.Stop();
            }
        }

        public Task SendAsync(List<int> sequence)
        {
            return Task.Run(() =>
            {
                // Consumes entries in pairs: the even index is flash-on time, the odd index is
                // flash-off time. An odd trailing entry is ignored, and an empty list sends
                // nothing. If the camera closes mid-send, the returned task faults with
                // CameraClosedException.
                for (int i = 0; i < sequence.Count - 1; i += 2)
                {
                    if (!camera.IsOpened) throw new CameraClosedException();
                    camera.TurnFlashLightOn();
                    waitMs(sequence[i]);

                    if (!camera.IsOpened) throw new CameraClosedException();
                    camera.TurnFlashLightOff();
                    waitMs(sequence[i + 1]);
                }
            });
        }
    }
}
