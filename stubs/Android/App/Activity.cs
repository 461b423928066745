// Stand-in for Android.App.Activity, ActivityAttribute and Result: the lifecycle methods the head
// overrides, Finish, permissions and orientation. The phone (ZalviRen.Phone.PhoneSystem) drives the
// lifecycle through the Perform* methods, as Android's framework does.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using ZalviRen.Phone;

namespace Android.App
{
    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        public bool IsResumed { get; private set; }

        public bool IsStarted { get; private set; }

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnRestart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnSaveInstanceState(Bundle outState) { }

        protected virtual void OnDestroy() { }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        /// <summary>Android's back button: by default the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>Marks the activity finishing; the phone then pauses, stops and destroys it.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            PhoneSystem.OnFinish(this);
        }

        public Permission CheckSelfPermission(string permission)
        {
            return PermissionStore.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            PhoneSystem.RequestPermissions(this, permissions, requestCode);
        }

        // Called by the phone, as Android's framework calls the lifecycle.
        public void PerformCreate(Bundle savedInstanceState)
        {
            // Plugin.Permissions asks through the current activity.
            Plugin.Permissions.PermissionsImplementation.PlatformCheck = p => CheckSelfPermission(p) == Permission.Granted;
            Plugin.Permissions.PermissionsImplementation.PlatformRequest = RequestPermissions;
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            IsStarted = true;
            OnStart();
        }

        public void PerformRestart() => OnRestart();

        public void PerformResume()
        {
            IsResumed = true;
            OnResume();
        }

        public void PerformPause()
        {
            IsResumed = false;
            OnPause();
        }

        public void PerformStop()
        {
            IsStarted = false;
            OnStop();
        }

        public void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);

        public void PerformDestroy()
        {
            IsDestroyed = true;
            OnDestroy();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    /// <summary>The application object; Context is the application-wide context.</summary>
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }
}
