/*
 * Opens a server-side object through an RPC client, loads its records into a bindable buffer,
 * sends it parameters and loads blob fields on demand. initialize builds an init buffer from
 * subclass hooks plus stored parameters and runs a transaction. If the server asks for parameters,
 * it fills paramsData, asks listeners for values and retries once. Record fetches set a busy flag
 * that refresh and the background blob loop check. fetchBlob queues blob fields for a loop that
 * batches them into one transaction and posts each result back to the caller's context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.BufferRecord;
using PelneRix.Client;
using PelneRix.Utils;
using Newtonsoft.Json;

namespace PelneRix.RemoteComponents
{
    public abstract class RemoteDataComponent : RemoteBaseComponent, IRemoteDataComponentService
    {
        /// <summary>
        /// Parameters the server asked for. They are rebuilt from a parameter-required reply and,
        /// while shouldFillParamsOnInit is true and the list is not empty, written into each init
        /// buffer.
        /// </summary>
        public RemoteParamStorage paramsData { get; } = new RemoteParamStorage();
        /// <summary>
        /// Target of addRecords. fetchBlob and the blob loop only accept fields whose buffer is
        /// blobCacheBufferInstance of this buffer.
        /// </summary>
        public BindableBuffer recordsData { get; } = new BindableBuffer();
        public RPCBuffer headersData { get; } = new RPCBuffer();

        protected bool shouldFillParamsOnInit { get; set; } = true;

        /// <summary>
        /// True only while initialize retries itself after parameters were supplied. A second
        /// parameter-required reply during that retry ends in failure instead of recursing again.
        /// </summary>
        private bool _loopControl = false;

        public event BeforeInitializeDelegate? beforeInitialize;
        public event OnParamsRequestedDelegate? onParamsRequested;
        /// <summary>
        /// Busy flag set and cleared only by fetchRecord. refresh returns (false, null) while it is
        /// set, and the blob loop skips a whole cycle so batches are not sent during a record
        /// fetch.
        /// </summary>
        private bool _isFetchingRecords = false;

        /// <summary>
        /// One entry per blob field, keyed by blobCacheFieldInstance. An entry exists while the
        /// field is queued, in flight or loaded (done). Entries are removed when a batch fails and
        /// cleared by clearData.
        /// </summary>
        private readonly ConcurrentDictionary<RPCField, BlobFetchData> _blobCached = new ConcurrentDictionary<RPCField, BlobFetchData>();
        /// <summary>
        /// Filled only by fetchBlob and drained only by blobFetchLoop.
        /// </summary>
        private readonly ConcurrentQueue<BlobFetchData> _blobFetchQueue = new ConcurrentQueue<BlobFetchData>();
        /// <summary>
        /// Both stay null until the first fetchBlob that needs a request, and stopBlobFetchTask
        /// sets them back to null.
        /// </summary>
        private Task<bool>? _blobFetchTask = null;
        private CancellationTokenSource? _blobFetchCancel = null;

        public RemoteDataComponent(IRPCClientService pClient, string pClassname, string pContext):base(pClient, pClassname, pContext)
        {
        }

        /// <summary>
        /// Returns (success, message) and rejects any call made after a successful one. The init
        /// buffer is rebuilt on every call, so a retry picks up the parameters a handler just
        /// filled in. A valid remote handle is reused. Otherwise the transaction creates one from
        /// serverClass and serverContext, and the handle is stored even when the rest of
        /// initialization fails.
        /// </summary>
        public async override Task<(bool, string)> initialize()
        {
            if (initialized == true)
            {
                return (false, "Already initialized.");
            }
            try
            {
                var initBuffer = new RPCBuffer();
                setupInitBuffer(initBuffer);
                var (requestPairs, initOkMessages, initErrorMessages) = setupInitializeRequests(initBuffer);

                // event
                beforeInitialize?.Invoke(this, initBuffer);
                
                ExecutionResult executionResult = ExecutionResult.reError;
                string? executionMessage = null;

                if (RemoteHandleExtensions.isValidRemoteHandle(remoteHandle) == true)
                {
                    (executionResult, requestPairs, executionMessage) = await client.simpleTransactionExecute(remoteHandle, requestPairs, initOkMessages, -1).ConfigureAwait(false);
                } else
                {
                    (executionResult, remoteHandle, requestPairs, executionMessage) = await client.simpleTransactionExecute(serverClass, serverContext, requestPairs, initOkMessages, -1).ConfigureAwait(false);
                }

                // Only the first returned pair is checked for a known error or for a parameter
                // request. Any other reply goes to handleInitializeReturn, whose bool becomes
                // initialized.
                if (executionResult == ExecutionResult.reOK && RemoteHandleExtensions.isValidRemoteHandle(remoteHandle) == true)
                {
                    //check for a known error
                    if ((initErrorMessages?.Length ?? 0) > 0 && Array.Exists(initErrorMessages, m => m == requestPairs[0].message))
                    {
                        // The error text is read from the first string field of the reply buffer.
                        return (false, requestPairs[0].buffer.fieldAsString[0]);
                    }

                    // Example: the first call sends no parameters and the server answers with
                    // paramRequiredMessage. paramsData is rebuilt from the reply, a handler fills
                    // it and sets paramsOk, and initialize runs again with _loopControl true. If
                    // that call also gets paramRequiredMessage, it returns (false, "Parameters").
                    if (requestPairs[0].message==paramRequiredMessage)
                    {
                        // Cleared first so entries from an earlier attempt do not mix with the
                        // newly requested list.
                        paramsData.clear();
                        foreach (var rec in requestPairs[0].buffer)
                        {
                            paramsData.appendFromBuffer(rec);
                        }
                        var paramsOk = false;
                        // With no handler subscribed, paramsOk stays false and initialization
                        // fails with "Parameters".
                        onParamsRequested?.Invoke(this, paramsData, out paramsOk);
                        if (paramsOk == false || _loopControl == true)
                        {
                            return (false, "Parameters");
                        } else
                        {
                            // The nested call turns its own exceptions into results, so the flag
                            // is reset after it returns.
                            _loopControl = true;
                            var result = await this.initialize();
                            _loopControl = false;
                            return result;
                        }
                    } else
                    {
                        var (ok, message) = handleInitializeReturn(requestPairs);
                        initialized = ok;
                        return (ok, message);
                    }
                }
                // Reached when the transaction failed or produced no valid handle; the client's
                // message is passed on.
                return (false, executionMessage);
            }
            catch (Exception e)
            {
                // Exceptions from subclass hooks, event handlers or the client all become a failed
                // result carrying their message.
                return (false, e.Message);
            }
        }

        /// <summary>
        /// The order is subclass fields first, then stored parameters, then subclass fields after.
        /// setParams reuses this when shouldIncludeInitializationOnSetParams returns true.
        /// </summary>
        private void setupInitBuffer(RPCBuffer pInitBuffer)
        {
            initBufferBeforeParams(pInitBuffer);
            if (shouldFillParamsOnInit == true && paramsData.count > 0) paramsData.saveToBuffer(pInitBuffer);
            initBufferAfterParams(pInitBuffer);
        }

        /// <summary>
        /// The subclass builds the request pairs from the init buffer and names which reply
        /// messages count as success and which as known errors.
        /// </summary>
        protected abstract (RequestPair[] requestPairs, uint[] initOkMessages, uint[] initErrorMessages) setupInitializeRequests(RPCBuffer pInitBuffer);

        /// <summary>
        /// Reply code that marks a parameter request; subclasses may override it.
        /// </summary>
        protected virtual uint paramRequiredMessage
        {
            get
            {
                return 0x70012005;
            }
        }
        protected abstract void initBufferBeforeParams(RPCBuffer pInitBuffer);
        protected abstract void initBufferAfterParams(RPCBuffer pInitBuffer);
        /// <summary>
        /// Interprets a reply that is not a parameter request; its bool becomes the initialized
        /// state.
        /// </summary>
        protected abstract (bool, string?) handleInitializeReturn(RequestPair[] pRequestPairs);

        /// <summary>
        /// Unsubscribes every handler from both events, so none added before termination is called
        /// afterwards.
        /// </summary>
        private void clearEvents()
        {
            if (beforeInitialize != null)
            {
                foreach (var item in beforeInitialize.GetInvocationList())
                {
                    beforeInitialize -= (BeforeInitializeDelegate)item;
                }
            }
            if (onParamsRequested != null)
            {
                foreach (var item in onParamsRequested.GetInvocationList())
                {
                    onParamsRequested -= (OnParamsRequestedDelegate)item;
                }
            }

        }

        /// <summary>
        /// Runs after the base step. Stopping the blob loop blocks until the loop exits, which can
        /// take one 300 ms delay plus any blob transaction still running.
        /// </summary>
        protected override void beforeTerminate()
        {
            base.beforeTerminate();
            clearEvents();
            stopBlobFetchTask();
        }

        /// <summary>
        /// Runs after the base step, by which time beforeTerminate has already stopped the blob
        /// loop.
        /// </summary>
        protected override void afterTerminate()
        {
            base.afterTerminate();
            clearData();
        }
        /// <summary>
        /// Overridable. The base rewrites the record buffer with false and empties the blob cache.
        /// </summary>
        protected virtual void clearData()
        {
            recordsData.rewrite(false);
            _blobCached.Clear();
        }

        /// <summary>
        /// Returns (false, null) without sending anything while another fetchRecord is running, so
        /// callers can tell busy apart from failure by the null message. pContinueOnCapturedContext
        /// goes to ConfigureAwait and decides whether addRecords runs back on the caller's context.
        /// </summary>
        protected async Task<(bool, string?)> fetchRecord(RecordDirection pDirection, bool pContinueOnCapturedContext, object[]? pKeys = null)
        {
            if (initialized == false)
            {
                return (false, Translation.getValueFromResource("RemoteObjectNotInitialized", GetType().Name));
            } else if (_isFetchingRecords == true)
            {
                return (false, null);
            } else
            {
                _isFetchingRecords = true;
                try
                {
                    // The subclass picks the request from the direction and the optional keys. A
                    // null or empty array ends with "NoRequest".
                    var (requestPairs, completeOk) = setupFetchRecordRequest(pDirection, pKeys);
                    if ((requestPairs?.Length ?? 0) <= 0)
                    {
                        return (false, "NoRequest");
                    }
                    var executionResult = ExecutionResult.reError;
                    string? executionMessage = null;
                    (executionResult, requestPairs, executionMessage) = await client.simpleTransactionExecute(remoteHandle, requestPairs, completeOk, -1).ConfigureAwait(pContinueOnCapturedContext);
                    if (executionResult == ExecutionResult.reOK)
                    {
                        // The third value lets the subclass decide whether the reply is kept. When
                        // it is true, the buffer of every returned pair is appended in order.
                        var (ok, message, setData) = handleFetchRecordReturn(requestPairs, pDirection);
                        if (setData == true)
                        {
                            foreach (var res in requestPairs)
                            {
                                this.addRecords(res.buffer);
                            }
                        }
                        return (ok, message);
                    }
                    return (false, executionMessage);
                }
                catch (Exception e)
                {
                    return (false, e.Message);
                }
                finally
                {
                    // Cleared in finally, so an exception or early return cannot leave later
                    // fetches blocked.
                    _isFetchingRecords = false;
                }
            }
        }

        protected abstract (RequestPair[] requestPairs, uint[] completeOk) setupFetchRecordRequest(RecordDirection pDirection, object[]? pKeys);

        /// <summary>
        /// Appends one typed record per returned row that passes shouldAddCurrentRecord. idx walks
        /// the new record, and retIdx walks the returned one, advancing only when a field is
        /// copied. Example: with 3 target fields and shouldAddCurrentField false for idx 1,
        /// returned fields 0 and 1 go to targets 0 and 2.
        /// </summary>
        protected void addRecords(RPCBuffer pReturnedRecords)
        {
            // Rewinds first so every returned row is visited, whatever position the buffer was
            // left at.
            pReturnedRecords.first();
            while (pReturnedRecords.eof == false)
            {
                if (shouldAddCurrentRecord(pReturnedRecords.currentRecord) == true)
                {
                    var rec = recordsData.appendTypedRecord(null);
                    var retRec = pReturnedRecords.currentRecord;
                    var retIdx = 0;
                    //set the values in the currentrecord.
                    for (var idx = 0; idx < rec.fieldCount; idx++)
                    {
                        if (shouldAddCurrentField(rec, retRec, idx, ref retIdx) == true)
                        {
                            internalSetFieldData(rec[idx], retRec[retIdx]);
                            retIdx++;
                        }
                    }
                }
                pReturnedRecords.next();
            }
        }
        /// <summary>
        /// A blob-typed target that receives a string goes through checkBlobStr. Not ok stores the
        /// string itself on the cache field. Ok clears the byte array, and if done also records a
        /// done cache entry so fetchBlob answers without a request. Ok but not done leaves the
        /// field empty and uncached, so a later fetchBlob queues it. Every other pairing copies the
        /// variant.
        /// </summary>
        protected void internalSetFieldData(RPCField pNewField, RPCField pRetField)
        {

            if (RPCBuffer.isTallarioBlob(pNewField.tallarioType) == true && pRetField.fieldType.isStrType() == true)
            {
                string value = pRetField.asString;
                var (ok, done) = checkBlobStr(value);
                var fieldCache = blobCacheFieldInstance(pNewField);
                if (ok == false)
                {
                    fieldCache.asString = value;
                    return;
                }
                fieldCache.asByteArray = null;
                if (done == true)
                {
                    // An existing entry object is kept, callback included, but it is marked done
                    // with no pending data.
                    _blobCached.AddOrUpdate(fieldCache, (k) =>
                    {
                        return new BlobFetchData()
                        {
                            field = k,
                            done = true,
                            action = null,
                            context = null,
                            downloadedData = null
                        };
                    },
                    (k, v) =>
                    {
                        v.done = true;
                        v.downloadedData = null;
                        return v;
                    }
                    );
                    return;
                }
            }
            else
            {
                pNewField.asVariant = pRetField.asVariant;
            }
        }

        protected abstract (bool, string?, bool) handleFetchRecordReturn(RequestPair[] pRequestPairs, RecordDirection pDirection);

        /// <summary>
        /// The default keeps every returned row; override it to filter.
        /// </summary>
        protected virtual bool shouldAddCurrentRecord(RPCRecord pReturnedRecord)
        {
            return true;
        }

        /// <summary>
        /// The default copies every field in order. An override may return false to leave a target
        /// field unset, and may change pRetRecIdx to choose which returned field is read next.
        /// </summary>
        protected virtual bool shouldAddCurrentField(RPCRecord pNewRec, RPCRecord pRetRec, int pNewRecIdx, ref int pRetRecIdx)
        {
            return true;
        }



        /// <summary>
        /// The four navigation methods differ only in the direction they pass to fetchRecord.
        /// </summary>
        public Task<(bool, string?)> getFirstRecord(bool pContinueOnCapturedContext = false)
        {
            return this.fetchRecord(RecordDirection.First, pContinueOnCapturedContext);
        }

        public Task<(bool, string?)> getNextRecord(bool pContinueOnCapturedContext = false)
        {
            return this.fetchRecord(RecordDirection.Next, pContinueOnCapturedContext);
        }

        public Task<(bool, string?)> getPriorRecord(bool pContinueOnCapturedContext = false)
        {
            return this.fetchRecord(RecordDirection.Prior, pContinueOnCapturedContext);
        }

        public Task<(bool, string?)> getLastRecord(bool pContinueOnCapturedContext = false)
        {
            return this.fetchRecord(RecordDirection.Last, pContinueOnCapturedContext);
        }
        /// <summary>
        /// Maps a field to the instance used as cache key and blob target. By default that is the
        /// field passed in.
        /// </summary>
        protected virtual RPCField blobCacheFieldInstance(RPCField pOriginalField)
        {
            return pOriginalField;
        }

        /// <summary>
        /// Maps the record buffer to the one that blob fields must belong to. By default that is
        /// the same buffer.
        /// </summary>
        protected virtual RPCBuffer blobCacheBufferInstance(RPCBuffer pOriginalBuffer)
        {
            return pOriginalBuffer;
        }
        /// <summary>
        /// Starts the loop at most once while a task reference exists. The token only prevents a
        /// task that has not started yet; the loop itself polls the source.
        /// </summary>
        private void startBlobFetchTask()
        {
            if (_blobFetchTask == null)
            {
                _blobFetchCancel = new CancellationTokenSource();
                _blobFetchTask = Task.Run(blobFetchLoop, _blobFetchCancel.Token);
            }
        }

        /// <summary>
        /// Cancels the loop and waits for it, ignoring any exception from the wait. It resets the
        /// task and source so a later fetchBlob can start a new loop.
        /// </summary>
        private void stopBlobFetchTask()
        {
            if (_blobFetchTask != null)
            {
                _blobFetchCancel!.Cancel();
                try
                {
                    _blobFetchTask.Wait();
                }
                catch
                {
                }
                finally
                {
                    _blobFetchTask = null;
                    _blobFetchCancel!.Dispose();
                    _blobFetchCancel = null;
                }
            }
        }

        /// <summary>
        /// The subclass returns the set-params message, the reply messages it accepts, and the one
        /// that means success.
        /// </summary>
        protected abstract (uint,uint[],uint) getSetupParamsMessages();

        /// <summary>
        /// Each cycle waits, skips everything while a record fetch is busy, then drains the queue
        /// into one batch. Entries already done, detached from a buffer, or not in the record
        /// buffer are dropped. The success code comes from the last setupBlobFetchRequest call, so
        /// every request in a batch is taken to share it. Replies are matched to requests by
        /// position.
        /// </summary>
        private async Task<Boolean> blobFetchLoop()
        {
            while (_blobFetchCancel!.IsCancellationRequested == false)
            {
                await Task.Delay(300); //Limit requests to once each 300 ms.
                if (_isFetchingRecords == false)
                {
                    var requestList = new List<(BlobFetchData fetchData, RequestPair request, uint[] okMessages)>();
                    uint msgOk = 0;
                    while (_blobFetchQueue.TryDequeue(out var blobInfo) == true)
                    {
                        // On cancellation the drain stops and the batch built so far is not sent.
                        if (_blobFetchCancel.IsCancellationRequested == true)
                        {
                            break;
                        }
                        var field = blobInfo.field;
                        var buffer = field.buffer;
                        if (buffer == null)
                        {
                            //should not happen but...
                            continue; //skip!!!
                        }

                        if ((blobCacheBufferInstance(recordsData) == buffer) == false)
                        {
                            //should not happen but...
                            continue; //skip!!!
                        }
                        
                        // A field already filled, for example by internalSetFieldData, needs no
                        // request.
                        if (blobInfo.done == true)
                        {
                            continue;
                        }
                        var (request, okMessages, msgOkAux) = setupBlobFetchRequest(field);
                        msgOk = msgOkAux;
                        requestList.Add((blobInfo, request, okMessages));
                    }
                    try
                    {
                        // msgOk stays 0 when every dequeued entry was skipped, and then no
                        // transaction is sent.
                        if (msgOk > 0 && requestList.Count > 0 && _blobFetchCancel.IsCancellationRequested == false)
                        {
                            var requests = new List<RequestPair>();
                            var okMessages = new List<uint>();
                            // All requests go out in one transaction, and their accepted messages
                            // are merged without duplicates. Example: {A,B} and {B,C} give
                            // {A,B,C}.
                            foreach (var blob in requestList)
                            {
                                requests.Add(blob.request);
                                foreach (var okm in blob.okMessages)
                                {
                                    if (okMessages.Contains(okm) == false)
                                    {
                                        okMessages.Add(okm);
                                    }
                                }
                            }
                            var (executionResult, resultRequests, executionMessage) = await client.simpleTransactionExecute(remoteHandle, requests.ToArray(), okMessages.ToArray(), -1);
                            // A failed transaction is turned into an exception so that the catch
                            // drops the whole batch from the cache.
                            if (executionResult != ExecutionResult.reOK)
                            {
                                throw new Exception(executionMessage);
                            }
                            for (int resIdx = 0; resIdx < resultRequests.Length; resIdx++)
                            {
                                // A reply with any other message is left alone, and its cache
                                // entry stays not done.
                                if (resultRequests[resIdx].message == msgOk)
                                {
                                    var origRequest = requestList[resIdx];
                                    var fetchData = origRequest.fetchData;
                                    var retBuffer = resultRequests[resIdx].buffer;
                                    // done is left false so that executeOnContext copies
                                    // downloadedData into the field on the target context before
                                    // marking it done. Only the first field of the reply is used,
                                    // and an empty reply gives null.
                                    fetchData.done = false;
                                    fetchData.downloadedData = retBuffer.hasData == true ? retBuffer.fieldAsVariant[0] : null;
                                    fetchData.executeOnContext();
                                }
                            }
                        }
                    }
                    catch
                    {
                        // A failed batch is dropped and the loop goes on; its entries leave the
                        // cache, so a later fetchBlob for those fields asks for them again.
                        foreach (var blob in requestList)
                        {
                            _blobCached.TryRemove(blob.fetchData.field, out _);
                        }
                        continue;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true for queued, in-flight and loaded blobs alike.
        /// </summary>
        public bool blobIsCached(RPCField pField)
        {
            return _blobCached.ContainsKey(pField);
        }

        /// <summary>
        /// Does nothing before initialization, and throws if the field is not a blob of the record
        /// buffer. An uncached field gets an entry, is queued, and starts the loop; its callback
        /// runs later with the downloaded value. A done entry answers at once, through a post, with
        /// the field's current value. An entry still queued or in flight is left untouched and
        /// keeps its earlier callback.
        /// </summary>
        public void fetchBlob(RPCField pField, SynchronizationContext? pContext = null, Action<RPCField, Object?>? pOnBlobFetched = null)
        {
            if (initialized == false)
            {
                return;
            }
            if (pContext == null)
            {
                // With no context given, the caller's current one is captured so the callback
                // comes back on its thread. If there is none, executeOnContext posts to the
                // thread pool.
                pContext = SynchronizationContext.Current;
            }
            var cacheField = blobCacheFieldInstance(pField);
            var buffer = pField?.buffer;
            if (buffer == null || (blobCacheBufferInstance(recordsData) == buffer) == false || RPCBuffer.isTallarioBlob(cacheField.tallarioType) == false)
            {
                throw new ArgumentException("Invalid buffer field.");
            }
            // AddOrUpdate returns the entry actually stored, and that entry is the one queued.
            if (_blobCached.TryGetValue(cacheField, out var blob) == false)
            {
                //if we don't have the blob in cache, lets fetch it
                _blobFetchQueue.Enqueue(_blobCached.AddOrUpdate(cacheField, (k) =>
                    {
                        return new BlobFetchData()
                        {
                            field = k,
                            done = false,
                            action = pOnBlobFetched,
                            context = pContext
                        };
                    },
                    (k, v) =>
                    {
                        v.done = false;
                        v.action = pOnBlobFetched;
                        v.context = pContext;
                        return v;
                    })
                );
                this.startBlobFetchTask();
                return;
            }
            if (blob.done == true)
            {
                blob.action = pOnBlobFetched;
                blob.context = pContext;
                blob.executeOnContext();
            }
        }

        /// <summary>
        /// Cache entry for one blob field, shared by fetchBlob, internalSetFieldData and the loop.
        /// done means the field already holds its value.
        /// </summary>
        private class BlobFetchData
        {
            public RPCField field { get; set; }
            public bool done { get; set; }
            public Action<RPCField, Object?>? action { get; set; }
            public SynchronizationContext? context{get;set;}
            public Object? downloadedData { get; set; }
            /// <summary>
            /// Called after each delivery, so a registered callback fires once and must be
            /// registered again for another call.
            /// </summary>
            public void clear()
            {
                action = null;
                context = null;
                downloadedData = null;
            }
            /// <summary>
            /// Applies downloadedData when not yet done, marks the entry done, invokes the callback
            /// with the value, then clears the entry. A field with no buffer gets nothing; this is
            /// checked both before posting and when the posted work runs.
            /// </summary>
            public void executeOnContext()
            {
                if (this.field.buffer == null)
                {
                    return;
                }
                // Field updates and the callback run on the captured context, or on the thread
                // pool when there is none, never on the fetch loop's thread.
                (context ?? new SynchronizationContext()).Post(d =>
                {
                    var _this = (BlobFetchData)d;
                    if (_this.field.buffer == null)
                    {
                        return;
                    }
                    Object? v;
                    if (_this.done == false)
                    {
                        v = _this.downloadedData;
                        _this.field.asVariant = v;
                        _this.done = true;
                    }
                    else
                    {
                        v = _this.field.asVariant;
                    } 
                    _this.action?.Invoke(_this.field, v);
                    _this.clear();
                }, this);
            }
        }

        /// <summary>
        /// The subclass inspects a blob field's string. When the first value is false, the string
        /// is stored as the field's value. When both are true, the field is marked loaded without a
        /// fetch.
        /// </summary>
        protected abstract (bool, bool) checkBlobStr(string pValue);

        /// <summary>
        /// Returns the request for one field, the reply messages it accepts, and the message whose
        /// reply carries the data.
        /// </summary>
        protected abstract (RequestPair, uint[], uint) setupBlobFetchRequest(RPCField pField);

        /// <summary>
        /// Appends pBuffer's rows to a request buffer, after the full init buffer when the hook
        /// asks for it. A reply with okMessage succeeds. Otherwise the first string field of the
        /// reply is the error, or an "Unknown message" text with the code when the reply is empty.
        /// </summary>
        public async Task<(bool, string?)> setParams(RPCBuffer pBuffer)
        {
            if (initialized == false)
            {
                return (false, Translation.getValueFromResource("RemoteObjectNotInitialized", GetType().Name));
            }
            try
            {
                var initBuffer = new RPCBuffer();
                if (shouldIncludeInitializationOnSetParams() == true)
                {
                    setupInitBuffer(initBuffer);
                }
                pBuffer.first();
                while (pBuffer.eof == false)
                {
                    for (int idx = 0; idx < pBuffer.fieldCount; idx++)
                    {
                        // The flag is true only at the first field of each row.
                        initBuffer.writeFieldFromBuffer(idx==0, pBuffer, idx);
                    }
                    pBuffer.next();
                }
                var (setParamMessage, okMessages, okMessage) = this.getSetupParamsMessages();
                var ret = await client.transactionExecute(remoteHandle, setParamMessage, initBuffer, okMessages, -1);
                if (ret.message == okMessage)
                {
                    return (true, "");

                } else if (ret.buffer.hasData == true)
                {
                    return (false, ret.buffer.fieldAsString[0]);
                }
                return (false, String.Format("Unknown message ({0}).", ret.message));
            }
            catch (Exception e)
            {
                return (false, e.Message);
            }
        }
        /// <summary>
        /// Default false: setParams sends only the parameters it is given.
        /// </summary>
        protected virtual bool shouldIncludeInitializationOnSetParams()
        {
            return false;
        }

        /// <summary>
        /// Returns (false, null) while a record fetch runs but does not set the busy flag itself.
        /// The subclass task does the work, and any exception becomes a failed result.
        /// </summary>
        public async Task<(bool, string?)> refresh(bool pContinueOnCapturedContext = false)
        {
            if (initialized == false)
            {
                return (false, Translation.getValueFromResource("RemoteObjectNotInitialized", GetType().Name));
            }
            else if (_isFetchingRecords == true)
            {
                return (false, null);
            }
            else
            {
                try
                {
                    return await getRefreshTask(pContinueOnCapturedContext).ConfigureAwait(pContinueOnCapturedContext); 
                }
                catch (Exception e)
                {
                    return (false, e.Message);
                }
            }
        }

        protected abstract Task<(bool,string?)> getRefreshTask(bool pContinueOnCapturedContext);

        public abstract Task<(bool, string?)> filter(RPCBuffer pFilterInfo, bool pContinueOnCapturedContext = false);

    }
}
