// Stand-in for Plugin.FilePicker: the picked file is the one the host named in
// Xamarin.Essentials.DeviceStandIn.NextFile (null when none: the user cancelled).
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;
using Xamarin.Essentials;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath) => FilePath = filePath;
        public string FilePath { get; }
        public string FileName => Path.GetFileName(FilePath);
        public Stream GetStream() => File.OpenRead(FilePath);
    }
}

namespace Plugin.FilePicker
{
    public sealed class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        public Task<FileData> PickFile()
        {
            string lFile = DeviceStandIn.TakeNextFile();
            return Task.FromResult(lFile == null ? null : new FileData(lFile));
        }
    }
}
