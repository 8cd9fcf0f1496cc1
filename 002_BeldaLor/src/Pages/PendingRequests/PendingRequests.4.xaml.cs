using BeldaLor.AppCode.Constants;
using BeldaLor.AppCode.Utils;
using BeldaLor.BusinessObjects;
using BeldaLor.Converters;
using BeldaLor.Helpers;
using BeldaLor.Service;
using BeldaLor.Service.Interfaces;
using BeldaLor.ViewModels;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.PendingRequests
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingRequests : ContentPageBase
    {
        public PendingRequests(int codDsnDesenho, string dssdesenho) : base()
        {
            // IsBusy is set before binding, so the busy state is already in place when the page
            // first binds to the model.
            var pageModel = new GenericWfViewModel(new GenericWfService(), ComponentType.WFPendentesDesenho);
            ((GenericWfViewModel) pageModel).IsBusy = true;
            ((GenericWfViewModel) pageModel).CodDsnDesenho = codDsnDesenho;
            ((GenericWfViewModel) pageModel).SetPageTitle("Solicitações Pendentes - " + dssdesenho);
            // The loading template is shown first; this method does not switch to the item
            // template.
            SetTemplate("LoadDataTemplate");
            BindingContext = pageModel;
        }

        private DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // InputTransparent lets taps pass through the row content to the list view, which
                // handles selection.
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 54d,
                    Padding = new Thickness(15d, 5d, 15d, 0d),
                    RowSpacing = 0d,
                    ColumnSpacing = 0d,
                    Margin = new Thickness(0d),
                    InputTransparent = true,
                    BackgroundColor = GetResource<Color>("ItemBackgroundColor")
                };
                // Two equal star rows split the 54 unit height, less the 5 unit top padding, into
                // the title line and the detail line.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25d) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(63d) });

                var formLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("ItemTextColor"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    Margin = new Thickness(0d),
                    FontSize = 18d
                };
                // The indexer path reads the column by name from each row, so the key must match
                // the field name the service returns exactly. The "tc" parameter is passed to the
                // case converter for this text.
                formLabel.SetBinding(Label.TextProperty, new Binding("[FWF_D1SFORMULARIOWF]", converter: GetResource<IValueConverter>("caseConverter"), converterParameter: "tc"));
                Grid.SetRow(formLabel, 0);
                Grid.SetColumn(formLabel, 0);
                grid.Children.Add(formLabel);

                var dateLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("SubItemTextColor"),
                    LineBreakMode = LineBreakMode.NoWrap,
                    MaxLines = 1,
                    Margin = new Thickness(0d),
                    FontSize = 16d
                };
                // The date spans the 25 and 63 unit columns, so it gets 88 units on the first row,
                // while the form name takes the remaining star width and truncates at the tail.
                dateLabel.SetBinding(Label.TextProperty, new Binding("[LWF_DtdEtapaWorkflow]", converter: GetResource<IValueConverter>("dateConverter"), converterParameter: "date"));
                Grid.SetRow(dateLabel, 0);
                Grid.SetColumn(dateLabel, 1);
                Grid.SetColumnSpan(dateLabel, 2);
                grid.Children.Add(dateLabel);

                var referenceLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("SubItemTextColor"),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    Margin = new Thickness(0d),
                    FontSize = 16d
                };
                // The reference spans the star column and the 25 unit column, leaving only the 63
                // unit column for the ID below the date.
                referenceLabel.SetBinding(Label.TextProperty, new Binding("[LWF_DssReferencia]", converter: GetResource<IValueConverter>("caseConverter"), converterParameter: "tc"));
                Grid.SetRow(referenceLabel, 1);
                Grid.SetColumn(referenceLabel, 0);
                Grid.SetColumnSpan(referenceLabel, 2);
                grid.Children.Add(referenceLabel);

                var idLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = GetResource<Color>("SubItemTextColor"),
                    FontFamily = GetResource<string>("open-sans-light"),
                    LineBreakMode = LineBreakMode.NoWrap,
                    MaxLines = 1,
                    Margin = new Thickness(0d),
                    FontSize = 14d
                };
                // With no converter, the raw value is formatted into "Id: {0}", so a request 1234
                // reads "Id: 1234". NoWrap with no truncation means a long ID is clipped by its 63
                // unit column.
                idLabel.SetBinding(Label.TextProperty, new Binding("[LWF_CdiLancamentoWF]", stringFormat: "Id: {0}"));
                Grid.SetRow(idLabel, 1);
                Grid.SetColumn(idLabel, 2);
                grid.Children.Add(idLabel);

                return grid;
            });
        }

        /// <summary>
        /// Resolves a resource from the page first and then from the application, so a page-level
        /// entry overrides an app-wide one with the same key. A missing key or a value of another
        /// type yields default(T), so a missing color becomes the default Color and a missing
        /// converter is null rather than an exception.
        /// </summary>
        private T GetResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value) && value is T)
                return (T)value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value) && value is T)
                return (T)value;
            return default(T);
        }
    }
}
