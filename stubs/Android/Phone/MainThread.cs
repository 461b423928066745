// Stand-in for the phone's main (UI) thread and its looper: one thread runs every posted piece of
// work in order, and its SynchronizationContext sends async continuations back to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace ZalviRen.Phone
{
    public static class MainThread
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static Thread thread;
        private static int pending;
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static long lastWork;

        /// <summary>Raised on the main thread after each piece of work (the renderer's pass).</summary>
        public static event Action WorkDone;

        /// <summary>Raised on the main thread when a piece of work throws: the app has crashed.</summary>
        public static event Action<Exception> Crashed;

        public static bool IsCurrent => Thread.CurrentThread == thread;

        public static void Start()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            Interlocked.Exchange(ref lastWork, clock.ElapsedMilliseconds);
            queue.Add(action);
        }

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            var done = new ManualResetEventSlim();
            Exception error = null;
            Post(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Waits until the main thread's queue is empty and, for the last idleMs, the app has used
        /// under a tenth of that time on the processor (or capMs have passed), so the screen is read
        /// after the app has settled, background work included.
        /// </summary>
        public static void WaitIdle(int idleMs, int capMs)
        {
            long start = clock.ElapsedMilliseconds;
            var samples = new Queue<(long Time, double Cpu)>();
            while (clock.ElapsedMilliseconds - start < capMs)
            {
                Thread.Sleep(10);
                long now = clock.ElapsedMilliseconds;
                double cpu = Environment.CpuUsage.TotalTime.TotalMilliseconds;
                samples.Enqueue((now, cpu));
                while (samples.Count > 1 && now - samples.Peek().Time > idleMs)
                    samples.Dequeue();
                bool windowFull = now - start >= idleMs && now - Interlocked.Read(ref lastWork) >= 10;
                if (windowFull && Volatile.Read(ref pending) == 0 && cpu - samples.Peek().Cpu < idleMs / 10.0)
                    return;
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadSynchronizationContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    WorkDone?.Invoke();
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                finally
                {
                    Interlocked.Exchange(ref lastWork, clock.ElapsedMilliseconds);
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        private class MainThreadSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => MainThread.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
