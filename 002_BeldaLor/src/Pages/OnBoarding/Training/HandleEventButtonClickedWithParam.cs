/*
 * Declares a void callback that receives the Xamarin.Forms Button involved.
 */
using Xamarin.Forms;

namespace BeldaLor.Pages.OnBoarding.Training
{
    public delegate void HandleEventButtonClickedWithParam(Button pButton);
}
