/*
 * Declares shadow settings with default values on a routing effect, which Xamarin.Forms resolves
 * to a platform effect.
 */
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Shadow
{
    public class ShadowEffect : RoutingEffect
    {
        public float radius { get; set; } = 2;
        public float opacity { get; set; } = 0.1f;
        public Color color { get; set; } = Color.Black;

        public double offsetX { get; set; } = 0;
        public double offsetY { get; set; } = 1.1f;

        /// <summary>
        /// The id passed to the base constructor must match a platform effect's registered group
        /// and effect name.
        /// </summary>
        public ShadowEffect() : base("tallario.ShadowEffect")
        {
        }
    }
}
