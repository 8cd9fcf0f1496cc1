/*
 * Builds the row template for the workflow inspector's tab list in code, and passes taps on a row
 * to listeners. TabItemTemplate returns a DataTemplate whose grid binds to each item's icon,
 * iconColor, description and badgeValue, and styles it with FindResource, which checks the view's
 * resources before the application's. OpenMenu takes the tapped element's binding context and,
 * when it is a WFTab, publishes it through MessagingCenter as "selectedTab".
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.BadgeView;
using BeldaLor.Models.WF;
using Xamarin.CommunityToolkit.Extensions;

namespace BeldaLor.CustomUIComponents.Provider.WorkFlow
{
	public partial class WFInspector : ContentView
	{
		void OpenMenu(object sender, EventArgs e)
		{
		
			// The sender's binding context is the row's item. Any other type gives null, so
			// nothing is sent.
			var tabObj = (sender as BindableObject)?.BindingContext as WFTab;
			if(tabObj != null)
            {
				// Subscribers only receive this if they register for WFInspector as the sender,
				// the "selectedTab" message and a WFTab argument.
				MessagingCenter.Send(this, "selectedTab", tabObj);
            }
        }

		object FindResource(string key)
		{
			object value;
			// Local resources win over application ones. If neither has the key, the result is
			// null, and the template's direct casts then throw when a row is built.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}

		DataTemplate TabItemTemplate()
		{
			// The factory runs once for each created row, so each row gets its own controls and
			// bindings.
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					Padding = new Thickness(0),
					ColumnSpacing = 3,
					RowSpacing = 0,
					HeightRequest = (double)FindResource("defaultListViewItemHeight"),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				// The second row is one unit high and holds only the separator. Column 0 is 30
				// units wide for the icon.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var iconLabel = new Label
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					FontSize = 15,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(0),
					FontFamily = (string)(OnPlatform<string>)FindResource("fa-solid")
				};
				Grid.SetColumn(iconLabel, 0);
				Grid.SetRow(iconLabel, 0);
				iconLabel.SetBinding(Label.TextProperty, "icon");
				iconLabel.SetBinding(Label.TextColorProperty, "iconColor");
				grid.Children.Add(iconLabel);

				var badge = new SfBadgeView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					InputTransparent = true,
					BadgeSettings = new BadgeSetting
					{
						BadgeType = BadgeType.None,
						BackgroundColor = Color.Red,
						BadgeAnimation = BadgeAnimation.Scale,
						BadgeAlignment = BadgeAlignment.Center
					}
				};
				Grid.SetColumn(badge, 1);
				Grid.SetRow(badge, 0);
				badge.SetBinding(SfBadgeView.BadgeTextProperty, "badgeValue");

				var descriptionLabel = new Label
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					TextColor = (Color)FindResource("SubItemTextColor"),
					FontSize = 15,
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(0),
					FontFamily = (string)(OnPlatform<string>)FindResource("open-sans-regular"),
					LineBreakMode = LineBreakMode.TailTruncation,
					MaxLines = 3
				};
				Grid.SetColumn(descriptionLabel, 1);
				Grid.SetRow(descriptionLabel, 0);
				descriptionLabel.SetBinding(Label.TextProperty, "description");
				badge.Content = descriptionLabel;
				grid.Children.Add(badge);

				var separator = new BoxView
				{
					VerticalOptions = LayoutOptions.End,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					BackgroundColor = (Color)FindResource("SeparatorColor"),
					HeightRequest = 1
				};
				Grid.SetColumn(separator, 0);
				Grid.SetRow(separator, 1);
				// Spanning both columns makes the line run under the icon and the text.
				Grid.SetColumnSpan(separator, 2);
				grid.Children.Add(separator);

				return grid;
			});
		}
    }
}
