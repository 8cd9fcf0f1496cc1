/*
 * Builds the view's layout in code: a top button grid bound to topButtonsVisible, a title, an
 * ApProvider, then a tappable child-forms header, list container and bottom spacer that all show
 * only while childFormsVisible is true.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using BeldaLor.Helpers;
using SelectionMode = Syncfusion.ListView.XForms.SelectionMode;

namespace BeldaLor.CustomUIComponents.Provider.WorkFlow
{
    public partial class WFInspector : ContentView
    {
        private WFInspector @this;
        private DataTemplate topButtonTemplate;
        private Grid topButtonsGrid;
        /// <summary>
        /// Its lastOnPage is bound to the inverse of childFormsVisible.
        /// </summary>
        public ApProvider inspector;
        private StackLayout stackChildForms;
        private SfListView lstChildForms;

        private void InitializeComponent()
        {
            var appResources = Application.Current.Resources;

            @this = this;
            Resources = new ResourceDictionary();

            topButtonTemplate = new DataTemplate(LoadTopButtonTemplate);
            Resources.Add("topButtonTemplate", topButtonTemplate);
            Resources.Add("otherActionsItemTemplate", TabItemTemplate());

            SizeChanged += pageSizeChanged;

            var rootLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Spacing = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            topButtonsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)appResources["ItemBackgroundColor"],
                HeightRequest = 115,
                BindingContext = this,
                Padding = new Thickness(10, 0),
                Margin = new Thickness(0),
                ColumnSpacing = 0
            };
            topButtonsGrid.SetBinding(VisualElement.IsVisibleProperty, "topButtonsVisible");
            topButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            topButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            topButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            rootLayout.Children.Add(topButtonsGrid);

            var entryDataTitle = new LocalizationExtension
            {
                Converter = (IValueConverter)appResources["caseConverter"],
                ConverterParameter = "u",
                text = "PendingRequestsEntryData"
            };
            var entryDataLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 20, 0, 5),
                Text = (string)((IMarkupExtension)entryDataTitle).ProvideValue(null),
                TextColor = (Color)appResources["GroupTitleHeaderColor"],
                BackgroundColor = (Color)appResources["TitleBackgroundColor"]
            };
            rootLayout.Children.Add(entryDataLabel);

            inspector = new ApProvider
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            inspector.SetBinding(ApProvider.lastOnPageProperty, new Binding("childFormsVisible", converter: (IValueConverter)appResources["inverseBoolConverter"], source: this));
            rootLayout.Children.Add(inspector);

            var childFormsHeader = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 5, 0, 0),
                Spacing = 0,
                HeightRequest = 51,
                BackgroundColor = (Color)appResources["ItemTextColor"]
            };
            childFormsHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("childFormsVisible", source: this));
            var headerTap = new TapGestureRecognizer();
            headerTap.Tapped += childFormHeaderTapped;
            childFormsHeader.GestureRecognizers.Add(headerTap);

            var headerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 5
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerIcon = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                InputTransparent = true,
                FontFamily = (string)(OnPlatform<string>)appResources["fa-solid"],
                FontSize = 14,
                Text = "\uF055",
                TextColor = (Color)appResources["HeaderBackgroundColor"]
            };
            Grid.SetRow(headerIcon, 1);
            Grid.SetColumn(headerIcon, 1);
            headerGrid.Children.Add(headerIcon);

            var childFormsTitle = new LocalizationExtension
            {
                Converter = (IValueConverter)appResources["caseConverter"],
                ConverterParameter = "u",
                text = "PendingRequestsChildForms"
            };
            var headerTitle = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                InputTransparent = true,
                FontSize = 14,
                Text = (string)((IMarkupExtension)childFormsTitle).ProvideValue(null),
                TextColor = (Color)appResources["HeaderBackgroundColor"]
            };
            Grid.SetRow(headerTitle, 1);
            Grid.SetColumn(headerTitle, 2);
            headerGrid.Children.Add(headerTitle);
            childFormsHeader.Children.Add(headerGrid);

            var headerSeparator = new BoxView
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0.5,
                Margin = new Thickness(0),
                InputTransparent = true,
                BackgroundColor = (Color)appResources["TitleTextColor"]
            };
            childFormsHeader.Children.Add(headerSeparator);
            rootLayout.Children.Add(childFormsHeader);

            stackChildForms = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0,
                Padding = new Thickness(0),
                Spacing = 0,
                BackgroundColor = (Color)appResources["ItemTextColor"]
            };
            stackChildForms.SetBinding(VisualElement.IsVisibleProperty, new Binding("childFormsVisible", source: this));

            lstChildForms = new SfListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemSize = 60,
                AutoFitMode = AutoFitMode.Height,
                SelectionMode = SelectionMode.Multiple,
                IsScrollBarVisible = false,
                ItemSpacing = new Thickness(0)
            };
            lstChildForms.SetBinding(SfListView.ItemsSourceProperty, new Binding("childForms", source: this));
            lstChildForms.ItemTapped += lstChildFormsItemTapped;
            lstChildForms.IsVisible = false;
            lstChildForms.ItemTemplate = CreateWorkflowFormTemplate();
            stackChildForms.Children.Add(lstChildForms);
            rootLayout.Children.Add(stackChildForms);

            var bottomSpacer = new BoxView
            {
                VerticalOptions = LayoutOptions.End,
                HeightRequest = (double)appResources["safeBottomHeight"],
                BackgroundColor = (Color)appResources["ItemTextColor"]
            };
            bottomSpacer.SetBinding(VisualElement.IsVisibleProperty, new Binding("childFormsVisible", source: this));
            rootLayout.Children.Add(bottomSpacer);

            Content = rootLayout;
        }
    }
}
