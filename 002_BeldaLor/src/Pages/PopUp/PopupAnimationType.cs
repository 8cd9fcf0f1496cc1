/*
 * A byte-backed set of popup animation kinds: fade in, or slide from the left, right or bottom.
 */
namespace BeldaLor.Pages.PopUp
{
    public enum PopupAnimationType : byte
    {
        //Fade In
        patFadeIn,
        patSlideFromLeft,
        patSlideFromRight,
        patSlideFromBottom
    };
}
