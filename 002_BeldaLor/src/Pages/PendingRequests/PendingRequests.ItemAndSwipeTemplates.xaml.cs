/*
 * Builds, in code, the two row templates for the pending-requests list: a data template for each
 * item's text and a swipe template with action buttons. The item template binds labels by indexer
 * keys to each row's own binding context. The swipe template instead binds to the page's
 * swipeViewModel through source: this, so every realized swipe view follows the same loading and
 * hasApproval state. Colors, converters and fonts are looked up by key, page resources first and
 * then application resources, through two helpers that fail differently.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using BeldaLor.CustomUIComponents.Inputs;

namespace BeldaLor.Pages.PendingRequests
{
    public partial class PendingRequests : ContentPageBase
    {
        private DataTemplate CreateSwipeTemplate()
        {
            // The Func<object> overload calls the method again for each realized row, so no views
            // or event subscriptions are shared between rows.
            return new DataTemplate(CreateSwipeTemplateView);
        }

        private object CreateSwipeTemplateView()
        {
            // The layout fills its parent through proportional size bounds of 1 by 1. The loading
            // indicator and the button grid are stacked in the same 120-unit strip on its right
            // edge, and the page's loading flag decides which of the two is visible.
            var container = new AbsoluteLayout
            {
                IsClippedToBounds = false,
                BackgroundColor = (Color)FindTemplateResource("SeparatorColor"),
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(container, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(container, AbsoluteLayoutFlags.SizeProportional);

            var loadingIndicator = new ActivityIndicator
            {
                WidthRequest = 120,
                MinimumWidthRequest = 120,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Color = (Color)FindTemplateResource("PrimaryColor")
            };
            // X of 1 under PositionProportional puts the 120-wide indicator flush right, and a
            // proportional height of 1 gives it the full row height.
            AbsoluteLayout.SetLayoutBounds(loadingIndicator, new Rectangle(1, 0, 120, 1));
            AbsoluteLayout.SetLayoutFlags(loadingIndicator, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            // All three properties follow swipeViewModel.loading, so the spinner runs and shows
            // only while loading is true.
            loadingIndicator.SetBinding(VisualElement.IsEnabledProperty, new Binding("swipeViewModel.loading", BindingMode.OneWay, source: this));
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("swipeViewModel.loading", BindingMode.OneWay, source: this));
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("swipeViewModel.loading", BindingMode.OneWay, source: this));
            container.Children.Add(loadingIndicator);

            // This converter must be registered under this exact key; FindTemplateResource does
            // not supply a default when it is missing.
            var inverseBoolConverter = (IValueConverter)FindTemplateResource("inverseBoolConverter");

            var buttonsGrid = new Grid
            {
                IsClippedToBounds = false,
                WidthRequest = 120,
                MinimumWidthRequest = 120,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(buttonsGrid, new Rectangle(1, 0, 120, 1));
            AbsoluteLayout.SetLayoutFlags(buttonsGrid, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            // This is the inverse of the indicator's visibility, so exactly one of the two
            // occupies the strip at any moment.
            buttonsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("swipeViewModel.loading", BindingMode.OneWay, inverseBoolConverter, source: this));
            // Two equal star columns split the 120 units into 60 each when both approval-state
            // buttons show.
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var approveButton = CreateSwipeButton("YesOptionColor", "\uF00C");
            Grid.SetColumn(approveButton, 0);
            // The approve and more buttons show only when hasApproval is true. The more-only
            // button below uses the inverted value and spans both columns, so for false a single
            // 120-wide button fills the strip.
            approveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("swipeViewModel.hasApproval", source: this));
            approveButton.Clicked += approveClicked;
            buttonsGrid.Children.Add(approveButton);

            var moreButton = CreateSwipeButton("OtherOptionColor", "\uF141");
            Grid.SetColumn(moreButton, 1);
            Grid.SetColumnSpan(moreButton, 1);
            moreButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("swipeViewModel.hasApproval", source: this));
            moreButton.Clicked += moreClicked;
            buttonsGrid.Children.Add(moreButton);

            var moreOnlyButton = CreateSwipeButton("OtherOptionColor", "\uF141");
            Grid.SetColumn(moreOnlyButton, 0);
            Grid.SetColumnSpan(moreOnlyButton, 2);
            moreOnlyButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("swipeViewModel.hasApproval", converter: inverseBoolConverter, source: this));
            // Both more buttons raise the same handler, so it is reached whichever approval layout
            // is showing.
            moreOnlyButton.Clicked += moreClicked;
            buttonsGrid.Children.Add(moreOnlyButton);

            container.Children.Add(buttonsGrid);
            return container;
        }

        private Button CreateSwipeButton(string backgroundColorKey, string icon)
        {
            return new Button
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderWidth = 0,
                CornerRadius = 0,
                BackgroundColor = (Color)FindTemplateResource(backgroundColorKey),
                TextColor = (Color)FindTemplateResource("ItemBackgroundColor"),
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                FontSize = 13,
                FontFamily = (string)(OnPlatform<string>)FindTemplateResource("fa-solid"),
                Text = icon
            };
        }

        /// <summary>
        /// Returns the page resource when present. Otherwise it indexes the application dictionary
        /// directly, so a missing key throws rather than yielding a default, and the callers' casts
        /// throw on a value of the wrong type.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateItemTemplate()
        {
            // The row is 54 high with 5 of top padding, so each of the two star rows gets 24.5.
            // The column widths are star, 25 and 63, which leaves the star column the row width
            // minus 30 of padding and 88.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 54d,
                    Padding = new Thickness(15d, 5d, 15d, 0d),
                    RowSpacing = 0d,
                    ColumnSpacing = 0d,
                    Margin = new Thickness(0d),
                    InputTransparent = true,
                    BackgroundColor = GetResource<Color>("ItemBackgroundColor")
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(63d) });

                var formLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("ItemTextColor"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    Margin = new Thickness(0d),
                    FontSize = 18d
                };
                // A bracketed path binds through the item's indexer, so every binding context must
                // support lookup by these keys.
                formLabel.SetBinding(Label.TextProperty, new Binding("[FWF_D1SFORMULARIOWF]", converter: GetResource<IValueConverter>("caseConverter"), converterParameter: "tc"));
                Grid.SetRow(formLabel, 0);
                Grid.SetColumn(formLabel, 0);
                grid.Children.Add(formLabel);

                var dateLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("SubItemTextColor"),
                    LineBreakMode = LineBreakMode.NoWrap,
                    MaxLines = 1,
                    Margin = new Thickness(0d),
                    FontSize = 16d
                };
                // Spanning columns 1 and 2 gives the date 88 units on the right of the first row.
                dateLabel.SetBinding(Label.TextProperty, new Binding("[LWF_DtdEtapaWorkflow]", converter: GetResource<IValueConverter>("dateConverter"), converterParameter: "date"));
                Grid.SetRow(dateLabel, 0);
                Grid.SetColumn(dateLabel, 1);
                Grid.SetColumnSpan(dateLabel, 2);
                grid.Children.Add(dateLabel);

                var referenceLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("SubItemTextColor"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    Margin = new Thickness(0d),
                    FontSize = 16d
                };
                // This label spans the star and 25-unit columns, leaving the 63-unit column for
                // the id beside it.
                referenceLabel.SetBinding(Label.TextProperty, new Binding("[LWF_DssReferencia]", converter: GetResource<IValueConverter>("caseConverter"), converterParameter: "tc"));
                Grid.SetRow(referenceLabel, 1);
                Grid.SetColumn(referenceLabel, 0);
                Grid.SetColumnSpan(referenceLabel, 2);
                grid.Children.Add(referenceLabel);

                var idLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("SubItemTextColor"),
                    FontFamily = GetResource<string>("open-sans-light"),
                    LineBreakMode = LineBreakMode.NoWrap,
                    MaxLines = 1,
                    Margin = new Thickness(0d),
                    FontSize = 14d
                };
                // The id is shown with the "Id: " prefix and no converter.
                idLabel.SetBinding(Label.TextProperty, new Binding("[LWF_CdiLancamentoWF]", stringFormat: "Id: {0}"));
                Grid.SetRow(idLabel, 1);
                Grid.SetColumn(idLabel, 2);
                grid.Children.Add(idLabel);

                return grid;
            });
        }

        /// <summary>
        /// Falls back from page to application resources like FindTemplateResource. A missing key,
        /// a null Application.Current or a value not of type T yields default(T) instead of
        /// throwing. For example, a missing converter becomes null, and the binding then shows the
        /// raw value.
        /// </summary>
        private T GetResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value) && value is T)
                return (T)value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value) && value is T)
                return (T)value;
            return default(T);
        }
	}
}
