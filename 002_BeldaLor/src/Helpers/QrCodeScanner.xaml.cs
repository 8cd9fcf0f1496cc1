/*
 * Shows a popup page that reads QR codes from the camera, reports the decoded text through an
 * event and then closes itself. The constructor builds the scanner view and its overlay in code
 * and puts the scanner behind the XAML grid's other children. OnAppearing starts scanning and
 * hides the status bar, and OnDisappearing undoes both. A scan raises onQrCodeRead and a close tap
 * raises onQrCodeCanceled, and either path pops the popup.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace BeldaLor.Helpers
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class QrCodeScanner : Rg.Plugins.Popup.Pages.PopupPage
    {

        private ZXing.Net.Mobile.Forms.ZXingScannerView _zxing;
        private ZXing.Net.Mobile.Forms.ZXingDefaultOverlay _overlay;

        public event QrCodeRead onQrCodeRead;
        public event QrCodeReadCanceled onQrCodeCanceled;
        /// <summary>
        /// Stays empty until a scan succeeds, and is set just before onQrCodeRead fires so handlers
        /// can also read it here.
        /// </summary>
        public string qrCodeTextContent { get; private set; } = "";


        public QrCodeScanner( bool UseFrontCameraIfAvailable )
        {

            this.InitializeComponent();


            this._zxing = new ZXing.Net.Mobile.Forms.ZXingScannerView
            {
                AutomationId = "zxingScannerView",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Options = new MobileBarcodeScanningOptions
                {
                    UseFrontCameraIfAvailable = UseFrontCameraIfAvailable,
                    PossibleFormats = new List<ZXing.BarcodeFormat>
                    {
                        ZXing.BarcodeFormat.QR_CODE
                    }

                }

            };



            _zxing.OnScanResult += async ( result ) =>
            {
                // Analysis is switched off first so later frames are not decoded again while the
                // popup is closing.
                _zxing.IsAnalyzing = false;

                qrCodeTextContent = result.Text;
                onQrCodeRead?.Invoke( qrCodeTextContent );

                await PopupNavigation.Instance.PopAsync();

            };

            _overlay = new ZXing.Net.Mobile.Forms.ZXingDefaultOverlay
            {
                AutomationId = "zxingDefaultOverlay",
                TopText = "Hold your phone up to the barcode",
                BottomText = "Scanning will happen automatically",
                ShowFlashButton = _zxing.HasTorch,
            };
            _overlay.FlashButtonClicked += ( sender, e ) => {
                _zxing.IsTorchOn = !_zxing.IsTorchOn;
            };

            Grid.SetColumn( _zxing, 0 );
            Grid.SetRow( _zxing, 0 );
            // Spanning three rows and columns and inserting at index 0 makes the camera fill the
            // grid behind the XAML controls.
            Grid.SetRowSpan( _zxing, 3 );
            Grid.SetColumnSpan( _zxing, 3 );
            this.gridMainLayout.Children.Insert( 0, _zxing );
            this.gridMainLayout.LowerChild( _zxing );

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.statusBarService.hideStatusBar();
            _zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {

            _zxing.IsScanning = false;
            App.statusBarService.showStatusBar();

            base.OnDisappearing();
        }

        private void btnClosePopupTapped( object pSender, EventArgs pE )
        {

            this.onQrCodeCanceled?.Invoke();
            // The pop is not awaited, and the discard drops the returned task.
            _ = PopupNavigation.Instance.PopAsync();
        }
    }
}
