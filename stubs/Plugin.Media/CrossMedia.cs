// Stand-in for Plugin.Media's CrossMedia: a camera shot or a photo pick returns the file the host
// named in Xamarin.Essentials.DeviceStandIn.NextFile (null when none: the user cancelled). The
// photo is turned upright, scaled to CustomPhotoSize percent and saved as a JPEG of
// CompressionQuality, without metadata, under DeviceStandIn.DataFolder (Directory/Name for a shot).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;
using Xamarin.Essentials;

namespace Plugin.Media
{
    public sealed class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        /// <summary>
        /// This is fixed at true, where the plugin reports whether the device really has a camera.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) =>
            Task.FromResult(Store(options, Path.Combine(options.Directory ?? "", options.Name ?? $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}.jpg")));

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) =>
            Task.FromResult(Store(options, Path.Combine("picked", $"{Guid.NewGuid():N}.jpg")));

        /// <summary>
        /// SaveMetaData and AllowCropping are ignored here: the output never keeps metadata and is
        /// never offered for cropping.
        /// </summary>
        static MediaFile Store(PickMediaOptions pOptions, string pTarget)
        {
            string lSource = DeviceStandIn.TakeNextFile();
            if (lSource == null)
                return null;
            string lPath = Path.Combine(DeviceStandIn.DataFolder, "media", pTarget);
            Directory.CreateDirectory(Path.GetDirectoryName(lPath));
            using (SKCodec lCodec = SKCodec.Create(lSource) ?? throw new InvalidDataException($"{lSource} is no image"))
            using (SKBitmap lUpright = Upright(SKBitmap.Decode(lCodec), lCodec.EncodedOrigin))
            using (SKBitmap lSized = lUpright.Resize(new SKImageInfo(Math.Max(1, lUpright.Width * pOptions.CustomPhotoSize / 100), Math.Max(1, lUpright.Height * pOptions.CustomPhotoSize / 100)), new SKSamplingOptions(SKFilterMode.Linear)))
            using (SKData lJpeg = lSized.Encode(SKEncodedImageFormat.Jpeg, pOptions.CompressionQuality))
            using (FileStream lOut = File.Create(lPath))
                lJpeg.SaveTo(lOut);
            return new MediaFile(lPath);
        }

        static SKBitmap Upright(SKBitmap pBitmap, SKEncodedOrigin pOrigin)
        {
            int lDegrees = pOrigin == SKEncodedOrigin.BottomRight ? 180 : pOrigin == SKEncodedOrigin.RightTop ? 90 : pOrigin == SKEncodedOrigin.LeftBottom ? 270 : 0;
            if (lDegrees == 0)
                return pBitmap;
            bool lSwap = lDegrees != 180;
            var lRotated = new SKBitmap(lSwap ? pBitmap.Height : pBitmap.Width, lSwap ? pBitmap.Width : pBitmap.Height);
            using (var lCanvas = new SKCanvas(lRotated))
            {
                lCanvas.Translate(lRotated.Width / 2f, lRotated.Height / 2f);
                lCanvas.RotateDegrees(lDegrees);
                lCanvas.Translate(-pBitmap.Width / 2f, -pBitmap.Height / 2f);
                lCanvas.DrawBitmap(pBitmap, 0, 0);
            }
            pBitmap.Dispose();
            return lRotated;
        }
    }
}
