/*
 * Builds in code the item template for the payslip list. Each item is a three-row grid whose top
 * rows hold a month label above a day label, both bound to the item's "date" through one
 * converter. The stack also carries an accessible name and localized help text. Colours, fonts and
 * the converter come from FindResource.
 */
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        DataTemplate GenerateDataTemplate()
        {
            // The factory lambda runs once per displayed item, so each item gets its own grid,
            // labels and bindings.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };

                // Rows 0 and 1 split the remaining height 3 : 2.1, and row 2 is fixed at 10 units;
                // with 102 units available, the star rows get 92 × 3/5.1 ≈ 54.1 and 92 × 2.1/5.1 ≈
                // 37.9.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2.1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10.0) });

                // The cast requires the resource to implement IValueConverter; this one instance
                // serves all three date bindings, each with its own converter parameter.
                var dateConverter = (IValueConverter)FindResource("dateConverter");

                var stackDate = new StackLayout();
                Grid.SetRow(stackDate, 0);
                // Spanning both star rows lets the date stack fill the item, leaving the fixed row
                // as empty spacing.
                Grid.SetRowSpan(stackDate, 2);
                AutomationProperties.SetIsInAccessibleTree(stackDate, true);
                stackDate.SetValue(AutomationProperties.HelpTextProperty,
                    ((IMarkupExtension)new LocalizationExtension { text = "Helptextdouble" }).ProvideValue(null));

                // The format gives a leading space, then the long day-month date, then the
                // translated label text.
                var nameBinding = new MultiBinding { StringFormat = " {0} {1}" };
                nameBinding.Bindings.Add(new Binding("date", converter: dateConverter, converterParameter: "day_monthlong"));
                nameBinding.Bindings.Add(new Binding("[SemanticLabelButton]", source: TranslationModel.instance));
                stackDate.SetBinding(AutomationProperties.NameProperty, nameBinding);

                var dateYearLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0),
                    TextColor = (Color)FindResource("TitleTextColor"),
                    FontSize = 12,
                    FontFamily = FindResource("open-sans-semiBold")?.ToString()
                };
                dateYearLabel.SetBinding(Label.TextProperty, new Binding("date", converter: dateConverter, converterParameter: "monthShort"));
                stackDate.Children.Add(dateYearLabel);

                var dateDayLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0, -5, 0, 0),
                    TextColor = (Color)FindResource("TitleTextColor"),
                    FontSize = 18,
                    FontFamily = FindResource("open-sans-light")?.ToString()
                };
                dateDayLabel.SetBinding(Label.TextProperty, new Binding("date", converter: dateConverter, converterParameter: "day"));

                stackDate.Children.Add(dateDayLabel);
                grid.Children.Add(stackDate);
                return grid;
            });
            return dataTemplate;
        }

        /// <summary>
        /// Looks up the page's own Resources first, so a page-level entry overrides an
        /// application-level one with the same key.
        /// </summary>
        object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
