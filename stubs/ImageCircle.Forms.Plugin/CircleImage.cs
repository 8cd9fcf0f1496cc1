// Stand-in for ImageCircle.Forms.Plugin's CircleImage: an Image clipped to the circle (ellipse)
// that fits its size.
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Clip = new EllipseGeometry(new Point(width / 2, height / 2), width / 2, height / 2);
        }
    }
}
