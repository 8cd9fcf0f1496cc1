/*
 * Shared base for storages that each keep one model type T in its own SQLite table, on the
 * connection owned by a SqLiteDatabase. Subclasses call initializeDatabase before touching the
 * table, then use the protected helpers, which forward to sqlite-net async calls typed by T.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SQLite;


namespace PelneRix.Database.SqLite
{
    public abstract class BaseSqLiteStorage<T> where T: new()
    {
        protected SqLiteDatabase database { get; }
        /// <summary>
        /// Read through database on every access, so once the database is disposed this yields
        /// null.
        /// </summary>
        protected SQLiteAsyncConnection connection { get => database.connection; }

        public BaseSqLiteStorage(SqLiteDatabase pDatabase)
        {
            database = pDatabase;
        }
        public bool initialized { get; private set; }

        /// <summary>
        /// The flag is set only after CreateTableAsync completes, so an exception leaves it false
        /// and the next call tries again; later calls skip the create.
        /// </summary>
        protected virtual async Task<bool> initializeDatabase()
        {
            if (!initialized)
            {
                await connection.CreateTableAsync<T>();
                initialized = true;
            }
            return initialized;
        }

        protected async Task<int> internalTruncate() => await connection.DeleteAllAsync<T>();
        protected async Task<int> internalDelete(object pPK) => await connection.DeleteAsync<T>(pPK);
        protected async Task<int> internalInsertOrUpdate(T pData) => await connection.InsertOrReplaceAsync(pData, typeof(T));
        protected async Task<int> internalUpdate(T pData) => await connection.UpdateAsync(pData, typeof(T));
        protected async Task<T> internalGet(object pPK) => await connection.GetAsync<T>(pPK);
        protected async Task<List<T>> internalGetAll() => await connection.Table<T>().ToListAsync();
    }
}
