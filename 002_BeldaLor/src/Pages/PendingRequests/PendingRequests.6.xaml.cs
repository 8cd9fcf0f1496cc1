using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using BeldaLor.CustomUIComponents.Inputs;
using Client.ViewModels;

namespace BeldaLor.Pages.PendingRequests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingRequests : ContentPageBase
    {
        private DataTemplate CreateSwipeTemplate()
        {
            return new DataTemplate(CreateSwipeTemplateView);
        }

        /// <summary>
        /// The factory builds a new view for each row, but every binding uses this page as its
        /// source, so all rows read the page's swipeViewModel rather than their own item.
        /// </summary>
        private object CreateSwipeTemplateView()
        {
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
            // With PositionProportional, x = 1 pins the right edge to the container's right edge.
            // The width stays at an absolute 120, and the height of 1 is proportional, so it fills
            // the row.
            AbsoluteLayout.SetLayoutBounds(loadingIndicator, new Rectangle(1, 0, 120, 1));
            AbsoluteLayout.SetLayoutFlags(loadingIndicator, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            // The spinner and the button grid share the same bounds and both follow "loading" (the
            // grid through the inverse converter), so the spinner replaces the buttons while an
            // action runs.
            loadingIndicator.SetBinding(VisualElement.IsEnabledProperty, new Binding("swipeViewModel.loading", BindingMode.OneWay, source: this));
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("swipeViewModel.loading", BindingMode.OneWay, source: this));
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("swipeViewModel.loading", BindingMode.OneWay, source: this));
            container.Children.Add(loadingIndicator);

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
            // This must match the spinner's bounds so the two swap without the swipe area
            // shifting.
            AbsoluteLayout.SetLayoutBounds(buttonsGrid, new Rectangle(1, 0, 120, 1));
            AbsoluteLayout.SetLayoutFlags(buttonsGrid, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            buttonsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("swipeViewModel.loading", BindingMode.OneWay, inverseBoolConverter, source: this));
            // Two equal star columns split the 120 width into 60 each.
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The icon text only renders as a glyph because CreateSwipeButton applies the
            // "fa-solid" font.
            var approveButton = CreateSwipeButton("YesOptionColor", "\uF00C");
            Grid.SetColumn(approveButton, 0);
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
            // Visibility is the inverse of the approve pair, so exactly one layout shows: approve
            // plus options, or this single options button spanning both columns.
            moreOnlyButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("swipeViewModel.hasApproval", converter: inverseBoolConverter, source: this));
            // Both options buttons share one handler, so the action is the same in either layout.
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
                FontFamily = (string)FindTemplateResource("fa-solid"),
                Text = icon
            };
        }

        /// <summary>
        /// Page resources take precedence over application resources. A key found in neither makes
        /// the application dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
	}
}
