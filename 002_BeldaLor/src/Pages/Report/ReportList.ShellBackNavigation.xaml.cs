/*
 * Builds the report list page: it handles the hardware back button and creates the view tree for
 * each item row in the list. Back presses are always consumed by the page. The page then either
 * navigates to the dashboard nodes route or shows a warning through the view model, depending on
 * whether its main process task is running. The nested template builds a row in code from layouts,
 * labels and a progress bar bound to item properties. Every brush, size and converter the row uses
 * comes from FindResource, which looks first in the containers in parentValues and then in
 * application resources.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelneRix.Enum;
using BeldaLor.Core.Factory;
using BeldaLor.CustomUIComponents.BaseUI;
using BeldaLor.Helpers;
using BeldaLor.Models.Model.Report;
using BeldaLor.Services.BackgroundProcess;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportList : ContentPageBase
    {
        public ReportList()
        {
            InitializeComponent();
            SyncfusionUtils.SetLicenseKey();
        }

        /// <summary>
        /// Returning true tells Xamarin.Forms the press was handled, so the platform never pops the
        /// page itself. The async helper is started without being awaited because this override
        /// must return a bool at once, so any navigation finishes after this method has returned.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed();
            return true;
        }

        protected async Task BackButtonPressed()
        {
            // While the main task is running the user stays on the page and only gets a warning.
            // Navigation happens only when the flag is false.
            if (viewModel.ProcessMainTaskRunning == false)
            {
                // The leading "//" makes this an absolute Shell route, so the dashboard nodes page
                // replaces the current navigation stack instead of being pushed on top of it. The
                // target receives viaMenu=true as a query parameter.
                await Shell.Current.GoToAsync($"//main/dashboard/nodes?viaMenu=true");
            }
            else
            {
                // The first argument is passed as a key for the warning text, not as the text
                // shown.
                viewModel.OnTransactionResultMsgGenerated("ReportRunningWarningMsg", MessageShowTypeEnum.WARNING);
            }
        }

        private sealed partial class ProcessItemTemplate
        {
            /// <summary>
            /// Builds one row as a vertical stack with three parts. The first is a header holding
            /// the transaction name and start time. The second is a progress line with the task
            /// message and its percentage, plus a progress bar. The third is an error label. Each
            /// cast on a FindResource result throws if the stored value has a different type; for
            /// example, (double) only unboxes a value stored as a double.
            /// </summary>
            internal object LoadDataTemplate()
            {
                StackLayout itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(10, 10),
                    Spacing = 0
                };
                itemLayout.HeightRequest = (double)FindResource("defaultListViewItemHeight");
                itemLayout.BackgroundColor = (Color)FindResource("ItemBackgroundColor");

                StackLayout headerLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    Spacing = 10
                };

                Label transactionNameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0)
                };
                transactionNameLabel.TextColor = (Color)FindResource("ItemTextColor");
                transactionNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                transactionNameLabel.MaxLines = 1;
                // The binding has no source here, so it resolves against the row's BindingContext.
                // Each property name used in this method must match the bound item's members
                // exactly.
                transactionNameLabel.SetBinding(Label.TextProperty, new Binding("transactionName"));
                headerLayout.Children.Add(transactionNameLabel);

                Label startTimeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0)
                };
                startTimeLabel.TextColor = (Color)FindResource("SubItemTextColor");
                startTimeLabel.LineBreakMode = LineBreakMode.NoWrap;
                startTimeLabel.MaxLines = 1;
                startTimeLabel.FontSize = 10;
                // The "datetime" parameter is passed to dateConverter to pick the output format.
                startTimeLabel.SetBinding(Label.TextProperty, new Binding("startTime",
                    converter: (IValueConverter)FindResource("dateConverter"),
                    converterParameter: "datetime"));
                headerLayout.Children.Add(startTimeLabel);

                itemLayout.Children.Add(headerLayout);

                StackLayout progressLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    Spacing = 10
                };
                // The progress line and the progress bar below use the same converter and
                // parameter, so they are shown or hidden together.
                progressLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("lastErrorMessage",
                    converter: (IValueConverter)FindResource("stringLenLTConverter"),
                    converterParameter: "1"));

                Label progressMessageLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0)
                };
                progressMessageLabel.TextColor = (Color)FindResource("SubItemTextColor");
                progressMessageLabel.LineBreakMode = LineBreakMode.TailTruncation;
                progressMessageLabel.MaxLines = 1;
                progressMessageLabel.FontSize = 10;
                progressMessageLabel.SetBinding(Label.TextProperty, new Binding("processMainTaskMessage"));
                progressLayout.Children.Add(progressMessageLabel);

                Label progressPercentageLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0)
                };
                progressPercentageLabel.TextColor = (Color)FindResource("SubItemTextColor");
                progressPercentageLabel.LineBreakMode = LineBreakMode.NoWrap;
                progressPercentageLabel.MaxLines = 1;
                progressPercentageLabel.FontSize = 14;
                // The stringFormat only appends a percent sign to the raw value. For example, 42
                // is shown as "42%".
                progressPercentageLabel.SetBinding(Label.TextProperty, new Binding("processMainTaskPercentage", stringFormat: "{0}%"));
                progressLayout.Children.Add(progressPercentageLabel);

                itemLayout.Children.Add(progressLayout);

                ProgressBar progressBar = new ProgressBar
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                progressBar.ProgressColor = (Color)FindResource("PrimaryColorDarker");
                // ProgressBar.Progress works on a 0 to 1 scale, so the percentage passes through
                // percentToClamped instead of being bound directly. Without that, a value of 42
                // would fill the whole bar.
                progressBar.SetBinding(ProgressBar.ProgressProperty, new Binding("processMainTaskPercentage",
                    converter: (IValueConverter)FindResource("percentToClamped")));
                progressBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("lastErrorMessage",
                    converter: (IValueConverter)FindResource("stringLenLTConverter"),
                    converterParameter: "1"));
                itemLayout.Children.Add(progressBar);

                Label errorMessageLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1
                };
                errorMessageLabel.FontSize = 10;
                // This label's visibility comes from the same lastErrorMessage as the progress
                // parts, but it uses stringLenGTConverter with parameter "0" instead.
                errorMessageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("lastErrorMessage",
                    converter: (IValueConverter)FindResource("stringLenGTConverter"),
                    converterParameter: "0"));
                errorMessageLabel.SetBinding(Label.TextProperty, new Binding("lastErrorMessage"));
                itemLayout.Children.Add(errorMessageLabel);

                return itemLayout;
            }

            /// <summary>
            /// The first container in parentValues whose Resources holds the key wins, so a closer
            /// definition shadows an application-wide one. Entries that are not VisualElements, or
            /// that have null Resources, are skipped.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                    {
                        return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                {
                    return applicationValue;
                }

                // When neither the containers nor the application resources hold the key, the
                // lookup fails loudly instead of returning null. A missing key therefore stops
                // LoadDataTemplate before the row is built.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
