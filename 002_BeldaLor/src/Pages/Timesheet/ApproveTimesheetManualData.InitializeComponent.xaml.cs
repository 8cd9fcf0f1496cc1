/*
 * Builds the approval page in code: a navigation title view with a bound title and a filter
 * button, then a scrolling multi-select list below a header row, with Disapprove and Approve
 * buttons at the bottom, all wired to handlers on this page. Row templates come from loader
 * objects that call back into the page.
 */
using System;
using System.Collections.Generic;
using BeldaLor.Helpers;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Timesheet
{
	public partial class ApproveTimesheetManualData : ContentPageBase
	{
		private ApproveTimesheetManualData pagTimesheet;
		private StackLayout CustomToolbar;
		/// <summary>
		/// Rows are selected by tapping, and several can be selected at once.
		/// </summary>
		private SfListView lstDatas;
		private Button btnReprove;
		private Button btnAprove;

		/// <summary>
		/// Builds the page in code; SelectedItemTemplateLoader and ItemTemplateLoader supply the selected-row and normal-row templates.
		/// </summary>
		private void InitializeComponent()
		{
			pagTimesheet = this;
			this.SetBinding(Page.TitleProperty, "DssNome");

			// Title bar
			var titleLabel = new Label
			{
				FontSize = 20,
				FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["open-sans-semiBold"],
				VerticalOptions = LayoutOptions.Center
			};
			titleLabel.SetBinding(Label.TextProperty, "DssNome");
			titleLabel.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
			var titleHorizontalOptions = new OnPlatform<LayoutOptions>();
			titleHorizontalOptions.Platforms.Add(new On
			{
				Platform = new List<string> { Device.iOS },
				Value = LayoutOptions.CenterAndExpand
			});
			titleHorizontalOptions.Platforms.Add(new On
			{
				Platform = new List<string> { Device.Android, Device.UWP },
				Value = LayoutOptions.StartAndExpand
			});
			titleLabel.HorizontalOptions = titleHorizontalOptions;

			var filterButton = new Button
			{
				FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["fa-solid"],
				WidthRequest = 20,
				FontSize = 20,
				Text = "\uF0B0",
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 10, 0)
			};
			filterButton.SetDynamicResource(Button.TextColorProperty, "TextColorToPrimary");
			filterButton.Clicked += ToolbarItem_Clicked;

			CustomToolbar = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start
			};
			CustomToolbar.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryColor");
			CustomToolbar.Children.Add(titleLabel);
			CustomToolbar.Children.Add(filterButton);

			var titleView = new StackLayout
			{
				BackgroundColor = Color.FromHex("#F4F6FC"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			titleView.Children.Add(CustomToolbar);
			NavigationPage.SetTitleView(this, titleView);

			// Page content
			var mainGrid = new Grid();
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var scrollView = new ScrollView();
			Grid.SetRow(scrollView, 0);

			var contentLayout = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var contentStack = new StackLayout
			{
				Padding = new Thickness(0, 0),
				Margin = new Thickness(0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White
			};

			var listGrid = new Grid
			{
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Start
			};
			listGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
			listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var headerStack = new StackLayout
			{
				Padding = new Thickness(0, 0),
				Margin = new Thickness(-20, 0, -20, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromHex("#DCDCDC")
			};
			Grid.SetRow(headerStack, 0);

			var headerLabel = new Label
			{
				Margin = new Thickness(0, 10, 0, 0),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HeightRequest = (double)Application.Current.Resources["defaultListViewItemHeight"],
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Start,
				FontSize = 16,
				TextColor = Color.FromHex("#525252"),
				Text = (string)((IMarkupExtension)new LocalizationExtension { text = "MarcManual" }).ProvideValue(null)
			};
			headerStack.Children.Add(headerLabel);
			listGrid.Children.Add(headerStack);

			lstDatas = new SfListView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				AutoFitMode = AutoFitMode.DynamicHeight,
				ItemSpacing = new Thickness(0, 10, 0, 0),
				IsVisible = true,
				SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
				SelectionGesture = TouchGesture.Tap,
				AllowSwiping = true,
				LoadMoreOption = LoadMoreOption.Manual,
				LoadMorePosition = LoadMorePosition.Bottom,
				IsScrollingEnabled = true
			};
			Grid.SetRow(lstDatas, 1);

			var selectedItemTemplate = new DataTemplate();
			((IDataTemplate)selectedItemTemplate).LoadTemplate = new SelectedItemTemplateLoader
			{
				parentValues = new object[] { selectedItemTemplate, lstDatas, listGrid, contentStack, contentLayout, scrollView, mainGrid, this },
				root = this
			}.LoadDataTemplate;
			lstDatas.SelectedItemTemplate = selectedItemTemplate;

			var itemTemplate = new DataTemplate();
			((IDataTemplate)itemTemplate).LoadTemplate = new ItemTemplateLoader
			{
				parentValues = new object[] { itemTemplate, lstDatas, listGrid, contentStack, contentLayout, scrollView, mainGrid, this },
				root = this
			}.LoadDataTemplate;
			lstDatas.ItemTemplate = itemTemplate;

			listGrid.Children.Add(lstDatas);
			contentStack.Children.Add(listGrid);
			contentLayout.Children.Add(contentStack);
			scrollView.Content = contentLayout;
			mainGrid.Children.Add(scrollView);

			// Action buttons
			var buttonBar = new StackLayout
			{
				HeightRequest = 70,
				Padding = new Thickness(0, 0),
				Margin = new Thickness(0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.End,
				BackgroundColor = Color.White
			};
			Grid.SetRow(buttonBar, 0);

			var buttonGrid = new Grid();
			buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
			buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			btnReprove = new Button
			{
				HeightRequest = 52,
				WidthRequest = 175,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.End,
				Margin = new Thickness(20, 10, 0, 0),
				FontSize = 20,
				Text = (string)((IMarkupExtension)new LocalizationExtension { text = "Disapprove" }).ProvideValue(null),
				IsVisible = true
			};
			Grid.SetColumn(btnReprove, 0);
			btnReprove.SetDynamicResource(VisualElement.StyleProperty, "DefaultButton");
			btnReprove.Clicked += OnReproveClick;
			buttonGrid.Children.Add(btnReprove);

			btnAprove = new Button
			{
				HeightRequest = 52,
				WidthRequest = 175,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End,
				Margin = new Thickness(0, 0, 20, 0),
				FontSize = 20,
				Text = (string)((IMarkupExtension)new LocalizationExtension { text = "Approve" }).ProvideValue(null),
				IsVisible = true
			};
			Grid.SetColumn(btnAprove, 1);
			btnAprove.SetDynamicResource(VisualElement.StyleProperty, "DefaultButton");
			btnAprove.Clicked += OnAproveClick;
			buttonGrid.Children.Add(btnAprove);

			buttonBar.Children.Add(buttonGrid);
			mainGrid.Children.Add(buttonBar);

			Content = mainGrid;
		}

		/// <summary>
		/// Builds a selected row (CreateManualDataItemView, green dot).
		/// </summary>
		private sealed class SelectedItemTemplateLoader
		{
			internal object[] parentValues;
			internal ApproveTimesheetManualData root;

			internal object LoadDataTemplate()
			{
				// Row construction is delegated to the page, so selected rows use the layout that
				// CreateManualDataItemView builds.
				return root.CreateManualDataItemView();
			}
		}

		private sealed partial class ItemTemplateLoader
		{
			internal object[] parentValues;
			internal ApproveTimesheetManualData root;
		}
	}
}
