/*
 * Keeps a process-wide list of receivers, held by weak references, and delivers string messages to
 * them on the UI thread. Receivers register through the single shared instance. Because the
 * references are weak, registering does not keep a receiver alive, and each send drops entries
 * whose targets have been collected.
 */
using ZalviRen.VLP.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZalviRen.VLP.Utils
{
    public class BroadcastManager
    {
        private static BroadcastManager instance = new BroadcastManager();

        public static BroadcastManager Instance => instance;

        private List<WeakReference<BroadcastReceiver>> receivers = new List<WeakReference<BroadcastReceiver>>();

        private BroadcastManager() { }

        public void RegisterWeak(BroadcastReceiver receiver)
        {
            receivers.Add(new WeakReference<BroadcastReceiver>(receiver));
        }

        public void SendMessage(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Walks the list backwards so that RemoveAt(i) does not shift entries still to be
                // visited.
                for (int i = receivers.Count - 1; i >= 0; i--)
                {
                    if (receivers[i].TryGetTarget(out BroadcastReceiver receiver))
                    {
                        receiver.OnBroadcastReceived(message);
                    }
                    else
                    {
                        receivers.RemoveAt(i);
                    }
                }
            });
        }
    }
}
