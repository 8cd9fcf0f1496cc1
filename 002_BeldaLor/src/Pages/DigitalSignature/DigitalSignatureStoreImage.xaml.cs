/*
 * Page that lets the user add a stored signature image from the camera or the gallery, or delete
 * the stored one. The constructor builds the view model from App.client and makes it the binding
 * context. The add button opens a popup that slides up from the bottom with one row per option.
 * Each row's tap runs the camera or gallery handler, which puts the image stream on
 * digitalSignatureInfo, saves it, then reloads it on success or resets it on failure. Both
 * handlers close the static popup that showOptionsDialog last created, so a popup must have been
 * shown before they run.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.Pages.DigitalSignature
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitalSignatureStoreImage : ContentPageBase
    {
        /// <summary>
        /// Created once in the constructor and exposed read-only through viewModel.
        /// </summary>
        private DigitalSignatureStoreImageViewModel _viewModel;
        public DigitalSignatureStoreImageViewModel viewModel
        {
            get { return this._viewModel; }
        }
        /// <summary>
        /// Static, so all instances of this page share it; showOptionsDialog assigns it on the main
        /// thread and the two add handlers close it.
        /// </summary>
        private static PopUp.Popup _popupDialog;

        public DigitalSignatureStoreImage(string pServerContext) : base(pServerContext)
        {
            // BindingContext is set before InitializeComponent so that bindings created while the
            // XAML loads already resolve against the view model.
            _viewModel = new DigitalSignatureStoreImageViewModel(App.client, "", App.client.employeeId, App.client.userFullName);
            BindingContext = _viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// initData is async void, so true is returned as soon as view model initialization starts;
        /// its failures are reported inside initData, and this catch only sees exceptions thrown
        /// before its first await.
        /// </summary>
        protected override bool internalInitialize()
        {
            try
            {
                initData();
                return true;
            }
            catch (Exception _ex)
            {
                ScreenUtils.showException(_ex);
                return false;
            }
        }

        private async void initData()
        {
            try
            {
                await _viewModel.initialize();
            }
            catch (Exception _ex)
            {
                ScreenUtils.showException(_ex);
            }
            finally
            {
                // Runs on success and on failure, so the full-page indicator never stays visible
                // after initialization ends.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Pops the top page of the app's navigation page with animation.
        /// </summary>
        private async Task closePage()
        {
            await App.getNavigationPage().PopAsync(true);
        }

        /// <summary>
        /// Hands the view model's finalize task to the caller's list so it can be awaited with the
        /// other end tasks; it is not awaited here.
        /// </summary>
        protected override void internalFinalize(System.Collections.Generic.List<Task> pEndTasks)
        {
            pEndTasks.Add(_viewModel.finalize());
        }

        private async void onAddSignatureFromCamera_Clicked(object pSender, EventArgs pArgs)
        {

            // The plugin must finish initializing before camera availability can be queried.
            await CrossMedia.Current.Initialize();

            // If there is no camera or taking photos is unsupported, the stored signature is left
            // untouched and the popup is closed.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                ScreenUtils.showOkToast("No camera available");
                _popupDialog.closePopup();
                return;
            }

            // Cropping is allowed, JPEG compression is 75 and metadata is not saved with the
            // capture.
            MediaFile _file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                AllowCropping = true,
                Directory = "Sample",
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                Name = "test.jpg",
                SaveMetaData = false,
            });


            // TakePhotoAsync gives null when the user cancels the camera; nothing is saved in that
            // case.
            if (_file == null)
            {
                _popupDialog.closePopup();
                return;
            }
            // The rotated stream becomes the signature image, and saveStoredSignature reports
            // success with a flag plus an error message used only on failure.
            _viewModel.digitalSignatureInfo.setSignatureImage(_file.GetStreamWithImageRotatedForExternalStorage());
            (bool _saved, string _errorMessage) = await _viewModel.digitalSignatureInfo.saveStoredSignature();
            if (!_saved)
            {
                // On a failed save the flag is cleared and the stream is disposed and dropped, so
                // digitalSignatureInfo no longer holds the image that could not be stored.
                _viewModel.digitalSignatureInfo.hasStoredImage = false;
                _viewModel.digitalSignatureInfo.streamImageSignature?.Dispose();
                _viewModel.digitalSignatureInfo.streamImageSignature = null;
                ScreenUtils.showException(_errorMessage);
            }
            else
            {
                // On success the signature is read back from storage so the shown state matches
                // what was saved.
                await _viewModel.digitalSignatureInfo.getStoredSignature();
            }

            // Reached after both a failed and a successful save, so the popup always closes once a
            // photo was taken.
            _popupDialog.closePopup();

        }

        /// <summary>
        /// Gallery version of the camera handler; there is no availability check, and a null file
        /// (picker cancelled) goes straight to closing the popup.
        /// </summary>
        private async void onAddSignatureFromImage_Clicked(object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            MediaFile _file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                SaveMetaData = false
            });

            if (_file != null)
            {
                Stream _stream = _file.GetStreamWithImageRotatedForExternalStorage();
                _viewModel.digitalSignatureInfo.setSignatureImage(_stream);
                (bool _saved, string _errorMessage) = await _viewModel.digitalSignatureInfo.saveStoredSignature();
                if (!_saved)
                {
                    _viewModel.digitalSignatureInfo.hasStoredImage = false;
                    // Here the failed image is cleared by truncating the stream to zero length and
                    // rewinding it, so streamImageSignature stays non-null but empty.
                    _viewModel.digitalSignatureInfo.streamImageSignature.SetLength(0);
                    _viewModel.digitalSignatureInfo.streamImageSignature.Position = 0;
                    ScreenUtils.showException(_errorMessage);
                }
                else
                {
                    await _viewModel.digitalSignatureInfo.getStoredSignature();
                }
            }

            _popupDialog.closePopup();
        }


        /// <summary>
        /// The three lists are paired by index: option i is shown with icon i and tapping it runs
        /// handler i.
        /// </summary>
        private void btnAddSignature_Clicked(object pSender, EventArgs pE)
        {
            System.Collections.Generic.List<string> _options = new System.Collections.Generic.List<string>
            {
                LocalizationExtension.getDisplayString("TakeAPicture"),
                LocalizationExtension.getDisplayString("SelectImage")
            };

            System.Collections.Generic.List<string> _icons = new System.Collections.Generic.List<string>
            {
                "\uf030",
                "\uf03e",
            };

            System.Collections.Generic.List<EventHandler> _events = new System.Collections.Generic.List<EventHandler>
            {
                onAddSignatureFromCamera_Clicked,
                onAddSignatureFromImage_Clicked
            };

            // The localized header is upper-cased before being passed as the popup title.
            showOptionsDialog(pSender, LocalizationExtension.getDisplayString("AddSignature").ToUpper(), _options, _icons, _events);
        }

        /// <summary>
        /// Builds and shows the options popup on the main thread: a half-transparent filler above a
        /// bottom sheet whose row 0 is the title and whose rows 1 to n are the options; with two
        /// options the sheet has three rows.
        /// </summary>
        private static void showOptionsDialog(object pSender, string pHeader, System.Collections.Generic.List<string> pOptions, System.Collections.Generic.List<string> pIcons, System.Collections.Generic.List<EventHandler> pEvents)
        {
            Device.BeginInvokeOnMainThread(() => {
                _popupDialog = new PopUp.Popup(pSender)
                {
                    HeightRequest = -1,
                    animationType = PopupAnimationType.patSlideFromBottom,
                    contentViewExtra = new DataTemplate(() =>
                    {
                        // Bottom padding uses the safe-area inset when it is positive, otherwise
                        // 20; an inset of 34 gives 34, an inset of 0 gives 20.
                        double _bottomArea = App.statusBarService.getSafeAreaPadding().Bottom;

                        CustomStackLayout _stackLayout = new CustomStackLayout
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };
                        // Filler that takes the space above the sheet at half opacity, while the
                        // sheet itself is pushed to the end of the stack.
                        StackLayout _backGroundView = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.Fill,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Opacity = 0.5,
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                        };
                        Grid _backGround = new Grid
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                            Padding = new Thickness(0, 0, 0, _bottomArea > 0 ? _bottomArea : 20)
                        };
                        _backGround.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        _stackLayout.Children.Add(_backGroundView);
                        _stackLayout.Children.Add(_backGround);

                        // A null or empty header becomes an empty title, and the title row then
                        // takes 20 units of height instead of 50.
                        if (!(pHeader?.Length > 0))
                        {
                            pHeader = "";
                        }

                        Label _lblTitle = new Label()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = ((pHeader.Length == 0) ? 20 : 50),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            FontSize = 18,
                            Text = pHeader,
                            MaxLines = 3,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            TextColor = Color.FromHex("#A2A2A2")
                        };
                        AutomationProperties.SetIsInAccessibleTree(_lblTitle, true);
                        Xamarin.CommunityToolkit.Effects.SemanticEffect.SetHeadingLevel(_lblTitle, Xamarin.CommunityToolkit.Effects.Semantic.HeadingLevel.Level1);

                        // The title label is handed to the custom layout through its titulo
                        // property.
                        _stackLayout.titulo = _lblTitle;
                        // Each sheet row height is copied from the HeightRequest of the view
                        // placed in it.
                        _backGround.RowDefinitions.Add(new RowDefinition { Height = _lblTitle.HeightRequest });
                        _backGround.Children.Add(_lblTitle, 0, 0);

                        for (int i = 0; i < pOptions.Count; i++)
                        {
                            string _textOption = pOptions[i];
                            // An option without a matching icon gets an empty icon label, so
                            // pIcons may be shorter than pOptions or null.
                            string _iconOption = pIcons?.Count > i ? pIcons[i] : "";

                            Grid _grid = new Grid
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 50,
                                Margin = new Thickness(10, 0),
                                Padding = new Thickness(10, 0)
                            };
                            // Fixed 60-unit icon column, with the text taking the remaining width.
                            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
                            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                            Label _lblIcon = new Label
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 60,
                                WidthRequest = 60,
                                FontFamily = (OnPlatform<string>)Application.Current.Resources["fa-solid"],
                                FontSize = 32,
                                Text = _iconOption,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2"),
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center
                            };
                            // The icon glyph is kept out of the accessibility tree, so screen
                            // readers read only the option text.
                            AutomationProperties.SetIsInAccessibleTree(_lblIcon, false);

                            Label _lbl = new Label
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Text = _textOption,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Start,
                                FontSize = 18,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2"),
                            };

                            _grid.Children.Add(_lblIcon, 0, 0);
                            _grid.Children.Add(_lbl, 1, 0);
                            _backGround.RowDefinitions.Add(new RowDefinition { Height = _grid.HeightRequest });
                            _backGround.Children.Add(_grid, 0, i + 1);

                            // Only options that have a matching handler become tappable; the same
                            // recognizer is attached to both labels, so tapping either the icon or
                            // the text runs the handler.
                            if (pEvents?.Count > i)
                            {
                                TapGestureRecognizer _tapEvent = new TapGestureRecognizer();
                                _tapEvent.Tapped += pEvents[i];
                                _lbl.GestureRecognizers.Add(_tapEvent);
                                _lblIcon.GestureRecognizers.Add(_tapEvent);
                            }
                        }
                        return _stackLayout;
                    }),
                };

                // The popup is sized to the full main page so the filler covers everything above
                // the sheet.
                _popupDialog.WidthRequest = Application.Current.MainPage.Width;
                _popupDialog.HeightRequest = Application.Current.MainPage.Height;
                _popupDialog.showPopup();
            });
        }

        /// <summary>
        /// Deletes only after the user picks the destructive button in the confirmation alert; the
        /// view model is then reinitialized to reload its state, and any exception from either step
        /// is shown instead of propagating.
        /// </summary>
        private async void deleteButon_Clicked(object pSender, EventArgs pE)
        {
            if (await DisplayAlert(getDisplayString("DeleteSignature"), getDisplayString("DoYouWantDeleteSignature"), getDisplayString("Delete1"), getDisplayString("Cancel")))
            {
                try
                {
                    await _viewModel.deleteStoredSignature();
                    await _viewModel.initialize();
                }
                catch (Exception _ex)
                {
                    ScreenUtils.showException(_ex);
                }
            }
        }
    }

}
