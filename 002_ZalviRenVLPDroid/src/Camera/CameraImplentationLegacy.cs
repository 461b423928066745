/*
 * Controls the device torch through the legacy Android camera API. Open must succeed first: it
 * opens the camera, starts a preview on a dummy texture, and prepares two parameter sets that
 * differ only in flash mode. The toggle methods apply one of these sets, and Close stops the
 * preview and releases the camera.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Hardware;
using ZalviRen.VLP.Camera;

namespace ZalviRen.VLP.Droid.Camera
{
    public class CameraImplentationLegacy: ICamera
    {
		private Android.Hardware.Camera camera;
		private Android.Hardware.Camera.Parameters parametersOn;
		private Android.Hardware.Camera.Parameters parametersOff;

        public CameraImplentationLegacy()
        {}

		public void Close()
		{
			if (camera != null)
			{
				camera.StopPreview();
				camera.Release();
			}
		}

		public bool Open()
		{
			// With no argument, Open picks the first back-facing camera and returns null on a
			// device without one.
			camera = Android.Hardware.Camera.Open();
            if (camera == null)
			{
				return false;
			}
			camera.StartPreview();
			try
			{
				camera.SetPreviewTexture(new SurfaceTexture(0));
			}
			catch (Java.IO.IOException)
			{
			}
			Android.Hardware.Camera.Parameters p = camera.GetParameters();
            if (p.FlashMode == null)
			{
				return false;
			}
			IList<string> supportedFlash = p.SupportedFlashModes;
			// If the only supported mode is off, there is no usable flash, so Open reports
			// failure.
			if (supportedFlash == null || supportedFlash.Count == 0 || (supportedFlash.Count == 1 && supportedFlash[0] == Android.Hardware.Camera.Parameters.FlashModeOff))
			{
				return false;
			}
			parametersOff = camera.GetParameters();
			parametersOff.FlashMode = Android.Hardware.Camera.Parameters.FlashModeOff;
			parametersOn = camera.GetParameters();
			parametersOn.FlashMode = Android.Hardware.Camera.Parameters.FlashModeTorch;
			return true;
		}

		public void TurnFlashLightOff()
		{
			// Needs a successful Open; otherwise camera or parametersOff is still null.
			camera.SetParameters(parametersOff);
		}

		public void TurnFlashLightOn()
		{
			camera.SetParameters(parametersOn);
		}
	}
}
