/*
 * Builds a DataTemplate whose items show a date as a day number above a short month name, drawn in
 * the top two of three grid rows. Each item binds the "date" property of its binding context
 * through the app's "dateConverter" resource, with the converter parameter choosing which part of
 * the date comes out. The stack holding both labels joins the accessibility tree with localized
 * help text and a spoken name that combines a long-form date with a translated label. The
 * resources and TranslationModel.instance are read when an item is created, so they must exist by
 * then.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;
using BeldaLor.Helpers;
using BeldaLor.CustomUIComponents;
using BeldaLor.CustomUIComponents.Lookup;
using Xamarin.Essentials;
using Label = Xamarin.Forms.Label;
using ApLibrary.Mobile.Interfaces;
using ApLibrary.Mobile.Helpers;
using ApLibrary.Mobile.Models;
using FFImageLoading.Forms;
using ApLibrary.Mobile.HelperProperties;

namespace BeldaLor.Pages.Payslip
{
    public partial class PayslipValues : ContentPageBase
    {
        /// <summary>
        /// The factory runs once for each item the template creates, so every item gets its own
        /// grid and labels and shares only the app resources.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // The two star rows split the height left after the fixed 10-unit bottom row in a
                // 4:2 ratio. For example, a 100-unit cell gives 60 and 30.
                var MainGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = 0,
                    Padding = 0,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                {
                    new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("4*")},
                    new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*")},
                    new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("10")}
                },
                };

                var dayLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = (0),
                    TextColor = (Color)App.Current.Resources["TitleTextColor"],
                    FontSize = 18,
                    FontFamily = (string)App.Current.Resources["open-sans-light"]
                };
                // The "day" parameter makes the converter return only the day part of the bound
                // date.
                dayLabel.SetBinding(Label.TextProperty, new Binding("date", converter: (IValueConverter)App.Current.Resources["dateConverter"], converterParameter: "day"));

                // The top margin of -5 pulls the month up against the day label, which aligns its
                // text to the bottom.
                var monthLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = (new Thickness(0,-5, 0, 0)),
                    TextColor = (Color)App.Current.Resources["TitleTextColor"],
                    FontSize = 12,
                    FontFamily = (string)App.Current.Resources["open-sans-semiBold"]
                };
                monthLabel.SetBinding(Label.TextProperty, new Binding("date", converter: (IValueConverter)App.Current.Resources["dateConverter"], converterParameter: "monthShort"));

                StackLayout detailsFields = new StackLayout()
                {
                    Children =
                    {
                        dayLabel,
                        monthLabel,
                    }
                };
                // Spanning rows 0 and 1 gives the stack all the star-sized space and leaves the
                // 10-unit row empty as a bottom gap.
                Grid.SetRow(detailsFields, 0);
                Grid.SetRowSpan(detailsFields, 2);
                AutomationProperties.SetIsInAccessibleTree(detailsFields, true);
                // The help text is resolved once, when the item is created, and stored as a fixed
                // value rather than a binding.
                detailsFields.SetValue(AutomationProperties.HelpTextProperty,
                    ((IMarkupExtension)new LocalizationExtension { text = "Helptextdouble" }).ProvideValue(null));
                // The leading space in the format is part of the name. The second binding reads
                // the translation indexer, so the name changes whenever that model reports a
                // change.
                detailsFields.SetBinding(AutomationProperties.NameProperty, new MultiBinding
                {
                    StringFormat = " {0} {1}",
                    Bindings =
                    {
                        new Binding("date", converter: (IValueConverter)App.Current.Resources["dateConverter"], converterParameter: "day_monthlong"),
                        new Binding("[SemanticLabelButton]", source: TranslationModel.instance)
                    }
                });
                MainGrid.Children.Add(detailsFields);
                return MainGrid;
            });
        }
    }
}
