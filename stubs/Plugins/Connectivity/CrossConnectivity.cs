// Stand-in for Plugin.Connectivity: the backend answers in-process, so the phone is online
// unless ZALVIREN_NETWORK=off says it has no network.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> implementation = new Lazy<IConnectivity>(() => new Connectivity());

        public static IConnectivity Current => implementation.Value;
    }

    class Connectivity : IConnectivity
    {
        public bool IsConnected => Environment.GetEnvironmentVariable("ZALVIREN_NETWORK") != "off";

        public event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}
