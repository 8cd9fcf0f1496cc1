/*
 * Builds the item template for a list of workflow forms. Each row shows a bound caption on the
 * left and an icon-font chevron on the right, with a thin separator line underneath. Colours and
 * the icon font are looked up by key, first in this view's resources and then in the
 * application's. Every element is input-transparent, so taps pass through the visuals to the list
 * item beneath them.
 */
using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfListView.XForms;

namespace BeldaLor.CustomUIComponents.Provider.WorkFlow
{
    public partial class WFInspector : ContentView
    {
        /// <summary>
        /// Returns the value from the local dictionary if it has the key, otherwise from
        /// Application.Current, otherwise null. Callers cast the result straight to Color or
        /// OnPlatform, so every key they use must be defined in one of the two dictionaries.
        /// </summary>
        private object GetStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        private DataTemplate CreateWorkflowFormTemplate()
        {
            // The factory runs each time the list needs a new item view, so every row gets its own
            // set of views.
            return new DataTemplate(() =>
            {
                // A fixed height of 60 keeps every row the same size.
                StackLayout container = new StackLayout
                {
                    Spacing = 0,
                    HeightRequest = 60,
                    InputTransparent = true
                };

                StackLayout row = new StackLayout
                {
                    Padding = new Thickness(15),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    InputTransparent = true
                };

                Label captionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    InputTransparent = true,
                    TextColor = (Color)GetStaticResource("MainMenuTextColor"),
                    FontSize = 21,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // The path is resolved against each item's BindingContext, so item objects need a
                // workflowFormCaption property.
                captionLabel.SetBinding(Label.TextProperty, "workflowFormCaption");
                row.Children.Add(captionLabel);

                Label chevronLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    InputTransparent = true,
                    TextColor = (Color)GetStaticResource("MainMenuChevronColor"),
                    FontFamily = (string)(OnPlatform<string>)GetStaticResource("fa-solid"),
                    Text = "\uF054",
                    FontSize = 21
                };
                row.Children.Add(chevronLabel);

                container.Children.Add(row);

                // EndAndExpand pushes this 0.5-high line to the bottom of the 60-unit container.
                BoxView separator = new BoxView
                {
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 0.5,
                    Margin = new Thickness(0),
                    InputTransparent = true,
                    BackgroundColor = (Color)GetStaticResource("TitleTextColor")
                };
                container.Children.Add(separator);

                return container;
            });
        }
    }
}
