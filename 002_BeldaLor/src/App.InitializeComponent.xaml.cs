/*
 * Registers the app's converters, colors, sizes, fonts and styles in code, unless a provider
 * supplies App.xaml to load at runtime.
 */
using System.Collections.Generic;
using System.Reflection;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XamarinUtils.Converters;
using NumericTextBox = Syncfusion.SfNumericTextBox.XForms.SfNumericTextBox;

namespace BeldaLor
{
  public partial class App : Application
  {
    private void __InitComponentRuntime()
    {
      Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(App));
    }

    /// <summary>
    /// Styles read earlier entries by key, such as fonts and DefaultButton, so those entries must
    /// be added first.
    /// </summary>
    private void InitializeComponent()
    {
      var resourceLoader = Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof(App).GetTypeInfo().Assembly.GetName(), ResourcePath = "App.xaml", Instance = this });
      if (resourceLoader) {
        __InitComponentRuntime();
        return;
      }
      
      if(Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
        __InitComponentRuntime();
        return;
      }

      INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
      NameScope.SetNameScope(this, nameScope);

      var resources = new ResourceDictionary();
      Resources = resources;

      resources.Add("bytesToImageConverter", new BytesToImageSourceConverter());
      resources.Add("base64ToImageConverter", new Base64ToImageSourceConverter());
      resources.Add("htmlToTextConverter", new HtmlTextToTextConverter());
      resources.Add("caseConverter", new StringCaseConverter());
      resources.Add("dateConverter", new DateTimeConverter());
      resources.Add("floatConverter", new FloatToStringConverter());
      resources.Add("inverseBoolConverter", new InverseBooleanConverter());
      resources.Add("stringLenGTConverter", new StringLengthGreaterThanConverter());
      resources.Add("stringLenLTConverter", new StringLengthLessThanConverter());
      resources.Add("enumToInt", new EnumToIntConverter());
      resources.Add("enumToString", new EnumToStringConverter());
      resources.Add("intLTConverter", new IntLessThanConverter());
      resources.Add("intGTConverter", new IntGreaterThanConverter());
      resources.Add("percentToClamped", new PercentToClampedDoubleConverter());
      resources.Add("intToBoolConverter", new IntToBooleanConverter());
      resources.Add("labelVisibilityConverter", new LabelVisibilityConverter());
      resources.Add("imageNameConverter", new ImageNameConverter());
      resources.Add("BooleanToValueConverter", new BooleanToValueConverter());

      resources.Add("PrimaryColor", new Color(0.90196078431372551, 0.57647058823529407, 0.090196078431372548, 1));
      resources.Add("PrimaryContrast", new Color(0.7215686274509804, 0.36862745098039218, 0.03921568627450981, 1));
      resources.Add("PrimaryColorDarker", new Color(0.69803921568627447, 0.45490196078431372, 0.08235294117647059, 1));
      resources.Add("PrimaryColorAccent", new Color(1, 0.59999999999999998, 0, 1));
      resources.Add("SecondaryColor", new Color(0.90196078431372551, 0.57647058823529407, 0.090196078431372548, 1));
      resources.Add("SecondaryContrast", new Color(0.7215686274509804, 0.36862745098039218, 0.03921568627450981, 1));
      resources.Add("SecondaryAccentDarker", new Color(0.0784313725490196, 0.30196078431372547, 0.2, 1));
      resources.Add("SecondaryAccentColor", new Color(0.0784313725490196, 0.30196078431372547, 0.2, 1));
      resources.Add("TextColorToPrimary", new Color(1, 1, 1, 1));
      resources.Add("TextColorToSecondary", new Color(1, 1, 1, 1));
      resources.Add("ScreenBackgroundColor", new Color(0.94509803921568625, 0.94509803921568625, 0.94509803921568625, 1));
      resources.Add("SearchboxDefaultBackgroundColor", new Color(0.55686274509803924, 0.55686274509803924, 0.57647058823529407, 0.12156862745098039));
      resources.Add("SearchboxDefaultTextColor", new Color(0.41176470588235292, 0.41176470588235292, 0.41176470588235292, 1));
      resources.Add("DashboardTabBackgroundColor", new Color(0.55686274509803924, 0.55686274509803924, 0.57647058823529407, 1));
      resources.Add("MessageDialogDefaultBackgroundColor", new Color(0.20392156862745098, 0.20392156862745098, 0.20392156862745098, 1));
      resources.Add("MainMenuBackgroundColor", new Color(0.28627450980392155, 0.28627450980392155, 0.26274509803921568, 1));
      resources.Add("MainMenuDividerColor", new Color(0.35294117647058826, 0.35294117647058826, 0.35294117647058826, 1));
      resources.Add("MainMenuTextColor", new Color(1, 1, 1, 1));
      resources.Add("MainMenuIconColor", new Color(0.68627450980392157, 0.68627450980392157, 0.68627450980392157, 1));
      resources.Add("DashboardIconColor", new Color(0.78823529411764703, 0.78823529411764703, 0.78823529411764703, 1));
      resources.Add("MainMenuChevronColor", new Color(0.68627450980392157, 0.68627450980392157, 0.68627450980392157, 1));
      resources.Add("MainMenuWelcomeMessageColor", new Color(0.69803921568627447, 0.69803921568627447, 0.69803921568627447, 1));
      resources.Add("MainMenuEmplyeeLevelTextColor", new Color(1, 1, 1, 1));
      resources.Add("MainMenuEmplyeeLevelBackgroundColor", new Color(0.47843137254901962, 0.47843137254901962, 0.47843137254901962, 1));
      resources.Add("AttachButtonBackgroundColor", new Color(0.81176470588235294, 0.81176470588235294, 0.81176470588235294, 1));
      resources.Add("TitleTextColor", new Color(0.12549019607843137, 0.12549019607843137, 0.12549019607843137, 1));
      resources.Add("SubTitleTextColor", new Color(0.396078431372549, 0.396078431372549, 0.396078431372549, 1));
      resources.Add("ItemTextColor", new Color(0.21960784313725491, 0.21960784313725491, 0.21960784313725491, 1));
      resources.Add("SubItemTextColor", new Color(0.41176470588235292, 0.41176470588235292, 0.41176470588235292, 1));
      resources.Add("HeaderTextColor", new Color(0.94509803921568625, 0.94509803921568625, 0.94509803921568625, 1));
      resources.Add("TitleBackgroundColor", new Color(0.94509803921568625, 0.94509803921568625, 0.94509803921568625, 1));
      resources.Add("ItemBackgroundColor", new Color(1, 1, 1, 1));
      resources.Add("HeaderBackgroundColor", new Color(0.6705882352941176, 0.6705882352941176, 0.6705882352941176, 1));
      resources.Add("SeparatorColor", new Color(0.89411764705882357, 0.89411764705882357, 0.89411764705882357, 1));
      resources.Add("YesOptionColor", new Color(0.42745098039215684, 0.70588235294117652, 0.11764705882352941, 1));
      resources.Add("NoOptionColor", new Color(0.9137254901960784, 0.22745098039215686, 0.16862745098039217, 1));
      resources.Add("OtherOptionColor", new Color(0.53725490196078429, 0.53725490196078429, 0.53725490196078429, 1));
      resources.Add("GroupTitleHeaderColor", new Color(0.41176470588235292, 0.41176470588235292, 0.41176470588235292, 1));
      resources.Add("DisabledColor", new Color(0.68627450980392157, 0.68627450980392157, 0.68627450980392157, 1));
      resources.Add("LabelServerConfigEntryTextColor", new Color(0.73333333333333328, 0.70980392156862748, 0.70980392156862748, 1));
      resources.Add("LabelServerConfigPage", new Color(0.74509803921568629, 0.74509803921568629, 0.74509803921568629, 1));
      resources.Add("ServerConfigPageBackground", new Color(0.22745098039215686, 0.22745098039215686, 0.22745098039215686, 1));
      resources.Add("payslipCompositionChartSalary", new Color(0.8666666666666667, 0.20000000000000001, 0.8666666666666667, 1));
      resources.Add("payslipCompositionChartExtras", new Color(0.16470588235294117, 0.38823529411764707, 0.78823529411764703, 1));
      resources.Add("payslipCompositionChartDiscounts", new Color(0.70588235294117652, 0.30196078431372547, 0.27450980392156865, 1));
      resources.Add("vacationRequestEditablePeriod", new Color(0.32941176470588235, 0.45882352941176469, 0.10196078431372549, 1));
      resources.Add("vacationRequestReadOnlyPeriod", new Color(0.78823529411764703, 0.21176470588235294, 0.21176470588235294, 1));
      resources.Add("vacationRequestScheduledPeriod", new Color(0.16470588235294117, 0.38823529411764707, 0.78823529411764703, 1));
      resources.Add("vacationRequestIndexedPeriodDel", new Color(0.77254901960784317, 0.58039215686274515, 0.58039215686274515, 1));
      resources.Add("payslipLineSalaryEvolutionChart", new Color(0.59215686274509804, 0.59215686274509804, 0.59215686274509804, 1));
      resources.Add("payslipLineSalaryEvolutionChartMarker", new Color(0.43137254901960786, 0.43137254901960786, 0.43137254901960786, 1));
      resources.Add("providerBackgroundColor", new Color(0.94509803921568625, 0.94509803921568625, 0.94509803921568625, 1));
      resources.Add("monthPickerListBackground", new Color(0.93333333333333335, 0.93333333333333335, 0.93333333333333335, 1));
      resources.Add("dangerButtonColor", new Color(0.71764705882352942, 0.23137254901960785, 0.23137254901960785, 1));
      resources.Add("switchOnColor", new Color(0.35686274509803922, 0.92156862745098034, 0.35686274509803922, 1));

      resources.Add("DashboardBarHeight", new GridLength(80d));
      resources.Add("IOsPaddingDashboardBar", new Thickness(0d));
      resources.Add("dashboardLogoHeight", 60.0);
      resources.Add("dashboardLogoWidth", 100.0);
      resources.Add("mainMenuLogoWidth", 120.0);
      resources.Add("mainMenuLogoHeight", 83.0);
      resources.Add("safeBottomHeight", 0.0);
      resources.Add("listViewBottomHeight", 20.0);
      resources.Add("nonListViewBottomHeight", 20.0);
      resources.Add("defaultListViewItemHeight", 50.0);

      OnPlatform<string> PlatformFont(string iOSFont, string androidFont)
      {
        var font = new OnPlatform<string>();
        font.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = iOSFont });
        font.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = androidFont });
        return font;
      }

      resources.Add("open-sans-semiBold-tabView", PlatformFont("OpenSans-SemiBold", "OpenSans-SemiBold.ttf"));
      resources.Add("fa-solid", PlatformFont("FontAwesome5Free-Solid", "fa-solid-900.otf#Font Awesome 5 Free Solid Solid"));
      resources.Add("fa-regular", PlatformFont("FontAwesome5Free-Regular", "fa-regular-400.otf#Font Awesome 5 Free Regular Regular"));
      resources.Add("open-sans-regular", PlatformFont("OpenSans-Regular", "OpenSans-Regular.ttf#Open Sans Regular"));
      resources.Add("open-sans-light", PlatformFont("OpenSans-Light", "OpenSans-Light.ttf#Open Sans Light"));
      resources.Add("open-sans-semiBold", PlatformFont("OpenSans-SemiBold", "OpenSans-SemiBold.ttf#Open Sans SemiBold"));
      resources.Add("open-sans-bold", PlatformFont("OpenSans-Bold", "OpenSans-Bold.ttf#Open Sans Bold"));
      resources.Add("open-sans-extraBold", PlatformFont("OpenSans-ExtraBold", "OpenSans-ExtraBold.ttf#Open Sans ExtraBold"));
      resources.Add("MV-Boli", PlatformFont("MV-Boli", "MV-Boli.ttf#MV Boli"));

      var inputTextColor = new Color(0.0039215686274509803, 0.0039215686274509803, 0.0039215686274509803, 1);

      var labelStyle = new Style(typeof(Label));
      labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = resources["open-sans-regular"] });
      labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = inputTextColor });
      resources.Add(labelStyle);

      var editorStyle = new Style(typeof(Editor));
      editorStyle.Setters.Add(new Setter { Property = Editor.FontFamilyProperty, Value = resources["open-sans-regular"] });
      editorStyle.Setters.Add(new Setter { Property = Editor.TextColorProperty, Value = inputTextColor });
      editorStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
      resources.Add(editorStyle);

      var buttonStyle = new Style(typeof(Button));
      buttonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = resources["open-sans-regular"] });
      resources.Add(buttonStyle);

      var entryStyle = new Style(typeof(Entry));
      entryStyle.Setters.Add(new Setter { Property = Entry.FontFamilyProperty, Value = resources["open-sans-regular"] });
      entryStyle.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = inputTextColor });
      entryStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
      resources.Add(entryStyle);

      var numericTextBoxStyle = new Style(typeof(NumericTextBox));
      numericTextBoxStyle.Setters.Add(new Setter { Property = NumericTextBox.FontFamilyProperty, Value = resources["open-sans-regular"] });
      numericTextBoxStyle.Setters.Add(new Setter { Property = NumericTextBox.TextColorProperty, Value = inputTextColor });
      numericTextBoxStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
      numericTextBoxStyle.Setters.Add(new Setter { Property = NumericTextBox.BorderColorProperty, Value = inputTextColor });
      resources.Add(numericTextBoxStyle);

      var switchStyle = new Style(typeof(Switch));
      switchStyle.Setters.Add(new Setter { Property = Switch.OnColorProperty, Value = resources["switchOnColor"] });
      resources.Add(switchStyle);

      var searchBarStyle = new Style(typeof(SearchBar));
      searchBarStyle.Setters.Add(new Setter { Property = SearchBar.FontFamilyProperty, Value = resources["open-sans-regular"] });
      resources.Add(searchBarStyle);

      var defaultButton = new Style(typeof(Button));
      defaultButton.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 4 });
      defaultButton.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = resources["open-sans-regular"] });
      defaultButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("PrimaryColor") });
      defaultButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("TextColorToPrimary") });
      resources.Add("DefaultButton", defaultButton);

      var simpleButton = new Style(typeof(Button));
      simpleButton.BasedOn = (Style)resources["DefaultButton"];
      simpleButton.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = resources["open-sans-semiBold"] });
      simpleButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
      simpleButton.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("PrimaryColor") });
      simpleButton.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 1.0 });
      simpleButton.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = new DynamicResource("PrimaryColor") });
      resources.Add("SimpleButton", simpleButton);

      var navigationPageStyle = new Style(typeof(NavigationPage));
      navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = new DynamicResource("SecondaryColor") });
      navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarTextColorProperty, Value = new DynamicResource("TextColorToPrimary") });
      resources.Add(navigationPageStyle);

      var segmentedControlStyle = new Style(typeof(SfSegmentedControl));
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.SelectionTextColorProperty, Value = new DynamicResource("TextColorToPrimary") });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.ColorProperty, Value = Color.Transparent });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.BorderColorProperty, Value = new DynamicResource("PrimaryColor") });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.SelectedIndexProperty, Value = 0 });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.FontColorProperty, Value = new DynamicResource("PrimaryColor") });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.DisplayModeProperty, Value = SegmentDisplayMode.Text });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.CornerRadiusProperty, Value = 4.0 });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.SegmentCornerRadiusProperty, Value = 0.0 });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.SegmentHeightProperty, Value = 27.0 });
      segmentedControlStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 27.0 });
      segmentedControlStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(15, 20, 15, 0) });
      segmentedControlStyle.Setters.Add(new Setter { Property = SfSegmentedControl.FontSizeProperty, Value = 13.0 });
      resources.Add(segmentedControlStyle);

      var dashBoardTemplate = new ControlTemplate();
      var dashBoardTemplateLoader = new DashBoardTemplateLoader();
      dashBoardTemplateLoader.parentValues = new object[] { dashBoardTemplate, resources, this };
      dashBoardTemplateLoader.root = this;
      ((IDataTemplate)dashBoardTemplate).LoadTemplate = dashBoardTemplateLoader.LoadDataTemplate;
      resources.Add("DashBoardTemplate", dashBoardTemplate);
    }
  }
}
