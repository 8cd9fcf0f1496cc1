/*
 * Builds the login page in code, layering a full-size background, centered credential entries and
 * buttons, and a top settings bar in one AbsoluteLayout. Texts come from translation keys and page
 * properties.
 */
using BeldaLor.Helpers;
using LeoJHarris.FormsPlugin.Abstractions;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.Login
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserLogin : Login
	{
		private Image imgBackground;
		private Image imgMainLogo;
		private Label lblLogin;
		private Frame FrameUser;
		private EnhancedEntry txtUser;
		private Label lblPassword;
		private Frame FramePassword;
		private EnhancedEntry txtPassword;
		private Button btnLogin;
		private Button btnLoginChange;
		private Button btnForgotPassword;
		private StackLayout layTopButtonBar;
		private Button btConfigServer2;
		private Button btChangeLanguage;

		/// <summary>
		/// On Android, tab order runs from 10 (setup button) to 90 (forgot password); other
		/// platforms use 0.
		/// </summary>
		private void InitializeComponent()
		{
			bool isAndroid = Device.RuntimePlatform == Device.Android;
			bool isIOS = Device.RuntimePlatform == Device.iOS;
			TranslationModel translations = TranslationModel.instance;

			imgBackground = new Image();
			imgMainLogo = new Image();
			lblLogin = new Label();
			FrameUser = new Frame();
			txtUser = new EnhancedEntry();
			lblPassword = new Label();
			FramePassword = new Frame();
			txtPassword = new EnhancedEntry();
			btnLogin = new Button();
			btnLoginChange = new Button();
			btnForgotPassword = new Button();
			layTopButtonBar = new StackLayout();
			btConfigServer2 = new Button();
			btChangeLanguage = new Button();

			var rootLayout = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutBounds(rootLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(rootLayout, AbsoluteLayoutFlags.SizeProportional);
			AutomationProperties.SetIsInAccessibleTree(rootLayout, false);

			// Background
			var backgroundLayout = new StackLayout();
			AbsoluteLayout.SetLayoutBounds(backgroundLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(backgroundLayout, AbsoluteLayoutFlags.SizeProportional);
			AutomationProperties.SetIsInAccessibleTree(backgroundLayout, false);

			imgBackground.Aspect = Aspect.AspectFill;
			imgBackground.SetDynamicResource(Image.SourceProperty, "loginBackground");
			imgBackground.VerticalOptions = LayoutOptions.FillAndExpand;
			imgBackground.HorizontalOptions = LayoutOptions.FillAndExpand;
			AutomationProperties.SetIsInAccessibleTree(imgBackground, false);
			backgroundLayout.Children.Add(imgBackground);
			rootLayout.Children.Add(backgroundLayout);

			// Main content
			var mainLayout = new StackLayout();
			AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.SizeProportional);
			mainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			mainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
			AutomationProperties.SetIsInAccessibleTree(mainLayout, false);

			var centerLayout = new StackLayout();
			centerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			centerLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			AutomationProperties.SetIsInAccessibleTree(centerLayout, false);

			imgMainLogo.VerticalOptions = LayoutOptions.Start;
			imgMainLogo.WidthRequest = 210;
			imgMainLogo.HeightRequest = 143;
			imgMainLogo.Scale = 0.8;
			imgMainLogo.SetDynamicResource(Image.SourceProperty, "MainCompanyLogo");
			AutomationProperties.SetIsInAccessibleTree(imgMainLogo, true);
			imgMainLogo.SetBinding(AutomationProperties.NameProperty, new Binding("[CompanyLogo]", source: translations));
			imgMainLogo.Margin = isAndroid ? new Thickness(0) : new Thickness(15);
			imgMainLogo.TabIndex = isAndroid ? 30 : 0;
			centerLayout.Children.Add(imgMainLogo);

			var credentialsLayout = new StackLayout();
			credentialsLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			credentialsLayout.Margin = new Thickness(15, 0, 15, 0);

			// User
			var userGrid = new Grid();
			userGrid.HorizontalOptions = LayoutOptions.CenterAndExpand;
			userGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			userGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			userGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			lblLogin.SetBinding(VisualElement.IsVisibleProperty, new Binding("showCredentialFields", BindingMode.OneWay));
			Grid.SetRow(lblLogin, 0);
			Grid.SetColumn(lblLogin, 0);
			lblLogin.VerticalOptions = LayoutOptions.CenterAndExpand;
			lblLogin.HorizontalTextAlignment = TextAlignment.Start;
			lblLogin.HorizontalOptions = LayoutOptions.StartAndExpand;
			lblLogin.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
			lblLogin.SetBinding(Label.TextProperty, new Binding("[TypeYourUserLogin]", source: translations));
			lblLogin.FontSize = 13;
			AutomationProperties.SetIsInAccessibleTree(lblLogin, false);
			userGrid.Children.Add(lblLogin);

			Grid.SetRow(FrameUser, 1);
			Grid.SetColumn(FrameUser, 0);
			FrameUser.HorizontalOptions = LayoutOptions.FillAndExpand;
			FrameUser.SetBinding(VisualElement.IsVisibleProperty, new Binding("showCredentialFields", BindingMode.OneWay));
			FrameUser.Padding = new Thickness(0);
			FrameUser.Margin = new Thickness(0, 0, 0, 15);
			FrameUser.CornerRadius = 8f;
			FrameUser.BorderColor = Color.FromHex("#B9B9B9");
			FrameUser.BackgroundColor = Color.White;
			FrameUser.HasShadow = false;

			var userEntryLayout = new StackLayout();
			userEntryLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			userEntryLayout.Padding = new Thickness(0, 0, 0, 6);

			txtUser.HorizontalOptions = LayoutOptions.FillAndExpand;
			txtUser.Margin = new Thickness(10, 2, 10, -5);
			txtUser.VerticalOptions = LayoutOptions.Center;
			txtUser.SetBinding(Entry.PlaceholderProperty, new Binding("[User]", source: translations));
			txtUser.TopBottomPadding = 0;
			txtUser.TextColor = Color.FromHex("#BBB5B5");
			txtUser.PlaceholderColor = Color.FromHex("#BBB5B5");
			txtUser.ReturnKeyType = ReturnKeyTypes.Next;
			txtUser.Keyboard = Keyboard.Email;
			txtUser.SetBinding(Entry.TextProperty, new Binding("userName"));
			txtUser.NextEntry = txtPassword;
			AutomationProperties.SetIsInAccessibleTree(txtUser, true);
			txtUser.SetBinding(SemanticEffect.DescriptionProperty, new Binding("Text", source: lblLogin));
			txtUser.EntryHeight = isIOS ? 51 : -1;
			txtUser.TabIndex = isAndroid ? 40 : 0;
			userEntryLayout.Children.Add(txtUser);
			FrameUser.Content = userEntryLayout;
			userGrid.Children.Add(FrameUser);
			credentialsLayout.Children.Add(userGrid);

			// Password
			var passwordGrid = new Grid();
			passwordGrid.HorizontalOptions = LayoutOptions.CenterAndExpand;
			passwordGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			passwordGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			passwordGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			lblPassword.SetBinding(VisualElement.IsVisibleProperty, new Binding("showCredentialFields", BindingMode.OneWay));
			Grid.SetRow(lblPassword, 0);
			Grid.SetColumn(lblPassword, 0);
			lblPassword.VerticalOptions = LayoutOptions.CenterAndExpand;
			lblPassword.HorizontalTextAlignment = TextAlignment.Start;
			lblPassword.HorizontalOptions = LayoutOptions.StartAndExpand;
			lblPassword.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
			lblPassword.SetBinding(Label.TextProperty, new Binding("[TypeYourPassword]", source: translations));
			lblPassword.FontSize = 13;
			AutomationProperties.SetIsInAccessibleTree(lblPassword, true);
			lblPassword.TabIndex = isAndroid ? 50 : 0;
			passwordGrid.Children.Add(lblPassword);

			Grid.SetRow(FramePassword, 1);
			Grid.SetColumn(FramePassword, 0);
			FramePassword.HorizontalOptions = LayoutOptions.FillAndExpand;
			FramePassword.SetBinding(VisualElement.IsVisibleProperty, new Binding("showCredentialFields", BindingMode.OneWay));
			FramePassword.Padding = new Thickness(0);
			FramePassword.Margin = new Thickness(0, 0, 0, 30);
			FramePassword.CornerRadius = 8f;
			FramePassword.BorderColor = Color.FromHex("#B9B9B9");
			FramePassword.BackgroundColor = Color.White;
			FramePassword.HasShadow = false;

			var passwordEntryLayout = new StackLayout();
			passwordEntryLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			passwordEntryLayout.Padding = new Thickness(0, 0, 0, 6);

			txtPassword.HorizontalOptions = LayoutOptions.FillAndExpand;
			txtPassword.SetBinding(Entry.PlaceholderProperty, new Binding("[Password]", source: translations));
			txtPassword.VerticalOptions = LayoutOptions.Center;
			txtPassword.TextColor = Color.FromHex("#BBB5B5");
			txtPassword.PlaceholderColor = Color.FromHex("#BBB5B5");
			txtPassword.Margin = new Thickness(10, 2, 10, -5);
			txtPassword.TopBottomPadding = 0;
			txtPassword.ReturnKeyType = ReturnKeyTypes.Done;
			txtPassword.SetBinding(Entry.TextProperty, new Binding("userPassword"));
			txtPassword.Completed += btnLogin_Clicked;
			AutomationProperties.SetIsInAccessibleTree(txtPassword, true);
			txtPassword.IsPassword = true;
			txtPassword.EntryHeight = isIOS ? 51 : -1;
			txtPassword.TabIndex = isAndroid ? 60 : 0;
			passwordEntryLayout.Children.Add(txtPassword);
			FramePassword.Content = passwordEntryLayout;
			passwordGrid.Children.Add(FramePassword);
			credentialsLayout.Children.Add(passwordGrid);

			// Buttons
			btnLogin.SetDynamicResource(VisualElement.StyleProperty, "DefaultButton");
			btnLogin.HeightRequest = 52;
			btnLogin.FontSize = 20;
			btnLogin.SetBinding(Button.TextProperty, new Binding("loginButtonText"));
			btnLogin.SetBinding(VisualElement.IsVisibleProperty, new Binding("showLoginButton"));
			btnLogin.Clicked += btnLogin_Clicked;
			btnLogin.TabIndex = isAndroid ? 70 : 0;
			credentialsLayout.Children.Add(btnLogin);

			btnLoginChange.SetDynamicResource(VisualElement.StyleProperty, "DefaultButton");
			btnLoginChange.HeightRequest = 52;
			btnLoginChange.FontSize = 20;
			btnLoginChange.SetBinding(Button.TextProperty, new Binding("[AcessoExterno]", source: translations));
			btnLoginChange.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableUserLoginChange"));
			btnLoginChange.Clicked += btn_ClickUserLoginChange;
			btnLoginChange.TabIndex = isAndroid ? 80 : 0;
			credentialsLayout.Children.Add(btnLoginChange);

			btnForgotPassword.BackgroundColor = Color.Transparent;
			btnForgotPassword.CornerRadius = 6;
			btnForgotPassword.HeightRequest = 56;
			btnForgotPassword.SetDynamicResource(Button.TextColorProperty, "TextColorToPrimary");
			btnForgotPassword.FontSize = 20;
			btnForgotPassword.SetBinding(Button.TextProperty, new Binding("[ForgotPassword]", source: translations));
			btnForgotPassword.SetBinding(VisualElement.IsVisibleProperty, new Binding("showPasswordRecovery", BindingMode.OneWay));
			btnForgotPassword.Clicked += btnForgotPassword_Clicked;
			btnForgotPassword.TabIndex = isAndroid ? 90 : 0;
			credentialsLayout.Children.Add(btnForgotPassword);

			centerLayout.Children.Add(credentialsLayout);

			// Server status
			var serverStatusLayout = new StackLayout();
			serverStatusLayout.Orientation = StackOrientation.Horizontal;
			serverStatusLayout.VerticalOptions = LayoutOptions.End;
			serverStatusLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
			AutomationProperties.SetIsInAccessibleTree(serverStatusLayout, false);
			serverStatusLayout.Margin = new Thickness(15, 25, 15, 0);
			serverStatusLayout.Padding = new Thickness(0);
			serverStatusLayout.Spacing = 10;
			serverStatusLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("serverAvailable", BindingMode.OneWay, (IValueConverter)FindStaticResource("inverseBoolConverter")));

			var serverStatusLabel = new Label();
			serverStatusLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
			serverStatusLabel.HorizontalTextAlignment = TextAlignment.Center;
			serverStatusLabel.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
			serverStatusLabel.SetBinding(Label.TextProperty, new Binding("serverStatus", BindingMode.OneWay, (IValueConverter)FindStaticResource("caseConverter"), "u"));
			serverStatusLabel.FontSize = 11;
			serverStatusLayout.Children.Add(serverStatusLabel);

			var serverIndicatorLayout = new StackLayout();
			serverIndicatorLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			AutomationProperties.SetIsInAccessibleTree(serverIndicatorLayout, false);
			serverIndicatorLayout.WidthRequest = 12;
			serverIndicatorLayout.HeightRequest = 12;
			serverIndicatorLayout.Padding = new Thickness(0);
			serverIndicatorLayout.Spacing = 0;

			var serverOfflineIcon = new Label();
			serverOfflineIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
			serverOfflineIcon.HorizontalOptions = LayoutOptions.CenterAndExpand;
			AutomationProperties.SetIsInAccessibleTree(serverOfflineIcon, false);
			serverOfflineIcon.VerticalTextAlignment = TextAlignment.Center;
			serverOfflineIcon.FontFamily = (OnPlatform<string>)FindStaticResource("fa-solid");
			serverOfflineIcon.TextColor = Color.FromHex("#EB552C");
			serverOfflineIcon.Text = "\uF111";
			serverOfflineIcon.FontSize = 11;
			serverOfflineIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("queryingServer", BindingMode.OneWay, (IValueConverter)FindStaticResource("inverseBoolConverter")));
			serverIndicatorLayout.Children.Add(serverOfflineIcon);

			var serverActivity = new ActivityIndicator();
			serverActivity.VerticalOptions = LayoutOptions.CenterAndExpand;
			serverActivity.HorizontalOptions = LayoutOptions.CenterAndExpand;
			AutomationProperties.SetIsInAccessibleTree(serverActivity, false);
			serverActivity.HeightRequest = 10;
			serverActivity.WidthRequest = 10;
			serverActivity.BackgroundColor = Color.Transparent;
			serverActivity.SetDynamicResource(ActivityIndicator.ColorProperty, "TextColorToPrimary");
			serverActivity.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("queryingServer", BindingMode.OneWay));
			serverActivity.SetBinding(VisualElement.IsVisibleProperty, new Binding("queryingServer", BindingMode.OneWay));
			serverActivity.SetBinding(VisualElement.IsEnabledProperty, new Binding("queryingServer", BindingMode.OneWay));
			serverActivity.Scale = isIOS ? 0.5 : 1;
			serverIndicatorLayout.Children.Add(serverActivity);

			serverStatusLayout.Children.Add(serverIndicatorLayout);
			centerLayout.Children.Add(serverStatusLayout);
			mainLayout.Children.Add(centerLayout);

			// Copyright
			var copyrightLabel = new Label();
			copyrightLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			copyrightLabel.VerticalOptions = LayoutOptions.End;
			AutomationProperties.SetIsInAccessibleTree(copyrightLabel, false);
			copyrightLabel.HorizontalTextAlignment = TextAlignment.Center;
			copyrightLabel.Margin = new Thickness(15, 0, 15, 15);
			copyrightLabel.FontFamily = (OnPlatform<string>)FindStaticResource("open-sans-light");
			copyrightLabel.FontSize = 12;
			copyrightLabel.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
			copyrightLabel.SetBinding(Label.TextProperty, new Binding("copyrightText", BindingMode.OneTime));
			mainLayout.Children.Add(copyrightLabel);

			rootLayout.Children.Add(mainLayout);

			// Top button bar
			AutomationProperties.SetIsInAccessibleTree(layTopButtonBar, false);
			layTopButtonBar.Orientation = StackOrientation.Horizontal;
			AbsoluteLayout.SetLayoutFlags(layTopButtonBar, AbsoluteLayoutFlags.WidthProportional);
			layTopButtonBar.Padding = new Thickness(15);

			var configLayout = new StackLayout();
			configLayout.Orientation = StackOrientation.Horizontal;
			configLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			configLayout.HorizontalOptions = LayoutOptions.StartAndExpand;

			var configGrid = new Grid();
			configGrid.HorizontalOptions = LayoutOptions.CenterAndExpand;
			configGrid.VerticalOptions = LayoutOptions.EndAndExpand;
			configGrid.ColumnSpacing = 0;
			configGrid.Margin = new Thickness(0);
			configGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
			configGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
			configGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });

			var configIcon = new Label();
			Grid.SetRow(configIcon, 0);
			Grid.SetColumn(configIcon, 0);
			configIcon.HorizontalOptions = LayoutOptions.End;
			configIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
			configIcon.VerticalTextAlignment = TextAlignment.Center;
			configIcon.Margin = new Thickness(0);
			configIcon.FontFamily = (OnPlatform<string>)FindStaticResource("fa-solid");
			configIcon.SetDynamicResource(Label.TextColorProperty, "TextColorToPrimary");
			configIcon.Text = "\uF053";
			AutomationProperties.SetIsInAccessibleTree(configIcon, false);
			configGrid.Children.Add(configIcon);

			Grid.SetRow(btConfigServer2, 0);
			Grid.SetColumn(btConfigServer2, 1);
			btConfigServer2.Margin = new Thickness(0, 0, -10, 0);
			btConfigServer2.Padding = new Thickness(0);
			btConfigServer2.SetBinding(Button.TextProperty, new Binding("[Setup]", source: translations));
			btConfigServer2.BackgroundColor = Color.Transparent;
			btConfigServer2.BorderColor = Color.Transparent;
			btConfigServer2.BorderWidth = 0;
			btConfigServer2.HorizontalOptions = LayoutOptions.Center;
			btConfigServer2.VerticalOptions = LayoutOptions.Start;
			btConfigServer2.HeightRequest = 40;
			btConfigServer2.SetDynamicResource(Button.TextColorProperty, "TextColorToPrimary");
			btConfigServer2.Clicked += btServerAddressConfig_Clicked;
			AutomationProperties.SetIsInAccessibleTree(btConfigServer2, true);
			btConfigServer2.SetBinding(AutomationProperties.NameProperty, new Binding("Text", source: btConfigServer2));
			btConfigServer2.SetBinding(AutomationProperties.HelpTextProperty, new Binding("[HelpTextServerSettings]", source: translations));
			btConfigServer2.TabIndex = isAndroid ? 10 : 0;
			configGrid.Children.Add(btConfigServer2);

			configLayout.Children.Add(configGrid);
			layTopButtonBar.Children.Add(configLayout);

			var languageLayout = new StackLayout();
			languageLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
			languageLayout.HorizontalOptions = LayoutOptions.EndAndExpand;

			btChangeLanguage.Margin = new Thickness(0, 0, -10, 0);
			btChangeLanguage.Padding = new Thickness(0);
			btChangeLanguage.SetBinding(Button.TextProperty, new Binding("selectedLanguageName"));
			btChangeLanguage.BackgroundColor = Color.Transparent;
			btChangeLanguage.BorderColor = Color.Transparent;
			btChangeLanguage.BorderWidth = 0;
			btChangeLanguage.HorizontalOptions = LayoutOptions.Center;
			btChangeLanguage.VerticalOptions = LayoutOptions.Start;
			btChangeLanguage.HeightRequest = 40;
			btChangeLanguage.SetDynamicResource(Button.TextColorProperty, "TextColorToPrimary");
			btChangeLanguage.Clicked += btChangeLanguage_Clicked;
			btChangeLanguage.SetBinding(VisualElement.IsVisibleProperty, new Binding("languagesComboVisible"));
			btChangeLanguage.SetBinding(AutomationProperties.IsInAccessibleTreeProperty, new Binding("IsVisible", source: btChangeLanguage));
			btChangeLanguage.SetBinding(AutomationProperties.HelpTextProperty, new Binding("[ChangeAppLanguage]", source: translations));
			var languageName = new MultiBinding { StringFormat = " {0} {1}" };
			languageName.Bindings.Add(new Binding("[AppLanguage]", source: translations));
			languageName.Bindings.Add(new Binding("Text", source: btChangeLanguage));
			btChangeLanguage.SetBinding(AutomationProperties.NameProperty, languageName);
			btChangeLanguage.TabIndex = isAndroid ? 20 : 0;
			languageLayout.Children.Add(btChangeLanguage);

			layTopButtonBar.Children.Add(languageLayout);
			rootLayout.Children.Add(layTopButtonBar);

			Content = rootLayout;
		}

		private object FindStaticResource(string key)
		{
			// Page resources win; otherwise the key is read from the application resources.
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
