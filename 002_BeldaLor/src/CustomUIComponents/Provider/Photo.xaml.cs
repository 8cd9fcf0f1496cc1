/*
 * Runs a page that holds one photo as a memory stream, shows it through the bound photo model, and
 * lets the user replace it from the camera or the gallery or delete it. Whenever the page is
 * editable and no image is present, initialization opens a bottom-sliding option popup whose rows
 * are wired to the camera and gallery handlers, and each handler closes that popup when it
 * finishes. A chosen image goes through the view model together with currentKey. Leaving through
 * the next or delete buttons sets a flag, and finalization reads that flag to decide whether to
 * raise onAfterPostPhoto.
 */
using PelneRix;
using PelneRix.RemoteComponents.Photo;
using BeldaLor.Helpers;
using BeldaLor.Pages;
using BeldaLor.Pages.PopUp;
using BeldaLor.Provider;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Effects.Semantic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaLor.CustomUIComponents.Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Photo : ContentPageBase
    {
        /// <summary>
        /// Static, so it is shared by every Photo page; showOptionsDialog assigns it and the
        /// handlers close whichever popup was shown last.
        /// </summary>
        private static BeldaLor.Pages.PopUp.Popup _popupDialog;
        private PhotoViewModel _viewModel;
        /// <summary>
        /// Set only by the next and delete paths just before navigating back, so a plain back
        /// navigation leaves it false and raises no event.
        /// </summary>
        private bool _closeObject;
        public event AfterPostPhoto onAfterPostPhoto;
        public int currentKey { get; set; }
        public bool readOnly { get; set; }

        /// <summary>
        /// InitializeComponent runs before the incoming stream is stored, and BindingContext is
        /// assigned last, so the bindings receive a model that already holds the image.
        /// </summary>
        public Photo(string pServerContext, MemoryStream imageValue) : base(pServerContext)
        {
            _viewModel = new PhotoViewModel();
            _viewModel.Photo = new PhotoModel();

            InitializeComponent();

            if (imageValue != null)
            {
                _viewModel.Photo.streamImage = imageValue;
            }

            BindingContext = _viewModel.Photo;
        }

        /// <summary>
        /// Raises onAfterPostPhoto only when the page was closed through callNext or
        /// deleteButon_Tapped.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            if (_closeObject)
            {
                onAfterPostPhoto?.Invoke();
            }
        }

        /// <summary>
        /// Returns false after showing the exception if initModel throws, and true otherwise.
        /// </summary>
        protected override bool internalInitialize()
        {
            try
            {
                initModel();
            }
            catch (Exception ex)
            {
                ScreenUtils.showException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// readOnly is copied onto the model here rather than in the constructor, because callers
        /// set the property after construction.
        /// </summary>
        public void initModel()
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                _viewModel.Photo.readOnly = readOnly;

                // A new editable page with no image opens the chooser immediately, so the user
                // does not have to tap add first.
                if (!_viewModel.Photo.hasImage && !readOnly)
                {
                    callOptionsDialog(this);
                }
            }
            finally
            {
                // showOptionsDialog only queues its work on the main thread, so the indicator is
                // hidden before the popup actually appears.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        async void onAddFromCamera_Clicked(Object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            // Without a usable camera the user gets a toast and the popup is closed, so the sheet
            // does not stay open.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                ScreenUtils.showOkToast("No camera available", 5000);
                _popupDialog.closePopup();
                return;
            }

            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                AllowCropping = true,
                Directory = "Sample",
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                Name = "test.jpg",
                SaveMetaData = false
            });

            if (file != null)
            {
                // A null result, such as the user cancelling, leaves the current image unchanged.
                setFileStream(file);
            }

            // The popup is closed whether or not a photo was taken.
            _popupDialog.closePopup();
        }

        /// <summary>
        /// Same flow as the camera handler but with no availability check; a cancelled pick returns
        /// null and keeps the existing image.
        /// </summary>
        async void onAddFromImage_Clicked(Object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                SaveMetaData = false
            });

            if (file != null)
            {
                setFileStream(file);
            }

            _popupDialog.closePopup();
        }

        /// <summary>
        /// The stream comes from the rotation-corrected read of the media file, then the view model
        /// receives the image followed by the current key.
        /// </summary>
        void setFileStream(MediaFile pFile)
        {
            Stream stream = pFile?.GetStreamWithImageRotatedForExternalStorage();

            if (stream != null)
            {
                _viewModel.setImage(stream);
                _viewModel.setKey(currentKey);
            }
        }

        /// <summary>
        /// Read-only pages ignore the add tap.
        /// </summary>
        private void btnAdd_Tapped(object pSender, EventArgs pE)
        {
            if (!readOnly)
            {
                callOptionsDialog(pSender);
            }
        }

        /// <summary>
        /// The three lists line up by index: option 0 is paired with the first icon and the camera
        /// handler, and option 1 with the second icon and the gallery handler.
        /// </summary>
        void callOptionsDialog(object pSender)
        {
            List<string> options = new List<string>() { "TakeAPicture".getDisplayString(), "SelectImage".getDisplayString() };
            List<string> icons = new List<string>() { "\uF030", "\uF03E" };
            List<EventHandler> events = new List<EventHandler>() { onAddFromCamera_Clicked, onAddFromImage_Clicked };
            showOptionsDialog(pSender, "AttachPhoto".getDisplayString().ToUpper(), options, icons, events);
        }


        static void showOptionsDialog(object pSender, string pHeader, List<string> pOptions, List<string> pIcons, List<EventHandler> pEvents)
        {
            // The whole popup is built and shown on the main thread, so this method can be called
            // from any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _popupDialog = new BeldaLor.Pages.PopUp.Popup(pSender) { HeightRequest = -1, animationType = PopupAnimationType.patSlideFromBottom };

                _popupDialog.contentViewExtra = new DataTemplate(() =>
                {
                    // A bottom safe-area inset is used as bottom padding when it is positive,
                    // otherwise 20 is used; for example, an inset of 34 gives 34 and an inset of 0
                    // gives 20.
                    double lPaddingBottom = App.statusBarService.getSafeAreaPadding().Bottom;
                    CustomStackLayout lMainLayout = new CustomStackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                    StackLayout lFundo = new StackLayout { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.FillAndExpand, Opacity = .5, BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"] };
                    Grid lClienteMsgBox = new Grid { VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"], Padding = new Thickness(0, 0, 0, lPaddingBottom > 0 ? lPaddingBottom : 20) };
                    lClienteMsgBox.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    lMainLayout.Children.Add(lFundo);
                    lMainLayout.Children.Add(lClienteMsgBox);

                    // A null or empty header becomes "", and the title row then shrinks to 20 high
                    // instead of 50.
                    if (!(pHeader?.Length > 0))
                    {
                        pHeader = "";
                    }

                    Label lTitulo = new Label { HeightRequest = pHeader.Length > 0 ? 50 : 20, FontSize = 18, Text = pHeader, MaxLines = 3, LineBreakMode = LineBreakMode.TailTruncation, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("#A2A2A2") };
                    AutomationProperties.SetIsInAccessibleTree(lTitulo, true);
                    SemanticEffect.SetHeadingLevel(lTitulo, HeadingLevel.Level1);
                    lMainLayout.titulo = lTitulo;

                    // Row 0 holds the title, and option i goes in row i + 1; with a header and two
                    // options the rows are 50, 50 and 50 high.
                    lClienteMsgBox.RowDefinitions.Add(new RowDefinition { Height = lTitulo.HeightRequest });
                    lClienteMsgBox.Children.Add(lTitulo, 0, 0);

                    for (int i = 0; i < pOptions.Count; i++)
                    {
                        string lOption = pOptions[i];
                        // A shorter or null icon list leaves the extra options with an empty icon
                        // instead of failing.
                        string lIcon = pIcons?.Count > i ? pIcons[i] : "";
                        Grid lOptionGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50, Margin = new Thickness(10, 0), Padding = new Thickness(10, 0) };
                        lOptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
                        lOptionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        Label lIconLabel = new Label { WidthRequest = 60, HeightRequest = 60, FontFamily = (OnPlatform<string>)Application.Current.Resources["fa-solid"], FontSize = 32, Text = lIcon, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("#A2A2A2") };
                        Label lSelTexto = new Label { FontSize = 18, Text = lOption, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.FromHex("#A2A2A2") };

                        lOptionGrid.Children.Add(lIconLabel, 0, 0);
                        lOptionGrid.Children.Add(lSelTexto, 1, 0);
                        lClienteMsgBox.RowDefinitions.Add(new RowDefinition { Height = lOptionGrid.HeightRequest });
                        lClienteMsgBox.Children.Add(lOptionGrid, 0, i + 1);

                        // Options that have no matching handler are drawn but cannot be tapped.
                        if (pEvents?.Count > i)
                        {
                            TapGestureRecognizer lTap = new TapGestureRecognizer();
                            lTap.Tapped += pEvents[i];

                            // One recognizer is shared by the icon and the text, so tapping either
                            // one runs the same handler.
                            lSelTexto.GestureRecognizers.Add(lTap);
                            lIconLabel.GestureRecognizers.Add(lTap);
                        }
                    }

                    return lMainLayout;
                });

                // The popup is sized to the whole main page, and the half-transparent first child
                // fills the space above the options box.
                _popupDialog.WidthRequest = Application.Current.MainPage.Width;
                _popupDialog.HeightRequest = Application.Current.MainPage.Height;

                _popupDialog.showPopup();
            });
        }

        private void btnNext_Tapped(object pSender, EventArgs pE)
        {
            callNext();
        }

        /// <summary>
        /// Shows the success toast and sets _closeObject before popping, so that internalFinalize
        /// sees the flag when the page is finalized.
        /// </summary>
        async void callNext()
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                ScreenUtils.showOkToast("PhotoSendSuccess".getDisplayString(), 5000);
                _closeObject = true;
                await App.getNavigationPage()?.PopAsync();
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        (bool succeed, string message) post()
        {
            // Always reports success with an empty message after resetting currentKey to 0 and
            // passing that key to the view model.
            var result = (succeed: true, message: "");

            currentKey = 0;
            _viewModel.setKey(currentKey);

            return result;
        }


        /// <summary>
        /// Disposes the stream before clearing the reference, so getPhotoStream returns null after
        /// a deletion.
        /// </summary>
        void deleteImage()
        {
            _viewModel.Photo.streamImage?.Dispose();
            _viewModel.Photo.streamImage = null;
        }

        /// <summary>
        /// The image is removed and the page closes only when the user confirms; answering "No"
        /// changes nothing.
        /// </summary>
        private async void deleteButon_Tapped(object pSender, EventArgs pE)
        {
            if (await DisplayAlert("Warning".getDisplayString(), "PhotoDeleteConfirm".getDisplayString(), "Yes".getDisplayString(), "No".getDisplayString()))
            {
                deleteImage();
                // Marks the page so that finalization still raises onAfterPostPhoto after a
                // deletion.
                _closeObject = true;
                await App.getNavigationPage()?.PopAsync();
            }
        }

        /// <summary>
        /// Returns the stream object held by the model rather than a copy, so it is null after
        /// deletion or when no image was set.
        /// </summary>
        public MemoryStream getPhotoStream()
        {
            return _viewModel.Photo.streamImage;
        }
    }
}
