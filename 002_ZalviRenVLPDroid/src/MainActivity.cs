/*
 * Hosts the Xamarin.Forms app as the Android launcher activity. OnCreate sets up the platform
 * libraries and the camera API, locks phones to portrait, reuses or creates the App, asks for
 * location permission, then loads the App. A static field carries the App across activity
 * recreation: OnSaveInstanceState stores it, the next OnCreate takes and clears it, and OnDestroy
 * clears it when finishing. Sign-in results with data go to the identity client. Permission
 * results either close the app on a denial or go to the permissions plugin.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using System.Diagnostics;
using Microsoft.Identity.Client;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Droid.Camera;
using Plugin.Permissions;
using Xamarin.Essentials;
using FFImageLoading.Forms.Platform;
using System.Collections.Generic;

namespace ZalviRen.VLP.Droid
{
    /// <summary>
    /// The listed configuration changes are handled in place, so rotation or resizing does not
    /// recreate the activity and rebuild the Forms app.
    /// </summary>
    [Activity(Label = "Sensor Switch VLP", MainLauncher = true, ConfigurationChanges = ConfigChanges.Navigation | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.UiMode | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize | ConfigChanges.Density | ConfigChanges.LayoutDirection | ConfigChanges.FontScale)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Static so it outlives an activity instance, bridging OnSaveInstanceState and the next
        /// OnCreate.
        /// </summary>
        private static App restoreApp = null;
        private App app = null;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);

            CachedImageRenderer.Init(true);

            ApplicationState.Instance.ViewController = this;

            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            CameraRegistration.RegisterCameraAPI();
            Forms.Init(this, bundle);

            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            // Reusing the saved App keeps its Forms state across recreation. Clearing the field
            // stops a later launch from picking up the same instance.
            if (restoreApp != null)
            {
                app = restoreApp;
                restoreApp = null;
            }
            else
            {
                app = new App();
            }

            // The result is ignored. The request runs asynchronously, so the App loads either way
            // and the user's answer arrives in OnRequestPermissionsResult.
            ValidatePermissions();

            LoadApplication(app);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            restoreApp = app;
        }

        protected override void OnResume()
        {
            base.OnResume();
       
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // IsFinishing is true when the activity is really ending rather than being recreated.
            // Only then are the edit modes cancelled and the saved App dropped.
            if (IsFinishing)
            {
                EditMode.Instance.CancelSensorEditMode();
                EditMode.Instance.CancelSensorSettingsEditMode();

                restoreApp = null;
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only non-null results are forwarded, letting an interactive sign-in resume.
            if (data != null)
            {
                AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
            }
        }

        private bool ValidatePermissions()
        {
            // Runtime permissions start at API 23. Below that, the method grants by default and
            // returns true.
            if((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                List<string> requestLocationPermissions = new List<string>();
                requestLocationPermissions.Add(Android.Manifest.Permission.AccessFineLocation);

                List<string> permissionsRequest = new List<string>();
                foreach(string permission in requestLocationPermissions)
                {
                    if(CheckSelfPermission(permission) != Permission.Granted)
                    {
                        permissionsRequest.Add(permission);
                    }
                }

                if(permissionsRequest.Count > 0)
                {
                    // Request code 1 is the code OnRequestPermissionsResult checks. Returning
                    // false signals that a request is pending.
                    RequestPermissions(permissionsRequest.ToArray(), 1);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This method is called when we receive a response from the Request Permission dialog.
        /// The user can either Accept or Reject the permissions requested.
        /// If a permission was rejected, a dialog explains which functionality is unavailable and the app closes.
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="permissions"></param>
        /// <param name="grantResults"></param>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if(requestCode == 1)
            {
                for (int permissionIndex = 0; permissionIndex < permissions.Length; permissionIndex++)
                {
                    // The first denial shows a dialog and returns, so the plugin is not told. For
                    // example, ACCESS_FINE_LOCATION lowercased contains "location", which gives
                    // "BLE Permission Denied".
                    if(grantResults[permissionIndex] == Permission.Denied)
                    {
                        string permission = permissions[permissionIndex].ToLower();
                        string title = "Permission Denied";
                        string message = string.Empty;
                        if(permission.Contains("location"))
                        {
                            title = "BLE " + title;
                            message = "Since Location access has not been granted, this app will not be able to discover light fixtures.";
                        }
                        else if (permission.Contains("phone"))
                        {
                            title = "Phone State " + title;
                            message = "Since Phone State access has not been granted, this app will not be able to synchronize.";
                        }
                        else
                        {
                            // Any permission matching neither "location" nor "phone" is reported
                            // as storage.
                            title = "Storage " + title;
                            message = "Since Storage access has not been granted, this app will not be able to generate reports.";
                        }

                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetTitle(title);
                        builder.SetMessage(message);
                        builder.SetNeutralButton("Ok", (s, e) =>
                        {
                            // Dismissing the dialog closes the activity, so the app does not run
                            // without the permission.
                            Finish();
                        });
                        builder.Show();
                        return;
                    }
                }
            }

            // Reached when nothing was denied or the code is not 1. This lets the permissions
            // plugin complete its own pending requests.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
