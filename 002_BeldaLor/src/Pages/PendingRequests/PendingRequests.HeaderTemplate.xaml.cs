/*
 * Builds a header view in code: a vertical stack holding a localized, converted title, a search
 * box and a row of two column captions. Every color and the converter come from FindResource,
 * which checks the elements in parentValues first and then the application's resources. Layout and
 * search events are wired to handlers on root, so root must be non-null before LoadDataTemplate
 * runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;

namespace BeldaLor.Pages.PendingRequests
{
    public partial class PendingRequests
    {
        private sealed partial class HeaderTemplateLoader
        {
            /// <summary>
            /// Returns a new header tree on each call, so each call subscribes the root handlers
            /// again for its own controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                StackLayout headerLayout = new StackLayout();
                NameScope nameScope = new NameScope();
                // The scope is attached to the outer stack so that the "search" name registered
                // next can be looked up from this header.
                NameScope.SetNameScope(headerLayout, nameScope);

                SearchBox search = new SearchBox();
                ((INameScope)nameScope).RegisterName("search", search);
                // An existing StyleId is kept; only an unset one falls back to the registered
                // name.
                if (search.StyleId == null)
                {
                    search.StyleId = "search";
                }

                headerLayout.Orientation = StackOrientation.Vertical;
                headerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                headerLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                headerLayout.Padding = new Thickness(0);
                // The handler is attached before any child is added, so it fires three times
                // below: for the title label, the search box and the caption row.
                headerLayout.ChildAdded += root.stackLayoutChildAdded;

                // The key is resolved through the converter with parameter "u"; if "caseConverter"
                // is not found, the Converter is simply left null.
                LocalizationExtension titleText = new LocalizationExtension();
                titleText.Converter = (IValueConverter)FindResource("caseConverter");
                titleText.ConverterParameter = "u";
                titleText.text = "PendingRequestsTitle";

                Label titleLabel = new Label();
                // ProvideValue is called with no service provider, so the text is fixed at build
                // time and does not follow later changes.
                titleLabel.Text = (string)((IMarkupExtension)titleText).ProvideValue(null);
                titleLabel.VerticalOptions = LayoutOptions.Start;
                titleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                titleLabel.HorizontalTextAlignment = TextAlignment.Center;
                titleLabel.FontSize = 14;
                // FindResource returns null for a missing key, and unboxing null to Color throws,
                // so every color key here must exist.
                titleLabel.TextColor = (Color)FindResource("GroupTitleHeaderColor");
                titleLabel.BackgroundColor = (Color)FindResource("TitleBackgroundColor");
                headerLayout.Children.Add(titleLabel);

                search.VerticalOptions = LayoutOptions.Start;
                search.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Padding is set through the Layout padding property: 15 left and right, 5 top and
                // bottom.
                search.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15, 5, 15, 5));
                search.HeightRequest = 40;
                search.backgroundColor = (Color)FindResource("SearchboxDefaultBackgroundColor");
                search.textColor = (Color)FindResource("SearchboxDefaultTextColor");
                search.placeholderColor = (Color)FindResource("SearchboxDefaultTextColor");
                search.SetValue(SearchBox.textSizeProperty, 13);
                search.SetValue(SearchBox.iconSizeProperty, 15);
                search.SetValue(SearchBox.textMarginProperty, new Thickness(0, 3, 0, 0));
                search.SetValue(SearchBox.cornerRadiusProperty, new Thickness(10));
                // Wait applied before textTyped is raised, passed as the int 500 in whatever unit
                // SearchBox uses.
                search.SetValue(SearchBox.textTypedEventDelayProperty, 500);
                search.textTyped += root.searchTextTyped;
                search.btnClearTapped += root.searchClearTapped;
                headerLayout.Children.Add(search);

                // Caption row: the form label fills the free width and the entry-date label sits
                // at the end, so they line up as two columns.
                StackLayout columnsLayout = new StackLayout();
                columnsLayout.Orientation = StackOrientation.Horizontal;
                columnsLayout.VerticalOptions = LayoutOptions.Start;
                columnsLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                columnsLayout.Padding = new Thickness(0);
                columnsLayout.BackgroundColor = (Color)FindResource("HeaderBackgroundColor");

                LocalizationExtension formText = new LocalizationExtension();
                formText.Converter = (IValueConverter)FindResource("caseConverter");
                formText.ConverterParameter = "u";
                formText.text = "PendingRequestsForm";

                Label formLabel = new Label();
                formLabel.Text = (string)((IMarkupExtension)formText).ProvideValue(null);
                formLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                formLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                formLabel.VerticalTextAlignment = TextAlignment.Center;
                formLabel.HorizontalTextAlignment = TextAlignment.Start;
                // 15 on the left and right, 1 on the top and bottom.
                formLabel.Margin = new Thickness(15, 1);
                formLabel.TextColor = (Color)FindResource("HeaderTextColor");
                columnsLayout.Children.Add(formLabel);

                LocalizationExtension entryDateText = new LocalizationExtension();
                entryDateText.Converter = (IValueConverter)FindResource("caseConverter");
                entryDateText.ConverterParameter = "u";
                entryDateText.text = "PendingRequestsEntryDate";

                Label entryDateLabel = new Label();
                entryDateLabel.Text = (string)((IMarkupExtension)entryDateText).ProvideValue(null);
                entryDateLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                entryDateLabel.HorizontalOptions = LayoutOptions.End;
                entryDateLabel.VerticalTextAlignment = TextAlignment.Center;
                entryDateLabel.HorizontalTextAlignment = TextAlignment.End;
                entryDateLabel.Margin = new Thickness(15, 1);
                entryDateLabel.TextColor = (Color)FindResource("HeaderTextColor");
                columnsLayout.Children.Add(entryDateLabel);

                // The caption row is added last, so the children in order are the title, the
                // search box and then the captions.
                headerLayout.Children.Add(columnsLayout);
                return headerLayout;
            }

            /// <summary>
            /// Looks a key up through the entries of parentValues in order and returns the first
            /// match found in a VisualElement's Resources, skipping entries that are not
            /// VisualElements or that have no resources.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }
                // Application-wide resources are checked only when no entry in parentValues has
                // the key.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }
                // A null result is harmless for the converter casts but fails for the Color casts.
                return null;
            }
        }
    }
}
