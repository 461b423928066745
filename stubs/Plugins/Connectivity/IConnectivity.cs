// Stand-in for Plugin.Connectivity.Abstractions: IConnectivity and its change event.
namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Plugin.Connectivity's interface also has ConnectionTypes, Bandwidths and reachability
    /// checks.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityChangedEventArgs : System.EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
