/*
 * Lets the user attach a photo of a medical certificate, view the stored one, replace or delete
 * it, and then submit the certificate request through the IMedicalCertificateService given to the
 * constructor. On initialization the stored photo is fetched from the service and copied into the
 * view model's photo model, which is the page's binding context. If no image is found and the page
 * is editable, a popup that slides up from the bottom offers camera or gallery. A picked image
 * goes into the view model and marks the photo as changed. Next uploads the photo only when it
 * changed, then sends the request; on success the page pops itself and finalization raises
 * onAfterPostPhoto.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinUtils;

using BeldaLor.Pages.PopUp;
using BeldaLor.Helpers;

using PelneRix;
using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.MedicalCertificate;

using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Threading.Tasks;

namespace BeldaLor.Pages.MedicalCertificate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalCertificatePhoto : ContentPageBase
    {
        /// <summary>
        /// Stamped onto a newly picked image by setFileStream. postCertificate overwrites it with
        /// the first field of the service's current record before anything is posted.
        /// </summary>
        public int currentKey { get; set; }

        /// <summary>
        /// Static, so every instance shares the most recently opened popup. The camera and gallery
        /// handlers close whichever popup this holds.
        /// </summary>
        private static Popup _popupDialog;

        private MedicalCertificatePhotoViewModel _viewModel;
        /// <summary>
        /// Set only after the request has been sent successfully, so onAfterPostPhoto fires only
        /// for a completed submission.
        /// </summary>
        private bool _closeObject = false;

        private IMedicalCertificateService _medicalCertificate;
        /// <summary>
        /// True only after setFileStream received a non-null stream. postCertificate uploads the
        /// image only when this is set; deletion saves directly and does not touch it.
        /// </summary>
        private bool _photoChanged = false;

        /// <summary>
        /// Copied into the model by initModel, so it must be set before initialization to take
        /// effect. It also stops both the automatic and the tapped opening of the options popup.
        /// </summary>
        public bool readOnly { get; set; }

        public event AfterPostPhoto onAfterPostPhoto;

        /// <summary>
        /// The binding context is the photo model rather than the view model, so XAML bindings
        /// resolve against the model's properties.
        /// </summary>
        public MedicalCertificatePhoto(String pServerContext, IMedicalCertificateService pMedicalCertificate) : base(pServerContext)
        {
            _viewModel = new MedicalCertificatePhotoViewModel();
            _viewModel.medicalCertificatePhoto = new MedicalCertificatePhotoModel();

            InitializeComponent();

            _medicalCertificate = pMedicalCertificate;
            
            BindingContext = _viewModel.medicalCertificatePhoto;
        }
        /// <summary>
        /// Nothing is added to pEndTasks; the only work is raising the callback once a send has
        /// succeeded.
        /// </summary>
        protected override void internalFinalize(List<Task> pEndTasks)
        {
            if (_closeObject)
                onAfterPostPhoto?.Invoke();
        }
        /// <summary>
        /// initModel is async void, so this returns true once the load has started, while the load
        /// itself continues after this method returns.
        /// </summary>
        protected override bool internalInitialize()
        {
            try
            {
                initModel();
            }
            catch (Exception exception)
            {
                ScreenUtils.showException(exception);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Flow: show the busy indicator, ask the service to load the stored photo, then copy its
        /// key and stream into the bound model.
        /// </summary>
        public async void initModel()
        {
            showOrHideFullPageActivityIndicator(true);

            try
            {
                _viewModel.medicalCertificatePhoto.readOnly = readOnly;
                var (success, failureMessage) = await _medicalCertificate.getStoredPhoto();

                // A failed load is only shown to the user; the code still reads whatever photo the
                // service currently holds.
                if (!success)
                    ScreenUtils.showException(failureMessage);

                var medicalCertificatePhoto = _medicalCertificate.getMedicalCertificatePhoto();

                _viewModel.medicalCertificatePhoto.keyMedicalCertificate = medicalCertificatePhoto.keyMedicalCertificate;
                _viewModel.medicalCertificatePhoto.streamImage = medicalCertificatePhoto.streamImage;                

                // With no image on an editable page, the options popup opens at once, with the
                // page itself as sender.
                if (!_viewModel.medicalCertificatePhoto.hasImage && !readOnly)
                    callOptionsDialog(this);
            }
            finally
            {
                // Runs even if the service throws, so the indicator is never left on.
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Initialize must complete before the availability flags are read. A cancelled capture
        /// yields null, which leaves the current image untouched, and the popup is closed in either
        /// case.
        /// </summary>
        private async void onAddCertificateFromCamera_Clicked(object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                ScreenUtils.showOkToast("No camera available");
                _popupDialog.closePopup();
                return;
            }

            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
            {
                AllowCropping = true,
                Directory = "Sample",
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                Name = "test.jpg",
                SaveMetaData = false,
            });

            if (file != null)
                setFileStream(file);

            _popupDialog.closePopup();
        }

        /// <summary>
        /// Same pattern as the camera handler, but with no availability check before the picker
        /// opens.
        /// </summary>
        private async void onAddCertificateFromImage_Clicked(object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            MediaFile file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
            {
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                SaveMetaData = false,
            });

            if (file != null)
                setFileStream(file);

            _popupDialog.closePopup();
        }

        /// <summary>
        /// Uses the stream rotated according to the photo's orientation metadata. The key and the
        /// changed flag are updated only when a stream was actually obtained.
        /// </summary>
        private void setFileStream(MediaFile file)
        {
            var stream = file?.GetStreamWithImageRotatedForExternalStorage();

            if (stream != null)
            {
                _viewModel.setCertificateImage(stream);
                _viewModel.setCertificateKey(currentKey);
                _photoChanged = true;
            }
        }

        private void btnAddCertificate_Tapped(object pSender, EventArgs pE)
        {
            if (!readOnly)
                callOptionsDialog(pSender);
        }

        /// <summary>
        /// The three lists are matched by index, so entry 0 of each belongs to the camera option
        /// and entry 1 to the gallery option; reordering one list without the others pairs a label
        /// with the wrong handler.
        /// </summary>
        private void callOptionsDialog(object pSender)
        {
            var options = new List<string>();
            options.Add("TakeAPicture".getDisplayString());
            options.Add("SelectImage".getDisplayString());

            var icons = new List<string>();
            icons.Add("\uf030");
            icons.Add("\uf03e");

            var events = new List<EventHandler>();
            events.Add(new EventHandler(onAddCertificateFromCamera_Clicked));
            events.Add(new EventHandler(onAddCertificateFromImage_Clicked));

            showOptionsDialog(pSender, "AttachCertificate".getDisplayString().ToUpper(), options, icons, events);
        }

        /// <summary>
        /// Builds the popup on the main thread and stores it in the static field for the handlers
        /// to close. The DataTemplate creates the content lazily, so the layout is built when the
        /// popup is shown.
        /// </summary>
        private static void showOptionsDialog(object pSender, string pHeader, List<string> pOptions, List<string> pIcons, List<EventHandler> pEvents)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _popupDialog = new Popup(pSender)
                {
                    HeightRequest = -1,
                    animationType = PopupAnimationType.patSlideFromBottom,
                    contentViewExtra = new DataTemplate(() =>
                    {
                        // The bottom safe-area inset becomes the sheet's bottom padding. A zero or
                        // negative inset falls back to 20.
                        var safeHeight = App.statusBarService.getSafeAreaPadding().Bottom;

                        var mainLayout = new Helpers.CustomStackLayout()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };

                        // Semi-transparent backdrop that fills the space above the sheet.
                        var overStackLayout = new StackLayout()
                        {
                            VerticalOptions = LayoutOptions.Fill,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Opacity = 0.5,
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                        };

                        // The sheet sits at the bottom and has a single star column: row 0 holds
                        // the title and rows 1 to n hold the options.
                        var grid = new Grid()
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                            Padding = new Thickness(0, 0, 0, (safeHeight > 0)? safeHeight : 20),
                        };
                        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

                        mainLayout.Children.Add(overStackLayout);
                        mainLayout.Children.Add(grid);

                        // A null or empty header becomes "", so the Length checks below cannot
                        // fail.
                        if (!(pHeader?.Length > 0))
                            pHeader = "";

                        var titulo = new Label()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            FontSize = 18,
                            Text = pHeader,
                            MaxLines = 3,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            TextColor = Color.FromHex("#A2A2A2"),
                        };

                        Xamarin.Forms.AutomationProperties.SetIsInAccessibleTree(titulo, true);

                        Xamarin.CommunityToolkit.Effects.SemanticEffect.SetHeadingLevel(titulo, Xamarin.CommunityToolkit.Effects.Semantic.HeadingLevel.Level1);
                                               
                        mainLayout.titulo = titulo;

                        // A non-empty header gets a 50-high title row; an empty one shrinks the
                        // row to 20.
                        titulo.HeightRequest = (pHeader.Length > 0) ? 50 : 20;

                        grid.RowDefinitions.Add(new RowDefinition() { Height = titulo.HeightRequest });
                        grid.Children.Add(titulo, 0, 0);

                        // Option i goes in row i+1. With two options the grid ends up with three
                        // rows: the title plus two rows of 50. A missing icon becomes an empty
                        // label.
                        for (int index = 0; index < pOptions.Count; index++)
                        {
                            var option = pOptions[index];
                            var icon = (pIcons?.Count > index) ? pIcons[index] : "";

                            var grid2 = new Grid()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 50,
                                Margin = new Thickness(10, 0),
                                Padding = new Thickness(10, 0),
                            };
                            // Fixed 60-wide icon column; the option text takes the rest of the
                            // width.
                            grid2.ColumnDefinitions.Add(new ColumnDefinition() { Width = 60 });
                            grid2.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                            // Uses the "fa-solid" font resource, so the icon string draws as a
                            // glyph.
                            var icon2 = new Label()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                HeightRequest = 60,
                                WidthRequest = 60,
                                FontFamily = (OnPlatform<string>)Application.Current.Resources["fa-solid"],
                                FontSize = 32,
                                Text = icon,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2"),
                            };

                            var label = new Label()
                            {

                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Start,
                                FontSize = 18,
                                Text = option,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2"),
                            };


                            grid2.Children.Add(icon2, 0, 0);
                            grid2.Children.Add(label, 1, 0);

                            grid.RowDefinitions.Add(new RowDefinition() { Height = grid2.HeightRequest });
                            grid.Children.Add(grid2, 0, index + 1);

                            // A handler is attached only if one exists at this index. The icon and
                            // the label share one recognizer, so tapping either one fires the same
                            // handler.
                            if (pEvents?.Count > index)
                            {
                                var tapGestureRecognizer = new TapGestureRecognizer();
                                tapGestureRecognizer.Tapped += pEvents[index];
                                label.GestureRecognizers.Add(tapGestureRecognizer);
                                icon2.GestureRecognizers.Add(tapGestureRecognizer);
                            }
                        }

                        return mainLayout;
                    })
                };
                // Sized to the main page at the moment of creation.
                _popupDialog.WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width;
                _popupDialog.HeightRequest = Application.Current.MainPage.Height;
                _popupDialog.showPopup();
            });
        }

        private void btnNext_Tapped(object pSender, EventArgs pE)
        {
            callNext();
        }

        /// <summary>
        /// On success _closeObject is set before the pop, so internalFinalize will invoke
        /// onAfterPostPhoto whenever the base class runs it. On failure the page stays open with
        /// its state unchanged.
        /// </summary>
        async private void callNext()
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                var (success, errorMessage) = await postCertificate();

                if (success)
                {
                    ScreenUtils.showOkToast("CertificateSendSuccess".getDisplayString());

                    _closeObject = true;

                    await App.getNavigationPage()?.PopAsync();
                }
                else
                {
                    ScreenUtils.showException(errorMessage);
                }
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// The key is taken from the first field of the current record and stamped on the model. A
        /// changed image is saved first, and the request is sent only if that save succeeds. An
        /// unchanged photo, including one that was already stored when the page opened, goes
        /// straight to sendRequest.
        /// </summary>
        private async Task<(bool Success, string ErrorMessage)> postCertificate()
        {
            var reponse = _medicalCertificate.getCurrentRecord();
            currentKey = reponse[0].asInteger;
            _viewModel.setCertificateKey(currentKey);

            bool success;
            string failureMessage;

            if (_viewModel.medicalCertificatePhoto.hasImage && _photoChanged)
            {
                (success, failureMessage) = await updatePhoto();
                if (success)
                    (success, failureMessage) = await _medicalCertificate.sendRequest();
            }
            else
            (success, failureMessage) = await _medicalCertificate.sendRequest();

            return (success, failureMessage);
        }

        /// <summary>
        /// Saves the whole bound model, whatever its stream holds; a null stream is how deleteImage
        /// persists removal. A failure is shown here as well as returned.
        /// </summary>
        private async Task<(bool Success, string ErrorMessage)> updatePhoto()
        {
            var (success, failureMessage) = await _medicalCertificate.saveStoredPhoto(_viewModel.medicalCertificatePhoto);

            // On a failed save the page keeps the picked image, so the next Next sends it again.
            if (!success)
            {
                ScreenUtils.showException(failureMessage);
                return (success, failureMessage);
            }

            return (true, "");
        }

        /// <summary>
        /// The stream is disposed and cleared before saving, so even if the save fails the page no
        /// longer holds the image locally.
        /// </summary>
        private async Task<(bool Success, string ErrorMessage)> deleteImage()
        {
            _viewModel.medicalCertificatePhoto.streamImage?.Dispose();
            _viewModel.medicalCertificatePhoto.streamImage = null;            

            showOrHideFullPageActivityIndicator(true);

            try
            {
                var (success, failureMessage) = await updatePhoto();

                if (!success)
                    ScreenUtils.showException(failureMessage);

                return (success, failureMessage);
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }

        /// <summary>
        /// Only a "Yes" answer proceeds. "No" leaves both the image and the stored photo unchanged.
        /// </summary>
        async private void deleteButon_Tapped(object pSender, EventArgs pE)
        {
            if (await DisplayAlert("Warning".getDisplayString(), "CertificatePhotoDeleteConfirm".getDisplayString(), "Yes".getDisplayString(), "No".getDisplayString()))
            {
                var (success, failureMessage) = await deleteImage();

                if (!success)
                    ScreenUtils.showException(failureMessage);
            }
        }
    }
}
