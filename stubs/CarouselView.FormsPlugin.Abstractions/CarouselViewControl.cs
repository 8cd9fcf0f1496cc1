// Stand-in for CarouselView.FormsPlugin's CarouselViewControl: a ContentView that shows the item
// of ItemsSource at Position (the items the app gives are views). ShowIndicators and Orientation
// are only kept: there is no swipe on this machine.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation { Horizontal, Vertical }

    public class CarouselViewControl : ContentView
    {
        IEnumerable _itemsSource;
        int _position;

        public CarouselViewOrientation Orientation { get; set; }
        public bool ShowIndicators { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                ShowPosition();
            }
        }

        public int Position
        {
            get => _position;
            set
            {
                _position = value;
                ShowPosition();
            }
        }

        void ShowPosition() => Content = _itemsSource?.Cast<object>().ElementAtOrDefault(_position) as View;
    }
}
