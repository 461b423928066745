/*
 * Platform hook that clears the cookies stored by the web view.
 */
namespace ZalviRen.VLP.Azure {

    public interface IAzureAuthenticate {
        void ClearWebViewCookies();
    }
}
