using Xamarin.Forms;

namespace BeldaLor.Pages.MessageBoard
{
    public partial class MessageBoard : ContentPageBase
    {
        /// <summary>
        /// Builds the page in code; list and hidden chatbot button stack in mainLayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.@this = this;

            NavigationPage.SetHasNavigationBar(this, false);
            ControlTemplate = (ControlTemplate)Application.Current.Resources["DashBoardTemplate"];
            Appearing += messageBoard_onAppearing;

            mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var listContainer = new StackLayout
            {
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(listContainer, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listContainer, AbsoluteLayoutFlags.SizeProportional);
            listContainer.SetDynamicResource(VisualElement.BackgroundColorProperty, "ScreenBackgroundColor");

            lstMessageBoard = new Syncfusion.ListView.XForms.SfListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                ItemSpacing = new Thickness(0),
                IsStickyHeader = false,
                AutoFitMode = Syncfusion.ListView.XForms.AutoFitMode.DynamicHeight,
                AllowSwiping = true,
                SwipeOffset = 120,
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple
            };
            lstMessageBoard.SetBinding(Syncfusion.ListView.XForms.SfListView.FooterSizeProperty, "noticesBoardIsEmptyHeight");
            lstMessageBoard.SwipeStarted += lstMessageBoard_SwipeStarted;
            lstMessageBoard.ItemTapped += lstMessageBoard_ItemTapped;

            var headerLoader = new HeaderTemplateLoader { root = this };
            var headerTemplate = new DataTemplate(headerLoader.LoadDataTemplate);
            headerLoader.parentValues = new object[] { headerTemplate, lstMessageBoard, listContainer, mainLayout, this };
            lstMessageBoard.HeaderTemplate = headerTemplate;

            var itemLoader = new ItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, lstMessageBoard, listContainer, mainLayout, this };
            lstMessageBoard.ItemTemplate = itemTemplate;

            var rightSwipeLoader = new RightSwipeTemplateLoader { root = this };
            var rightSwipeTemplate = new DataTemplate(rightSwipeLoader.LoadDataTemplate);
            rightSwipeLoader.parentValues = new object[] { rightSwipeTemplate, lstMessageBoard, listContainer, mainLayout, this };
            lstMessageBoard.RightSwipeTemplate = rightSwipeTemplate;

            var footerLoader = new FooterTemplateLoader { root = this };
            var footerTemplate = new DataTemplate(footerLoader.LoadDataTemplate);
            footerLoader.parentValues = new object[] { footerTemplate, lstMessageBoard, listContainer, mainLayout, this };
            lstMessageBoard.FooterTemplate = footerTemplate;

            listContainer.Children.Add(lstMessageBoard);
            mainLayout.Children.Add(listContainer);

            iconChatBot = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(iconChatBot, new Rectangle(0, 0, 100, 100));
            AbsoluteLayout.SetLayoutFlags(iconChatBot, AbsoluteLayoutFlags.None);

            var chatBotFrame = new Frame
            {
                CornerRadius = 100,
                HeightRequest = 90,
                WidthRequest = 90,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                IsClippedToBounds = true
            };

            var chatBotImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            chatBotImage.SetDynamicResource(Image.SourceProperty, "iconChatbot");

            var chatBotTap = new TapGestureRecognizer();
            chatBotTap.Tapped += imgChatBot_Tapped;
            chatBotImage.GestureRecognizers.Add(chatBotTap);

            chatBotFrame.Content = chatBotImage;
            iconChatBot.Children.Add(chatBotFrame);
            mainLayout.Children.Add(iconChatBot);

            Content = mainLayout;
        }

        private sealed partial class HeaderTemplateLoader
        {
            internal object[] parentValues;
            internal MessageBoard root;
        }
    }
}
