// Stand-in for the phone's system side: it launches, recreates and closes the activity, keeps the
// windows shown over it (dialogs, permission prompts), opens URIs in "another app" and handles
// the back button. The host program drives it and shows its state as text.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace ZalviRen.Phone
{
    /// <summary>A window over the activity: a dialog or a permission prompt.</summary>
    public interface IPhoneWindow
    {
        string Title { get; }
        string Message { get; }
        IReadOnlyList<string> Items { get; }
        IReadOnlyList<string> Buttons { get; }
        Android.Widget.EditText Input { get; }
        bool Tap(string text);
        void Back();
    }

    public static class PhoneSystem
    {
        private static readonly List<IPhoneWindow> windows = new List<IPhoneWindow>();

        public static Activity CurrentActivity { get; private set; }

        /// <summary>Windows over the activity, oldest first.</summary>
        public static IReadOnlyList<IPhoneWindow> Windows => windows.ToList();

        /// <summary>The URI another app was opened with, while that app is in front.</summary>
        public static string OpenedUri { get; private set; }

        /// <summary>True once the activity has been finished and destroyed.</summary>
        public static bool Ended { get; private set; }

        /// <summary>The activity's label (ActivityAttribute), as the launcher and prompts show it.</summary>
        public static string AppLabel { get; private set; }

        public static void Launch(Type activityType, Bundle savedInstanceState = null)
        {
            var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(activityType, typeof(ActivityAttribute));
            AppLabel = attribute?.Label ?? activityType.Name;
            var activity = (Activity)Activator.CreateInstance(activityType);
            CurrentActivity = activity;
            activity.PerformCreate(savedInstanceState);
            if (activity.IsFinishing)
                return;
            activity.PerformStart();
            activity.PerformResume();
        }

        /// <summary>A configuration change as Android handles it: save state, destroy, create anew.</summary>
        public static void Recreate()
        {
            var old = CurrentActivity;
            var state = new Bundle();
            PauseAndStop(old);
            old.PerformSaveInstanceState(state);
            Destroy(old);
            Launch(old.GetType(), state);
        }

        public static void Back()
        {
            if (windows.Count > 0)
            {
                windows[windows.Count - 1].Back();
            }
            else if (OpenedUri != null)
            {
                // Back from the other app returns to ours.
                OpenedUri = null;
                CurrentActivity.PerformRestart();
                CurrentActivity.PerformStart();
                CurrentActivity.PerformResume();
            }
            else
            {
                CurrentActivity.OnBackPressed();
            }
        }

        /// <summary>The user closes the app.</summary>
        public static void Quit()
        {
            CurrentActivity.Finish();
        }

        public static void OpenUri(Uri uri)
        {
            OpenedUri = uri.ToString();
            PauseAndStop(CurrentActivity);
        }

        public static void AddWindow(IPhoneWindow window) => windows.Add(window);

        public static void RemoveWindow(IPhoneWindow window) => windows.Remove(window);

        internal static void OnFinish(Activity activity)
        {
            MainThread.Post(() =>
            {
                if (activity.IsDestroyed)
                    return;
                PauseAndStop(activity);
                Destroy(activity);
                if (activity == CurrentActivity)
                    Ended = true;
            });
        }

        /// <summary>Takes the activity out of the foreground: paused if resumed, stopped if started.</summary>
        private static void PauseAndStop(Activity activity)
        {
            if (activity.IsResumed)
                activity.PerformPause();
            if (activity.IsStarted)
                activity.PerformStop();
        }

        private static void Destroy(Activity activity)
        {
            activity.PerformDestroy();
            // The activity's own dialogs go with it; system prompts stay.
            windows.RemoveAll(w => w is AlertDialog);
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = new Permission[permissions.Length];
            var asked = new List<int>();
            for (int i = 0; i < permissions.Length; i++)
            {
                results[i] = activity.CheckSelfPermission(permissions[i]);
                if (results[i] != Permission.Granted)
                    asked.Add(i);
            }
            AskNext(permissions, results, asked, 0, requestCode);
        }

        /// <summary>One prompt per permission not yet granted; then the answers go to the activity.</summary>
        private static void AskNext(string[] permissions, Permission[] results, List<int> asked, int next, int requestCode)
        {
            if (next == asked.Count)
            {
                MainThread.Post(() => CurrentActivity.OnRequestPermissionsResult(requestCode, permissions, results));
                return;
            }
            int index = asked[next];
            AddWindow(new PermissionPrompt(permissions[index], granted =>
            {
                results[index] = granted ? Permission.Granted : Permission.Denied;
                if (granted)
                    PermissionStore.Grant(permissions[index]);
                AskNext(permissions, results, asked, next + 1, requestCode);
            }));
        }
    }
}
