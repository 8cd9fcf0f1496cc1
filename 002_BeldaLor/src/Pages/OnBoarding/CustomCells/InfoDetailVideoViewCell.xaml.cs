/*
 * Sizes the cell's video view to the full page width with a 16:9 height, computed once when the
 * cell is built.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.OnBoarding.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoDetailVideoViewCell : ViewCell
    {
        public InfoDetailVideoViewCell()
        {
            InitializeComponent();

			var deviceWidth = Application.Current.MainPage.Width;
            // A 360-wide page gives 202.5, which Math.Round's default to-even rounding makes 202.
            var videoDeviceHeight = deviceWidth * 9 / 16;
            videoWv.WidthRequest = Math.Round(deviceWidth);
            videoWv.HeightRequest = Math.Round(videoDeviceHeight);
        }
    }
}
