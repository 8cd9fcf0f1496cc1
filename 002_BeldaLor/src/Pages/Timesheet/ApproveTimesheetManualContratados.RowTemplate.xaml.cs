/*
 * Builds a list-row view in code rather than in XAML: a white vertical stack holding a
 * three-column grid and a one-unit divider line beneath it. The grid places a green icon glyph on
 * the left, the row's name in the middle and a chevron-style glyph on the right. The name is bound
 * to an indexer key on the row's binding context and passed through a case converter. Taps on the
 * middle and right columns both go to the same TapGestureRecognizer_Tapped handler; the left icon
 * column has no recognizer.
 */
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.Helpers;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms;

namespace BeldaLor.Pages.Timesheet
{
    public partial class ApproveTimesheetManualContratados : ContentPageBase
    {
        /// <summary>
        /// Every call creates a new, independent view tree with its own recognizers, so rows never
        /// share controls. The root stack is returned typed as object.
        /// </summary>
        public object LoadDataTemplate()
        {
            StackLayout targetContainer = new StackLayout()
            {
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White
            };

            // GridLengthTypeConverter parses "auto" into an auto-sized row and plain numbers into
            // absolute widths, so the columns are fixed at 50, 200 and 150 units, 400 in total.
            Grid mainGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                RowSpacing = 0,
                BackgroundColor = Color.White,
                RowDefinitions = {
                    new RowDefinition (){Height=(GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("auto") },
                },
                ColumnDefinitions = {
                    new ColumnDefinition (){Width=(GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("50") },
                    new ColumnDefinition (){Width=(GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("200") },
                    new ColumnDefinition (){Width=(GridLength)new GridLengthTypeConverter ().ConvertFromInvariantString ("150") },
                }
            };

            StackLayout stackTitle = new StackLayout()
            {
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 4),
                Padding = new Thickness(0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White,
            };
            // Attached Grid properties can be set before the child is added, so the title stack is
            // already in column 1 when it joins the grid.
            Grid.SetColumn(stackTitle, 1);
            Grid.SetRow(stackTitle, 0);
            // This handler is the same one wired to the right-hand column, so tapping the name or
            // the chevron behaves the same.
            TapGestureRecognizer titleColumnTapGestureRecognizer = new TapGestureRecognizer();
            titleColumnTapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            stackTitle.GestureRecognizers.Add(titleColumnTapGestureRecognizer);

            Label txtTitle = new Label()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End"),
                TextColor = (Color)Application.Current.Resources["ItemTextColor"],
                FontSize = 18,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 100,
                Margin = new Thickness(10, 5, 0, 0)
            };
            // The square brackets make this an indexer path, so the text is read from the
            // "CON_DssNome" key of the row's context. It is then passed through the
            // "caseConverter" resource with "tc" as its parameter, and the cast throws if that
            // resource is not an IValueConverter.
            txtTitle.SetBinding(Label.TextProperty, new Binding("[CON_DssNome]", converter: (IValueConverter)GetStaticResource("caseConverter"), converterParameter: "tc"));
            stackTitle.Children.Add(txtTitle);
            mainGrid.Children.Add(stackTitle);



            // The -20 top margin on this stack and the label's +20 top margin roughly cancel out,
            // which keeps the icon vertically aligned with the title.
            StackLayout stackMenuBtn = new StackLayout()
            {
                Padding = new Thickness(0, 0),
                Margin = new Thickness(0, -20, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = new Color(1, 1, 1, 1),
            };
            Grid.SetColumn(stackMenuBtn, 0);
            Grid.SetRow(stackMenuBtn, 0);

            // The glyph only renders correctly in the "fa-solid" font. That resource is an
            // OnPlatform<string>, which the cast converts into the current platform's family name.
            Label lblMenu = new Label()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "\uF058",
                FontSize = 23,
                Margin = new Thickness(20, 20, 0, 0),
                TextColor = Color.Green,
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("fa-solid"),
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            stackMenuBtn.Children.Add(lblMenu);

            mainGrid.Children.Add(stackMenuBtn);


            StackLayout responsablesStack = new StackLayout()
            {
                Padding = new Thickness(0, 0),
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 200,
                BackgroundColor = new Color(1, 1, 1, 1),
            };
            // The right-hand column has a requested width of 200 but only 150 units of column
            // space, so the grid limits how far it can spread.
            Grid.SetColumn(responsablesStack, 2);
            Grid.SetRow(responsablesStack, 0);

            TapGestureRecognizer responsablesTapOpertapGestureRecognizer = new TapGestureRecognizer();
            responsablesTapOpertapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            responsablesStack.GestureRecognizers.Add(responsablesTapOpertapGestureRecognizer);
            // Because the label is InputTransparent, taps on it fall through to the stack's
            // recognizer. EndAndExpand together with the 20-unit right margin keeps the glyph at
            // the row's right edge.
            Label lblInfoResp = new Label()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                InputTransparent = true,
                FontFamily = (string)(OnPlatform<string>)GetStaticResource("fa-solid"),
                Text = "\uF054",
                FontSize = 21,
                Margin = new Thickness(0, 0, 20, 0),
            };
            // The chevron is decorative, so screen readers skip it.
            AutomationProperties.SetIsInAccessibleTree(lblInfoResp, false);
            // A dynamic resource lets the color follow later changes to PrimaryColor, whereas the
            // title color is read only once when the row is built.
            lblInfoResp.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");

            responsablesStack.Children.Add(lblInfoResp);


            mainGrid.Children.Add(responsablesStack);

            targetContainer.Children.Add(mainGrid);

            // The divider uses equal red, green and blue channels at full opacity, giving an
            // opaque gray line one unit tall under every row.
            BoxView divider = new BoxView() { BackgroundColor = new Color(0.8627451062202454, 0.8627451062202454, 0.8627451062202454, 1), HeightRequest = 1, Margin = new Thickness(0, 0, 0, 0), WidthRequest = 500 };
            targetContainer.Children.Add(divider);

            return targetContainer;
        }
    }
}
