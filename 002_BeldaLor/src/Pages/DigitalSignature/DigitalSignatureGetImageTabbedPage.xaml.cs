/*
 * Hosts a tabbed page for capturing a signature in one of three ways: as typed text, as a picture
 * taken or picked on the device, or drawn in the `imageSignature` image editor. All data lives in
 * the bound view model, which the caller may supply or which the page creates. Each save path
 * (text, editor image, stored picture) awaits a view-model save method and pops the page only when
 * that save reports success. The static `_popupDialog` is set by `showOptionsDialog` and later
 * closed by the camera and gallery handlers, so those handlers expect the dialog to have been
 * shown first.
 */
using BeldaLor.CustomUIComponents.Inputs;
using BeldaLor.CustomUIComponents.Tabs;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfImageEditor.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.DigitalSignature
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitalSignatureGetImageTabbedPage : CustomTabbedPage
    {
        /// <summary>
        /// Bound as the page's BindingContext and used by every save, delete and load call.
        /// </summary>
        DigitalSignatureGetImageViewModel _viewModel = null;
        /// <summary>
        /// Keeps the image editor's palette and shape setup to one run, the first time the tab at
        /// index 1 is selected.
        /// </summary>
        private bool _imageEditorInitiated = false;
        /// <summary>
        /// Static, so it is shared by all instances of this page and holds whichever options dialog
        /// was opened most recently.
        /// </summary>
        private static Popup _popupDialog;

        /// <summary>
        /// Constructor flags choosing which tabs are removed after the XAML builds them.
        /// </summary>
        private bool HidenButtonImage = false;

        private bool HidenButtonText = false;

        private bool HidenButtonApp = false;

        public DigitalSignatureGetImageViewModel viewModel { get { return _viewModel; } }

        /// <summary>
        /// Every argument is optional; a null view model is replaced with a fresh one before
        /// binding.
        /// </summary>
        public DigitalSignatureGetImageTabbedPage(DigitalSignatureGetImageViewModel pViewModel = null, bool pHidenButonImage = false, bool pHidenButonText = false, bool pHidenButonApp = false)
        {
            HidenButtonImage = pHidenButonImage;
            HidenButtonText = pHidenButonText;
            HidenButtonApp = pHidenButonApp;
            _viewModel = pViewModel;

            if (_viewModel == null)
            {
                _viewModel = new DigitalSignatureGetImageViewModel();
            }

            // Set before InitializeComponent so the XAML bindings resolve against the view model
            // as soon as they are created.
            this.BindingContext = _viewModel;

            // Tabs are removed from the highest index down, so each removal leaves the positions
            // of the tabs still to be removed unchanged; with all three flags set, indexes 2, 1
            // and 0 are removed in turn and no tab is left.
            InitializeComponent();

            if (HidenButtonImage)
            {
                Removeitem(2);
            }

            if (HidenButtonApp)
            {
                Removeitem(1);
            }

            if (HidenButtonText)
            {
                Removeitem(0);
            }

            initialize();
        }

        /// <summary>
        /// Being async void, this returns to `initialize` at its first await, so loading finishes
        /// later; a failure of the view model's initialize is caught here and shown rather than
        /// reaching the caller.
        /// </summary>
        async void initData()
        {
            try
            {
                await _viewModel.initialize();
            }
            catch (Exception _ex)
            {
                ScreenUtils.showException(_ex);
            }
        }
        /// <summary>
        /// Hides the editor's built-in toolbar, then starts data loading. It returns true as soon
        /// as loading has been started, not when it has completed.
        /// </summary>
        public bool initialize()
        {
            imageSignature.ToolbarSettings.IsVisible = false;

            try
            {
                initData();
            }
            catch (Exception e)
            {
                ScreenUtils.showException(e);
                return false;
            }
            return true;
        }

        private async void cancelButon_Clicked(object pSender, EventArgs pEe)
        {
            await closePage();
        }

        /// <summary>
        /// Pops the page only when the view model reports the text signature was saved; otherwise
        /// the user stays on the page.
        /// </summary>
        private async void signButton_Clicked(object pSender, EventArgs pE)
        {
            if (await _viewModel.saveTextSignature())
            {
                await closePage();
            }
        }

        /// <summary>
        /// Raised by the editor after `imageSignature.Save`. The buffer is sized to the stream's
        /// full length and filled with a single Read call starting at the stream's current
        /// position, then handed to the byte-array save overload.
        /// </summary>
        private async void imageSignature_ImageSaving(object pSender, ImageSavingEventArgs pArgs)
        {
            byte[] mByte = new byte[pArgs.Stream.Length];
            pArgs.Stream.Read(mByte, 0, mByte.Length);

            if (await _viewModel.saveImageSignature(mByte))
            {
                await closePage();
            }
        }

        /// <summary>
        /// Does not save directly; the JPEG data arrives through the editor's ImageSaving event
        /// handled above.
        /// </summary>
        private void signImageButton_Clicked(object pSender, EventArgs pE)
        {
            imageSignature.Save(".jpg", Size.Zero);
        }

        /// <summary>
        /// The only guard is that the page has at least one child, so callers must pass an index
        /// that is within range.
        /// </summary>
        private void Removeitem(int idx)
        {
            if (Children.Count > 0)
            {
                Children.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Pops this page off the app's navigation stack with animation.
        /// </summary>
        private async Task closePage()
        {
            await App.getNavigationPage().PopAsync(true);
        }

        /// <summary>
        /// Runs once, from the tab-change handler, and leaves the palette with a single colour
        /// taken from the ItemTextColor resource.
        /// </summary>
        private void imageInitiate()
        {
            //Clear all previous selections from the collection.
            imageSignature.ColorPalette.Clear();

            //Add the new colors to Image Editor.
            imageSignature.ColorPalette.Add((Color)(Application.Current.Resources["ItemTextColor"]));

            imageSignature.AddShape(ShapeType.Circle, null);
        }

        /// <summary>
        /// Walks up the visual tree from the tapped button to the nearest Popup ancestor and closes
        /// it after a 10 ms delay on a background task; if no ancestor is a Popup, nothing happens.
        /// </summary>
        async void closePopup(object pSender)
        {
            Element parent = (pSender as Button).Parent;
            while (parent != null)
            {
                if (parent is Popup)
                {
                    await Task.Run(async () => {
                        await Task.Delay(10);
                        ((Popup)parent).closePopup();
                    });
                    break;
                }

                parent = parent.Parent;
            }
        }

        /// <summary>
        /// Tap handler for the dialog's first option. When no camera is available or taking photos
        /// is not supported, it shows a 5-second toast and closes the dialog without opening the
        /// camera.
        /// </summary>
        private async void onAddSignatureFromCamera_Clicked(object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                ScreenUtils.showOkToast("No camera available", 5000);
                _popupDialog.closePopup();
                return;
            }

            // The photo is saved with cropping allowed, compression quality 75, a custom size of
            // 50 and no metadata, under a fixed directory and file name.
            var photo = await CrossMedia.Current.TakePhotoAsync(
                new StoreCameraMediaOptions
                {
                    AllowCropping = true,
                    Directory = "Sample",
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    Name = "test.jpg",
                    SaveMetaData = false
                });

            // A null result is skipped, leaving any stored image unchanged; the dialog is closed
            // on both paths.
            if (photo != null)
            {
                _viewModel.digitalSignatureInfo.setSignatureImage(photo.GetStreamWithImageRotatedForExternalStorage());
            }

            _popupDialog.closePopup();
        }

        /// <summary>
        /// Tap handler for the dialog's second option; it picks from the gallery with the same
        /// compression and size settings as the camera path, but without cropping.
        /// </summary>
        private async void onAddSignatureFromImage_Clicked(object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            var photo = await CrossMedia.Current.PickPhotoAsync(
                new PickMediaOptions
                {
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    SaveMetaData = false,

                });

            if (photo != null)
            {
                System.IO.Stream streamImage = photo.GetStreamWithImageRotatedForExternalStorage();
                _viewModel.digitalSignatureInfo.setSignatureImage(streamImage);
            }

            _popupDialog.closePopup();
        }

        /// <summary>
        /// Builds three parallel lists in which entry i of the options, icons and events describes
        /// one row; here row 0 is the camera and row 1 the gallery.
        /// </summary>
        private void btnAddSignature_Clicked(object pSender, EventArgs pE)
        {
            List<string> options = new List<string> { LocalizationExtension.getDisplayString("TakeAPicture"), LocalizationExtension.getDisplayString("SelectImage") };
            // Glyph strings drawn with the fa-solid font family in the dialog's icon column.
            List<string> icons = new List<string> { "\uF030", "\uF03E" };
            List<EventHandler> events = new List<EventHandler> { onAddSignatureFromCamera_Clicked, onAddSignatureFromImage_Clicked };

            showOptionsDialog(pSender, LocalizationExtension.getDisplayString("AddSignature").ToUpper(), options, icons, events);
        }

        /// <summary>
        /// Builds and shows a bottom-sheet dialog on the main thread and stores it in the static
        /// `_popupDialog`, replacing any earlier one. It is static, so it reaches this page's state
        /// only through the handlers passed in `pEvents`.
        /// </summary>
        static void showOptionsDialog(object pSender, string pHeader, List<string> pOptions, List<string> pIcons, List<EventHandler> pEvents)
        {
            Device.BeginInvokeOnMainThread(() => {

                _popupDialog = new Popup(pSender)
                {
                    HeightRequest = -1,
                    animationType = PopupAnimationType.patSlideFromBottom,
                    contentViewExtra = new DataTemplate(() =>
                    {
                        // The bottom safe-area inset is used as bottom padding; when it is zero or
                        // less, 20 is used instead.
                        var bottom = App.statusBarService.getSafeAreaPadding().Bottom;
                        
                        var result = new CustomStackLayout
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        
                        // Half-transparent backdrop stacked above the sheet in the same layout.
                        var fondo = new StackLayout() { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.FillAndExpand, Opacity = 0.5, BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"] };

                        var contenedor = new Grid()
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                            Padding = new Thickness(0, 0, 10, bottom > 0 ? bottom : 20)
                        };
                        // Column 0 holds the title and option rows; the 20-wide column 1 holds the
                        // close glyph.
                        contenedor.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                        contenedor.ColumnDefinitions.Add(new ColumnDefinition() { Width = 20 });

                        result.Children.Add(fondo);
                        result.Children.Add(contenedor);

                        string titulo = pHeader;
                        // A null or empty header becomes "", which shrinks the title row from 50
                        // to 20.
                        if (!(titulo?.Length > 0)) titulo = "";
                        Label label = new Label
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            HeightRequest = titulo.Length > 0 ? 50 : 20,
                            FontSize = 18,
                            Text = titulo,
                            MaxLines = 3,
                            LineBreakMode = LineBreakMode.WordWrap,
                            TextColor = Color.FromHex("#A2A2A2")
                        };

                        var close = new SemanticLabel
                        {
                            Text = "\uF00D",
                            FontFamily = (OnPlatform<string>)Application.Current.Resources["fa-solid"],
                            FontSize = 18,
                            TextColor = Color.FromHex("#A2A2A2"),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            SemanticType = "Button",
                            SemanticName = LocalizationExtension.getDisplayString("Close")
                        };
                        var tapCloseGestureRecognizer = new TapGestureRecognizer();
                        // The close handler goes through the static field, so it closes the dialog
                        // most recently shown.
                        tapCloseGestureRecognizer.Tapped += (sender, e) => {
                            _popupDialog.closePopup();
                        };
                        close.GestureRecognizers.Add(tapCloseGestureRecognizer);

                        // Row 0 is the title; option i goes in row i + 1, so with two options the
                        // grid ends up with three rows.
                        contenedor.RowDefinitions.Add(new RowDefinition() { Height = label.HeightRequest });

                        contenedor.Children.Add(label, 0, 0);
                        contenedor.Children.Add(close, 1, 0);

                        for (int i = 0; i < pOptions.Count; i++)
                        {
                            var opcion = pOptions[i];
                            // A missing icon entry, or a null icon list, yields an empty icon cell
                            // rather than an exception.
                            var icono = pIcons?.Count > i ? pIcons[i] : "";
                            Grid onesComandos = new Grid
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 50,
                                Margin = new Thickness(10, 0),
                                Padding = new Thickness(10, 0)
                            };
                            onesComandos.ColumnDefinitions.Add(new ColumnDefinition() { Width = 60 });
                            onesComandos.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

                            Label texto = new Label
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                HeightRequest = 60,
                                WidthRequest = 60,
                                FontFamily = (OnPlatform<string>)Application.Current.Resources["fa-solid"],
                                FontSize = 32,
                                Text = icono,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2")
                            };

                            Label label1 = new Label
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Start,
                                FontSize = 18,
                                Text = opcion,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2")
                            };
                            // The icon is hidden from screen readers, so only the option text is
                            // announced.
                            AutomationProperties.SetIsInAccessibleTree(texto, false);
                            AutomationProperties.SetHelpText(label1, LocalizationExtension.getDisplayString("SemanticHelpButton"));

                            onesComandos.Children.Add(texto, 0, 0);
                            onesComandos.Children.Add(label1, 1, 0);
                            contenedor.RowDefinitions.Add(new RowDefinition() { Height = onesComandos.HeightRequest });

                            contenedor.Children.Add(onesComandos, 0, i + 1);
                            // Rows without a matching event are drawn but do nothing when tapped;
                            // where a handler exists, the same recognizer is attached to both the
                            // icon and the text label.
                            if (pEvents?.Count > i)
                            {
                                var tapGestureRecognizer = new TapGestureRecognizer();
                                tapGestureRecognizer.Tapped += pEvents[i];
                                label1.GestureRecognizers.Add(tapGestureRecognizer);
                                texto.GestureRecognizers.Add(tapGestureRecognizer);
                            }
                        }

                        result.titulo = label;
                        return result;
                    })
                };
                // The popup is sized to the whole main page, overriding the HeightRequest of -1
                // set above.
                _popupDialog.WidthRequest = Application.Current.MainPage.Width;
                _popupDialog.HeightRequest = Application.Current.MainPage.Height;
                _popupDialog.showPopup();

            });
        }

        /// <summary>
        /// The stored signature is deleted only when the user confirms in the alert.
        /// </summary>
        private async void deleteButon_Clicked(object pSender, EventArgs pE)
        {
            //Delete Image Signature
            if (await DisplayAlert(LocalizationExtension.getDisplayString("DeleteSignature"), LocalizationExtension.getDisplayString("DoYouWantDeleteSignature"), LocalizationExtension.getDisplayString("Delete1"), LocalizationExtension.getDisplayString("Cancel")))
            {
                await _viewModel.deleteStoredSignature();
            }
        }

        /// <summary>
        /// Saves the picture already held in `digitalSignatureInfo`, cast to a Stream, and closes
        /// the page on success.
        /// </summary>
        private async void useButton_Clicked(object pSender, EventArgs pE)
        {
            //Save Image Signature
            if (
                await _viewModel.saveImageSignature(
                    (System.IO.Stream)_viewModel.digitalSignatureInfo.streamImageSignature
                )
            )
            {
                await closePage();
            }
        }

        /// <summary>
        /// Sets up the editor only when the tab at index 1 becomes current and setup has not yet
        /// run.
        /// </summary>
        private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            if (Children.IndexOf(CurrentPage) == 1 && !_imageEditorInitiated)
            {
                imageInitiate();
                _imageEditorInitiated = true;
            }
        }
    }
}
