/*
 * Builds, in code, the visual tree for one list row: a white vertical stack holding a three-column
 * grid (a status glyph, a bound date label and an arrow glyph) followed by a one-unit-high
 * separator line. The date area and the arrow area each get their own TapGestureRecognizer, and
 * both route to root.TapGestureRecognizer_Tapped. Colors, the converter and the icon font come
 * from FindResource, which checks root's resources before the application's. Each call to
 * LoadDataTemplate creates a fresh set of controls, so every row owns its own instances.
 */
using BeldaLor.Helpers;
using System;
using Xamarin.Forms;
using BeldaLor.CustomUIComponents.Inputs;

namespace BeldaLor.Pages.Timesheet
{
	public partial class ApproveTimesheetManualData : ContentPageBase
	{
		private sealed partial class ItemTemplateLoader
		{
			/// <summary>
			/// Every element is created first and then configured and parented; the outer
			/// StackLayout is returned typed as object.
			/// </summary>
			internal object LoadDataTemplate()
			{
				RowDefinition headerRow = new RowDefinition();
				RowDefinition detailRow = new RowDefinition();
				ColumnDefinition iconColumn = new ColumnDefinition();
				ColumnDefinition dateColumn = new ColumnDefinition();
				ColumnDefinition arrowColumn = new ColumnDefinition();
				TapGestureRecognizer dateTap = new TapGestureRecognizer();
				Label dateLabel = new Label();
				StackLayout dateLayout = new StackLayout();
				Label statusLabel = new Label();
				StackLayout statusLayout = new StackLayout();
				TapGestureRecognizer arrowTap = new TapGestureRecognizer();
				Label arrowLabel = new Label();
				StackLayout arrowLayout = new StackLayout();
				Grid grid = new Grid();
				Label separator = new Label();
				StackLayout rowLayout = new StackLayout();

