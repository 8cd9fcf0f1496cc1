/*
 * Lets the user attach an image, pick a payroll sheet and a cost centre through lookups, and then
 * send either an abono or a justification for the selected timesheet event as a single RPC
 * transaction. Everything the page collects is written into the shared _viewModel. The two submit
 * handlers later read those fields into an RPCBuffer. Tapping the add-attachment button opens a
 * bottom-sheet popup built by showOptionsDialog, whose rows call the camera or gallery handler.
 * Those handlers pass the image to salvaAnexo, which stores it as base64 on the view model, and
 * then close the popup through the static _popupDialog. After a successful transaction the view
 * model reloads its data and the page navigates back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using BeldaLor.CustomUIComponents.Lookup;
using BeldaLor.Helpers;
using BeldaLor.Pages.PopUp;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace BeldaLor.Pages.Timesheet
{
    public partial class RegularizeTimeSheetEventsAbonoAnexo : ContentPageBase
    {
        /// <summary>
        /// Shared with the calling page: this page writes the attachment and lookup ids into it,
        /// and the submit handlers read them back to build the request.
        /// </summary>
        private RegularizeTimeSheetViewModel _viewModel;
        /// <summary>
        /// Static, so it holds whichever options sheet was shown last; the camera and gallery
        /// handlers close the sheet through it, so showOptionsDialog must have assigned it before
        /// they run.
        /// </summary>
        static Popup _popupDialog;
        private PelneRix.BufferRecord.BindableBuffer _listValues;
        private string _lookupDescriptionfolha = "";
        private string _lookupDescriptionCentro = "";
        /// <summary>
        /// Backing field for ImgAA; the property setter raises no change notification, so callers
        /// call OnPropertyChanged themselves.
        /// </summary>
        private ImageSource _ImgAA;

        public RegularizeTimeSheetEventsAbonoAnexo(string pSeverContext, RegularizeTimeSheetViewModel viewModel, bool pHasImage) : base(pSeverContext)
        {
            _viewModel = viewModel;
            // Without an image, the three attachment fields are cleared so an attachment left on
            // the shared view model is neither shown nor sent; with one, they are kept.
            if (!pHasImage)
            {
                _viewModel.AnexoAbono = "";
                _viewModel.NomeAnexoAbono = "";
                _viewModel.ImagemAnexoAbono = null;
            }
            // Copied from the view model and then notified explicitly, because the ImgAA setter
            // does not notify.
            ImgAA = _viewModel.ImagemAnexoAbono;

            OnPropertyChanged(nameof(ImgAA));

            BindingContext = viewModel;
            InitializeComponent();
            
            Title = "TrocaEvento".getDisplayString();
            if (_viewModel.TipoJustificativa)
            {
                Title = "JustificatDay".getDisplayString();
            }
            // Runs after InitializeComponent because imgAnexo and btnExcluirAnexo only exist once
            // the XAML has been loaded.
            if (pHasImage)
            {
                imgAnexo.IsVisible = true;
                btnExcluirAnexo.IsVisible = true;
            }
        }

        /// <summary>
        /// Replaces the view-model binding context set in the constructor with the page itself, so
        /// bindings then resolve against this page's properties such as labelFolhaVisible,
        /// TipoJustificativa and ImgAA.
        /// </summary>
        protected override bool internalInitialize()
        {
            BindingContext = this;

            return true;
        }

        public string lookupDescriptionfolha
        {
            get
            {
                return _lookupDescriptionfolha;
            }
            set
            {
                _lookupDescriptionfolha = value;
            }
        }

        /// <summary>
        /// True while no sheet is chosen (IdFolha is 0); apLookupValueChangedFolha and
        /// internalFinalize raise its change notification after altering the id.
        /// </summary>
        public bool labelFolhaVisible
        {
            get { return _viewModel.IdFolha == 0; }
        }

        public bool labelCentroVisible
        {
            get { return _viewModel.IdCentroCusto == 0; }
        }

        /// <summary>
        /// Read-only pass-through of a view-model flag for binding; it raises no notification, so
        /// it reflects the value at the moment it is read.
        /// </summary>
        public bool isConsiderarTomador
        {
            get { return _viewModel.ConsiderarTomador; }
        }

        public bool TipoJustificativa
        {
            get { return _viewModel.TipoJustificativa; }
        }
        
        public ImageSource ImgAA
        {
            get { return _ImgAA; }
            set { _ImgAA = value; }
        }

        public string lookupDescriptionCentro
        {
            get
            {
                return _lookupDescriptionCentro;
            }
            set
            {
                _lookupDescriptionCentro = value;
            }
        }

        public PelneRix.BufferRecord.BindableBuffer listValues
        {
            get
            {
                return _listValues;
            }
            set
            {
                _listValues = value;
            }
        }

        /// <summary>
        /// Resets both lookup ids to 0 on the shared view model so they are not carried into a
        /// later visit, then notifies so both labels show again.
        /// </summary>
        protected override void internalFinalize(List<System.Threading.Tasks.Task> pEndTasks)
        {
            _viewModel.IdFolha = 0;
            _viewModel.IdCentroCusto = 0;
            OnPropertyChanged(nameof(labelCentroVisible));
            OnPropertyChanged(nameof(labelFolhaVisible));
        }

        void btnAddAnexo_Clicked(object sender, EventArgs e)
        {
            // The three lists are positional: entry i of options, icons and handlers form one row,
            // so their order must stay aligned.
            List<string> opcoes = new List<string> { "TakeAPicture".getDisplayString(), "SelectImage".getDisplayString() };
            // Glyph strings drawn with the fa-solid font resource in showOptionsDialog.
            List<string> icones = new List<string> { "\uf030", "\uf03e" };
            List<EventHandler> actionsClick = new List<EventHandler>() { onAddAnexoFromCamera_Clicked, onAddAnexoFromImage_Clicked };
            showOptionsDialog(sender, "AttachFile".getDisplayString(), opcoes, icones, actionsClick);
        }

        /// <summary>
        /// Clears the same three fields the constructor clears, so a later submit sends an empty
        /// name and empty content.
        /// </summary>
        void btnExcluirAnexo_Clicked(object sender, EventArgs e)
        {
            _viewModel.AnexoAbono = "";
            _viewModel.NomeAnexoAbono = "";
            _viewModel.ImagemAnexoAbono = null;
            imgAnexo.IsVisible = false;
            btnExcluirAnexo.IsVisible = false;
        }

        /// <summary>
        /// Builds the sheet on the main thread. Row 0 holds the header and option i goes in row i +
        /// 1. A missing icon gives an empty icon label, and a missing handler leaves that row
        /// without a tap gesture.
        /// </summary>
        static void showOptionsDialog(object pSender, string pHeader, List<string> pOptions, List<string> pIcons, List<EventHandler> pEvents)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _popupDialog = new Popup(pSender)
                {
                    HeightRequest = -1,
                    animationType = PopupAnimationType.patSlideFromBottom,
#pragma warning disable CS0618 // Type or member is obsolete
                    contentViewExtra = new DataTemplate(() =>
                    {
                        // Bottom padding uses the safe-area inset when it is positive and 20
                        // otherwise; for example, an inset of 34 gives 34, and 0 gives 20.
                        double botSafeArea = App.statusBarService.getSafeAreaPadding().Bottom;
                        CustomStackLayout content = new CustomStackLayout()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };
                        // Semi-transparent filler that takes the space above the options block, so
                        // the block sits at the bottom of the full-page popup.
                        StackLayout bottomContentResizer = new StackLayout()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Opacity = 0.5,
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                        };
                        Grid bottomContent = new Grid()
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = (Color)Application.Current.Resources["MessageDialogDefaultBackgroundColor"],
                            Padding = new Thickness(0, 0, 0, botSafeArea > 0 ? botSafeArea : 20),
                        };
                        bottomContent.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        content.Children.Add(bottomContentResizer);
                        content.Children.Add(bottomContent);

                        // A null or empty header becomes "", and the header row is then 20 high
                        // instead of 50, leaving only a small gap above the options.
                        if (!(pHeader?.Length > 0)) pHeader = "";
                        Label lblTilulo = new Label()
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            HeightRequest = pHeader.Length > 0 ? 50 : 20,
                            FontSize = 18,
                            Text = pHeader,
                            MaxLines = 3,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            TextColor = Color.FromHex("#A2A2A2"),
                        };
                        content.titulo = lblTilulo;
                        // Each row's height is taken from its element's HeightRequest; with two
                        // options the grid has three rows: the header, then two rows of 50.
                        bottomContent.RowDefinitions.Add(new RowDefinition { Height = lblTilulo.HeightRequest });
                        bottomContent.Children.Add(lblTilulo, 0, 0);

                        for (int i = 0; i < pOptions.Count; i++)
                        {
                            string opcao = pOptions[i];
                            string icone = pIcons?.Count > i ? pIcons[i] : "";

                            Grid gridOption = new Grid()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 50,
                                Margin = new Thickness(10, 0),
                                Padding = new Thickness(10, 0),
                            };
                            // Fixed 60-unit icon column; the label takes the remaining width.
                            gridOption.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
                            gridOption.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });


                            Label icon = new Label()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                HeightRequest = 60,
                                WidthRequest = 60,
                                FontFamily = (OnPlatform<string>)Application.Current.Resources["fa-solid"],
                                FontSize = 32,
                                Text = icone,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2"),
                            };

                            Label label = new Label()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Start,
                                FontSize = 18,
                                Text = opcao,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                TextColor = Color.FromHex("#A2A2A2"),
                            };

                            gridOption.Children.Add(icon, 0, 0);
                            gridOption.Children.Add(label, 1, 0);
                            bottomContent.RowDefinitions.Add(new RowDefinition { Height = gridOption.HeightRequest });
                            bottomContent.Children.Add(gridOption, 0, i + 1);

                            // One recognizer is attached to both the icon and the label, so
                            // tapping either fires the handler; the grid's margin and padding are
                            // not tappable.
                            if (pEvents?.Count > i)
                            {
                                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                                tapGesture.Tapped += pEvents[i];
                                label.GestureRecognizers.Add(tapGesture);
                                icon.GestureRecognizers.Add(tapGesture);
                            }
                        }

                        return content;
                    })
#pragma warning restore CS0618 // Type or member is obsolete
                };

                // The popup covers the whole main page; the filler row fills whatever space the
                // options block leaves.
                _popupDialog.WidthRequest = Application.Current.MainPage.Width;
                _popupDialog.HeightRequest = Application.Current.MainPage.Height;

                _popupDialog.showPopup();
            });
        }

        private async void onAddAnexoFromCamera_Clicked(object pSender, EventArgs pArgs)
        {
            // The plugin is initialised before availability is checked. Without a camera, a toast
            // is shown and the sheet closes with the attachment unchanged.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                ScreenUtils.showOkToast("No camera available");
                _popupDialog.closePopup();
                return;
            }

            // Every photo taken here is stored under the fixed name Anexo.jpg, which is also the
            // name passed to salvaAnexo.
            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                AllowCropping = true,
                Directory = "Sample",
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                Name = "Anexo.jpg",
                SaveMetaData = false
            });

            // A cancelled capture yields null, so only the popup is closed and the current
            // attachment stays as it was.
            if (file != null)
            {
                salvaAnexo(file.GetStreamWithImageRotatedForExternalStorage(), "Anexo.jpg", file.Path);
            }

            _popupDialog.closePopup();
        }

        private async void onAddAnexoFromImage_Clicked(object pSender, EventArgs pArgs)
        {
            await CrossMedia.Current.Initialize();

            // Unlike the camera path, no availability check is made, and the attachment name is
            // taken from the picked file's path.
            MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                CompressionQuality = 75,
                CustomPhotoSize = 50,
                SaveMetaData = false
            });

            if (file != null)
            {
                salvaAnexo(file.GetStreamWithImageRotatedForExternalStorage(), Path.GetFileName(file.Path), file.Path);
            }

            _popupDialog.closePopup();
        }

        /// <summary>
        /// Reads the stream into an array sized to its length. The base64 of those bytes becomes
        /// the attachment content; for example, 3000 bytes give a 4000-character string. The same
        /// bytes back the preview image.
        /// </summary>
        private void salvaAnexo(Stream file, string fileName, string path)
        {
            byte[] streamBytes = new byte[file.Length];
            file.Position = 0;
            file.Read(streamBytes, 0, streamBytes.Length);

            _viewModel.AnexoAbono = Convert.ToBase64String(streamBytes);
            _viewModel.NomeAnexoAbono = fileName;

            // Rewind after the read so the preview reads the image from the start. The factory
            // below returns a new stream over the read bytes every time, so each load starts from
            // the beginning.
            file.Position = 0;
            _viewModel.ImagemAnexoAbono = ImageSource.FromStream(() => new MemoryStream(streamBytes));
            // Mirrors the preview into ImgAA and notifies, because its setter does not.
            ImgAA = _viewModel.ImagemAnexoAbono;

            OnPropertyChanged(nameof(ImgAA));

            imgAnexo.IsVisible = true;
            btnExcluirAnexo.IsVisible = true;
        }

        void apLookupValueChangedFolha(System.Object pSender, BeldaLor.CustomUIComponents.Lookup.ApLookupValueChangedEventArgs pE)
        {
            // Stores the chosen id and notifies so the placeholder label hides; submit reads this
            // id.
            _viewModel.IdFolha = pE.lookupValue.id;
            OnPropertyChanged(nameof(labelFolhaVisible));
        }

        void apLookupValueChangedCentro(System.Object pSender, BeldaLor.CustomUIComponents.Lookup.ApLookupValueChangedEventArgs pE)
        {
            _viewModel.IdCentroCusto = pE.lookupValue.id;
            OnPropertyChanged(nameof(labelCentroVisible));
        }

        /// <summary>
        /// The indicator is hidden in the finally block, so it also clears after a failed
        /// transaction's early return or an exception.
        /// </summary>
        private async void btnEfetuarAbono(object sender, EventArgs e)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                RPCBuffer rpcBuffer = new RPCBuffer();
                // The field order is the request layout for this handle and must not change. Only
                // the first field is written with true; the others use false.
                rpcBuffer.writeIntField(true, _viewModel.EventoPontoSelecionado.CdiConRCDiaPontoEvento);
                rpcBuffer.writeIntField(false, _viewModel.EventoAbonoSelecionado.CdiEventoPonto);
                rpcBuffer.writeStringField(false, _viewModel.EventoPontoSelecionado.QtnEventoPonto_Jus);
                rpcBuffer.writeIntField(false, _viewModel.JustificativaSelecionado.CdiJustificativaPonto);
                rpcBuffer.writeStringField(false, _viewModel.JustificativaManual);
                rpcBuffer.writeStringField(false, _viewModel.NomeAnexoAbono);
                rpcBuffer.writeStringField(false, _viewModel.AnexoAbono);
                // A constant 0 is written in this position of the request.
                rpcBuffer.writeIntField(false, 0);
                rpcBuffer.writeStringField(false, _viewModel.AnoMesSelecionado);
                rpcBuffer.writeIntField(false, _viewModel.ContratadoSelecionado.CdiContratado);
                // Lookup ids are 0 when nothing was chosen in the lookup, and 0 is then sent as
                // is.
                rpcBuffer.writeIntField(false, _viewModel.IdFolha);
                rpcBuffer.writeIntField(false, _viewModel.IdCentroCusto);

                // The same handle value goes in both the execute list and the request pair, so the
                // two must be kept equal.
                uint[] handlesExecutar = new uint[] { 1896153449u };

                RequestPair[] parRequest = new RequestPair[]
                {
                    new RequestPair(1896153449u, rpcBuffer),
                };

                var transactionResult = await App.client.simpleTransactionExecute(_viewModel.Handle, parRequest, handlesExecutar);

                // On any result other than reOK, the third tuple item is shown and the handler
                // returns without reloading data or navigating.
                if (transactionResult.Item1 != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(transactionResult.Item3);
                    return;
                }

                // Marks are reloaded and awaited before the event and day filters are rebuilt from
                // them.
                await _viewModel.CarregaMarcacoes();
                _viewModel.CarregaFilterEventos();
                _viewModel.CarregaFilterDias();

                // Navigation goes back through PageNavigationUtils and then pops once more; the
                // toast only appears after both awaits finish.
                await XamarinUtils.PageNavigation.PageNavigationUtils.BackToPage(2, Navigation);
                await Navigation.PopAsync();
                // The rating dialog is passed as the toast's callback instead of being awaited
                // here.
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

        /// <summary>
        /// Sends only the event id, the attachment content and the manual text under its own
        /// handle; the attachment name and lookup ids are not included.
        /// </summary>
        private async void btnJustificar(object sender, EventArgs e)
        {
            showOrHideFullPageActivityIndicator(true);
            try
            {
                RPCBuffer rpcBuffer = new RPCBuffer();
                rpcBuffer.writeIntField(true, _viewModel.EventoPontoSelecionado.CdiConRCDiaPontoEvento);
                rpcBuffer.writeStringField(false, _viewModel.AnexoAbono);
                rpcBuffer.writeStringField(false, _viewModel.JustificativaManual);

                uint[] handlesExecutar = new uint[] { 1896153372u };

                RequestPair[] parRequest = new RequestPair[]
                {
                    new RequestPair(1896153372u, rpcBuffer),
                };

                var transactionResult = await App.client.simpleTransactionExecute(_viewModel.Handle, parRequest, handlesExecutar);

                if (transactionResult.Item1 != ExecutionResult.reOK)
                {
                    ScreenUtils.showException(transactionResult.Item3);
                    return;
                }

                await _viewModel.CarregaMarcacoes();
                _viewModel.CarregaFilterEventos();
                _viewModel.CarregaFilterDias();

                await XamarinUtils.PageNavigation.PageNavigationUtils.BackToPage(2, Navigation);
                await Navigation.PopAsync();
                ScreenUtils.showOkToast(getDisplayString("JustificativaOk"), 2000, async () =>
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
