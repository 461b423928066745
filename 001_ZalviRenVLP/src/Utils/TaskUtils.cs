/*
 * Runs or awaits work on the UI thread while the caller awaits it from any thread. Each
 * main-thread helper posts a delegate with Device.BeginInvokeOnMainThread from a thread-pool task
 * and blocks that pool thread on a ManualResetEventSlim until the delegate finishes. It then
 * rethrows any captured exception, or returns the captured result, to the caller. TaskWithTimeout
 * instead races a continuation of the task against a delay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalviRen.VLP.Utils
{
    public static class TaskUtils
    {
        public static async Task AwaitTaskOnMainThreadAsync(Task task)
        {
            // Set by the main-thread delegate after the task ends, on both the success and the
            // exception path, so the wait below is released either way.
            System.Threading.ManualResetEventSlim threadLock = new System.Threading.ManualResetEventSlim();
            threadLock.Reset();

            Exception resultException = null;

            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(new Action(async () => {
                    try
                    {
                        await task;
                    }
                    catch (Exception e)
                    {
                        resultException = e;
                    }
                    threadLock.Set();
                }));

                // Blocks a thread-pool thread rather than the caller's thread while the main
                // thread runs the task.
                threadLock.Wait();
            });

            if (resultException != null)
            {
                // Rethrowing the captured exception object restarts its stack trace at this line.
                throw resultException;
            }
        }

        /// <summary>
        /// Uses the same handshake as the non-generic overload; the task's result is stored in a
        /// local on the main thread and returned after the wait.
        /// </summary>
        public static async Task<T> AwaitTaskOnMainThreadAsync<T>(Task<T> task)
        {
            System.Threading.ManualResetEventSlim threadLock = new System.Threading.ManualResetEventSlim();
            threadLock.Reset();

            T result = default(T);
            Exception resultException = null;

            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(new Action(async () => {
                    try
                    {
                        result = await task;
                    }
                    catch (Exception e)
                    {
                        resultException = e;
                    }
                    threadLock.Set();
                }));

                threadLock.Wait();
            });

            if (resultException != null)
            {
                throw resultException;
            }

            return result;
        }

        /// <summary>
        /// Runs a synchronous delegate on the main thread and returns its value; an exception from
        /// func is caught there and rethrown to the awaiting caller.
        /// </summary>
        public static async Task<T> RunOnMainThreadAsync<T>(Func<T> func)
        {
            System.Threading.ManualResetEventSlim threadLock = new System.Threading.ManualResetEventSlim();
            threadLock.Reset();

            T result = default(T);
            Exception resultException = null;

            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(new Action(() => {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        resultException = e;
                    }
                    threadLock.Set();
                }));

                threadLock.Wait();
            });

            if (resultException != null)
            {
                throw resultException;
            }

            return result;
        }

        public async static Task<Task> TaskWithTimeout(Task task, int timeoutMs)
        {
            // An OnlyOnFaulted continuation runs if the task faults and is cancelled otherwise, so
            // it finishes whenever the task finishes, in any state. Example: a task ending after
            // 200 ms with timeoutMs 1000 yields the task itself. With timeoutMs 100 the result is
            // null and the task keeps running.
            var timeoutTask = task.ContinueWith(previous => { }, TaskContinuationOptions.OnlyOnFaulted);

            if (await Task.WhenAny(timeoutTask, Task.Delay(timeoutMs)) == timeoutTask)
                return task;

            return null;
        }
    }
}
