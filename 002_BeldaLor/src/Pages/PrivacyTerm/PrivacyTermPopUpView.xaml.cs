/*
 * Shows a privacy term, read from the application's stored properties, inside a popup, and records
 * acceptance when it is required. The constructor makes the view its own binding context, builds
 * the XAML, then loads the stored title and HTML text into bindable properties and a one-item
 * collection shown by lstPrivacyTerm. Setting needAcceptTerm in code also picks the localized
 * button caption. The button handler runs the accept command and returns navigation to the root
 * only when acceptance is required, and closes the owning popup in its finally block either way.
 */
namespace BeldaLor.Pages.PrivacyTerm
{
    using PelneRix.RemoteComponents.PrivacyTerm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using BeldaLor.Pages.PopUp;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using BeldaLor.Helpers;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyTermPopUpView : ContentView
    {
        /// <summary>
        /// Used only for its accept command; XAML bindings do not target it.
        /// </summary>
        private readonly PrivacyTermViewModel _viewModel;
        /// <summary>
        /// Popup hosting this view, closed by the button handler.
        /// </summary>
        private readonly Popup _owner;

        public static readonly BindableProperty titlePrivacyTermLGPDProperty = BindableProperty.Create("titlePrivacyTermLGPD", typeof(string), typeof(PrivacyTermPopUpView), string.Empty, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);
        
        public static readonly BindableProperty textPrivacyTermLGPDProperty = BindableProperty.Create("textPrivacyTermLGPD", typeof(HtmlWebViewSource), typeof(PrivacyTermPopUpView), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);

        public static readonly BindableProperty needAcceptTermProperty = BindableProperty.Create("needAcceptTerm", typeof(bool), typeof(PrivacyTermPopUpView), false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);

        public static readonly BindableProperty textButtonProperty = BindableProperty.Create("textButton", typeof(string), typeof(PrivacyTermPopUpView), string.Empty, defaultBindingMode: BindingMode.TwoWay, propertyChanged: null);

        public ObservableCollection<PrivacyTermModels> collectionPrivacyTermInformation { get; private set; }

        /// <summary>
        /// The caption switch lives in the CLR setter, but a binding or a direct SetValue on
        /// needAcceptTermProperty skips it, so textButton follows only assignments made through
        /// this property.
        /// </summary>
        public bool needAcceptTerm
        {
            get => (bool)GetValue(needAcceptTermProperty);
            set
            {
                SetValue(needAcceptTermProperty, value);

                if (!value)
                {
                    textButton = LocalizationExtension.getDisplayString("Close");
                }
                else
                {
                    textButton = LocalizationExtension.getDisplayString("BtnTextProceedLGPD");
                }
            }
        }

        public string titlePrivacyTermLGPD
        {
            get => (string)GetValue(titlePrivacyTermLGPDProperty);
            set => SetValue(titlePrivacyTermLGPDProperty, value);
        }

        public HtmlWebViewSource textPrivacyTermLGPD
        {
            get => (HtmlWebViewSource)GetValue(textPrivacyTermLGPDProperty);
            set => SetValue(textPrivacyTermLGPDProperty, value);
        }

        public string textButton
        {
            get => (string)GetValue(textButtonProperty);
            set => SetValue(textButtonProperty, value);
        }

        public PrivacyTermPopUpView(Popup pOwner)
        {
            // Bind data
            _owner = pOwner;
            _viewModel = new PrivacyTermViewModel();
            // Bindings resolve against this view's own bindable properties, so the title, text and
            // button caption come from here.
            BindingContext = this;

            // Initialize
            InitializeComponent();

            // Set text and values of Term
            setTitleTextTermLGPD();
        }

        private async void btnSetAcceptPrivacyTerms_Clicked(object sender, EventArgs e)
        {
            try
            {
                // When acceptance is not required, the button only closes the popup, matching its
                // "Close" caption.
                if (needAcceptTerm)
                {
                    _viewModel.AcceptPrivacyTermCommand.Execute(null);
                    // The command runs before this call and is not awaited, so the navigation does
                    // not wait for any asynchronous work it starts.
                    await App.getNavigationPage().PopToRootAsync();
                }
            }
            catch (Exception ex) { ScreenUtils.showException(ex); }
            finally { _owner.closePopup(); }
        }

        /// <summary>
        /// Called from the constructor without being awaited; everything before the await runs
        /// synchronously, so the properties and list are filled before the constructor returns.
        /// </summary>
        private async void setTitleTextTermLGPD()
        {
            try
            {
                // local get values
                IDictionary<string, object> properties = Application.Current.Properties;

                // A missing key leaves the title at its empty-string default.
                if (properties.TryGetValue("TitlePrivacyTermLGPD", out object titleLGPD))
                {
                    titlePrivacyTermLGPD = titleLGPD.ToString();
                }

                // A missing key leaves the text null, and the collection item then carries a null
                // text.
                if (properties.TryGetValue("TextPrivacyTermLGPD", out object textLGPD))
                {
                    textPrivacyTermLGPD = new HtmlWebViewSource() { Html = textLGPD.ToString() };
                }

                // Fill collection
                collectionPrivacyTermInformation = new ObservableCollection<PrivacyTermModels> {
                        new PrivacyTermModels { titlePrivacyTerm = titlePrivacyTermLGPD, textPrivacyTerm = textPrivacyTermLGPD }
                };

                // Fill list view of privacy tern
                lstPrivacyTerm.ItemsSource = collectionPrivacyTermInformation;
                
                await Task.Delay(1);
            }
            catch (Exception e)
            {
                // Errors are shown here rather than escaping, since an async void method cannot
                // pass them to its caller.
                ScreenUtils.showException(e);
            }
        }

        /// <summary>
        /// Gives callers outside the view access to the title label defined in the XAML.
        /// </summary>
        public VisualElement getTitleElement()
        {
            return lblTitle;
        }
    }
}
