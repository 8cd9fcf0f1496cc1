/*
 * Base for pages that take part in App's cascade. initialize adds a loading mask to the root
 * layout and shows it. It then runs the subclass's internalInitialize and the cascade into
 * Content, and hides the mask in finally. finalize clears indicator subscribers, covers the page
 * with the mask, and calls internalFinalize and the cascade. The initialized flag makes repeated
 * calls of either do nothing. showOrHideFullPageActivityIndicator fades the mask in or out on the
 * main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using PelneRix.Utils;

using Xamarin.Forms;

using PelneRix.Models;
using BeldaLor.Helpers;
using BeldaLor.CustomUIComponents.Loading;
using System.Linq;

namespace BeldaLor.Pages
{
    public abstract class ContentPageBase : ContentPage, IInitializable
    {
        /// <summary>
        /// Matched by exact type via GetType, so a subclass of Grid or StackLayout as Content gets
        /// no mask.
        /// </summary>
        private static readonly List<Type> MaskableLayouts = new List<Type>() { typeof(AbsoluteLayout), typeof(StackLayout), typeof(Grid) };
        protected delegate void ShowOrHideFullPageActivityIndicatorHandler(Page pSender, bool pVisible);
        protected event ShowOrHideFullPageActivityIndicatorHandler onFullPageActivityIndicator;
        protected readonly LoadingMask _loadingMaskIndicator = new LoadingMask();
        protected ScopeInfo _scope;
        protected string getDisplayString(string pStringId)
        {
            return LocalizationExtension.getDisplayString(pStringId);
        }

        public object parameter { get; set; }

        public virtual string serverContext { get; set; } = "";

        protected abstract bool internalInitialize();

        protected abstract void internalFinalize(List<Task> pEndTasks);

        public ContentPageBase(string pServerContext)
        {
            this.serverContext = pServerContext;
            // Reads App.client at construction, so the client must already exist.
            this._scope = new ScopeInfo()
            {
                Id = App.client.employeeId,
                Name = App.client.userName,
                Detail = string.Empty,
                Image = App.client.userImage
            };
        }

        private bool _activityIndicatorAdded = false;
        private void addActivityIndicator()
        {
            Type mLayoutType = this.Content?.GetType();
            // When Content is not one of these layouts, the flag stays false and the mask is never
            // shown.
            if (ContentPageBase.MaskableLayouts.Contains(mLayoutType))
            {
                // Copies the flyout detail's padding onto the mask with the bottom negated:
                // padding 0,20,0,10 gives margin 0,20,0,-10.
                if(App.mainApplicationPage!=null)
                {
                    (var Left,var Top,var Right,var Bottom) = App.mainApplicationPage.Detail.Padding;
                    this._loadingMaskIndicator.Margin = new Thickness(Left, Top, Right, - Bottom);
                }
                switch (ContentPageBase.MaskableLayouts.IndexOf(mLayoutType))
                {
                    case 0:
                        (this.Content as AbsoluteLayout).Children.Add(this._loadingMaskIndicator, new Rectangle() { Left = 0, Top = 0, Height = 1, Width = 1 }, AbsoluteLayoutFlags.SizeProportional);
                        break;
                    case 1:
                        (this.Content as StackLayout).Children.Add(this._loadingMaskIndicator);
                        break;
                    case 2:
                        (this.Content as Grid).Children.Add(this._loadingMaskIndicator);
                        break;
                    default:
                        (this.Content as Layout<View>).Children.Add(this._loadingMaskIndicator);
                        break;
                }
                this._activityIndicatorAdded = true;
            }
        }

        protected bool UseCustomBackButton { get; set; }

        protected virtual void backToScope(object pSender, EventArgs pE) { }

        public void showOrHideFullPageActivityIndicator(bool pShow)
        {
            // The back button is hidden while the mask shows, unless the page supplies its own.
            if (!this.UseCustomBackButton)
            {
                NavigationPage.SetHasBackButton(this, !pShow);
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                Type mLayoutType = this.Content.GetType();
                // Skipped when the mask is already in the requested state, so repeated calls start
                // no second fade and raise no event.
                if (this._activityIndicatorAdded && pShow != this._loadingMaskIndicator.IsVisible && ContentPageBase.MaskableLayouts.Contains(mLayoutType))
                {
                    switch (ContentPageBase.MaskableLayouts.IndexOf(mLayoutType))
                    {
                        case 0:
                            (this.Content as AbsoluteLayout).RaiseChild(this._loadingMaskIndicator);
                            break;
                        case 1:
                            (this.Content as StackLayout).RaiseChild(this._loadingMaskIndicator);
                            break;
                        case 2:
                            (this.Content as Grid).RaiseChild(this._loadingMaskIndicator);
                            break;
                        default:
                            (this.Content as Layout<View>).RaiseChild(this._loadingMaskIndicator);
                            break;
                    }

                    this.onFullPageActivityIndicator?.Invoke(this, pShow);
                    const double START_OPACITY = 0.8;

                    // Hiding fades from 0.8 to 0 over 500 ms before the mask is hidden and
                    // disabled. Showing makes it visible first, then fades from 0 to 0.8.
                    if (!pShow)
                    {
                        this._loadingMaskIndicator.Opacity = START_OPACITY;
                        await this._loadingMaskIndicator.FadeTo(0, 500, Easing.CubicInOut);
                    }
                    this._loadingMaskIndicator.IsEnabled = pShow;
                    this._loadingMaskIndicator.IsVisible = pShow;

                    if (pShow)
                    {
                        this._loadingMaskIndicator.Opacity = 0;
                        await this._loadingMaskIndicator.FadeTo(START_OPACITY, 500, Easing.CubicInOut);
                    }
                }
            });
        }

        protected virtual Page getScopePage()
        {
            return null;
        }

        public Page scopePage { get { return this.getScopePage(); } }

        public virtual bool setScope(ScopeInfo pScope)
        {
            return true;
        }

        public ScopeInfo scope { get { return this._scope; } }

        protected bool canHideActivityIndicatorAfterInitialize { get; set; } = true;
        public bool initialize()
        {
            if (this.initialized)
            {
                return true;
            }
            try
            {
                this.addActivityIndicator();
                if (this._activityIndicatorAdded)
                {
                    this.showOrHideFullPageActivityIndicator(true);
                }
                // && short-circuits: when internalInitialize returns false, Content is not
                // cascaded and initialized stays false.
                return this.initialized = this.internalInitialize() && App.cascadeInitialize(this.Content);
            }
            catch (Exception lE)
            {
                // Errors are shown and reported as false rather than thrown to the cascade.
                ScreenUtils.showException(lE);
                return false;
            }
            finally
            {
                // A subclass that clears canHideActivityIndicatorAfterInitialize must hide the
                // mask itself.
                if (this._activityIndicatorAdded && this.canHideActivityIndicatorAfterInitialize)
                {
                    this.showOrHideFullPageActivityIndicator(false);
                }
            }
        }

        public void finalize(List<Task> pEndTasks)
        {
            if (this.initialized)
            {
                try
                {
                    // Cleared first, so a second finalize call does nothing.
                    this.initialized = false;
                    if (this.onFullPageActivityIndicator != null)
                    {
                        // Every subscriber is removed, so a reused page starts with none.
                        foreach (Delegate lDelegate in this.onFullPageActivityIndicator.GetInvocationList())
                        {
                            this.onFullPageActivityIndicator -= (ShowOrHideFullPageActivityIndicatorHandler)lDelegate;
                        }
                    }
                    if (this._activityIndicatorAdded)
                    {
                        // The mask covers the page while it ends.
                        this.showOrHideFullPageActivityIndicator(true);
                    }

                    // Runs before the content cascade, so the subclass ends its own work before
                    // its children do.
                    this.internalFinalize(pEndTasks);

                    App.cascadeFinalize(this.Content, pEndTasks);
                }
                catch (Exception lEx)
                {
                    ScreenUtils.showException(lEx);
                }
            }
        }

        public bool initialized { get; private set; }
    }
}