				// Zero spacing keeps the separator flush against the bottom of the grid.
				rowLayout.SetValue(StackLayout.SpacingProperty, 0.0);
				rowLayout.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));
				rowLayout.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);
				rowLayout.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
				rowLayout.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, Color.White);

				grid.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
				grid.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
				grid.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0.0));
				grid.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0.0));
				grid.SetValue(Grid.RowSpacingProperty, 0.0);
				grid.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, Color.White);
				// Only row 0 receives children below, so the Auto detail row sizes to its content
				// and adds no height here.
				headerRow.SetValue(RowDefinition.HeightProperty, new GridLength(70.0));
				grid.RowDefinitions.Add(headerRow);
				detailRow.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
				grid.RowDefinitions.Add(detailRow);
				// A 50-unit column, a star column and a 100-unit column: on a 400-wide row the
				// date column gets 400 - 50 - 100 = 250.
				iconColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(50.0));
				grid.ColumnDefinitions.Add(iconColumn);
				dateColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Star);
				grid.ColumnDefinitions.Add(dateColumn);
				arrowColumn.SetValue(ColumnDefinition.WidthProperty, new GridLength(100.0));
				grid.ColumnDefinitions.Add(arrowColumn);

				dateLayout.SetValue(Grid.ColumnProperty, 1);
				dateLayout.SetValue(Grid.RowProperty, 0);
				dateLayout.SetValue(StackLayout.SpacingProperty, 1.0);
				dateLayout.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0.0, 10.0, 0.0, 4.0));
				dateLayout.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);
				dateLayout.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
				dateLayout.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, Color.White);
				// Keeps the tappable date area reachable by screen readers.
				dateLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
				// The arrow area is wired to this same handler, so a tap in either region reaches
				// one method.
				dateTap.Tapped += new EventHandler(root.TapGestureRecognizer_Tapped);
				dateLayout.GestureRecognizers.Add(dateTap);

				dateLabel.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);
				dateLabel.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
				dateLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
				dateLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.End);
				// Read once when the row is built, so later changes to the resource are not picked
				// up. 'ItemTextColor' must exist in one of the two dictionaries, because a null
				// from FindResource cannot be unboxed to Color.
				dateLabel.TextColor = (Color)FindResource("ItemTextColor");
				dateLabel.SetValue(Label.FontSizeProperty, 18.0);
				dateLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
				// WordWrap together with a large MaxLines lets long date text wrap instead of
				// being cut off.
				dateLabel.SetValue(Label.MaxLinesProperty, 100);
				dateLabel.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0.0, 5.0, 0.0, 0.0));
				// "[DH Dia]" is an indexer path, so the value is read from the row's binding
				// context by that key and then passed through "dateConverter" with parameter
				// "date".
				dateLabel.SetBinding(Label.TextProperty, new Binding("[DH Dia]", converter: (IValueConverter)FindResource("dateConverter"), converterParameter: "date"));
				dateLayout.Children.Add(dateLabel);
				grid.Children.Add(dateLayout);

				statusLayout.SetValue(Grid.ColumnProperty, 0);
				statusLayout.SetValue(Grid.RowProperty, 0);
				statusLayout.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0.0, 0.0));
				// The -10 top margin lifts the glyph. Its 80-wide request is larger than the
				// 50-unit column it sits in.
				statusLayout.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0.0, -10.0, 0.0, 0.0));
				statusLayout.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
				statusLayout.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.Center);
				statusLayout.SetValue(Xamarin.Forms.VisualElement.HeightRequestProperty, 60.0);
				statusLayout.SetValue(Xamarin.Forms.VisualElement.WidthRequestProperty, 80.0);
				statusLayout.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, new Color(1.0, 1.0, 1.0, 1.0));
				statusLabel.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
				statusLabel.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
				// This is a glyph from the "fa-solid" font assigned below; it renders correctly
				// only when that font resource resolves.
				statusLabel.SetValue(Label.TextProperty, "\uf111");
				statusLabel.SetValue(Label.FontSizeProperty, 23.0);
				statusLabel.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));
				statusLabel.SetValue(Label.TextColorProperty, Color.LightSlateGray);
				// The resource is cast to OnPlatform<string> and then converted to string, which
				// selects the value for the running platform.
				statusLabel.FontFamily = (string)(OnPlatform<string>)FindResource("fa-solid");
				statusLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
				statusLayout.Children.Add(statusLabel);
				grid.Children.Add(statusLayout);

				arrowLayout.SetValue(Grid.ColumnProperty, 2);
				arrowLayout.SetValue(Grid.RowProperty, 0);
				arrowLayout.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0.0, 0.0));
				// The 50-unit left margin pushes the arrow toward the right edge of its 100-unit
				// column.
				arrowLayout.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(50.0, 0.0, 0.0, 0.0));
				arrowLayout.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
				arrowLayout.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.Center);
				arrowLayout.SetValue(Xamarin.Forms.VisualElement.HeightRequestProperty, 100.0);
				arrowLayout.SetValue(Xamarin.Forms.VisualElement.WidthRequestProperty, 80.0);
				arrowLayout.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, new Color(1.0, 1.0, 1.0, 1.0));
				arrowTap.Tapped += new EventHandler(root.TapGestureRecognizer_Tapped);
				arrowLayout.GestureRecognizers.Add(arrowTap);
				arrowLabel.SetValue(Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
				arrowLabel.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.EndAndExpand);
				arrowLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
				arrowLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, false);
				// The label is hidden from accessibility and made input-transparent, so touches
				// fall through to arrowLayout, where arrowTap is attached.
				arrowLabel.SetValue(Xamarin.Forms.VisualElement.InputTransparentProperty, true);
				// Unlike the FindResource lookups, a dynamic resource keeps following later
				// changes to "PrimaryColor".
				arrowLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
				arrowLabel.FontFamily = (string)(OnPlatform<string>)FindResource("fa-solid");
				arrowLabel.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0.0, -10.0, 20.0, 0.0));
				arrowLabel.SetValue(Label.TextProperty, "\uf054");
				arrowLabel.SetValue(Label.FontSizeProperty, 21.0);
				arrowLayout.Children.Add(arrowLabel);
				grid.Children.Add(arrowLayout);

				// The grid is added before the separator so that the line draws beneath the row
				// content.
				rowLayout.Children.Add(grid);

				separator.SetValue(Xamarin.Forms.VisualElement.BackgroundColorProperty, new Color(0.8627451062202454, 0.8627451062202454, 0.8627451062202454, 1.0));
				separator.SetValue(Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
				separator.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));
				separator.SetValue(Xamarin.Forms.VisualElement.WidthRequestProperty, 500.0);
				rowLayout.Children.Add(separator);
				return rowLayout;
			}

			/// <summary>
			/// Root's dictionary is checked first, so a key defined there overrides the same key in
			/// application resources. When neither dictionary has the key the result is null, and
			/// callers cast it without checking.
			/// </summary>
			private object FindResource(string key)
			{
				if (root.Resources != null && root.Resources.TryGetValue(key, out object value))
				{
					return value;
				}
				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				{
					return value;
				}
				return null;
			}
		}
	}
}
