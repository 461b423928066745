// Stand-in for Android.Webkit's CookieManager and CookieSyncManager: the phone's web-view cookie
// store (nothing here loads web pages, so it never holds a cookie and clearing it has nothing to do).
using Android.Content;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        /// <summary>The callback, if any, hears that no cookie was removed, as the store is empty.</summary>
        public void RemoveAllCookies(IValueCallback callback)
        {
            callback?.OnReceiveValue(new Java.Lang.Boolean(false));
        }

        public void RemoveAllCookie()
        {
        }

        public void RemoveSessionCookie()
        {
        }

        /// <summary>Writes the store to storage; this store lives in memory only.</summary>
        public void Flush()
        {
        }
    }

    public class CookieSyncManager
    {
        private static CookieSyncManager instance;

        public static CookieSyncManager CreateInstance(Context context)
        {
            return instance ?? (instance = new CookieSyncManager());
        }

        public void StartSync()
        {
        }

        public void StopSync()
        {
        }

        public void Sync()
        {
            CookieManager.Instance.Flush();
        }
    }
}

namespace Java.Lang
{
    public class Object
    {
    }

    public class Boolean : Object
    {
        public Boolean(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }
}
