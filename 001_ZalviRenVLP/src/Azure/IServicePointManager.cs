/*
 * Platform hook exposing a settable DNS refresh timeout, used by AzureHttpHandler.
 */
namespace ZalviRen.VLP.Azure {
    public interface IServicePointManager {
        int DnsRefreshTimeout { get; set; }
    }
}
