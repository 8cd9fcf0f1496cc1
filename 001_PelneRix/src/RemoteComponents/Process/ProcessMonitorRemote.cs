/*
 * Keeps a polled copy of the server's running process list and pushes it to observers. Subscribing
 * starts one background loop that requests the list every fetchInterval milliseconds, merges it
 * into _processes and the handle-keyed _processesCache under _processesLock, then calls each
 * subscriber. The loop runs only while subscriptions exist: removing the last one stops it.
 * Termination stops the loop before the base teardown and clears all state after it. Readers get
 * snapshots through processes, or single entries through getProcessInformation, both taken under
 * the same lock.
 */
using PelneRix.Buffer;
using PelneRix.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.Process
{
    public class ProcessMonitorRemote : RemoteBaseComponent, IProcessMonitorService
    {
        public int fetchInterval { get; }
        public IReadOnlyCollection<ProcessInformation> processes
        {
            // Copies the list under the lock, so callers can enumerate the result while the loop
            // keeps adding and removing entries.
            get { lock (_processesLock) return _processes.ToArray(); }
        }
        private readonly object _processesLock = new object();
        private readonly List<ProcessInformation> _processes = new List<ProcessInformation>();
        /// <summary>
        /// Holds the same ProcessInformation objects as _processes, keyed by handle, so a reply row
        /// updates the existing object in place; both collections are changed together under
        /// _processesLock.
        /// </summary>
        private readonly Dictionary<uint, ProcessInformation> _processesCache = new Dictionary<uint, ProcessInformation>();

        Task<bool> _fetchTask = null;
        CancellationTokenSource _fetchCancel = null;

        /// <summary>
        /// Used as a set of observer-and-handle pairs; the value is never read. One observer may
        /// watch several handles, and adding a pair already present is ignored.
        /// </summary>
        private readonly ConcurrentDictionary<(IProcessMonitorObserver, uint), uint> _subscribers = new ConcurrentDictionary<(IProcessMonitorObserver, uint), uint>();

        /// <summary>
        /// pFetchInterval is the pause between polls in milliseconds, as passed to Task.Delay.
        /// </summary>
        public ProcessMonitorRemote(IRPCClientService pClient, int pFetchInterval = 1200) : base(pClient, "RunningObjects", "")
        {
            fetchInterval = pFetchInterval;
        }

        public override async Task<(bool, string)> initialize()
        {
            if (initialized) return (false, "Already initialized.");
            try
            {
                remoteHandle = await client.transactionCreate(serverClass, serverContext);
                initialized = true;
                return (true, "");
            }
            catch (Exception err)
            {
                return (false, err.Message);
            }
        }

        protected override void beforeTerminate()
        {
            stopFetch();
            base.beforeTerminate();
        }

        protected override void afterTerminate()
        {
            _subscribers.Clear();
            lock (_processesLock)
            {
                _processes.Clear();
                _processesCache.Clear();
            }
            base.afterTerminate();
        }

        private void startFetch()
        {
            // Starts a loop only when none is running, so repeated subscribe calls share one loop;
            // a finished loop is replaced along with its token source.
            if (_fetchTask == null || _fetchTask.IsCompleted)
            {
                _fetchCancel?.Dispose();
                _fetchCancel = new CancellationTokenSource();
                _fetchTask = Task.Run(fetchCurrentProcesses, _fetchCancel.Token);
            }
        }

        private void stopFetch()
        {
            if (_fetchTask != null)
            {
                // Cancellation only stops the loop at its next check, so Wait can block until the
                // current request returns and the delay elapses; exceptions from the task are
                // discarded.
                _fetchCancel.Cancel();
                try
                {
                    _fetchTask.Wait();
                }
                catch { }
                finally {
                    _fetchTask = null;
                    _fetchCancel.Dispose();
                    _fetchCancel = null;
                }
            }
        }

        public async void subscribe(IProcessMonitorObserver pObserver, uint pHandle)
        {
            if (!initialized) await initialize();
            // The loop condition requires initialized, so if initialize failed, the started loop
            // ends on its first check.
            _subscribers.TryAdd((pObserver, pHandle), 0);
            startFetch();
        }

        public async void unsubscribe(IProcessMonitorObserver pObserver, uint pHandle)
        {
            if (!initialized) await initialize();
            // Only the removal of the last subscription stops the loop; removing a pair that is
            // not present changes nothing.
            if (_subscribers.TryRemove((pObserver, pHandle), out uint dummy))
            {
                if (_subscribers.Count == 0)
                    stopFetch();
            }
        }

        public ProcessInformation getProcessInformation(uint pHandle)
        {
            lock (_processesLock)
            {
                if (_processesCache.TryGetValue(pHandle, out ProcessInformation process))
                    return process;
            }
            return null;
        }

        private async Task<bool> fetchCurrentProcesses()
        {
            using (var buffer = new RPCBuffer())
            {
                // Each pass re-checks the flag and the token, which is how stopFetch and the
                // last-subscriber path below end the loop.
                while (initialized && _fetchCancel != null && !_fetchCancel.IsCancellationRequested)
                {
                    try
                    {
                        buffer.rewrite();
                        buffer.writeBoolField(true, true); //skipNoMonitorFlag
                        buffer.writeBoolField(false, true); //skipClosedFlag
                        var result = await client.transactionExecute(remoteHandle, 1879121926u, buffer,
                        new uint[] { 1879121927u }, -1).ConfigureAwait(false);
                        if (result.message == 1879121927u)
                        {
                            // Sorts the reply rows on field 8 under the name handle, the key that
                            // intFindKey looks up below.
                            result.buffer.sort("handle", new int[] { 8 });
                            bool isProcessListChanged = false;
                            lock (_processesLock)
                            {
                                foreach (var item in result.buffer)
                                {
                                    // Field 8 carries the handle; a known handle reloads the
                                    // cached object in place, and a new one is appended to both
                                    // collections.
                                    var handle = item[8].asCardinal;
                                    if (_processesCache.TryGetValue(handle, out ProcessInformation process))
                                    {
                                        process.loadFromBuffer(item);
                                    }
                                    else
                                    {
                                        process = new ProcessInformation();
                                        process.loadFromBuffer(item);
                                        _processes.Add(process);
                                        _processesCache.Add(handle, process);
                                    }
                                }
                                // Walks backwards so RemoveAt doesn't shift entries still to be
                                // visited. An entry missing from the reply is dropped only once
                                // its lastUpdated is more than one second old; a younger one
                                // survives to a later pass. Only removals set
                                // isProcessListChanged.
                                for (int i = _processes.Count - 1; i >= 0; i--)
                                {
                                    var item = _processes[i];
                                    if (!result.buffer.intFindKey("handle", (int)item.handle))
                                    {
                                        if ((DateTime.Now - item.lastUpdated).TotalSeconds > 1)
                                        {
                                            _processesCache.Remove(item.handle);
                                            _processes.RemoveAt(i);
                                            isProcessListChanged = true;
                                        }
                                    }
                                }
                            }
                            // Observers are called outside the lock, and a failing observer is
                            // ignored so the others still get notified.
                            if (initialized && _fetchCancel != null && !_fetchCancel.IsCancellationRequested)
                            {
                                foreach (var subscriber in _subscribers.Keys)
                                {
                                    var observer = subscriber.Item1;
                                    uint handle = subscriber.Item2;
                                    // A handle found in the cache gets that single entry; the
                                    // handle 0xFFFFFFFF gets the whole list with the change flag;
                                    // any other handle falls to the removal branch below.
                                    if (_processesCache.TryGetValue(handle, out ProcessInformation process))
                                    {
                                        try
                                        {
                                            observer.processInformationUpdated(process);
                                        }
                                        catch { }
                                    }
                                    else if (handle == 0xFFFFFFFF)
                                    {
                                        try
                                        {
                                            observer.allProcessesInformationUpdated(_processes, isProcessListChanged);
                                        }
                                        catch { }
                                    }
                                    else {
                                        // A subscription to a handle the server no longer reports
                                        // is removed. After the last one the loop is only told
                                        // to end, since stopFetch would wait on the loop itself.
                                        if (_subscribers.TryRemove(subscriber, out uint dummy) && _subscribers.Count == 0)
                                            _fetchCancel.Cancel();
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                    // A failure anywhere in the pass is swallowed above and the loop goes on. The
                    // delay takes no token, so a cancel during it is noticed only when the loop
                    // condition is next checked.
                    if (initialized && _fetchCancel != null && !_fetchCancel.IsCancellationRequested)
                        await Task.Delay(fetchInterval);
                }
            }
            return true;
        }
    }
}
