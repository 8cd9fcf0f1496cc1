/*
 * Uploads clock entries kept in the local SQLite store in batches of at most 50, deleting each
 * batch from storage once it is accepted. sendEntrys reads all stored entries, and
 * BuildRequestBuffer serializes the first batch into an RPC buffer. The batch goes out either
 * through the client's remote-send call or through a server transaction that is terminated after
 * it succeeds. After each accepted batch the store is read again and the next batch is built, so
 * the loop ends once storage holds no entries. A refused batch stops sending and leaves its
 * entries stored.
 */
using PelneRix.Client;
using PelneRix.Database.Models;
using PelneRix.Database.Services;
using PelneRix.Database.SqLite;
using PelneRix.Buffer;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace PelneRix.RemoteComponents.VirtualClockInClockOut
{
    public class OfflineClockInOutHandler
    {
        private IRPCClientService _client = null;
        private SqLiteDatabase _database = null;
        /// <summary>
        /// Created by getUserEntries, so that method must run before deleteList is used in
        /// sendEntrys.
        /// </summary>
        private ITimesheetEntryStorage _entryStorage = null;

        public OfflineClockInOutHandler(IRPCClientService pClient, SqLiteDatabase pDatabase)
        {
            _client = pClient;
            _database = pDatabase;
        }

        private async Task<List<TimesheetEntryModel>> getUserEntries()
        {
            _entryStorage = new TimesheetEntrySqLite(_database);
            return await _entryStorage.getAll();
        }

        /// <summary>
        /// Takes entries from the front of the list until pSizePackage have been written. It
        /// returns the buffer together with exactly the entries it holds, so only those are deleted
        /// after a successful send. Example: 120 entries and a size of 50 give a buffer of the
        /// first 50 and a list of the same 50.
        /// </summary>
        private(RPCBuffer, List<TimesheetEntryModel>) BuildRequestBuffer(List<TimesheetEntryModel> pEntries, int pSizePackage)
        {
            var BufEntry = new RPCBuffer();
            List<TimesheetEntryModel> LstEntry = new List<TimesheetEntryModel>();
            int SizeEntry = 0;

            foreach (var dia in pEntries)
            {
                if (SizeEntry >= pSizePackage)
                    break;

                // Fields are positional: their order and types must match what the receiver
                // expects, and inserting or moving a write shifts every later field. Only the
                // first write of each entry passes true.
                BufEntry.writeStringField(true, dia.badge);
                BufEntry.writeDateTimeField(false, dia.entryDateTime);
                BufEntry.writeIntField(false, dia.deviceId);
                BufEntry.writeIntField(false, 0);
                BufEntry.writeIntField(false, 0);
                BufEntry.writeIntField(false, 0);
                BufEntry.writeIntField(false, 5);
                BufEntry.writeStringField(false, dia.userName);
                BufEntry.writeStringField(false, dia.userPassword);
                BufEntry.writeStringField(false, "");
                BufEntry.writeIntField(false, 0);
                BufEntry.writeByteArrayField(false, new byte[0]);
                BufEntry.writeStringField(false, "");
                BufEntry.writeIntField(false, 0);
                BufEntry.writeStringField(false, "");
                BufEntry.writeStringField(false, "");
                BufEntry.writeIntField(false, 0);
                BufEntry.writeIntField(false, 0);

                BufEntry.writeByteArrayField(false, dia.picture);
                BufEntry.writeFloatField(false, dia.latitude);
                BufEntry.writeFloatField(false, dia.longitude);

                BufEntry.writeBoolField(false, dia.useSSO);

                LstEntry.Add(dia);
                SizeEntry++;
            }

            return (BufEntry, LstEntry);
        }

        /// <summary>
        /// Returns false when nothing was stored or a batch was refused and sending stopped;
        /// otherwise true.
        /// </summary>
        public async Task<bool> sendEntrys(bool IsRemote, bool IsKiosk)
        {
            var Lst_Entry = await getUserEntries();
            if ((Lst_Entry == null) || (Lst_Entry.Count == 0))
                return false;

            int Size_Package = 50;
            var (BufEntry, LstEntry) = BuildRequestBuffer(Lst_Entry, Size_Package);

            // The loop runs while the current batch holds records; an empty store produces an
            // empty buffer and ends it.
            BufEntry.first();
            while (BufEntry.recordCount > 0)
            {
                var req_p = new RequestPair[] { new RequestPair(1896050954u, BufEntry) };
                var execResult = ExecutionResult.reInvalidHandle;
                // Both start as values that make the finally block skip its terminate call. The
                // remote path never opens a transaction, so it leaves nothing to close.
                uint handle = uint.MaxValue;

                try
                {
                    if (IsRemote)
                    {
                        var res = await _client.MobileSendEntryRemotely(BufEntry);
                        if (!res.fieldAsBool[0])
                            return false;

                        await _entryStorage.deleteList(LstEntry);
                    }
                    else
                    {
                        (execResult, handle, req_p, _) = await _client.simpleTransactionExecute(
                                                                                                IsKiosk ? "VirtualClockInClockOutMobileKiosk" : "VirtualClockInClockOutMobile",
                                                                                                "",
                                                                                                req_p,
                                                                                                new uint[] { 1896050954u },
                                                                                                -1);

                        // A refused batch stops the loop and keeps the entries for a later
                        // attempt, as on the remote path.
                        if (execResult != ExecutionResult.reOK)
                            return false;

                        await _entryStorage.deleteList(LstEntry);
                    }
                }
                finally
                {
                    // Only a transaction that returned reOK is terminated. This also runs when
                    // deleteList throws after a successful send.
                    if (execResult == ExecutionResult.reOK)
                        await _client.transactionTerminate(handle);
                }


                BufEntry.rewrite(false);
                // Storage is re-read instead of trimming the in-memory list, so entries deleted
                // above drop out. For example, 120 stored entries go out as 50, 50 and 20, and
                // then an empty read ends the loop.
                Lst_Entry = await getUserEntries();
                (BufEntry, LstEntry) = BuildRequestBuffer(Lst_Entry, Size_Package);
            }

            return true;
        }
    }
}
