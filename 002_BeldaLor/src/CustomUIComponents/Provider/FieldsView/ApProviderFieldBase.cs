/*
 * Provides the shared base for a provider field view: tapping the field either opens a value popup
 * or, for type 99 fields, pushes a photo page. The popup is built from a title, a separator line,
 * content supplied by the subclass, and Cancel/OK buttons. OK asks the subclass for the edited
 * value and hands it to closePopupCommand. While the popup is open, the field's owner is disabled,
 * and the status returned by that call is restored when the popup closes. The photo path instead
 * sends the captured photo as a base64 string (or null) to closePopupCommand once the photo page
 * posts it.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace BeldaLor.CustomUIComponents.Provider.FieldsView
{
    public abstract class ApProviderFieldBase : ContentView
    {
        #region ========== Properties ==========
        /// <summary>
        /// Bindable styling and behaviour settings with their defaults (label 16, text 14, opacity
        /// 1.0, icon size 23.0, transparent border); the CLR properties below just wrap
        /// GetValue/SetValue.
        /// </summary>
        public static readonly BindableProperty labelFontSizeProperty = BindableProperty.Create("labelFontSize", typeof(double), typeof(ApProviderFieldBase), 16.0);
        public static readonly BindableProperty fontSizeProperty = BindableProperty.Create("fontSize", typeof(double), typeof(ApProviderFieldBase), 14.0);
        public static readonly BindableProperty opacityProperty = BindableProperty.Create("opacity", typeof(double), typeof(ApProviderFieldBase), 1.0);

        public static readonly BindableProperty placeholderProperty = BindableProperty.Create("placeholder", typeof(string), typeof(ApProviderFieldBase), "");
        public static readonly BindableProperty isReadOnlyProperty = BindableProperty.Create("isReadOnly", typeof(bool), typeof(ApProviderFieldBase), false);

        public static readonly BindableProperty selectorIconProperty = BindableProperty.Create("selectorIcon", typeof(string), typeof(ApProviderFieldBase), "");
        public static readonly BindableProperty selectorIconSizeProperty = BindableProperty.Create("selectorIconSize", typeof(double), typeof(TextView), 23.0);

        public static readonly BindableProperty closePopupCommandProperty = BindableProperty.Create("closePopupCommand", typeof(System.Windows.Input.ICommand), typeof(ApProviderFieldBase), null);
        public static readonly BindableProperty sendValueToTemplateProperty = BindableProperty.Create("sendValueToTemplate", typeof(System.Windows.Input.ICommand), typeof(ApProviderFieldBase), null);

        public static readonly BindableProperty borderColorProperty = BindableProperty.Create("borderColor", typeof(Color), typeof(ApProviderFieldBase), Color.Transparent);

        public double labelFontSize { get => (double)GetValue(labelFontSizeProperty); set => SetValue(labelFontSizeProperty, value); }
        public double fontSize { get => (double)GetValue(fontSizeProperty); set => SetValue(fontSizeProperty, value); }
        public double opacity { get => (double)GetValue(opacityProperty); set => SetValue(opacityProperty, value); }

        /// <summary>
        /// Horizontal padding of 16 with no vertical padding, exposed read-only for subclasses or
        /// XAML to bind to.
        /// </summary>
        public Thickness defaultPadding { get; } = new Thickness(16, 0);
        public string placeholder { get => (string)GetValue(placeholderProperty); set => SetValue(placeholderProperty, value); }
        public bool isReadOnly { get => (bool)GetValue(isReadOnlyProperty); set => SetValue(isReadOnlyProperty, value); }
        public string selectorIcon { get => (string)GetValue(selectorIconProperty); set => SetValue(selectorIconProperty, value); }
        public double selectorIconSize { get => (double)GetValue(selectorIconSizeProperty); set => SetValue(selectorIconSizeProperty, value); }
        public System.Windows.Input.ICommand closePopupCommand { get => (System.Windows.Input.ICommand)GetValue(closePopupCommandProperty); set => SetValue(closePopupCommandProperty, value); }
        public System.Windows.Input.ICommand sendValueToTemplate { get => (System.Windows.Input.ICommand)GetValue(sendValueToTemplateProperty); set => SetValue(sendValueToTemplateProperty, value); }
        public Color borderColor { get => (Color)GetValue(borderColorProperty); set => SetValue(borderColorProperty, value); }
        #endregion
        #region ========== Variables ==========
        /// <summary>
        /// Holds the value returned by disabling the owner when the popup opens, so the close
        /// handler can restore it.
        /// </summary>
        private bool _ownerEnabledStatus;
        /// <summary>
        /// Last photo page pushed by Photo; kept so its stream can seed the next page and be read
        /// by doPopPage.
        /// </summary>
        private Photo newPage;
        #endregion
        #region ========== Attributes ==========
        public object value { get; set; }
        public string fieldTitle { get; set; }
        /// <summary>
        /// Called from the popup's show event so a subclass can move focus into its editor.
        /// </summary>
        protected abstract void focus();
        /// <summary>
        /// Supplies the middle section of the popup, between the separator line and the buttons.
        /// </summary>
        protected abstract View getTemplateContentForSetValuePopup(BeldaLor.Pages.PopUp.Popup pPopup);
        /// <summary>
        /// Read only by confirmCommand when OK is pressed; the result goes to closePopupCommand.
        /// </summary>
        protected abstract object getFieldValueFromTemplate();

        #endregion
        #region ========== Constructor ==========
        public ApProviderFieldBase()
        {
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
        }
        #endregion
        #region ========== Private properties ==========
        /// <summary>
        /// Null whenever the BindingContext is not an ApProviderFieldModel; most uses
        /// null-propagate, except ClearValue.
        /// </summary>
        protected ApProviderFieldModel providerField { get => this.BindingContext as ApProviderFieldModel; }
        private Label labelText { get; set; }

        #endregion

        #region ========== Popup ==========
        /// <summary>
        /// Builds and shows the popup for editing the value; the popup's content comes from the
        /// DataTemplate factory, which calls getPopupTemplate.
        /// </summary>
        protected virtual void openSetValuePopUp(object pSender)
        {
            // create popup
            var currentPopup = new Pages.PopUp.Popup(pSender)
            {
                animationType = Pages.PopUp.PopupAnimationType.patSlideFromRight,
            };
            // Each time the factory runs it builds new buttons and a new title label, and
            // overwrites labelText and fieldTitle.
            currentPopup.contentTemplate = new DataTemplate(() =>
            {
                return getPopupTemplate(currentPopup);
            });
            currentPopup.onPopupShow += (object sender, EventArgs args) =>
            {
                this.focus();
            };

            currentPopup.onPopupClose += (object sender, EventArgs args) =>
            {
                // enable owner back
                providerField?.owner?.enableOrDisableOwner(this._ownerEnabledStatus);
            };
            // Content is initialized before showPopup, so the template is already in place when
            // the popup appears.
            App.cascadeInitialize(currentPopup.Content);
            currentPopup.showPopup();
            // Disable owner
            this._ownerEnabledStatus = providerField?.owner?.enableOrDisableOwner(false) ?? true;
        }


        /// <summary>
        /// Lays out the popup as a title row, a one-pixel PrimaryColor line, the subclass content
        /// and a horizontal row with Cancel and OK.
        /// </summary>
        private View getPopupTemplate(BeldaLor.Pages.PopUp.Popup pPopup)
        {
            // Cancel only closes the popup, so getFieldValueFromTemplate is not read and
            // closePopupCommand is not run.
            Button cancelButton = new Button
            {
                Style = (Style)Application.Current.Resources["SimpleButton"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                BorderWidth = 0,
                BackgroundColor = Color.White,
                HeightRequest = 35,
                Margin = new Thickness(0, -10, 0, 0),
                Padding = new Thickness(0),
                Text = PelneRix.Utils.Translation.getValueFromResource("Cancel").ToUpper(),
                Command = new Command(pPopup.closePopup)
            };
            // OK passes the popup itself as the command parameter so confirmCommand can close it
            // after reporting the value.
            Button okButton = new Button
            {
                Style = (Style)Application.Current.Resources["SimpleButton"],
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.EndAndExpand,
                BorderWidth = 0,
                BackgroundColor = Color.White,
                Margin = new Thickness(0, -10, 0, 0),
                Padding = new Thickness(0),
                HeightRequest = 35,
                WidthRequest = 60,
                Text = PelneRix.Utils.Translation.getValueFromResource("Ok").ToUpper(),
                Command = new Command<BeldaLor.Pages.PopUp.Popup>(confirmCommand),
                CommandParameter = pPopup
            };

            // The title shows the model's labelText in upper case, or an empty string when there
            // is no model or no label.
            this.labelText = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                Text = providerField?.labelText?.ToUpper() ?? ""
            };
            // add accessibility
            AutomationProperties.SetIsInAccessibleTree(labelText, true);
            // Marks the title as a level 1 heading for screen readers.
            Xamarin.CommunityToolkit.Effects.SemanticEffect.SetHeadingLevel(labelText, Xamarin.CommunityToolkit.Effects.Semantic.HeadingLevel.Level1);

            StackLayout titleStackQuery = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0
            };
            titleStackQuery.Children.Add(labelText);
            BoxView line = new BoxView
            {
                BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"],
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0)
            };

            var buttonsLayout = new BeldaLor.Helpers.CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 15, 0, 0)
            };
            buttonsLayout.Children.Add(cancelButton);
            buttonsLayout.Children.Add(okButton);

            // fieldTitle gets the same upper-cased label, or an empty string.
            this.fieldTitle = providerField?.labelText?.ToUpper() ?? "";

            // create template
            var template = getTemplateContentForSetValuePopup(pPopup);
            // titulo is set to the title label on the outer layout.
            return new BeldaLor.Helpers.CustomStackLayout
            {
                titulo = labelText,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Padding = new Thickness(15),
                Children =
                {
                    titleStackQuery,
                    line,
                    template,
                    buttonsLayout,
                }
            };
        }

        /// <summary>
        /// Reads the subclass value and runs closePopupCommand only when the command is set and
        /// CanExecute accepts that value; the popup closes in every case.
        /// </summary>
        protected void confirmCommand(BeldaLor.Pages.PopUp.Popup pPopup)
        {
            var newValue = getFieldValueFromTemplate();
            if(closePopupCommand != null && closePopupCommand.CanExecute(newValue))
            {
                closePopupCommand?.Execute(newValue);
            }
            pPopup.closePopup();
        }

        #endregion

        #region ========== Buttons Handler ==========
        /// <summary>
        /// When the field button is tapped communicate its trigger 
        /// </summary>
        /// <param name="pSender"></param>
        /// <param name="pE"></param>
        public virtual void actionButtonTapped(object pSender, EventArgs pE)
        {
            // Type 99 always goes to the photo page, whether or not the field is read-only.
            if (this.providerField?.TipoCampo == 99)
            {
                this.Photo();
            }
            else if (this.providerField == null || this.providerField != null && !this.providerField.readOnly)
            {
                // Reached when there is no model or the model is not read-only; for example,
                // readOnly true with TipoCampo 5 does nothing.
                this.openSetValuePopUp(pSender);
            }
        }

        /// <summary>
        /// Update the field value
        /// </summary>
        private void doPopPage()
        {
            // The photo is sent as base64 text, or as null when no page or stream exists.
            object photoStringifiedAsBase64 = null;
            var stream = newPage?.getPhotoStream();
            
            if (stream != null)
            {
                photoStringifiedAsBase64 = Convert.ToBase64String(stream.ToArray());
            }
            // Unlike confirmCommand, this runs closePopupCommand without a CanExecute check.
            closePopupCommand?.Execute(photoStringifiedAsBase64);
        }

        /// <summary>
        /// Open the photo page for the field
        /// </summary>
        private void Photo()
        {
            MemoryStream stream = null;
            
            // On the first call newPage is null, so the page starts with no stream; later calls
            // pass in the previous page's photo.
            stream = newPage?.getPhotoStream();
            
            newPage = new Photo("", stream)
            {
                currentKey = 0,
                readOnly = false
            };

            // doPopPage is subscribed to each new page, so the posted photo reaches
            // closePopupCommand.
            newPage.onAfterPostPhoto += doPopPage;

            App.pushPage(newPage, Navigation);
        }
        /// <summary>
        /// Clear the value
        /// </summary>
        public virtual void ClearValue(object sender, EventArgs e)
        {
            // Requires an ApProviderFieldModel BindingContext; otherwise the following clear()
            // call throws.
            this.value = null;
            this.providerField.clear();
        }
        #endregion
    }
}
