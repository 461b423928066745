// Stand-in for Android.Graphics.SurfaceTexture: the preview target the legacy camera code attaches;
// the torch stand-in draws nothing on it.
namespace Android.Graphics
{
    public class SurfaceTexture
    {
        public SurfaceTexture(int texName)
        {
        }
    }
}
