// Stand-in for Android.Webkit's CookieManager and CookieSyncManager: the phone's web-view cookie
// store (kept in memory; nothing here loads web pages, so it only ever gets cleared).
using System.Collections.Generic;
using Android.Content;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class CookieManager
    {
        private readonly Dictionary<string, string> cookies = new Dictionary<string, string>();
        private readonly HashSet<string> sessionCookies = new HashSet<string>();

        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookies(IValueCallback callback)
        {
            bool removed = cookies.Count > 0;
            cookies.Clear();
            sessionCookies.Clear();
            callback?.OnReceiveValue(new Java.Lang.Boolean(removed));
        }

        public void RemoveAllCookie()
        {
            cookies.Clear();
            sessionCookies.Clear();
        }

        public void RemoveSessionCookie()
        {
            foreach (var name in sessionCookies)
                cookies.Remove(name);
            sessionCookies.Clear();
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
