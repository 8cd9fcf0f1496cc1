/*
 * Builds the vacation request page in code. It hides the navigation bar and registers opacity
 * styles and a converter. It then stacks a nav bar, a scrolling field list whose group header and
 * footer come from separate template methods, and a bottom area bound to the page's own
 * properties.
 */
using BeldaLor.CustomUIComponents.Bars;
using BeldaLor.CustomUIComponents.Provider;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Vacations
{
    public partial class VacationRequest : ContentPageBase
    {
        /// <summary>
        /// Set to this page, so bindings that name it as their source resolve against the page
        /// itself.
        /// </summary>
        private VacationRequest pagVacationRequest;
        private CustomNavBar customNavBar;
        private ScrollView scrollView;
        private SfListView lstVacationFields;
        private StackLayout layBalanceDetails;
        private StackLayout layBalanceDays;

        private void InitializeComponent()
        {
            pagVacationRequest = this;

            /* Page */
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            BackgroundColor = GetResource<Color>("SecondaryColor");
            BindingContext = pagVacationRequest;

            /* Resources */
            var enabledButton = new Style(typeof(Frame));
            enabledButton.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1.0 });
            Resources.Add("EnabledButton", enabledButton);

            var disabledButton = new Style(typeof(Frame));
            disabledButton.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.2 });
            Resources.Add("DisabledButton", disabledButton);

            var defaultButtonEnabled = new Style(typeof(Button)) { BasedOn = GetResource<Style>("DefaultButton") };
            defaultButtonEnabled.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1.0 });
            Resources.Add("DefaultButtonEnabled", defaultButtonEnabled);

            var defaultButtonDisabled = new Style(typeof(Button)) { BasedOn = GetResource<Style>("DefaultButton") };
            defaultButtonDisabled.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.5 });
            Resources.Add("DefaultButtonDisabled", defaultButtonDisabled);

            var converters = new ResourceDictionary();
            converters.Add("statusPeriodConverter", new StatusPeriodConverter());
            Resources.MergedDictionaries.Add(converters);

            /* Root layout */
            var rootLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = GetResource<Color>("ScreenBackgroundColor")
            };

            /* Navigation bar */
            customNavBar = new CustomNavBar();
            customNavBar.backButtonTapped += navBarBackButtonTapped;
            rootLayout.Children.Add(customNavBar);

            /* Vacation fields */
            scrollView = new ScrollView();
            lstVacationFields = new SfListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutoFitMode = AutoFitMode.DynamicHeight,
                ItemSpacing = new Thickness(0, 0, 0, 1),
                Margin = new Thickness(0),
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                LoadMoreOption = LoadMoreOption.None,
                AllowGroupExpandCollapse = false,
                ItemTemplate = new ProviderFieldTemplateSelector()
            };

            lstVacationFields.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            lstVacationFields.FooterTemplate = CreateRequestActionsTemplate();

            scrollView.Content = lstVacationFields;
            rootLayout.Children.Add(scrollView);

            /* Bottom area */
            var bottomLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 2,
                InputTransparent = false
            };
            bottomLayout.SetBinding(View.MarginProperty, new Binding("safeBottomMargin", source: pagVacationRequest));

            /* Remaining days */
            var remainingDaysLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 17,
                FontFamily = GetResource<string>("open-sans-semiBold"),
                TextColor = GetResource<Color>("ItemTextColor"),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true
            };
            remainingDaysLabel.SetBinding(Label.TextProperty, new Binding("remainingDaysText", converter: GetResource<IValueConverter>("caseConverter"), converterParameter: "u"));
            AutomationProperties.SetIsInAccessibleTree(remainingDaysLabel, true);
            bottomLayout.Children.Add(remainingDaysLabel);

            /* Balance details */
            layBalanceDetails = new StackLayout
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var balanceDetailsTap = new TapGestureRecognizer();
            balanceDetailsTap.Tapped += layBalanceDaysTapped;
            layBalanceDetails.GestureRecognizers.Add(balanceDetailsTap);

            layBalanceDays = new StackLayout
            {
                HeightRequest = 30,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 0),
                BackgroundColor = Color.FromHex("#383838")
            };
            AutomationProperties.SetIsInAccessibleTree(layBalanceDays, true);
            AutomationProperties.SetName(layBalanceDays, Localize("BalanceDetails"));
            AutomationProperties.SetHelpText(layBalanceDays, Localize("SemanticHelpButton"));

            var balanceDetailsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#CFCFCF"),
                Text = Localize("BalanceDetails", GetResource<IValueConverter>("caseConverter"))
            };
            AutomationProperties.SetIsInAccessibleTree(balanceDetailsLabel, false);
            layBalanceDays.Children.Add(balanceDetailsLabel);

            var balanceArrowLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = GetResource<string>("fa-solid"),
                TextColor = Color.FromHex("#CFCFCF"),
                Text = "\uF054"
            };
            layBalanceDays.Children.Add(balanceArrowLabel);

            layBalanceDetails.Children.Add(layBalanceDays);
            bottomLayout.Children.Add(layBalanceDetails);

            /* Period reference */
            var periodReferenceLayout = new StackLayout
            {
                Margin = new Thickness(0, 30, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            periodReferenceLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("usePeriodRestId"));
            var periodReferenceTap = new TapGestureRecognizer();
            periodReferenceTap.Tapped += periodReferenceTapped;
            periodReferenceLayout.GestureRecognizers.Add(periodReferenceTap);

            var periodReferenceTextLayout = new StackLayout();
            AutomationProperties.SetIsInAccessibleTree(periodReferenceTextLayout, true);
            periodReferenceTextLayout.SetBinding(AutomationProperties.NameProperty, new Binding("periodReferenceText", source: pagVacationRequest));

            var periodReferenceLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetResource<Color>("GroupTitleHeaderColor"),
                MaxLines = 1,
                FontFamily = GetResource<string>("open-sans-semiBold"),
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true
            };
            periodReferenceLabel.SetBinding(Label.TextProperty, new Binding("periodReferenceText", converter: GetResource<IValueConverter>("caseConverter"), converterParameter: "u", source: pagVacationRequest));
            periodReferenceTextLayout.Children.Add(periodReferenceLabel);
            periodReferenceLayout.Children.Add(periodReferenceTextLayout);

            var changePeriodLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                InputTransparent = true,
                FontFamily = GetResource<string>("open-sans-semiBold"),
                TextColor = GetResource<Color>("PrimaryColor"),
                Text = Localize("Change", GetResource<IValueConverter>("caseConverter"))
            };
            AutomationProperties.SetIsInAccessibleTree(changePeriodLabel, true);
            AutomationProperties.SetHelpText(changePeriodLabel, Localize("SemanticHelpButton"));
            periodReferenceLayout.Children.Add(changePeriodLabel);

            bottomLayout.Children.Add(periodReferenceLayout);
            rootLayout.Children.Add(bottomLayout);

            Content = rootLayout;
        }

        private static T GetResource<T>(string key)
        {
            // Throws if the key is absent from the application resources or the stored value is
            // not of type T; callers rely on every key being registered before the page is built.
            // Fonts are kept per platform (OnPlatform<string>), which converts to the font name.
            object value = Application.Current.Resources[key];
            return value is OnPlatform<T> onPlatform ? (T)onPlatform : (T)value;
        }

        private static string Localize(string text, IValueConverter converter = null)
        {
            var localization = new LocalizationExtension { text = text };
            if (converter != null)
            {
                localization.Converter = converter;
                // Uses the same "u" parameter as the bound labels, so localized texts get the same
                // case conversion through the case converter.
                localization.ConverterParameter = "u";
            }
            return (string)((IMarkupExtension)localization).ProvideValue(null);
        }
    }
}
