// Stand-in for the phone's main thread (Android's main looper), where Xamarin.Forms and the app post
// their UI work: one thread that runs posted work in order under a SynchronizationContext of its own,
// with Device.StartTimer's timers on it. The host asks it whether the UI has settled: nothing queued
// or running for a while, no timer due soon and no HTTP request of the app on the wire.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BeldaLor.Host
{
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<(long due, TimeSpan every, Func<bool> tick)> timers = new List<(long, TimeSpan, Func<bool>)>();
        readonly Thread thread;
        static long lastWork = Environment.TickCount64;
        volatile bool running, stopped;
        internal static int requests;
        // The main thread whose work is running, here or in what it started (an ExecutionContext value).
        public static readonly AsyncLocal<UiThread> Owner = new AsyncLocal<UiThread>();

        // Runs on this thread when an exception escapes posted work, and when the queue has drained.
        public Action<Exception> Unhandled = e => Console.Error.WriteLine("[UI] " + e);
        public Action Drained;

        internal static void Touch() => Volatile.Write(ref lastWork, Environment.TickCount64);

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;
        public override void Post(SendOrPostCallback d, object state) { if (!stopped) queue.Add(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state) { if (IsCurrent) d(state); else Invoke(() => d(state)).Wait(); }
        public override SynchronizationContext CreateCopy() => this;

        public void StartTimer(TimeSpan interval, Func<bool> tick)
        {
            lock (timers) timers.Add((Environment.TickCount64 + (long)interval.TotalMilliseconds, interval, tick));
            queue.Add(() => { });
        }

        // A new app process starts with none of the timers the last one left running.
        public void ClearTimers() { lock (timers) timers.Clear(); }

        // The app process ended: what it left queued, posted later or timed never runs.
        public void Stop() { stopped = true; ClearTimers(); queue.Add(() => { }); }

        public Task Invoke(Action action) => Invoke(() => { action(); return true; });

        public Task<T> Invoke<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (IsCurrent) done.SetResult(func());
            else queue.Add(() => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } });
            return done.Task;
        }

        // Settled: nothing ran for settleMs, nothing is queued, no timer is due within settleMs, no request is out.
        public bool Settled(int settleMs)
        {
            long now = Environment.TickCount64;
            lock (timers)
                return queue.Count == 0 && !running && Volatile.Read(ref requests) == 0 && now - Volatile.Read(ref lastWork) >= settleMs
                    && !timers.Any(t => t.due - now < settleMs);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            Owner.Value = this;
            while (!stopped)
            {
                Action work = null;
                long wait = 1000;
                lock (timers)
                {
                    long now = Environment.TickCount64;
                    int i = timers.FindIndex(t => t.due <= now);
                    if (i >= 0)
                    {
                        var t = timers[i];
                        timers.RemoveAt(i);
                        work = () => { if (t.tick()) lock (timers) timers.Add((Environment.TickCount64 + (long)t.every.TotalMilliseconds, t.every, t.tick)); };
                    }
                    else if (timers.Count > 0) wait = Math.Min(wait, timers.Min(x => x.due) - now);
                }
                if (work == null && !queue.TryTake(out work, (int)Math.Max(wait, 1)) || stopped) continue;
                running = true;
                try { work(); }
                catch (Exception e) { Unhandled?.Invoke(e); }
                finally { running = false; Touch(); }
                if (queue.Count == 0)
                    try { Drained?.Invoke(); } catch (Exception e) { Unhandled?.Invoke(e); }
            }
        }
    }

    // The app's HTTP handler, counted while a request is on the wire so that the host waits for its answer;
    // with the phone offline a request fails as it does on a phone without a network.
    public sealed class CountingHandler : DelegatingHandler
    {
        public CountingHandler(HttpMessageHandler inner) : base(inner) { }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!Xamarin.Essentials.DeviceStandIn.Online) throw new HttpRequestException("The phone has no network.");
            Interlocked.Increment(ref UiThread.requests);
            try { return await base.SendAsync(request, cancellationToken).ConfigureAwait(false); }
            finally { Interlocked.Decrement(ref UiThread.requests); UiThread.Touch(); }
        }
    }
}
