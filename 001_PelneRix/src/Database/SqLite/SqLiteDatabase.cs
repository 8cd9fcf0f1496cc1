/*
 * Owns the SQLiteAsyncConnection that the storages share, opened on the given path with DateTime
 * values stored as ticks, and releases it through the standard dispose pattern.
 */
using System;

using SQLite;

namespace PelneRix.Database.SqLite
{
    public class SqLiteDatabase : IDisposable
    {
        public SQLiteAsyncConnection connection { get; private set; }

        public SqLiteDatabase(string pPath)
        {
            connection = new SQLiteAsyncConnection(pPath, true);
        }

        private bool _disposed = false;

        protected virtual void internalDispose(bool pDisposing)
        {
            if (!_disposed)
            {
                if (pDisposing)
                    connection?.CloseAsync();
                // Cleared on both paths, so storages that read connection after disposal get null;
                // _disposed makes repeat calls do nothing.
                connection = null;
                _disposed = true;
            }
        }

        ~SqLiteDatabase()
        {
            internalDispose(false);
        }

        public void Dispose()
        {
            internalDispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
