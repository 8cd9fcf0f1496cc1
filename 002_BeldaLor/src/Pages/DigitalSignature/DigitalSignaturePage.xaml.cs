/*
 * Presents a tabbed page for capturing a digital signature and hands every result to
 * DigitalSignatureGetImageViewModel, closing itself by popping the navigation stack once a save
 * reports success. The constructor binds the view model and removes tabs according to three flags,
 * and the image editor is set up lazily the first time the tab at index 1 is selected. A signature
 * can be typed and saved, drawn in the image editor (whose Save call raises ImageSaving with the
 * encoded bytes), or taken from the camera or photo gallery through an options popup built in
 * code. That popup is held in a static field so the camera and gallery handlers can close it after
 * they store the picked stream on the view model's signature info. Teardown adds the view model's
 * finalize task to the list supplied by the base page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldaLor.ExtendedComponents;
using BeldaLor.Pages.DigitalSignature;
using BeldaLor.Pages.PopUp;
using LeoJHarris.FormsPlugin.Abstractions;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using BeldaLor.Helpers;
using System.IO;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Effects.Semantic;

namespace BeldaLor.Pages.DigitalSignature {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitalSignatureGetImage : ContentPageBase {
        /// <summary>
        /// Set once in the constructor and used as the BindingContext, so every save, delete and
        /// finalize call goes through this instance.
        /// </summary>
        private DigitalSignatureGetImageViewModel _viewModel;

        /// <summary>
        /// Guards imageInitiate so the palette reset and the added circle happen only on the first
        /// visit to tab 1, not on every return to it.
        /// </summary>
        private bool _imageEditorInitiated = false;

        /// <summary>
        /// Static, so it holds whichever popup showOptionsDialog built last; the camera and gallery
        /// handlers close it through this field.
        /// </summary>
        private static Popup _popupDialog;

        /// <summary>
        /// Read-only access to the bound view model; it is never replaced after construction.
        /// </summary>
        public DigitalSignatureGetImageViewModel viewModel {
            get { return _viewModel; }
        }

        /// <summary>
        /// The three flags are only read in the constructor to decide which tabs to remove.
        /// </summary>
        private bool HidenButtonImage;
        private bool HidenButtonText;
        private bool HidenButtonApp;

        /// <summary>
        /// Every parameter is optional, so a bare new DigitalSignatureGetImage() builds its own
        /// view model and shows all three tabs.
        /// </summary>
        public DigitalSignatureGetImage(DigitalSignatureGetImageViewModel pViewModel = null,
            bool pHidenButonImage = false, bool pHidenButonText = false, bool pHidenButonApp = false) : base("") {
            HidenButtonImage = pHidenButonImage;
            HidenButtonText = pHidenButonText;
            HidenButtonApp = pHidenButonApp;
            _viewModel = pViewModel;
            // When the caller passes no view model, a new one is created here so BindingContext is
            // never left null.
            if (_viewModel == null) _viewModel = new DigitalSignatureGetImageViewModel(_viewModel?.digitalSignatureInfo);
            BindingContext = _viewModel;

            // InitializeComponent must run before the tab removals below, because tabsGetImage
            // only exists once the XAML is loaded.
            InitializeComponent();

            // Starts from three tabs and subtracts one per hidden tab; for example hiding the
            // image and text tabs removes indices 2 and 0 and leaves a count of 1.
            int TotalBotonesVisibles = 3;
            if (HidenButtonImage) {
                // Removal goes from the highest index down (2, then 1, then 0) so each earlier
                // removal does not shift the positions of the tabs still to be removed.
                Removeitem(2);
                TotalBotonesVisibles--;
            }

            if (HidenButtonApp) {
                Removeitem(1);
                TotalBotonesVisibles--;
            }

            if (HidenButtonText) {
                Removeitem(0);
                TotalBotonesVisibles--;
            }

            // Keeps the header bar sized to the tabs that remain so the headers fill the width.
            tabsGetImage.VisibleHeaderCount = TotalBotonesVisibles;
        }

        /// <summary>
        /// Removes the tab at the given position in tabsGetImage.Items, checking the index against
        /// the current item count first.
        /// </summary>
        void Removeitem(int idx) {
            if (tabsGetImage.Items.Count >= idx)
                tabsGetImage.Items.RemoveAt(idx);
        }

        /// <summary>
        /// Hides the image editor's built-in toolbar, starts data loading, and returns false only
        /// if starting it threw, after showing the exception.
        /// </summary>
        protected override bool internalInitialize() {
            imageSignature.ToolbarSettings.IsVisible = false;
            try {
                initData();
            }
            catch (Exception e) {
                ScreenUtils.showException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The finally block hides the full-page activity indicator whether initialize returns
        /// true, returns false or throws, so the page never stays blocked by the spinner.
        /// </summary>
        private async void initData() {
            try {
                if (!await _viewModel.initialize()) {
                    return;
                }
            }
            finally {
                showOrHideFullPageActivityIndicator(false);
            }
        }


        /// <summary>
        /// Leaves the page by popping the top of the app's navigation stack; every successful save
        /// path and the cancel button end here.
        /// </summary>
        private async Task closePage()
            =>
                await App.getNavigationPage().PopAsync();

        /// <summary>
        /// Does not await the view model's finalize; it adds the task to pEndTasks so the caller
        /// can wait on it along with other shutdown work.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks) {
            pEndTasks.Add(_viewModel.finalize());
        }


        /// <summary>
        /// Saves the typed signature; the page closes only when the save reports success, otherwise
        /// it stays open so the user can retry.
        /// </summary>
        private async void signButton_Clicked(Object pSender, EventArgs pE) {
            if (await _viewModel.saveTextSignature()) {
                await closePage();
            }
        }

        /// <summary>
        /// Clears the editor's default palette and leaves one color taken from the ItemTextColor
        /// resource, then adds a circle shape to the canvas.
        /// </summary>
        private void imageInitiate() {
            imageSignature.ColorPalette.Clear();

            imageSignature.ColorPalette.Add((Color) Application.Current.Resources["ItemTextColor"]);
            imageSignature.AddShape(ShapeType.Circle);
        }

        /// <summary>
        /// Only index 1 triggers the editor setup; the flag is set after imageInitiate so a second
        /// selection of that tab skips it.
        /// </summary>
        private void tabsGetImage_SelectionChanged(Object pSender, Syncfusion.XForms.TabView.SelectionChangedEventArgs pE) {
            if ((pSender as SfTabView).SelectedIndex == 1 && !_imageEditorInitiated) {
                imageInitiate();
                _imageEditorInitiated = true;
            }
        }

        /// <summary>
        /// Raised by the editor after imageSignature.Save; the whole image stream is copied into a
        /// byte array sized to its Length and passed to the view model.
        /// </summary>
        private async void imageSignature_ImageSaving(Object pSender, ImageSavingEventArgs pArgs) {
            var lByteArray = new byte[pArgs.Stream.Length];
            pArgs.Stream.Read(lByteArray, 0, lByteArray.Length);

            // As with the typed signature, the page closes only when saving the image succeeds.
            if (await _viewModel.saveImageSignature(lByteArray)) {
                await closePage();
            }
        }

        /// <summary>
        /// Does not save directly: Save(".jpg") makes the editor encode the image and raise
        /// ImageSaving, which does the actual store.
        /// </summary>
        private void signImageButton_Clicked(Object pSender, EventArgs pE) {
            imageSignature.Save(".jpg");
        }

        /// <summary>
        /// Leaves without saving anything.
        /// </summary>
        private async void cancelButon_Clicked(Object pSender, EventArgs pEe) {
            await closePage();
        }

        /// <summary>
        /// Walks up the parent chain from the pressed button until it finds the enclosing Popup,
        /// closes it, and stops; if no ancestor is a Popup nothing happens.
        /// </summary>
        private async void closePopup(Object pSender) {
            Element lElement = (pSender as Button).Parent;

            while (lElement != null) {
                if (lElement is Popup) {
                    // The close runs on a thread-pool task after a 10 ms delay rather than
                    // directly inside the button's handler.
                    await Task.Run(async () => {
                        await Task.Delay(10);
                        (lElement as Popup).closePopup();
                    });
                    break;
                }

                lElement = lElement.Parent;
            }
        }

        /// <summary>
        /// Handler wired to the first option of the add-signature popup; CrossMedia must be
        /// initialized before the camera checks are meaningful.
        /// </summary>
        private async void onAddSignatureFromCamera_Clicked(Object pSender, EventArgs pArgs) {
            await CrossMedia.Current.Initialize();

            // Without a usable camera the user gets a toast and the popup is closed so it does not
            // stay on screen with a dead option.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
                ScreenUtils.showOkToast("No camera available");
                _popupDialog.closePopup();
                return;
            }
            // Opens the camera with cropping allowed, JPEG compression quality 75 and no saved
            // metadata.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                AllowCropping = true,
                Directory = "Sample",
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                Name = "test.jpg",
                SaveMetaData = false
            });
            // A null file means the user cancelled; the signature info is left unchanged but the
            // popup is still closed below.
            if (file != null) _viewModel.digitalSignatureInfo.setSignatureImage(file.GetStreamWithImageRotatedForExternalStorage());
            _popupDialog.closePopup();
        }

        /// <summary>
        /// Handler wired to the second popup option: picks an existing photo from the gallery with
        /// the same quality and metadata settings as the camera path.
        /// </summary>
        private async void onAddSignatureFromImage_Clicked(Object pSender, EventArgs pArgs) {
            await CrossMedia.Current.Initialize();

            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
            {
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                SaveMetaData = false 
            });

            // Only a picked file replaces the stored signature image; cancelling the picker leaves
            // it as it was.
            if (file != null)
            {
                // The stream is taken with the image rotated for storage, then handed to the
                // signature info, which now owns it.
                var fileStream = file.GetStreamWithImageRotatedForExternalStorage();
                _viewModel.digitalSignatureInfo.setSignatureImage(fileStream);
            }

            // Closed on both paths so the popup never outlives the selection.
            _popupDialog.closePopup();
        }

        /// <summary>
        /// Builds three index-aligned lists: option n shows text n and icon n and runs handler n,
        /// so the lists must stay in the same order.
        /// </summary>
        private void btnAddSignature_Clicked(Object pSender, EventArgs pE) {
            var lOptions = new List<string> {
                                                LocalizationExtension.getDisplayString("TakeAPicture"),
                                                LocalizationExtension.getDisplayString("SelectImage")
                                            };
            // Glyph strings rendered with the fa-solid font family set on the icon labels in
            // showOptionsDialog.
            var lIcons = new List<string> {"\uf030", "\uf03e"};

            var lEvents = new List<EventHandler> {
                                                     new EventHandler(onAddSignatureFromCamera_Clicked),
                                                     new EventHandler(onAddSignatureFromImage_Clicked)
                                                 };
            // The header is the localized AddSignature text upper-cased.
            showOptionsDialog(pSender, LocalizationExtension.getDisplayString("AddSignature").ToUpper(), lOptions, lIcons, lEvents);
        }

        /// <summary>
        /// Builds and shows a bottom-sheet style popup; it is created on the main thread because it
        /// builds and shows UI elements, and is stored in _popupDialog so option handlers can close
        /// it.
        /// </summary>
        private static void showOptionsDialog(Object pSender, String pHeader,
            List<string> pOptions, List<string> pIcons, List<EventHandler> pEvents) {
            Device.BeginInvokeOnMainThread(() => {
                _popupDialog = new Popup(pSender) {
                                                      HeightRequest = -1,
                                                      animationType = PopupAnimationType.patSlideFromBottom,
                                                      contentViewExtra = new DataTemplate(() => {
                                                          // Bottom safe-area inset; used as the grid's bottom
                                                          // padding, or 20 when it is 0, for example 34 gives
                                                          // 34 and 0 gives 20.
                                                          double pieHeight = App.statusBarService.getSafeAreaPadding().Bottom;
                                                          CustomStackLayout lContenido = new CustomStackLayout {
                                                                                                                   VerticalOptions = LayoutOptions.FillAndExpand,
                                                                                                                   HorizontalOptions =
                                                                                                                       LayoutOptions
                                                                                                                           .FillAndExpand
                                                                                                               };

                                                          // Half-transparent filler stacked above the option
                                                          // grid, dimming the page area above the sheet.
                                                          var mainStack = new StackLayout {
                                                                                              VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                                                                                       Opacity = 0.5,

                                                              BackgroundColor = (Color) Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                                                          };
                                                          // Holds the sheet: one star-width column, a title
                                                          // row, then one row per option; EndAndExpand pushes
                                                          // it to the bottom.
                                                          var grid = new Grid {
                                                                                  VerticalOptions = LayoutOptions.EndAndExpand,
                                                                                  HorizontalOptions = LayoutOptions.FillAndExpand,

                                                                                  BackgroundColor = (Color) Application.Current.Resources["MessageDialogDefaultBackgroundColor"],

                                                                                  Padding = new
                                                                                      Thickness(0, 0, 0, pieHeight > 0 ? pieHeight : 20),
                                                                              };

                                                          grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});

                                                          lContenido.Children.Add(mainStack);
                                                          lContenido.Children.Add(grid);

                                                          // A null or empty header becomes an empty string,
                                                          // which shrinks the title row to 20 instead of 50.
                                                          if (!(pHeader?.Length > 0)) pHeader = "";

                                                          var lTitulo = new Label {
                                                                                      HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                                      VerticalOptions = LayoutOptions.FillAndExpand,
                                                                                      VerticalTextAlignment = TextAlignment.Center,
                                                                                      HorizontalTextAlignment = TextAlignment.Center,
                                                                                      HeightRequest = (pHeader.Length > 0 ? 50 : 20),
                                                                                      FontSize = 18,
                                                                                      Text = pHeader,
                                                                                      MaxLines = 3,
                                                                                      LineBreakMode = LineBreakMode.TailTruncation,
                                                                                      TextColor = Color.FromHex("#A2A2A2")
                                                                                  };

                                                          // Marks the title as an accessible level-1 heading
                                                          // so screen readers announce it first.
                                                          lTitulo.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                                                          SemanticEffect.SetHeadingLevel(lTitulo, HeadingLevel.Level1);
                                                          lContenido.titulo = lTitulo;


                                                          // Row 0 takes the title's height, so option n lands
                                                          // in row n + 1.
                                                          grid.RowDefinitions.Add(new RowDefinition
                                                                                      {Height = lTitulo.HeightRequest});
                                                          grid.Children.Add(lTitulo, 0, 0);

                                                          for (int n = 0; n < pOptions.Count; n++) {
                                                              var lText = pOptions[n];
                                                              // A missing icon entry yields an empty icon label
                                                              // rather than an index error.
                                                              var lIcon = pIcons?.Count > n ? pIcons[n] : "";

                                                              // Each option is its own 50-high grid with a 60-wide
                                                              // icon column and a star text column.
                                                              var optionGrid = new Grid {
                                                                                            HorizontalOptions =
                                                                                                LayoutOptions.FillAndExpand,
                                                                                            VerticalOptions =
                                                                                                LayoutOptions.FillAndExpand,
                                                                                            HeightRequest = 50,
                                                                                            Margin = new
                                                                                                Thickness(10, 0),
                                                                                            Padding = new
                                                                                                Thickness(10, 0),
                                                                                        };
                                                              optionGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                                                                   {Width = 60});

                                                              optionGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                                                                   {Width = GridLength.Star});

                                                              var lLabel1 = new Label {
                                                                                          HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                                          VerticalOptions = LayoutOptions.FillAndExpand,
                                                                                          VerticalTextAlignment = TextAlignment.Center,
                                                                                          HorizontalTextAlignment = TextAlignment.Center,
                                                                                          HeightRequest = 60,
                                                                                          WidthRequest = 60,
                                                                                          FontFamily = (string) (OnPlatform<string>)
                                                                                              Application.Current
                                                                                                  .Resources["fa-solid"],
                                                                                          FontSize = 32,
                                                                                          Text = lIcon,
                                                                                          MaxLines = 1,
                                                                                          LineBreakMode = LineBreakMode.TailTruncation,
                                                                                          TextColor = Color.FromHex("#A2A2A2")
                                                                                      };
                                                              var lLabel2 = new Label {
                                                                                          HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                                          VerticalOptions = LayoutOptions.FillAndExpand,
                                                                                          VerticalTextAlignment = TextAlignment.Center,
                                                                                          HorizontalTextAlignment = TextAlignment.Start,
                                                                                          FontSize = 18,
                                                                                          Text = lText,
                                                                                          MaxLines = 1,
                                                                                          LineBreakMode = LineBreakMode.TailTruncation,
                                                                                          TextColor = Color.FromHex("#A2A2A2")
                                                                                      };

                                                              // Screen readers get a localized hint on the option
                                                              // text.
                                                              AutomationProperties.SetHelpText(lLabel2,
                                                                  LocalizationExtension.getDisplayString("SemanticHelpButton"));

                                                              optionGrid.Children.Add(lLabel1, 0, 0);
                                                              optionGrid.Children.Add(lLabel2, 1, 0);
                                                              grid.RowDefinitions.Add(new RowDefinition
                                                                                          {Height = optionGrid.HeightRequest});
                                                              grid.Children.Add(optionGrid, 0, n + 1);

                                                              // An option without a matching handler is shown but
                                                              // does nothing when tapped.
                                                              if (pEvents?.Count > n) {
                                                                  // One recognizer is attached to both labels so
                                                                  // tapping either the icon or the text runs the same
                                                                  // handler.
                                                                  var tapGestureRecognizer = new TapGestureRecognizer();
                                                                  tapGestureRecognizer.Tapped += pEvents[n];
                                                                  lLabel2.GestureRecognizers.Add(tapGestureRecognizer);
                                                                  lLabel1.GestureRecognizers.Add(tapGestureRecognizer);
                                                              }
                                                          }

                                                          return lContenido;
                                                      })
                                                  };
                // The popup is sized to the whole main page so its filler covers everything above
                // the sheet.
                _popupDialog.WidthRequest = Application.Current.MainPage.Width;
                _popupDialog.HeightRequest = Application.Current.MainPage.Height;
                _popupDialog.showPopup();
            });
        }

        /// <summary>
        /// Deletes the stored signature only after the user confirms in the localized alert; the
        /// page stays open either way.
        /// </summary>
        private async void deleteButon_Clicked(Object pSender, EventArgs pE) {
            if (await DisplayAlert(getDisplayString("DeleteSignature"),
                getDisplayString("DoYouWantDeleteSignature"),
                getDisplayString("Delete1"),
                getDisplayString("Cancel"))) {
                await _viewModel.deleteStoredSignature();
            }
        }

        /// <summary>
        /// Reuses the signature image already held in the signature info and saves it as the image
        /// signature, closing the page on success.
        /// </summary>
        private async void useButton_Clicked(Object pSender, EventArgs pE) {
            if (await _viewModel.saveImageSignature(_viewModel.digitalSignatureInfo.streamImageSignature)) {
                await closePage();
            }
        }
    }
}
