/*
 * Camera contract: Open reports success as a bool, plus flashlight on and off.
 */
namespace ZalviRen.VLP.Camera {
    public interface ICamera {
        bool Open();
        void Close();
        void TurnFlashLightOn();
        void TurnFlashLightOff();
    }
}
