// Stand-in for Rg.Plugins.Popup's PopupNavigation: pushes a PopupPage with PushModalAsync on
// Application.Current.MainPage.Navigation and pops it with PopModalAsync. The popup stack is
// the PopupPages on the modal stack, so a page closed by the back button leaves it too.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        static INavigation Navigation => Application.Current.MainPage.Navigation;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (animate)
                page.Animation?.Preparing(page.Content, page);
            await Navigation.PushModalAsync(page, false);
            // On the phone the popup has appeared (its OnAppearing ran) when PushAsync returns.
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            if (animate && page.Animation != null)
                await page.Animation.Appearing(page.Content, page);
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage lTop = Navigation.ModalStack.LastOrDefault() as PopupPage;
            if (lTop == null)
                throw new InvalidOperationException("No popup page is shown");
            return RemovePageAsync(lTop, animate);
        }

        // A popup under others leaves the stack too: the ones above it are taken off and put back.
        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            int lIndex = Navigation.ModalStack.ToList().IndexOf(page);
            if (lIndex < 0)
                throw new InvalidOperationException("The popup page is not shown");
            Page[] lAbove = Navigation.ModalStack.Skip(lIndex + 1).ToArray();
            foreach (Page lPage in lAbove)
                await Navigation.PopModalAsync(false);
            if (animate && page.Animation != null)
                await page.Animation.Disappearing(page.Content, page);
            await Navigation.PopModalAsync(false);
            foreach (Page lPage in lAbove)
                await Navigation.PushModalAsync(lPage, false);
        }
    }
}
