/*
 * Android platform hook that exposes an activity's Finish call to shared code.
 */
namespace ZalviRen.VLP.AndroidImpl {
    public interface IAndroidActivity {
        void Finish();
    }
}
