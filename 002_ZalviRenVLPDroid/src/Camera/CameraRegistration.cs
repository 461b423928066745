using Xamarin.Forms;
using ZalviRen.VLP.Camera;

namespace ZalviRen.VLP.Droid.Camera
{
    public static class CameraRegistration
    {
        /// <summary>
        /// Registers the torch control through the older camera interface as the ICamera that
        /// the shared code gets from DependencyService.
        /// </summary>
        public static void RegisterCameraAPI()
        {
            DependencyService.Register<ICamera, CameraImplentationLegacy>();
        }
    }
}
