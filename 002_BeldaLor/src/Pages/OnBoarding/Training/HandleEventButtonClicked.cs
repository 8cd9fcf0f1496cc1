/*
 * Declares a void callback type with no arguments for button clicks.
 */
namespace BeldaLor.Pages.OnBoarding.Training
{
    public delegate void HandleEventButtonClicked();
}
