/*
 * Builds the list item template for a date cell on the payslip page: a tile with a short month
 * name stacked above the day number, both taken from the item's "date" property through one shared
 * converter. Colors, fonts and the converter are looked up by key, first in the page's resources
 * and then in the application's, so each key must exist in one of them. Screen readers see each
 * tile as one element, named from the formatted date plus a translated label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using BeldaLor.Helpers;
using ImageCircle.Forms.Plugin.Abstractions;
using BeldaLor.Pages;
using FFImageLoading.Forms;


namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        private DataTemplate CreateDateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // This runs inside the factory, so resources are resolved each time a cell is
                // created, not once when the template is built.
                var dateConverter = (IValueConverter)FindDateTemplateResource("dateConverter");

                var layout = new StackLayout
                {
                    BackgroundColor = (Color)FindDateTemplateResource("ItemBackgroundColor"),
                    Margin = new Thickness(3)
                };
                AutomationProperties.SetIsInAccessibleTree(layout, true);
                layout.SetValue(AutomationProperties.HelpTextProperty,
                    ((IMarkupExtension)new LocalizationExtension { text = "Helptextdouble" }).ProvideValue(null));
                layout.SetValue(Xamarin.CommunityToolkit.Effects.CornerRadiusEffect.CornerRadiusProperty, new CornerRadius(8));
                // The accessible name is a leading space, the date formatted with "day_monthlong",
                // a space, and then the "SemanticLabelButton" entry from the translation model.
                layout.SetBinding(AutomationProperties.NameProperty, new MultiBinding
                {
                    StringFormat = " {0} {1}",
                    Bindings =
                    {
                        new Binding("date", converter: dateConverter, converterParameter: "day_monthlong"),
                        new Binding("[SemanticLabelButton]", source: TranslationModel.instance)
                    }
                });

                var monthLabel = new Label
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)FindDateTemplateResource("TitleTextColor"),
                    FontFamily = (OnPlatform<string>)FindDateTemplateResource("open-sans-bold"),
                    FontSize = 14,
                    MaxLines = 1
                };
                monthLabel.SetBinding(Label.TextProperty, new Binding("date", converter: dateConverter, converterParameter: "monthShort"));
                layout.Children.Add(monthLabel);

                // The -19 top margin pulls the larger day number up so it sits close under the
                // month label instead of below its full line height.
                var dayLabel = new Label
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0, -19, 0, 0),
                    TextColor = (Color)FindDateTemplateResource("TitleTextColor"),
                    FontFamily = (OnPlatform<string>)FindDateTemplateResource("open-sans-regular"),
                    FontSize = 19,
                    MaxLines = 1
                };
                dayLabel.SetBinding(Label.TextProperty, new Binding("date", converter: dateConverter, converterParameter: "day"));
                layout.Children.Add(dayLabel);

                return layout;
            });
        }

        /// <summary>
        /// Page resources win over application resources that use the same key; null is returned
        /// when neither has the key or there is no current application.
        /// </summary>
        private object FindDateTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
