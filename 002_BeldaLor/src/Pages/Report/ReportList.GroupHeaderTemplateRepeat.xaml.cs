/*
 * Builds the group-header row template for the report list: each header is a centred label showing
 * the group's key, run through a converter, inside a padded horizontal layout. Colours and the
 * converter come from LookupResource, which prefers page resources and falls back to
 * application-wide ones.
 */
using BeldaLor.ControlLibrary.Models;
using Syncfusion.ListView.XForms;
using System.Resources;
using BeldaLor.ControlLibrary.ViewModels;
using BeldaLor.ControlLibrary.Assets;
using MvvmHelpers;
using BeldaLor.Pages;
using System.Collections.Concurrent;
using BeldaLor.Helpers.Report;
using BeldaLor.Assets;
using Xamarin.Forms;
using Xamarin.Essentials;
using BeldaLor.ControlLibrary.Controls;
using Syncfusion.XForms.BadgeView;

namespace BeldaLor.Pages.Report
{
    public partial class ReportList : ContentPageBase
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once for each header cell, so every group gets its own label and
            // layout.
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0),
                    FontSize = 14,
                    TextColor = (Color)LookupResource("GroupTitleHeaderColor")
                };
                // Binds to the group's Key and passes "u" as the parameter to the shared
                // caseConverter.
                headerLabel.SetBinding(Label.TextProperty, new Binding("Key",
                    converter: (IValueConverter)LookupResource("caseConverter"),
                    converterParameter: "u"));

                var headerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10, 25, 10, 5)
                };
                headerLayout.Children.Add(headerLabel);

                return new ViewCell { View = headerLayout };
            });
        }

        private object LookupResource(string key)
        {
            // Page-level entries win over application entries that share the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Reached only when the page has no such key.
            return Application.Current.Resources[key];
        }
    }
}
