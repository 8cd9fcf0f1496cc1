/*
 * Builds the message board page's visual tree in code: a page with no navigation bar, using the
 * DashBoardTemplate control template, that stacks a swipeable, multi-select list above a chat bot
 * icon. The list's header, item, right-swipe and footer templates are each a DataTemplate whose
 * factory calls a small loader. Each loader holds the page in root, so every view the list asks
 * for is built by the page's own members. Appearing, swipe start, item tap and chat bot tap are
 * all wired to page handlers.
 */
using Xamarin.Forms;

namespace BeldaLor.Pages.MessageBoard
{
    public partial class MessageBoard : ContentPageBase
    {
        /// <summary>
        /// The chat bot container starts hidden, but its IsVisible is then tied to the
        /// chatbotEnabled resource, so that resource decides visibility. The 90 by 90 frame with
        /// corner radius 100 and clipping shows the image as a circle. The list's footer height
        /// follows the bound noticesBoardIsEmptyHeight value.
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
            iconChatBot.SetDynamicResource(VisualElement.IsVisibleProperty, "chatbotEnabled");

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

        private MessageBoard @this;
        private StackLayout mainLayout;
        private Syncfusion.ListView.XForms.SfListView lstMessageBoard;
        private StackLayout iconChatBot;

        // The list's templates, built by the page's own builders (CreateMessageCell,
        // CreateSendReceiptSwipeView, EmptyBoardFooterTemplate).
        private sealed partial class ItemTemplateLoader
        {
            internal object[] parentValues;
            internal MessageBoard root;
            /// <summary>
            /// CreateMessageCell returns a cell, and only its View is handed to the list as the
            /// item content.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateMessageCell().View;
        }

        private sealed partial class RightSwipeTemplateLoader
        {
            internal object[] parentValues;
            internal MessageBoard root;
            internal object LoadDataTemplate() => root.CreateSendReceiptSwipeView();
        }

        private sealed partial class FooterTemplateLoader
        {
            internal object[] parentValues;
            internal MessageBoard root;
            /// <summary>
            /// EmptyBoardFooterTemplate is itself a template, and CreateContent builds a new view
            /// each time the list calls this factory.
            /// </summary>
            internal object LoadDataTemplate() => root.EmptyBoardFooterTemplate.CreateContent();
        }

        // The portlets above the board: each shows when the view model says so, in the cell it
        // gives, and opens its page when tapped.
        private sealed partial class HeaderTemplateLoader
        {
            internal object[] parentValues;
            internal MessageBoard root;

            internal object LoadDataTemplate()
            {
                // Both columns use the default star width, so they share the width equally. Each
                // portlet gets its row and column from bindings, so the view model decides where
                // it sits.
                var grid = new Grid { Padding = new Thickness(10), ColumnSpacing = 10, RowSpacing = 10 };
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                addPortlet(grid, "TimesheetMenuTitle", null, "isVisibleTimesheeetSummaryPortlet", "GridRowComptimeportlet", "GridColunmComptimeportlet", root.compTimeTapped, "timesheetSummaryValue", "month_year");
                addPortlet(grid, "VirtualClockInClockOutMenuTitle", "PunchClockTime", "isVisibleVirtualClockInOutPortlet", "GridRowVirtualclockportlet", "GridColunmVirtualclockportlet", root.virtualClockInOutTapped);
                addPortlet(grid, "PendingRequests", null, "isVisiblePendingRequestsPortlet", "GridRowWorkflowportlet", "GridColunmWorkflowportlet", root.pendingRequestsTapped, "pendingRequestsQty");
                addPortlet(grid, "ReportsMenuTitle", null, "isVisibleReportPortlet", "GridRowReportportlet", "GridColunmReportportlet", root.reportsTapped);
                addPortlet(grid, "DashboardMenuTitle", null, "isVisibleDashboardPortlet", "GridRowDashboardportlet", "GridColunmDashboardportlet", root.dashboardsTapped);
                addPortlet(grid, "Signature", null, "isVisiblePendingDocuments", "GridRowSIGNATURESportlet", "GridColunmSIGNATURESportlet", root.signaturesTapped, "pendingDocumentQty");
                addPortlet(grid, "OnboardingMenuTitle", null, "isVisibleOnboardingPortlet", "GridRowONBORDINGportlet", "GridColunmONBORDINGportlet", root.onboardingTapped);
                return grid;
            }

            /// <summary>
            /// pTitle and pSubtitle are localization keys, turned into text once when the template
            /// is built. pVisible, pRow, pColumn and each pValues entry are binding paths on the
            /// header's BindingContext. A null subtitle adds no second line, and an empty pValues
            /// adds no value labels.
            /// </summary>
            private static void addPortlet(Grid pGrid, string pTitle, string pSubtitle, string pVisible, string pRow, string pColumn, System.EventHandler pTapped, params string[] pValues)
            {
                var portlet = new StackLayout { Padding = new Thickness(10) };
                portlet.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemBackgroundColor");
                portlet.SetBinding(VisualElement.IsVisibleProperty, pVisible);
                portlet.SetBinding(Grid.RowProperty, pRow);
                portlet.SetBinding(Grid.ColumnProperty, pColumn);
                portlet.Children.Add(new Label { Text = Helpers.LocalizationExtension.getDisplayString(pTitle), FontAttributes = FontAttributes.Bold });
                if (pSubtitle != null)
                    portlet.Children.Add(new Label { Text = Helpers.LocalizationExtension.getDisplayString(pSubtitle) });
                // Each value path becomes its own label in argument order. For example, the
                // timesheet portlet shows timesheetSummaryValue and then month_year.
                foreach (string value in pValues)
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, value);
                    portlet.Children.Add(label);
                }
                var tap = new TapGestureRecognizer();
                // The tap handler is the page's own method, so tapping anywhere in the portlet's
                // padded area runs it.
                tap.Tapped += pTapped;
                portlet.GestureRecognizers.Add(tap);
                pGrid.Children.Add(portlet);
            }
        }
    }
}
