/*
 * Tab renderer that acts only on CustomTabbedPage: once the base renderer has built its views, it
 * paints the Material tab strip white and colours the selected-tab indicator from the page's
 * SelectedTabLineColor.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using BeldaLor.CustomUIComponents.Tabs;
using Google.Android.Material.Tabs;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
namespace CustomRendererExample.Droid {
    public class CustomTabbedPageRenderer : TabbedPageRenderer {
        public CustomTabbedPageRenderer(Context context) : base(context) {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TabbedPage> e) {
            base.OnElementChanged(e);
            CustomTabbedPage customTabbedPage = e.NewElement as CustomTabbedPage;
            if (customTabbedPage != null) {
                // Assumes the tab strip is the second child of the renderer's view group; a
                // different layout would make this cast fail.
                TabLayout tabLayout = (TabLayout)base.ViewGroup.GetChildAt(1);
                tabLayout.Background = new ColorDrawable(Android.Graphics.Color.White);
                tabLayout.SetSelectedTabIndicatorColor(customTabbedPage.SelectedTabLineColor.ToAndroid());
            }
        }
    }
}
