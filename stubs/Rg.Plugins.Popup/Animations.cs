// Stand-in for Rg.Plugins.Popup's animations: the fade and the move of a popup's content, run
// with Xamarin.Forms' FadeTo and TranslateTo for DurationIn/DurationOut with EasingIn/EasingOut.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// This stub has only Left, Right and Bottom, unlike Rg.Plugins.Popup, which also offers Center
    /// and Top. So a move from or to the top, or one that starts in place, cannot be chosen here.
    /// </summary>
    public enum MoveAnimationOptions { Left, Right, Bottom }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;

        public abstract void Preparing(View content, PopupPage page);
        public abstract Task Appearing(View content, PopupPage page);
        public abstract Task Disappearing(View content, PopupPage page);
    }

    // The page's background is not drawn on this machine, so HasBackgroundAnimation is only kept.
    public abstract class FadeBackgroundAnimation : BaseAnimation
    {
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class FadeAnimation : FadeBackgroundAnimation
    {
        public override void Preparing(View content, PopupPage page)
        {
            if (content != null)
                content.Opacity = 0;
        }

        public override Task Appearing(View content, PopupPage page) =>
            content?.FadeTo(1, DurationIn, EasingIn) ?? Task.CompletedTask;

        public override Task Disappearing(View content, PopupPage page) =>
            content?.FadeTo(0, DurationOut, EasingOut) ?? Task.CompletedTask;
    }

    public class MoveAnimation : FadeBackgroundAnimation
    {
        readonly MoveAnimationOptions _positionIn;
        readonly MoveAnimationOptions _positionOut;

        public MoveAnimation(MoveAnimationOptions positionIn, MoveAnimationOptions positionOut)
        {
            _positionIn = positionIn;
            _positionOut = positionOut;
        }

        static Point Offset(MoveAnimationOptions pPosition, PopupPage pPage) =>
            pPosition == MoveAnimationOptions.Bottom ? new Point(0, pPage.Height)
            : new Point(pPosition == MoveAnimationOptions.Left ? -pPage.Width : pPage.Width, 0);

        public override void Preparing(View content, PopupPage page)
        {
            if (content == null)
                return;
            Point lOffset = Offset(_positionIn, page);
            content.TranslationX = lOffset.X;
            content.TranslationY = lOffset.Y;
        }

        public override Task Appearing(View content, PopupPage page) =>
            content?.TranslateTo(0, 0, DurationIn, EasingIn) ?? Task.CompletedTask;

        public override Task Disappearing(View content, PopupPage page)
        {
            Point lOffset = Offset(_positionOut, page);
            return content?.TranslateTo(lOffset.X, lOffset.Y, DurationOut, EasingOut) ?? Task.CompletedTask;
        }
    }
}
