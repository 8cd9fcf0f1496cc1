/*
 * Lets the user attach an image to a timesheet justification and then submit that justification to
 * the server. Tapping the add button opens a popup that slides up from the bottom, with one row
 * for the camera and one for the gallery. Each handler passes the chosen file to salvaAnexo, which
 * stores it on the shared view model as Base64 text, a file name and a preview source, and then
 * closes the popup. The constructor and the delete button clear those three fields. The submit
 * handler packs the view model's selections and attachment into one RPC buffer, runs a single
 * transaction, reloads the view model's data and navigates back.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using BeldaLor.Helpers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinUtils.PageNavigation;

namespace BeldaLor.Pages.Timesheet
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeSheetEventsAnexo : ContentPageBase
    {
        /// <summary>
        /// View model shared with the calling page. This page writes the attachment fields, and the
        /// submit handler reads them along with selections made on earlier pages.
        /// </summary>
        RegularizeTimeSheetViewModel _viewModel;
        /// <summary>
        /// Static so that the static showOptionsDialog can assign it and the instance handlers can
        /// close it. It always refers to the popup shown most recently.
        /// </summary>
        static PopUp.Popup _popupDialog;
        public TimeSheetEventsAnexo(string pSeverContext, RegularizeTimeSheetViewModel viewModel) : base(pSeverContext)
        {
            _viewModel = viewModel;

            // Attachment fields are reset before binding, so a reused view model cannot show or
            // send an attachment from an earlier visit.
            _viewModel.AnexoAbono = "";
            _viewModel.NomeAnexoAbono = "";
            _viewModel.ImagemAnexoAbono = null;

            BindingContext = viewModel;
            InitializeComponent();

            Title = LocalizationExtension.getDisplayString("JustificativaManual");
        }

        protected override bool internalInitialize()
        {
            return true;
        }

        protected override void internalFinalize(List<Task> pEndTasks)
        {
        }

        private void btnAddAnexo_Clicked(object sender, EventArgs e)
        {
            // The three lists are parallel by index: index 0 of each builds the camera row and
            // index 1 the gallery row. Reordering one list means reordering the other two.
            List<string> options = new List<string>()
            {
                    LocalizationExtension.getDisplayString("TakeAPicture"),
                    LocalizationExtension.getDisplayString("SelectImage")
            };
            List<string> icons = new List<string>()
            {
                    "\uf030",
                    "\uf03e"
            };
            List<EventHandler> events = new List<EventHandler>()
                {
                    onAddAnexoFromCamera_Clicked,
                    onAddAnexoFromImage_Clicked
                };
            showOptionsDialog(sender, LocalizationExtension.getDisplayString("AttachFile"), options, icons, events);
        }

        /// <summary>
        /// Clears the same three fields the constructor resets and hides the preview and this
        /// button. salvaAnexo makes both visible again.
        /// </summary>
        private void btnExcluirAnexo_Clicked(object sender, EventArgs e)
        {
            _viewModel.AnexoAbono = "";
            _viewModel.NomeAnexoAbono = "";
            _viewModel.ImagemAnexoAbono = null;

            imgAnexo.IsVisible = false;
            btnExcluirAnexo.IsVisible = false;
        }

        private static void showOptionsDialog(object pSender, string pHeader, List<string> pOptions, List<string> pIcons, List<EventHandler> pEvents)
        {
            // The popup is built and shown on the main thread, so this method returns before the
            // popup appears.
            Device.BeginInvokeOnMainThread(() =>
            {
                _popupDialog = new PopUp.Popup(pSender)
                {

                    HeightRequest = -1,
                    animationType = PopUp.PopupAnimationType.patSlideFromBottom,
                    contentViewExtra = new DataTemplate(() =>
                    {
                        // Bottom safe-area inset. When it is 0, as on screens without a bottom
                        // inset, the options panel falls back to 20 units of bottom padding.
                        double paddingBottom = App.statusBarService.getSafeAreaPadding().Bottom;

                        CustomStackLayout _optionsStackLayout = new CustomStackLayout()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        // Half-transparent filler that fills the space above the options panel.
                        // The panel's EndAndExpand keeps it at the bottom.
                        StackLayout blur = new StackLayout()
                        {
                            VerticalOptions = LayoutOptions.Fill,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Opacity = 0.5,
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                        };

                        var optionsLayout = new Grid
                        {
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Padding = new Thickness(0, 0, 0, paddingBottom > 0 ? paddingBottom : 20),
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"]
                        };

                        optionsLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

                        _optionsStackLayout.Children.Add(blur);
                        _optionsStackLayout.Children.Add(optionsLayout);


                        //titulo
                        if (!(pHeader?.Length > 0))
                            pHeader = "";

                        // The title row is 50 high when a header is given and 20 when it is empty,
                        // so the options still keep a small gap at the top.
                        var tituloLabel = new Label
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = pHeader.Length > 0 ? 50 : 20,
                            FontSize = 18,
                            Text = pHeader,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            MaxLines = 3,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            TextColor = Color.FromHex("#A2A2A2")
                        };

                        _optionsStackLayout.titulo = tituloLabel;

                        // Row 0 holds the title at the label's requested height, so the options
                        // take rows 1 to n.
                        optionsLayout.RowDefinitions.Add(new RowDefinition() { Height = tituloLabel.HeightRequest });
                        optionsLayout.Children.Add(tituloLabel, 0, 0);

                        // pOptions alone sets the row count. Shorter icon or event lists do not
                        // fail; rows past their ends get an empty icon or no tap handler. For
                        // example, 2 options with 1 icon give a second row with text only.
                        for (int i = 0; i < pOptions.Count; i++)
                        {
                            string optionText = pOptions[i];
                            string icon = pIcons?.Count > i ? pIcons[i] : "";

                            var optionLayout = new Grid
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 50,
                                Margin = new Thickness(10, 0),
                                Padding = new Thickness(10,0)
                            };

                            optionLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = 60 });
                            optionLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

                            var iconLabel = new Label
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 60,
                                WidthRequest = 60,
                                FontFamily = (OnPlatform<string>)Application.Current.Resources["fa-solid"],
                                FontSize = 32,
                                Text = icon,
                                MaxLines = 1,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2")
                            };

                            var optionLabel = new Label
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                FontSize = 18,
                                Text = optionText,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Start,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2")
                            };

                            optionLayout.Children.Add(iconLabel, 0, 0);
                            optionLayout.Children.Add(optionLabel, 1, 0);

                            optionsLayout.RowDefinitions.Add(new RowDefinition() { Height = optionLayout.HeightRequest });
                            // The row is i + 1 because row 0 is the title. Each option row adds
                            // its own 50-high row definition.
                            optionsLayout.Children.Add(optionLayout, 0, i + 1);

                            if (pEvents?.Count > i)
                            {
                                // One recognizer is shared by the icon and the text, so tapping
                                // either fires the same handler. The row's padding and margin do
                                // not respond to taps.
                                var tapGestureRecognizer = new TapGestureRecognizer();
                                tapGestureRecognizer.Tapped += pEvents[i];

                                optionLabel.GestureRecognizers.Add(tapGestureRecognizer);
                                iconLabel.GestureRecognizers.Add(tapGestureRecognizer);
                            }
                        }

                        return _optionsStackLayout;
                    })
                };

                // The popup is sized to the whole main page so the filler covers the screen behind
                // the options.
                _popupDialog.WidthRequest = Application.Current.MainPage.Width;
                _popupDialog.HeightRequest = Application.Current.MainPage.Height;

                _popupDialog.showPopup();
            });
        }

        private async void onAddAnexoFromCamera_Clicked(object pSender, EventArgs pArgs)
        {
            // The media plugin is initialized before its camera flags are read.
            await CrossMedia.Current.Initialize();

            // With no usable camera the user gets a 5-second toast and the popup is closed, so the
            // gallery path is the only way left to attach.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                ScreenUtils.showOkToast("No camera available", 5000, null);

                _popupDialog.closePopup();

                return;
            }

            // The photo is compressed to quality 75 and scaled to 50, with metadata dropped and
            // cropping allowed, to keep the Base64 payload sent to the server smaller.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                AllowCropping = true,
                Directory = "Sample",
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                Name = "Anexo.jpg",
                SaveMetaData = false,

            });

            if (file != null)
            {
                // Camera photos always get the fixed name "Anexo.jpg", while gallery picks keep
                // the picked file's name.
                salvaAnexo(file.GetStreamWithImageRotatedForExternalStorage(), "Anexo.jpg", file.Path);
            }

            // Closed whether or not a photo was taken. A cancelled capture yields a null file and
            // leaves any earlier attachment unchanged.
            _popupDialog.closePopup();
        }

        private async void onAddAnexoFromImage_Clicked(object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                SaveMetaData = false,
            });

            if (file != null)
            {
                // Path.GetFileName strips the directory, so only the bare file name is sent to the
                // server as the attachment name.
                salvaAnexo(file.GetStreamWithImageRotatedForExternalStorage(), Path.GetFileName(file.Path), file.Path);
            }

            _popupDialog.closePopup();
        }

        /// <summary>
        /// Reads the whole stream into one buffer sized by its Length, so the stream must support
        /// Length and Position. The bytes become the Base64 attachment and also back the preview
        /// image.
        /// </summary>
        private void salvaAnexo(Stream file, string fileName, string path)
        {
            byte[] bytes = new byte[file.Length];
            file.Position = 0;
            file.Read(bytes, 0, (int)bytes.Length);
            // Base64 grows the data by a third. For example, 3000 bytes become 4000 characters,
            // and that whole string is written into the request buffer on submit.
            _viewModel.AnexoAbono = Convert.ToBase64String(bytes);
            _viewModel.NomeAnexoAbono = fileName;

            file.Position = 0;
            // The factory returns a new stream over the read bytes each time, so every load starts
            // from the beginning.
            _viewModel.ImagemAnexoAbono = ImageSource.FromStream(() => { return new MemoryStream(bytes); });

            // Shows the preview and the delete button that btnExcluirAnexo hides again.
            imgAnexo.IsVisible = true;
            btnExcluirAnexo.IsVisible = true;

        }

        /// <summary>
        /// Sends the justification as one server transaction. The attachment is optional, and empty
        /// fields are sent when none was chosen.
        /// </summary>
        async void btnJustificativa(object sender, EventArgs e)
        {
            // The indicator is hidden in the finally block, so it goes away on success, on the
            // early return after a failure, and when an exception is thrown.
            showOrHideFullPageActivityIndicator(true);

            try
            {
                // Fields are written in a fixed order that the request expects. The first argument
                // is true only for the first field. The selected point event, abono event and
                // justification must be non-null, or the write throws.
                var pRPCBuffer = new RPCBuffer();
                pRPCBuffer.writeIntField(true, _viewModel.EventoPontoSelecionado.CdiConRCDiaPontoEvento);
                pRPCBuffer.writeIntField(false, _viewModel.EventoAbonoSelecionado.CdiEventoPonto);
                pRPCBuffer.writeStringField(false, _viewModel.EventoPontoSelecionado.QtnEventoPonto_Jus);
                pRPCBuffer.writeIntField(false, _viewModel.JustificativaSelecionado.CdiJustificativaPonto);
                pRPCBuffer.writeStringField(false, _viewModel.JustificativaManual);
                pRPCBuffer.writeStringField(false, _viewModel.NomeAnexoAbono);
                pRPCBuffer.writeStringField(false, _viewModel.AnexoAbono);
                pRPCBuffer.writeIntField(false, 0);
                pRPCBuffer.writeStringField(false, _viewModel.AnoMesSelecionado);
                pRPCBuffer.writeIntField(false, _viewModel.ContratadoSelecionado.CdiContratado);

                // The same program identifier appears here and in the request pair below, so the
                // two must be changed together.
                uint[] programIds = {
                    1896153449u
                };

                var requests = new RequestPair[]
                {
                    new RequestPair(1896153449u, pRPCBuffer)
                };

                var (result, recvBuffers, exceptionMessage) = await App.client.simpleTransactionExecute(_viewModel.Handle, requests, programIds, -1);

                // On failure the server's message is shown and the page stays open with its inputs
                // intact, so the user can submit again.
                if (result != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(exceptionMessage);

                    return;
                }

                // The reload is awaited, so the two filter rebuilds run only after the marks have
                // been refreshed.
                await _viewModel.CarregaMarcacoes();

                _viewModel.CarregaFilterEventos();
                _viewModel.CarregaFilterDias();

                // Goes back with BackToPage(2, ...) and then one more PopAsync. The toast is shown
                // only after both navigations finish.
                await PageNavigationUtils.BackToPage(2, Navigation);
                await Navigation.PopAsync();

                // The app rating dialog is opened from the toast's callback, so it follows the
                // 2-second success toast.
                ScreenUtils.showOkToast(getDisplayString("AbonoOk"), 2000, async () =>
                {
                    await App.showAppRatingDialog();
                });
            }
            finally
            {
                showOrHideFullPageActivityIndicator(false);
            }
        }
    }
}
