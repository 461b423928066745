// Stands in for FFImageLoading.Forms' CachedImage (the image view with a download and memory
// cache). Here it is a plain Xamarin.Forms Image: the images are the app's own bundled files, so
// the platform's image handling shows them without a cache of its own.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
