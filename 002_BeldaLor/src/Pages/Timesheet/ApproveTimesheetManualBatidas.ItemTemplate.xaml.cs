/*
 * Builds one list row in code, as a view tree for a single item, inside the partial page class.
 * The row binds through string-indexer paths, so each item's binding context must expose a string
 * indexer with these keys. The top row of a three-column grid holds a non-interactive glyph, the
 * bound time and a glyph that can be tapped, and the second row holds the bound date. A
 * one-unit-high label is added below the grid as a divider. Three of the containers share the
 * page's TapGestureRecognizer_Tapped handler, so tapping the time, the date or the right-hand
 * glyph runs the same code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
    public partial class ApproveTimesheetManualBatidas : ContentPageBase
    {
		#region LoadDataTemplate

		/// <summary>
		/// Each call creates a new and independent tree and returns it as object. This lets the
		/// method act as a factory that makes one separate row per item.
		/// </summary>
		object LoadDataTemplate()
		{
			var root = new StackLayout
			{
				Spacing = 0,
				Margin = new Thickness(0, 0, 0, 0),
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = Color.White,
			};
			// The converter turns "30" into an absolute height and "auto" into Auto, and it makes
			// the column widths 50 fixed plus two equal star shares. For example, at a width of
			// 350 each star column gets 150.
			var cdi = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				Margin = new Thickness(0),
				RowSpacing = 0,
				BackgroundColor = Color.White,
				RowDefinitions = {
						new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") },
						new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto") }
					},
			ColumnDefinitions = {
						new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") },
						new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
						new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },

					}
			};
			// This recognizer and the ones on arg6 and arg14 are separate instances, but all three
			// subscribe the same handler.
			var arg4 = new StackLayout();
			var arg4Tap = new TapGestureRecognizer();
			arg4Tap.Tapped += TapGestureRecognizer_Tapped;
			arg4.GestureRecognizers.Add(arg4Tap);
			Grid.SetColumn(arg4, 1);
			Grid.SetRow(arg4, 0);
			arg4.Spacing = 1;
			arg4.Margin = new Thickness(0, 0, 0, 4);
			arg4.VerticalOptions = LayoutOptions.StartAndExpand;
			arg4.HorizontalOptions = LayoutOptions.FillAndExpand;
			arg4.BackgroundColor = Color.White;
			arg4.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			var arg5 = new Label {
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.End,
				TextColor = (Color)Xamarin.Forms.Application.Current.Resources["ItemTextColor"],
				FontSize = 18,
				LineBreakMode = LineBreakMode.WordWrap,
				MaxLines = 100,
				Margin = new Thickness(0, 5, 0, 0)
			};
			// The bracketed path binds to the indexer of the binding context using the key
			// "BTI_HrdBatidaHoraMinuto", not to a property with that name.
			arg5.SetBinding(Label.TextProperty, new Binding("[BTI_HrdBatidaHoraMinuto]"));
			arg4.Children.Add(arg5);
			cdi.Children.Add(arg4);
			var arg10 = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0),
				Margin = new Thickness(0),
				RowSpacing = 0,
				BackgroundColor = Color.White,
				RowDefinitions = {
						new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto") },
					},
				ColumnDefinitions = {
						new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("500") },
						}
			};
			// This container goes in row 1 under the time, in the same star column.
			var arg6 = new StackLayout();
			var arg6Tap = new TapGestureRecognizer();
			arg6Tap.Tapped += TapGestureRecognizer_Tapped;
			arg6.GestureRecognizers.Add(arg6Tap);
			Grid.SetColumn(arg6, 1);
			Grid.SetRow(arg6, 1);
			arg6.Margin = new Thickness(0, 0, 0, 4);
			arg6.VerticalOptions = LayoutOptions.StartAndExpand;
			arg6.HorizontalOptions = LayoutOptions.FillAndExpand;
			arg6.BackgroundColor = Color.White;
			arg6.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			var arg7 = new Label {
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.End,
				TextColor = (Color)Xamarin.Forms.Application.Current.Resources["ItemTextColor"],
				FontSize = 18,
				LineBreakMode = LineBreakMode.WordWrap,
				MaxLines = 100,
				Margin = new Thickness(0, 5, 0, 0)
			};
			Grid.SetColumn(arg7, 0);
			// The date value goes through the "dateConverter" resource with the parameter "date"
			// before it is shown. arg7 is placed in column 0 of arg10, whose only column is a
			// fixed 500 wide.
			arg7.SetBinding(Label.TextProperty, new Binding("[BTI_DtdData]", converter : (IValueConverter)Application.Current.Resources["dateConverter"], converterParameter : "date"));
			arg10.Children.Add(arg7);
			arg6.Children.Add(arg10);
			cdi.Children.Add(arg6);
			var arg12 = new StackLayout
			{
				Padding = new Thickness(0, 0),
				Margin = new Thickness(0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 60,
				WidthRequest = 200,
				BackgroundColor = new Color(1, 1, 1, 1)
			};
			// This column-0 glyph has no tap recognizer, so in this code tapping the left edge of
			// the row does nothing.
			Grid.SetColumn(arg12, 0);
			Grid.SetRow(arg12, 0);
			var arg13 = new Label {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "\uF111",
				Margin = new Thickness(0, 20, 0, 0),
				FontSize = 23,
				TextColor = Color.LightSlateGray,
				FontFamily = Application.Current.Resources["fa-solid"] as string,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			arg12.Children.Add(arg13);
			cdi.Children.Add(arg12);
			var arg14 = new StackLayout
			{
				Margin = new Thickness(80, 20, 20, 0),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 60,
				WidthRequest = 80,
				BackgroundColor = new Color(1, 1, 1, 1)
			};
			Grid.SetColumn(arg14, 2);
			Grid.SetRow(arg14, 0);
			var arg14Tap = new TapGestureRecognizer();
			arg14Tap.Tapped += TapGestureRecognizer_Tapped;
			arg14.GestureRecognizers.Add(arg14Tap);
			var arg15 = new Label {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = Application.Current.Resources["fa-solid"] as string,
				Text = "\uF054",
				FontSize = 21,
				InputTransparent = true
			};
			arg15.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
			// The text color is set as a dynamic resource, so a replaced "PrimaryColor" updates
			// rows that already exist.
			arg15.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
			arg14.Children.Add(arg15);
			cdi.Children.Add(arg14);
			root.Children.Add(cdi);
			// A label 1 high with only a background color serves as the divider line after each
			// row.
			var arg16 = new Label
			{
				HeightRequest = 1,
				WidthRequest = 500,
				BackgroundColor = new Color(0.8627451062202454, 0.8627451062202454, 0.8627451062202454, 1.0),
				Margin = new Thickness(0, 0, 0, 0)
			};
			root.Children.Add(arg16);
			return root;
		}
		#endregion
	}
}
