/*
 * Builds the view for one payslip cell as a three-row grid whose rows take 4 and 2 star shares of
 * the height, plus a fixed 10-unit row at the bottom. A rounded, shadowed background box covers
 * all three rows. A stack of two labels over the first two rows shows the day and short month. A
 * small rotated square in the last row forms a pointer. Every date text reads the item's "date"
 * property through the shared "dateConverter" resource with a different format parameter, and all
 * colors and fonts come from Application.Current resources, which must exist when the cell is
 * built.
 */
namespace BeldaLor.Pages.Payslip
{
    using BeldaLor.CustomUIComponents;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class PayslipValues : ContentPageBase
    {
        /// <summary>
        /// Cell load data template.
        /// </summary>
        /// <returns>Data template value.</returns>
        private object LoadDataTemplate()
        {
            /*Grid*/
            Grid grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition{ Height = new GridLength(4, GridUnitType.Star)},
                    new RowDefinition{ Height = new GridLength(2, GridUnitType.Star)},
                    new RowDefinition{ Height = new GridLength(10)},
                },
                Children =
                {
                    CreateMainContent(),
                    CreateOptionButton(),
                    CreatePointer()
                }
            };

            // Each child's row comes from the attached Grid properties set in its helper, while
            // the order in Children decides stacking, so the background added first sits behind
            // the labels and pointer.
            return grid;
        }

        private View CreateMainContent()
        {
            var box = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["ItemBackgroundColor"],
                CornerRadius = 10,
                Margin = new Thickness(3, 1),
                Effects =
                {
                    new CustomUIComponents.Shadow.ShadowEffect(),
                }
            };
            // Starting at row 0 and spanning 3 rows lets the background cover both star rows and
            // the 10-unit pointer row.
            Grid.SetRow(box, 0);
            Grid.SetRowSpan(box, 3);

            return box;
        }

        private View CreateOptionButton()
        {
            var stack = new StackLayout();
            Grid.SetRow(stack, 0);
            // Spanning only the two star rows keeps the labels clear of the pointer row.
            Grid.SetRowSpan(stack, 2);

            AutomationProperties.SetIsInAccessibleTree(stack, true);
            // The help text comes from calling the localization extension directly with a null
            // service provider, so it is set once when the cell is built rather than bound.
            stack.SetValue(AutomationProperties.HelpTextProperty, ((IMarkupExtension)new Helpers.LocalizationExtension { text = "SelectedState" }).ProvideValue(null));
            // The spoken name joins the date formatted with "day_monthlong" and the translated
            // "SemanticLabelButton" entry. The format " {0} {1}" puts a leading space before the
            // date and a space between the two parts.
            stack.SetBinding(AutomationProperties.NameProperty, new MultiBinding
            {
                StringFormat = " {0} {1}",
                Bindings =
                {
                    new Binding("date" ,converter: (IValueConverter)Application.Current.Resources["dateConverter"], converterParameter: "day_monthlong") ,
                    new Binding(){ Path = "[SemanticLabelButton]", Source = Helpers.TranslationModel.instance},
                }
            });

            var dayLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = 0,
                TextColor = (Color)Application.Current.Resources["TitleTextColor"],
                FontFamily = (OnPlatform<string>)Application.Current.Resources["open-sans-regular"],
                FontSize = 19,
                MaxLines = 1,
            };
            dayLabel.SetBinding(Label.TextProperty, new Binding("date", converter: (IValueConverter)Application.Current.Resources["dateConverter"], converterParameter: "day"));
            stack.Children.Add(dayLabel);

            // The -6 top margin pulls the month label up against the day label, and the day
            // label's bottom text alignment makes the pair read as one block.
            var monthLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, -6, 0, 0),
                TextColor = (Color)Application.Current.Resources["TitleTextColor"],
                FontFamily = (OnPlatform<string>)Application.Current.Resources["open-sans-bold"],
                FontSize = 14,
                MaxLines = 1,
            };
            monthLabel.SetBinding(Label.TextProperty, new Binding("date", converter: ((IValueConverter)Application.Current.Resources["dateConverter"]), converterParameter: "monthShort"));
            stack.Children.Add(monthLabel);

            return stack;
        }

        private View CreatePointer()
        {
            var pointer = new BoxView
            {
                StyleId = "pointer",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                Scale = 2,
                Rotation = 45,
                TranslationY = 8,
                BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"],
            };
            // Row 2 is the fixed 10-unit row, so the pointer's height follows that row.
            Grid.SetRow(pointer, 2);
            // Binding the width to the box's own Height keeps it square, so the 45-degree rotation
            // shows it as a diamond. Scale 2 and TranslationY 8 then enlarge it and push it
            // downward.
            pointer.SetBinding(VisualElement.WidthRequestProperty, new Binding("Height", source: pointer));

            return pointer;
        }

    }
}
