using Microsoft.Identity.Client;

namespace ZalviRen.VLP
{
    /// <summary>
    /// Delegate used to track foreground/background state
    /// </summary>
    /// <param name="foreground">True when the app is in the foreground</param>

    public delegate void OnApplicationStateChanged (bool foreground);

    /// <summary>
    /// Singleton ApplicationState
    /// </summary>
    public class ApplicationState {
        private static ApplicationState instance;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static ApplicationState Instance {
            get {
                // Created on first access. The constructor is private, so this is the only way to
                // get an instance.
                if (instance == null) {
                    instance = new ApplicationState ();
                }
                return instance;
            }
        }

        public IPublicClientApplication AuthenticationClient { get; set; }
        public object ViewController { get; set; }

        private ApplicationState () {
        }

        bool foreground;
        /// <summary>
        /// The application state foreground/background event
        /// </summary>
        public event OnApplicationStateChanged ApplicationStateChangedEvent;

        /// <summary>
        /// True when app is in the foreground
        /// </summary>
        /// <value><c>true</c> if this instance is foreground; otherwise, <c>false</c>.</value>
        public bool IsForeground {
            get {
                return foreground;
            }
            private set {
                // Raises the event only on a real change. The field starts false, so the first
                // OnStart raises true, OnResume after OnStart raises nothing, and OnSleep before
                // any start raises nothing.
                if (foreground != value) {
                    foreground = value;
                    // Handlers run synchronously on the caller's thread, and nothing is raised
                    // when there are no subscribers.
                    ApplicationStateChangedEvent?.Invoke (foreground);
                }
            }
        }

        /// <summary>
        /// Call when the application starts
        /// </summary>
        public void OnStart () {
            IsForeground = true;
        }

        /// <summary>
        /// Call when the application resumes
        /// </summary>
        public void OnResume () {
            IsForeground = true;
        }

        /// <summary>
        /// Call when the application goes to sleep
        /// </summary>
        public void OnSleep () {
            IsForeground = false;
        }
    }
}
