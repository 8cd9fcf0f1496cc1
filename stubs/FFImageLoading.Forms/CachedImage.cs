// Stand-in for FFImageLoading.Forms' CachedImage: a Xamarin.Forms Image (Xamarin.Forms caches
// its sources itself).
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image { }
}
