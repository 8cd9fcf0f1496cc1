/*
 * Builds the dashboard page template in code. The result is a three-row grid: a coloured top bar
 * with a menu button and the company logo, then a hidden search box, then a ContentPresenter that
 * shows the page's own content. LoadDataTemplate reads the root App's resource dictionary for the
 * bar height, the iOS padding and the icon font, so root must be set and those keys present before
 * it runs. The logo and search box are registered in a name scope attached to the grid. Tap and
 * text events go to handlers on the App instance, and Localize supplies the localized
 * accessibility text.
 */
using System.Collections.Generic;
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.Helpers;
using BeldaLor.Pages;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BeldaLor
{
	public partial class App : Application
	{
		#region Local Controls

		private sealed partial class DashBoardTemplateLoader
		{
			internal object[] parentValues;
			/// <summary>
			/// App whose Resources and event handlers the template uses; it must be assigned before
			/// LoadDataTemplate is called.
			/// </summary>
			internal App root;

			internal object LoadDataTemplate()
			{
				var mainGrid = new Grid
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnSpacing = 0d,
					RowSpacing = 0d
				};
				// A new scope is created on each call, so every template instance can register the
				// same element names without colliding.
				INameScope nameScope = new NameScope();
				NameScope.SetNameScope(mainGrid, nameScope);

				// The cast only succeeds if the "DashboardBarHeight" resource holds a GridLength.
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)root.Resources["DashboardBarHeight"] });
				// The Auto row sizes to the search box, which starts hidden.
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				// The star row gives all remaining height to the page content.
				mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) });

				// Dashboard bar
				var dashboardBar = new AbsoluteLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.StartAndExpand,
					HeightRequest = 80d,
					Margin = new Thickness(0d)
				};
				AutomationProperties.SetIsInAccessibleTree(dashboardBar, false);
				dashboardBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryColor");
				Grid.SetColumn(dashboardBar, 0);
				Grid.SetRow(dashboardBar, 0);
				// Bar padding is zero everywhere except iOS, which takes the
				// "IOsPaddingDashboardBar" resource.
				var dashboardPadding = new OnPlatform<Thickness> { Default = new Thickness(0d) };
				dashboardPadding.Platforms.Add(new On
				{
					Platform = new List<string> { Device.iOS },
					Value = root.Resources["IOsPaddingDashboardBar"]
				});
				dashboardBar.Padding = dashboardPadding;

				var barGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				barGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) });
				// The star weights 10/80/10 split the bar width in proportion, so a 400-unit bar
				// gives columns of 40, 320 and 40.
				barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10d, GridUnitType.Star) });
				barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80d, GridUnitType.Star) });
				barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10d, GridUnitType.Star) });

				// Side menu button
				var menuIcon = new Label
				{
					Text = "\uF0C9",
					FontFamily = (string)(OnPlatform<string>)root.Resources["fa-solid"],
					FontSize = 28d,
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(20d, 12d, 0d, 20d)
				};
				Grid.SetRow(menuIcon, 0);
				Grid.SetColumn(menuIcon, 0);
				AbsoluteLayout.SetLayoutBounds(menuIcon, new Rectangle(20d, 0.5, 1d, 1d));
				AbsoluteLayout.SetLayoutFlags(menuIcon, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.SizeProportional);
				menuIcon.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
				AutomationProperties.SetIsInAccessibleTree(menuIcon, true);
				AutomationProperties.SetName(menuIcon, "Menu");
				// Localize returns an object, so the help text goes through SetValue rather than a
				// typed setter.
				menuIcon.SetValue(AutomationProperties.HelpTextProperty, Localize("HelpTextMainMenu"));
				var menuTap = new TapGestureRecognizer();
				menuTap.Tapped += root.btnOpenSideMenu_Tapped;
				menuIcon.GestureRecognizers.Add(menuTap);

				var menuIconHolder = new StackLayout();
				menuIconHolder.Children.Add(menuIcon);
				// The holder gets no Grid.SetRow or Grid.SetColumn call, so it falls into the
				// default cell, row 0 and column 0.
				barGrid.Children.Add(menuIconHolder);

				// Company logo
				var imgCompanyLogo = new Image
				{
					StyleId = "imgCompanyLogo",
					Margin = new Thickness(0d, 5d, 0d, 0d),
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Aspect = Aspect.AspectFit
				};
				nameScope.RegisterName("imgCompanyLogo", imgCompanyLogo);
				Grid.SetRow(imgCompanyLogo, 0);
				Grid.SetColumn(imgCompanyLogo, 1);
				// Dynamic resources let the logo image and its size change whenever those resource
				// keys are replaced.
				imgCompanyLogo.SetDynamicResource(Image.SourceProperty, "MainCompanyLogo");
				imgCompanyLogo.SetDynamicResource(VisualElement.HeightRequestProperty, "dashboardLogoHeight");
				imgCompanyLogo.SetDynamicResource(VisualElement.WidthRequestProperty, "dashboardLogoWidth");
				AutomationProperties.SetIsInAccessibleTree(imgCompanyLogo, true);
				imgCompanyLogo.SetValue(AutomationProperties.NameProperty, Localize("CompanyLogo"));
				barGrid.Children.Add(imgCompanyLogo);

				dashboardBar.Children.Add(barGrid);
				mainGrid.Children.Add(dashboardBar);

				// Main search
				var srcBoxMainSearch = new SearchBox
				{
					StyleId = "srcBoxMainSearch",
					HeightRequest = 55d,
					IsVisible = false
				};
				// Registered so the hidden search box can be looked up by name within this
				// template's scope.
				nameScope.RegisterName("srcBoxMainSearch", srcBoxMainSearch);
				Grid.SetColumn(srcBoxMainSearch, 0);
				Grid.SetRow(srcBoxMainSearch, 1);
				srcBoxMainSearch.SetDynamicResource(SearchBox.backgroundColorProperty, "PrimaryColorDarker");
				srcBoxMainSearch.SetDynamicResource(SearchBox.textColorProperty, "TextColorToPrimary");
				srcBoxMainSearch.SetDynamicResource(SearchBox.placeholderColorProperty, "TextColorToPrimary");
				// Text and icon sizes are given as int values through SetValue.
				srcBoxMainSearch.SetValue(SearchBox.textSizeProperty, 16);
				srcBoxMainSearch.SetValue(SearchBox.iconSizeProperty, 22);
				srcBoxMainSearch.SetValue(SearchBox.textMarginProperty, new Thickness(0d, 8d, 0d, 0d));
				srcBoxMainSearch.textTyped += root.srcBoxMainSearch_textTyped;
				mainGrid.Children.Add(srcBoxMainSearch);

				// Page content
				var contentHolder = new StackLayout();
				Grid.SetColumn(contentHolder, 0);
				Grid.SetRow(contentHolder, 2);
				// The ContentPresenter is where the templated page's content is inserted, inside
				// the star row.
				contentHolder.Children.Add(new ContentPresenter
				{
					Margin = new Thickness(0d),
					Padding = new Thickness(0d),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				});
				mainGrid.Children.Add(contentHolder);

				return mainGrid;
			}

			private static object Localize(string key)
			{
				// ProvideValue is called with a null service provider, so this only works while
				// LocalizationExtension does not need services to resolve the key.
				return ((IMarkupExtension)new LocalizationExtension { text = key }).ProvideValue(null);
			}
		}
		#endregion
	}
}
