/*
 * Declares file viewing and saving, the internal database path, a web-cache clear, and a
 * temporary-file store addressed by storage name plus file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BeldaLor.PlatformServices
{
    public interface ISaveFileService
    {
        Task view(string pFullFilePath, string pContentType, string pTitle);
        Task<string> save(string pStorageName, string pFilename, string pContentType, Stream pStream);
        Task<(Stream stream, string fullFilePath)> createTemporaryStream(string pStorageName, string pFileName);
        /// <summary>
        /// The temporary-file calls all use the same storage and file name pair to create, check
        /// against a DateTimeOffset limit, load, clear and list files. This check also returns the
        /// path.
        /// </summary>
        Task<(bool valido, string fullFilePath)> isTemporaryFileValid(string pStorageName, string pFileName, DateTimeOffset pDateLimit);
        Task<(bool isSucess, Stream stream)> loadTemporaryFile(string pStorageName, string pFileName);
        Task<int> clearTemporaryFile(string pStorageName, string pFileName);
        Task<int> clearAllTemporaryFiles(string pStorageName);
        Task<IReadOnlyCollection<(string filename, DateTime date)>> getAllTemporaryFiles(string pStorageName);
        Task<string> getInternalDatabasePath();
        Task clearWebCache();
    }
}
