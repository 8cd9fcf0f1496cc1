// Stand-in for Plugin.Media.Abstractions: the options the app passes for a shot or a pick, and the
// MediaFile it gets back.
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public int CustomPhotoSize { get; set; } = 100;
        public bool SaveMetaData { get; set; } = true;
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool AllowCropping { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;
        public string Path { get; }
        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);
    }
}
