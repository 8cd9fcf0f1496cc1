// Stand-in for Rg.Plugins.Popup's PopupPage: a ContentPage that PopupNavigation pushes as a modal
// page of the app's current navigation; its Animation plays on its Content when shown and hidden.
// The background, keyboard and system padding flags are only kept: the host draws none of them.
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public bool HasKeyboardOffset { get; set; } = true;
        public bool HasSystemPadding { get; set; } = true;
        public Thickness SystemPadding { get; set; }
        public bool AndroidTalkbackAccessibilityWorkaround { get; set; }
    }
}
