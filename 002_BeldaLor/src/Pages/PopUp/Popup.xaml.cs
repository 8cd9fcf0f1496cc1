/*
 * Hosts a modal popup page that fills its header, body and footer (or a single alternative body)
 * from data templates each time it appears, and opens or closes itself through the popup
 * navigation service. Choosing an animation type replaces the page animation and applies the
 * configured duration and easing. When a built view has a public getTitleElement method, that
 * method is remembered; on show, with an accessibility service on, its result becomes a level-one
 * heading and takes focus. Show and close raise events whose subscribers are removed when the page
 * disappears, so handlers must be attached again before each show.
 */
using System;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Effects.Semantic;

namespace BeldaLor.Pages.PopUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Popup : PopupPage
    {
        /// <summary>
        /// Built only when none of the header, content and footer templates is set.
        /// </summary>
        public DataTemplate contentViewExtra { get; set; }
        public DataTemplate headerTemplate { get; set; }
        public DataTemplate contentTemplate { get; set; }
        public DataTemplate footerTemplate { get; set; }
        private PopupAnimationType _animationType;
        /// <summary>
        /// Element that opened the popup; focus goes back to it after closing when it is a
        /// VisualElement.
        /// </summary>
        private object popupSender { get; set; }
        private VisualElement elementTitle { get; set; }
        /// <summary>
        /// Title lookup found on the first built view whose type has a public getTitleElement
        /// method, invoked on elementTitleInstance when the popup is shown.
        /// </summary>
        MethodInfo elementTitleMethod { get; set; }
        object elementTitleInstance { get; set; }

        void configElementTitle(object pTemplate, object pInstance)
        {
            // The first view with a title method wins, so later templates built in the same pass
            // leave it unchanged.
            if (elementTitleMethod != null)
            {
                return;
            }
            Type type = pTemplate.GetType();
            elementTitleMethod = type.GetMethod("getTitleElement");
            // If the method is found but the instance is null, the method is still kept, and the
            // later invoke gets a null target.
            if (elementTitleMethod != null && pInstance != null)
            {
                elementTitleInstance = pInstance;
            }
        }
        public PopupAnimationType animationType 
        { 
            get 
			{
				return _animationType;
			}
            set 
			{
				_animationType = value;
                // Values not listed here leave the current Animation unchanged, and the duration
                // and easing below are still applied to it.
                switch (value)
                {
                    case PopupAnimationType.patFadeIn:
                        Animation = new FadeAnimation();
                        break;
                    case PopupAnimationType.patSlideFromRight:
                        Animation = new MoveAnimation(MoveAnimationOptions.Right, MoveAnimationOptions.Right);
                        break;
                    case PopupAnimationType.patSlideFromLeft:
                        Animation = new MoveAnimation(MoveAnimationOptions.Left, MoveAnimationOptions.Left);
                        break;
                    case PopupAnimationType.patSlideFromBottom:
                        Animation = new MoveAnimation(MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom);
                        break;
                }
                if (Animation is Rg.Plugins.Popup.Animations.Base.BaseAnimation baseAnimation)
                {
                    // The duration is read only at this point, so animationDuration must be set
                    // before animationType to take effect.
                    baseAnimation.DurationIn = animationDuration;
                    baseAnimation.DurationOut = animationDuration;
                    baseAnimation.EasingIn = Easing.CubicInOut;
                    baseAnimation.EasingOut = Easing.CubicInOut;
                }
                if (Animation is Rg.Plugins.Popup.Animations.Base.FadeBackgroundAnimation fadeBackgroundAnimation)
                {
                    fadeBackgroundAnimation.HasBackgroundAnimation = true;
                }
                else if (Animation is FadeAnimation fadeAnimation)
                {
                    fadeAnimation.HasBackgroundAnimation = true;
                }
            }
        }
        /// <summary>
        /// Milliseconds, used for both the in and out animations.
        /// </summary>
        public uint animationDuration { get; set; } = 400;

        public Popup(object pSender)
        {
            InitializeComponent();
            // Example: a bottom safe-area padding of 34 gives the stack a bottom margin of -39 and
            // the frame a bottom margin of 44; with no padding they get -5 and a uniform 20.
            double paddingBottom = App.statusBarService.getSafeAreaPadding().Bottom;
            if (paddingBottom > 0)
			{
                stackPopup.Margin = new Thickness(0, 0, 0, -(paddingBottom + 5));
                frame.Margin = new Thickness(20, 20, 20, paddingBottom + 10);
            }
            else
			{
                stackPopup.Margin = new Thickness(0, 0, 0, -5);
                frame.Margin = new Thickness(20);
            }
            AndroidTalkbackAccessibilityWorkaround = true;
            popupSender = pSender;
        }

        void buildTemplates()
        {
            // Any of the three section templates selects the framed layout; otherwise the footer
            // stack with the single extra content is shown instead.
            if (headerTemplate != null || contentTemplate != null || footerTemplate != null)
            {
                frame.IsVisible = true;
                if (headerTemplate != null)
                {
                    // A template whose content is not a View leaves that section's Content null,
                    // but the object is still checked for a title method.
                    object viewHeader = headerTemplate.CreateContent();
                    if (viewHeader != null)
                    {
                        header.Content = viewHeader as View;
                        configElementTitle(viewHeader, header.Content);
                    }
                }
                if (contentTemplate != null)
                {
                    object viewContent = contentTemplate.CreateContent();
                    if (viewContent != null)
                    {
                        content.Content = viewContent as View;
                        configElementTitle(viewContent, content.Content);
                    }
                }
                if (footerTemplate != null)
                {
                    object viewFooter = footerTemplate.CreateContent();
                    if (viewFooter != null)
                    {
                        footer.Content = viewFooter as View;
                        configElementTitle(viewFooter, footer.Content);
                    }
                }
			}
            else
			{
                stackFooter.IsVisible = true;
				if (contentViewExtra != null)
                {
                    object viewContent = contentViewExtra.CreateContent();
                    if (viewContent != null)
                    {
                        contentView.Content = viewContent as View;
                        configElementTitle(viewContent, contentView.Content);
                    }
                }
			}
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the section views are recreated each time the popup is
            // shown again.
            buildTemplates();
        }

        protected override void OnDisappearing()
        {
			//clean all delegates 
			if(onPopupShow!=null)
			foreach (EventHandler handler in onPopupShow.GetInvocationList()) {
                onPopupShow -= handler; //for each supscriptor in the list remove it
            }
			if(onPopupClose!=null)
			foreach (EventHandler handler in onPopupClose.GetInvocationList()) {
                onPopupClose -= handler; //for each supscriptor in the list remove it
            }
			if(afterPopupClose!=null)
			foreach (EventHandler handler in afterPopupClose.GetInvocationList()) {
                afterPopupClose -= handler; //for each supscriptor in the list remove it
            }

            base.OnDisappearing();
        }

        // Callback
        public event EventHandler onPopupShow;
        public async void showPopup()
        {   
  			// first of all the pop is showed            
			_closed = false;
			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(this);

			if(App.IsAccessibilityServiceIsOn()) {
			
					// With no title method found, this yields null and the heading and focus steps
					// are skipped.
					elementTitle = (VisualElement)elementTitleMethod?.Invoke(elementTitleInstance, null);
			
					if (elementTitle != null) {
			
						SemanticEffect.SetSemanticInclusion(elementTitle, SemanticInclusion.Include);
			
						SemanticEffect.SetHeadingLevel(elementTitle, HeadingLevel.Level1);
			
						App.AccessibilityFocus(elementTitle);
			
					}
			
				}
			

			// Raised only after the push has finished, so subscribers see the popup already on the
			// stack.
			onPopupShow?.Invoke(this, EventArgs.Empty);
        }

        // Callback
        public event EventHandler onPopupClose;
        public event EventHandler afterPopupClose;
        /// <summary>
        /// Guards closePopup so that repeated background taps or calls raise the close events and
        /// remove the page only once.
        /// </summary>
        bool _closed = false;
        public async void closePopup()
        {

            if(!_closed) {
                _closed = true;
            onPopupClose?.Invoke(this, EventArgs.Empty);
			
			// Captured before removal because removing the page can run OnDisappearing, which
			// clears afterPopupClose; the local copy still invokes the handlers that were
			// subscribed.
			EventHandler afterClose = afterPopupClose;
			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);

            afterClose?.Invoke(this, EventArgs.Empty);

                // BUG-446511 Cuando se cierra un popup por navegar hacia atrás con el botón de teclado de android
                // cierra el popup correctamente pero el focus puede quedar en un elemento que no sea del popup,
                // por lo tanto se coloca en el elemento que disparó el popup.
                if (App.IsAccessibilityServiceIsOn() && popupSender != null)
                {
                    // Senders that are not VisualElements get no focus change.
                    if (popupSender is VisualElement senderElement)
                    {
                        App.AccessibilityFocus(senderElement);
                    }
                }

            }

        }

        public View contentInstance
        {
            // Null until the content template has been built, or when the created content was not
            // a View.
            get { return content?.Content; }
        }

        public View headerInstance
        {
            get { return header?.Content; }
        }

        public View footerInstance
        {
            get { return footer?.Content; }
        }

        public View extraContentInstance
        {
            // Filled only in the layout used when no section template is set.
            get { return contentView?.Content; }
        }

        // User tap to the Popup, avoid to close the popup when the Popup is did tap
        void emptyTapped(object pSender, EventArgs pE)
		{
		}

		// User Tap to the background, close the popup
		void backgroundTapped(object pSender, EventArgs pE)
		{
			// Going through closePopup keeps the single-close guard and raises the same events as
			// a programmatic close.
			closePopup();
		}
    }
}
