/*
 * Passes the process-wide System.Net DNS refresh timeout, in milliseconds, through to shared code
 * via the Xamarin.Forms dependency service; setting it changes the global value.
 */
using ZalviRen.VLP.Azure;
using System.Net;

[assembly: Xamarin.Forms.Dependency(typeof(ZalviRen.VLP.Droid.Azure.ServicePointManager))]
namespace ZalviRen.VLP.Droid.Azure
{
    class ServicePointManager : IServicePointManager
    {
        public int DnsRefreshTimeout
        {
            get
            {
                return System.Net.ServicePointManager.DnsRefreshTimeout;
            }
            set
            {
                System.Net.ServicePointManager.DnsRefreshTimeout = value;
            }
        }
    }
}
