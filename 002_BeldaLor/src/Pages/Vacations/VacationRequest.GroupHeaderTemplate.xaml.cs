/*
 * Builds the group-header template for the requested-periods list in code. Each header binds to
 * its group's Key. The title runs through a case converter. The status label's text and color, and
 * the remove icon's visibility, all come from one status converter that gets the page as its
 * parameter. Tapping the status area raises itemRemoveTapped. Resources are looked up on the page
 * first, then on the application.
 */
using FFImageLoading.Forms;
using BeldaLor.CustomUIComponents;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Vacations
{
	public partial class VacationRequest : ContentPageBase
	{
		/// <summary>
		/// Page-level resources take precedence over application-wide ones with the same key. A key
		/// found in neither dictionary is not handled here.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			return Application.Current.Resources[key];
		}

		// Group header of the requested periods list: period title, status and remove icon.
		private DataTemplate CreateGroupHeaderTemplate()
		{
			// The factory runs once per created cell, so every header gets its own controls and
			// tap recognizer.
			return new DataTemplate(() =>
			{
				var groupLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(15, 25, 10, 5),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				var titleLabel = new Label
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(0),
					FontSize = 14,
					TextColor = (Color)GetStaticResource("GroupTitleHeaderColor")
				};
				titleLabel.SetBinding(Label.TextProperty, new Binding("Key",
					converter: (IValueConverter)GetStaticResource("caseConverter"),
					converterParameter: "u"));
				titleLabel.SetValue(Xamarin.CommunityToolkit.Effects.SemanticEffect.HeadingLevelProperty,
					Xamarin.CommunityToolkit.Effects.Semantic.HeadingLevel.H1);
				AutomationProperties.SetIsInAccessibleTree(titleLabel, true);
				groupLayout.Children.Add(titleLabel);

				var statusLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.EndAndExpand
				};

				// The recognizer sits on the whole status layout, so tapping the status text also
				// triggers removal. Its bound CommandParameter, the group Key, reaches the handler
				// through the event arguments.
				var removeTap = new TapGestureRecognizer();
				removeTap.Tapped += itemRemoveTapped;
				removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Key"));
				statusLayout.GestureRecognizers.Add(removeTap);

				var statusLabel = new Label
				{
					Margin = new Thickness(0),
					FontSize = 14,
					FontFamily = (string)(OnPlatform<string>)GetStaticResource("open-sans-semiBold")
				};
				// This converter and page parameter also feed the label's text and the icon's
				// visibility, so its output has to suit each target type.
				statusLabel.SetBinding(Label.TextColorProperty, new Binding("Key",
					converter: (IValueConverter)GetStaticResource("statusPeriodConverter"),
					converterParameter: this));
				statusLabel.SetBinding(Label.TextProperty, new Binding("Key",
					converter: (IValueConverter)GetStaticResource("statusPeriodConverter"),
					converterParameter: this));
				AutomationProperties.SetIsInAccessibleTree(statusLabel, true);
				statusLayout.Children.Add(statusLabel);

				var removeIcon = new Label
				{
					FontFamily = (string)(OnPlatform<string>)GetStaticResource("fa-solid"),
					TextColor = (Color)GetStaticResource("vacationRequestIndexedPeriodDel"),
					FontSize = 18,
					Text = "\uF057"
				};
				removeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Key",
					converter: (IValueConverter)GetStaticResource("statusPeriodConverter"),
					converterParameter: this));
				// Only the icon is hidden from assistive technology, while both labels stay
				// readable.
				AutomationProperties.SetIsInAccessibleTree(removeIcon, false);
				statusLayout.Children.Add(removeIcon);

				groupLayout.Children.Add(statusLayout);

				return new ViewCell { View = groupLayout };
			});
		}
	}
}
