/*
 * Removes the page under the top one QtdPageToBack times and then pops. For a stack A,B,C,D with a
 * count of 2, it removes C, then B, and pops back to A.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XamarinUtils.PageNavigation
{
    public static class PageNavigationUtils
    {
        public static async Task BackToPage(int QtdPageToBack, INavigation Navigation)
        {
            for (int i = 0; i < QtdPageToBack; i++)
            {
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }
            await Navigation.PopAsync();
        }
    }
}
