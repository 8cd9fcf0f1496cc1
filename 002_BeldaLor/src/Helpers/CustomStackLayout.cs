using Xamarin.Forms;
namespace BeldaLor.Helpers {
    /// <summary>
    /// Used to count in screen toasts size. Used on ScreenUtils
    /// </summary>
    public class CustomStackLayout : Xamarin.Forms.StackLayout {
        public Label titulo { get; set; }

        public VisualElement getTitleElement() {
            return titulo;
        }
    }
}
