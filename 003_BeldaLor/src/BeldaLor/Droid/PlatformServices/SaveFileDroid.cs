/*
 * Keeps files for the app in one folder per storage name, and opens, lists and deletes them. Every
 * method works out the root again: the app's own external files folder when external storage is
 * emulated, and the documents folder otherwise. It then creates the storage folder with Mkdirs
 * before touching it, so callers never create folders first. Most work runs on the thread pool
 * through Task.Run. The synchronous internalClearAllTempFiles is the worker that
 * clearAllTemporaryFiles calls once per storage name.
 */
using Android.OS;
using Android.Webkit;
using Java.IO;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Environment = System.Environment;
using File = Java.IO.File;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{
    [Preserve(AllMembers = true)]
    public class SaveFileDroid : ISaveFileService
    {
        /// <summary>
        /// Application context captured when the instance is created; it supplies the external
        /// files folder.
        /// </summary>
        private Android.Content.Context _context = global::Android.App.Application.Context;
        /// <summary>
        /// Filled on the first getInternalDatabasePath call and returned as is afterwards.
        /// </summary>
        private string _databasePath;

        public async Task view(string pFilename, string pContentType, string pTitle)
        {
            // A missing file makes the task complete without opening anything, so callers see no
            // error.
            if (System.IO.File.Exists(pFilename))
            {
                // Hands the file to another app through Xamarin.Essentials; pFilename must be a
                // full path.
                await Launcher.OpenAsync(new OpenFileRequest(pTitle, new ReadOnlyFile(pFilename)));
            }
        }

        public async Task<string> save(string pStorageName, string pFilename, string pContentType, Stream pStream)
        {

            var sdCard = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            // GetExternalFilesDir(null) is the app's own folder on shared storage.
            if (global::Android.OS.Environment.IsExternalStorageEmulated)
            {
                sdCard = _context.GetExternalFilesDir(null).AbsolutePath;
            }

            // Every file lives under <root>/Tallario/<storage name>. Mkdirs is a no-op if the
            // folder already exists.
            var dir = new File(sdCard + "/Tallario/" + pStorageName);
            dir.Mkdirs();

            var fullPath = Path.Combine(dir.Path, pFilename);
            // FileMode.Create replaces an existing file of the same name, so saving twice keeps
            // only the last content.
            using (var fileStream = System.IO.File.Open(fullPath, FileMode.Create))
            {
                // Rewinds first so a stream the caller has just written is copied from its start;
                // a stream that cannot seek throws here.
                pStream.Position = 0;
                await pStream.CopyToAsync(fileStream);
                await fileStream.FlushAsync();
            }

            return fullPath;
        }

        public Task<string> getInternalDatabasePath()
        {
            return Task.Run(() =>
            {
                // Only the first call resolves and creates the folder; later calls return the
                // cached path.
                if (string.IsNullOrEmpty(_databasePath))
                {
                    _databasePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                    var dir = new File(_databasePath);
                    dir.Mkdirs();
                }
                return _databasePath;
            });
        }

        /// <summary>
        /// The returned stream is open for writing and belongs to the caller, who must dispose it;
        /// an existing file of that name is emptied.
        /// </summary>
        public Task<(Stream stream, string path)> createTemporaryStream(string pStorageName, string pFileName)
        {
            return Task.Run(() =>
            {
                var sdCard = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                if (global::Android.OS.Environment.IsExternalStorageEmulated)
                {
                    sdCard = _context.GetExternalFilesDir(null).AbsolutePath;
                }

                var dir = new File(sdCard + "/Tallario/" + pStorageName);
                dir.Mkdirs();

                var fullPath = Path.Combine(dir.Path, pFileName);

                // options FileMode.OpenOrCreate and FileAccess.Write throw "Access to the file is denied"
                return ((Stream)System.IO.File.Open(fullPath, FileMode.Create), fullPath);
            });
        }

        public Task<(bool valid, string path)> isTemporaryFileValid(string pStorageName, string pFileName, DateTimeOffset pDateLimit)
        {
            return Task.Run(() =>
            {
                var sdCard = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (global::Android.OS.Environment.IsExternalStorageEmulated)
                {
                    sdCard = _context.GetExternalFilesDir(null).AbsolutePath;
                }
                var dir = new File(sdCard + "/Tallario/" + pStorageName);
                dir.Mkdirs();
                var fullPath = Path.Combine(dir.Path, pFileName);

                if (!System.IO.File.Exists(fullPath))
                {
                    // No file gives (false, null), so callers must not use the path in that case.
                    return (false, null);
                }

                var creationDate = new DateTimeOffset(System.IO.File.GetCreationTime(fullPath));
                // The file is valid only when it was created strictly after pDateLimit. With a
                // limit of 10:00, a file created at 10:05 gives true, and one created at exactly
                // 10:00 gives false. The local creation time takes the device's offset, and both
                // sides are compared as instants.
                return (creationDate.CompareTo(pDateLimit) > 0, fullPath);
            });
        }

        public Task<(bool valid, Stream stream)> loadTemporaryFile(string pStorageName, string pFileName)
        {
            return Task.Run(() =>
            {
                var sdCard = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (global::Android.OS.Environment.IsExternalStorageEmulated)
                {
                    sdCard = _context.GetExternalFilesDir(null).AbsolutePath;
                }
                var dir = new File(sdCard + "/Tallario/" + pStorageName);
                dir.Mkdirs();
                var fullPath = Path.Combine(dir.Path, pFileName);

                if (!System.IO.File.Exists(fullPath))
                {
                    return (false, null);
                }

                // The read stream stays open and is the caller's to dispose.
                return (true, System.IO.File.OpenRead(fullPath) as Stream);
            });
        }

        public Task<int> clearTemporaryFile(string pStorageName, string pFileName)
        {
            return Task.Run(() =>
            {
                var sdCard = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (global::Android.OS.Environment.IsExternalStorageEmulated)
                {
                    sdCard = _context.GetExternalFilesDir(null).AbsolutePath;
                }
                var dir = new File(sdCard + "/Tallario/" + pStorageName);
                dir.Mkdirs();

                // pFileName works as a search pattern, so wildcards can match many files. With
                // report1.pdf and report2.pdf present, "report*" deletes both and returns 2;
                // without wildcards at most one file matches.
                var files = Directory.GetFiles(dir.Path, pFileName, SearchOption.TopDirectoryOnly);

                int count = 0;
                foreach (var file in files)
                {
                    System.IO.File.Delete(file);
                    count++;
                }
                return count;
            });
        }

        public int internalClearAllTempFiles(string pStorageName)
        {
            var sdCard = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (global::Android.OS.Environment.IsExternalStorageEmulated)
            {
                sdCard = _context.GetExternalFilesDir(null).AbsolutePath;
            }
            var dir = new File(sdCard + "/Tallario/" + pStorageName);
            dir.Mkdirs();

            // Lists top-level files only; subfolders and their contents are left in place.
            var files = Directory.GetFiles(dir.Path);

            int count = 0;
            foreach (var file in files)
            {
                System.IO.File.Delete(file);
                count++;
            }
            return count;
        }

        public Task<System.Collections.Generic.IReadOnlyCollection<(string arquivo, DateTime dataDownload)>> getAllTemporaryFiles(string pStorageName)
        {
            return Task.Run<System.Collections.Generic.IReadOnlyCollection<(string arquivo, DateTime dataDownload)>>(() =>
            {
                var list = new System.Collections.Generic.List<(string arquivo, DateTime dataDownload)>();

                var sdCard = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (global::Android.OS.Environment.IsExternalStorageEmulated)
                {
                    sdCard = _context.GetExternalFilesDir(null).AbsolutePath;
                }
                var dir = new File(sdCard + "/Tallario/" + pStorageName);
                dir.Mkdirs();

                var files = Directory.GetFiles(dir.Path);

                foreach (var file in files)
                {
                    // Stores names only, without the folder, each paired with the file's local
                    // creation time; an empty folder gives an empty list.
                    list.Add((Path.GetFileName(file), System.IO.File.GetCreationTime(file)));
                }

                return list;
            });
        }

        public Task<int> clearAllTemporaryFiles(string pStorageName)
        {
            return Task.Run(() =>
            {
                // "*" clears every name in SaveFileConsts.VALID_STORAGE_NAMES and sums the counts,
                // so folders holding 3 and 2 files give 5. Any other value clears just that
                // folder.
                if (string.Equals(pStorageName, "*"))
                {
                    int count = 0;
                    foreach (var item in SaveFileConsts.VALID_STORAGE_NAMES)
                    {
                        count += internalClearAllTempFiles(item);
                    }
                    return count;
                }
                else
                {
                    return internalClearAllTempFiles(pStorageName);
                }
            });
        }

        public Task clearWebCache()
        {
            return Task.Run(() =>
            {
                // Clears what the WebView's JavaScript storage APIs hold for all origins; cookies
                // are kept by CookieManager and are not touched here.
                WebStorage.Instance.DeleteAllData();
            });
        }
    }
}
