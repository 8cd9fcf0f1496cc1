// Stand-in for ZXing.Net.Mobile's scanner view and overlay. There is no camera here: while
// IsScanning, the view looks twice a second for the picture the host named in
// Xamarin.Essentials.DeviceStandIn.NextFile, takes it, and while IsAnalyzing decodes it with the
// served ZXing.Net in the PossibleFormats; a code found raises OnScanResult. There is no torch, so the
// overlay's flash button is never clicked; its texts are only kept.
using System;
using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? UseFrontCameraIfAvailable { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : ContentView
    {
        bool _isScanning;

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();
        public bool IsAnalyzing { get; set; } = true;
        public bool HasTorch => false;
        public bool IsTorchOn { get; set; }

        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                if (value && !_isScanning)
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), LookAtCamera);
                _isScanning = value;
            }
        }

        bool LookAtCamera()
        {
            if (!_isScanning)
                return false;
            string lPicture = DeviceStandIn.NextFile;
            if (lPicture != null && IsAnalyzing)
            {
                DeviceStandIn.TakeNextFile();
                Result lResult = Decode(lPicture);
                if (lResult == null)
                    Console.WriteLine($"[ZXingScannerView] no code found in {lPicture}");
                else
                    OnScanResult?.Invoke(lResult);
            }
            return _isScanning;
        }

        Result Decode(string pPicture)
        {
            using (SKBitmap lDecoded = SKBitmap.Decode(pPicture))
            using (SKBitmap lBitmap = lDecoded?.Copy(SKColorType.Bgra8888))
            {
                if (lBitmap == null)
                    return null;
                var lReader = new BarcodeReaderGeneric();
                lReader.Options.TryHarder = true;
                if (Options.PossibleFormats.Count > 0)
                    lReader.Options.PossibleFormats = Options.PossibleFormats;
                return lReader.Decode(new RGBLuminanceSource(lBitmap.Bytes, lBitmap.Width, lBitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
            }
        }
    }

    public class ZXingDefaultOverlay : Grid
    {
        public event EventHandler FlashButtonClicked;

        public string TopText { get; set; }
        public string BottomText { get; set; }
        public bool ShowFlashButton { get; set; }
    }
}
