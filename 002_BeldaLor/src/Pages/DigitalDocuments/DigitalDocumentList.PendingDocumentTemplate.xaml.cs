/*
 * Builds, in code, the view for one item of the pending-document list: an SfExpander whose header
 * shows a bound document-type text next to two glyph labels, and whose body holds View and Sign
 * buttons. Expand, collapse and both button clicks are all routed to handlers on root. Styles,
 * colours, sizes and fonts come from GetResource, which checks root's resource dictionary before
 * the application's, and button and help texts come from Translate. Each call builds a fresh,
 * independent set of controls.
 */
using BeldaLor.Helpers;
using BeldaLor.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Effects.Semantic;
using Syncfusion.XForms.Expander;
using Color = Xamarin.Forms.Color;
using ContentPage = Xamarin.Forms.ContentPage;
using Syncfusion.SfPdfViewer.XForms;

namespace BeldaLor.Pages.DigitalDocuments
{
    public partial class DigitalDocumentList : ContentPageBase
    {
        private sealed partial class ExpanderItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // The scope is attached to the expander so that code holding the expander can find
                // these three labels by their registered names.
                var nameScope = new NameScope();

                var lbl = new Label { StyleId = "lbl" };
                var lblChevron = new Label { StyleId = "lblChevron" };
                var lblChevronup = new Label { StyleId = "lblChevronup" };

                var expander = new SfExpander();
                NameScope.SetNameScope(expander, nameScope);
                ((INameScope)nameScope).RegisterName("lbl", lbl);
                ((INameScope)nameScope).RegisterName("lblChevron", lblChevron);
                ((INameScope)nameScope).RegisterName("lblChevronup", lblChevronup);

                expander.Margin = new Thickness(16, 0);
                expander.IconColor = (Color)GetResource("PrimaryColor");
                // Expanded and Collapsed share one handler, so that handler runs on every toggle
                // in either direction.
                expander.Expanded += root.SfExpander_Expanded;
                expander.Collapsed += root.SfExpander_Expanded;
                // The expander is kept out of the accessibility and semantic trees; lbl's help
                // text speaks for the header instead.
                AutomationProperties.SetIsInAccessibleTree(expander, false);
                expander.IsExpanded = false;
                // Hiding the built-in icon leaves column 1's glyph labels as the only expand
                // indicator.
                expander.HeaderIconPosition = IconPosition.None;
                expander.SetValue(SemanticEffect.SemanticInclusionProperty, SemanticInclusion.Exclude);

                var header = new Grid();
                // The star column takes whatever the fixed 30-unit column leaves. For example, at
                // a 360-wide screen the 16-unit side margins leave 328, so lbl gets 298.
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                Grid.SetColumn(lbl, 0);
                // The cast is an unboxing cast, so the resource must be stored as a double. A key
                // missing from both dictionaries makes GetResource throw.
                lbl.HeightRequest = (double)GetResource("defaultListViewItemHeight");
                lbl.VerticalOptions = LayoutOptions.FillAndExpand;
                lbl.HorizontalOptions = LayoutOptions.FillAndExpand;
                lbl.VerticalTextAlignment = TextAlignment.Center;
                lbl.FontSize = 16;
                lbl.TextColor = Color.FromHex("#525252");
                // The bracketed path binds to the item's indexer with that key, so the binding
                // context must be indexable by string.
                lbl.SetBinding(Label.TextProperty, "[TDU_D1sTipoDocumento]");
                AutomationProperties.SetHelpText(lbl, (string)Translate("SemanticExpanderClose"));
                header.Children.Add(lbl);

                Grid.SetColumn(lblChevron, 1);
                lblChevron.Text = "\uF078";
                lblChevron.Margin = new Thickness(0, 0, 0, 0);
                // The resource is an OnPlatform<string>, and casting it to string yields the
                // current platform's value.
                lblChevron.FontFamily = (string)(OnPlatform<string>)GetResource("fa-solid");
                lblChevron.VerticalTextAlignment = TextAlignment.Center;
                lblChevron.HorizontalTextAlignment = TextAlignment.Center;
                lblChevron.HorizontalOptions = LayoutOptions.Start;
                lblChevron.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblChevron.TextColor = (Color)GetResource("PrimaryColor");
                lblChevron.FontSize = 20;
                AutomationProperties.SetIsInAccessibleTree(lblChevron, false);
                header.Children.Add(lblChevron);

                Grid.SetColumn(lblChevronup, 1);
                lblChevronup.Text = "\uF077";
                lblChevronup.Margin = new Thickness(0, 0, 0, 0);
                // Both glyph labels share column 1. Only lblChevron is visible at first; nothing
                // here switches them.
                lblChevronup.IsVisible = false;
                lblChevronup.FontFamily = (string)(OnPlatform<string>)GetResource("fa-solid");
                lblChevronup.VerticalTextAlignment = TextAlignment.Center;
                lblChevronup.HorizontalTextAlignment = TextAlignment.Center;
                lblChevronup.HorizontalOptions = LayoutOptions.Start;
                lblChevronup.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblChevronup.TextColor = (Color)GetResource("PrimaryColor");
                lblChevronup.FontSize = 20;
                AutomationProperties.SetIsInAccessibleTree(lblChevronup, false);
                header.Children.Add(lblChevronup);

                expander.Header = header;

                var content = new Grid();
                var buttons = new StackLayout
                {
                    HeightRequest = (double)GetResource("defaultListViewItemHeight"),
                    Orientation = StackOrientation.Horizontal
                };

                // EndAndExpand lets the View button absorb the spare width and push both buttons
                // to the right edge.
                var viewButton = new Button
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 90,
                    HeightRequest = 40,
                    Style = (Style)GetResource("SimpleButton"),
                    Text = (string)Translate("View")
                };
                viewButton.Clicked += root.viewButon_Clicked;
                buttons.Children.Add(viewButton);

                var signButton = new Button
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 90,
                    HeightRequest = 40,
                    Style = (Style)GetResource("DefaultButton"),
                    Text = (string)Translate("Sign")
                };
                signButton.Clicked += root.signButton_Clicked;
                buttons.Children.Add(signButton);

                content.Children.Add(buttons);
                expander.Content = content;

                // The result is returned as object, so callers cast it to the view type they need.
                return expander;
            }

            /// <summary>
            /// Resources in root's dictionary override application-wide resources with the same
            /// key.
            /// </summary>
            private object GetResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }

            private static object Translate(string key)
            {
                // The key is passed through LocalizationExtension with a null service provider;
                // callers cast the returned value to string.
                return ((IMarkupExtension)new LocalizationExtension { text = key }).ProvideValue(null);
            }
        }
    }
}
