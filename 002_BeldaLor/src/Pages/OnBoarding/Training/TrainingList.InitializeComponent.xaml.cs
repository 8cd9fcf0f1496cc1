/*
 * Builds the training list page in code: a toolbar with a back button, a title and a second
 * button, then a list bound to "currentTrainingList" and an empty-state label bound to
 * "currentTrainingListIsEmpty". Both toolbar buttons clear the service request form before popping
 * the page.
 */
using System;
using BeldaLor.Models;
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;
using BeldaLor.Pages.OnBoarding.BurgerMenu;
using Syncfusion.ListView.XForms;
using BeldaLor.Pages.Profile.PublicProfile;
using static Xamarin.Forms.Internals.Profile;

namespace BeldaLor.Pages.OnBoarding.Training
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingList : ContentPageBase
    {
        private StackLayout CustomToolbar;
        private SfListView lstTrainings;

        public TrainingList()
        {

            // Must run before anything uses CustomToolbar or lstTrainings, since it assigns both.
            InitializeComponent();
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            CriticalActionsManager.ClearServiceRequestsForm();
            await Navigation.PopAsync();
        }

        public void lstTrainings_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e == null)
                return;

            SfListView listV = (SfListView)sender;
            // Clears the selection the tap made, so tapped rows do not stay selected.
            listV.SelectedItem = null;
        }

        async void BackBtn_Clicked(object sender, EventArgs e)
        {
            CriticalActionsManager.ClearServiceRequestsForm();
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Bindings resolve against the page's BindingContext, which is set elsewhere.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = Xamarin.Forms.Application.Current.Resources;
            bool isIos = Device.RuntimePlatform == Device.iOS;
            Color pageBackground = Color.FromRgb(244, 246, 252);

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            var rootLayout = new AbsoluteLayout
            {
                BackgroundColor = pageBackground,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            var contentLayout = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(contentLayout, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(contentLayout, AbsoluteLayoutFlags.SizeProportional);

            var headerLayout = new StackLayout
            {
                BackgroundColor = pageBackground,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            CustomToolbar = new StackLayout
            {
                StyleId = "CustomToolbar",
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            CustomToolbar.SetDynamicResource(StackLayout.BackgroundColorProperty, "SecondaryColor");

            var backButton = new Button
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                FontFamily = (string)resources["fa-solid"],
                BackgroundColor = Color.Transparent,
                Text = isIos ? "\uF053" : "\uF060",
                FontSize = isIos ? 24d : 19d
            };
            backButton.SetDynamicResource(Button.TextColorProperty, "TextColorToPrimary");
            backButton.Clicked += BackBtn_Clicked;
            CustomToolbar.Children.Add(backButton);

            var titleLabel = new Label
            {
                Text = (string)((IMarkupExtension)new LocalizationExtension { text = "Training" }).ProvideValue(null),
                FontSize = 20d,
                FontFamily = (string)resources["open-sans-semiBold"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = isIos ? LayoutOptions.CenterAndExpand : LayoutOptions.StartAndExpand
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
            CustomToolbar.Children.Add(titleLabel);

            var locationButton = new Button
            {
                FontFamily = (string)resources["fa-solid"],
                WidthRequest = 20d,
                FontSize = 20d,
                Text = "\uF3C5",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 10d, 0d)
            };
            locationButton.SetDynamicResource(Button.TextColorProperty, "TextColorToPrimary");
            locationButton.Clicked += ToolbarItem_Clicked;
            CustomToolbar.Children.Add(locationButton);

            headerLayout.Children.Add(CustomToolbar);
            contentLayout.Children.Add(headerLayout);

            lstTrainings = new SfListView
            {
                StyleId = "lstTrainings",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0d),
                AutoFitMode = AutoFitMode.Height,
                FooterSize = (double)resources["listViewBottomHeight"],
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                IsStickyHeader = true,
                ItemSize = 40d
            };
            AbsoluteLayout.SetLayoutBounds(lstTrainings, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(lstTrainings, AbsoluteLayoutFlags.SizeProportional);
            lstTrainings.SetBinding(SfListView.ItemsSourceProperty, "currentTrainingList");
            lstTrainings.ItemTapped += lstTrainings_ItemTapped;
            lstTrainings.HeaderTemplate = new DataTemplate(CreateHeaderTemplate);
            lstTrainings.ItemTemplate = new DataTemplate(CreateItemTemplate);
            contentLayout.Children.Add(lstTrainings);

            var emptyLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(20d, 0d),
                HeightRequest = 150d,
                FontSize = 23d,
                FontFamily = (string)resources["open-sans-semiBold"],
                TextColor = (Color)resources["DashboardIconColor"],
                Text = (string)((IMarkupExtension)new LocalizationExtension { text = "NoYetRegistered" }).ProvideValue(null)
            };
            AbsoluteLayout.SetLayoutBounds(emptyLabel, new Rectangle(0.5, 0.5, 0.5, 0.5));
            AbsoluteLayout.SetLayoutFlags(emptyLabel, AbsoluteLayoutFlags.All);
            emptyLabel.SetBinding(Label.IsVisibleProperty, "currentTrainingListIsEmpty", BindingMode.OneWay);
            contentLayout.Children.Add(emptyLabel);

            rootLayout.Children.Add(contentLayout);
            Content = rootLayout;
        }
    }
}
