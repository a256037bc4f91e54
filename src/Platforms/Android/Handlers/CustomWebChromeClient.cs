/*
 * Bridges web page requests for camera, microphone and file upload to Android. Permission prompts
 * from an https origin are granted at once when the app already holds the needed runtime
 * permissions. Otherwise the request is parked in currentRequest and the activity asks the user
 * with code 101, and HandlePermissionResult later grants or denies it. File chooser requests store
 * the page's callback in FilePathCallback and launch a picker activity, and whichever result path
 * runs must deliver a value and clear the field.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Webkit.WebChromeClient;
using AndroidX.Core.App;
using Microsoft.Maui.Controls.Handlers;

namespace LorveMex.Platforms.Android.Handlers
{
    public class CustomWebChromeClient : global::Android.Webkit.WebChromeClient
    {
        private readonly Microsoft.Maui.IMauiContext _mauiContext;
        /// <summary>
        /// Holds at most one pending web permission request; a second request arriving before the
        /// result overwrites it.
        /// </summary>
        private global::Android.Webkit.PermissionRequest currentRequest;
        /// <summary>
        /// Public so MainActivity can complete it from OnActivityResult; non-null means the page is
        /// waiting for a file selection.
        /// </summary>
        public global::Android.Webkit.IValueCallback FilePathCallback;
        public CustomWebChromeClient(Microsoft.Maui.IMauiContext mauiContext)
        {
            _mauiContext = mauiContext;
        }
        public override void OnPermissionRequest(global::Android.Webkit.PermissionRequest request)
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            // Non-https origins are denied before any resource is checked, and so is a null
            // origin, because its null scheme never equals "https".
            if (!string.Equals(request.Origin?.Scheme, "https", StringComparison.OrdinalIgnoreCase))
            {
                request.Deny();
                return;
            }
            var resources = request.GetResources();
            bool wantsVideo = resources.Contains(global::Android.Webkit.PermissionRequest.ResourceVideoCapture);
            bool wantsAudio = resources.Contains(global::Android.Webkit.PermissionRequest.ResourceAudioCapture);

            // Grant receives the whole resource array, so other resources in the same request are
            // granted along with video or audio; a request with neither is denied.
            if (wantsVideo || wantsAudio)
            {
                var permissionsToRequest = new System.Collections.Generic.List<string>();

                // Only permissions not yet held are collected; for example, wanting both with the
                // camera already granted yields just RecordAudio.
                if (wantsVideo && AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity, global::Android.Manifest.Permission.Camera) != global::Android.Content.PM.Permission.Granted)
                    permissionsToRequest.Add(global::Android.Manifest.Permission.Camera);

                if (wantsAudio && AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity, global::Android.Manifest.Permission.RecordAudio) != global::Android.Content.PM.Permission.Granted)
                    permissionsToRequest.Add(global::Android.Manifest.Permission.RecordAudio);

                if (permissionsToRequest.Count == 0)
                {
                    // دسترسی از قبل داده شده
                    request.Grant(resources);
                }
                else
                {
                    currentRequest = request;
                    // Code 101 must match the check in MainActivity.OnRequestPermissionsResult,
                    // which forwards the grant results here.
                    Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.RequestPermissions(permissionsToRequest.ToArray(), 101);
                }
            }
            else
            {
                request.Deny();
            }
        }


        public override bool OnShowFileChooser(global::Android.Webkit.WebView webView, global::Android.Webkit.IValueCallback filePathCallback, global::Android.Webkit.WebChromeClient.FileChooserParams fileChooserParams)
        {
            var activity = _mauiContext.Context as global::Android.App.Activity;
            // Checked before the callback is stored, so a false return leaves FilePathCallback
            // unchanged.
            if (activity == null) return false;

            // Stored before launching so the activity result can reach it; it replaces any earlier
            // pending callback.
            FilePathCallback = filePathCallback;

            try
            {
                // Create an Intent for file picking
                var intent = fileChooserParams.CreateIntent();
                intent.AddCategory(global::Android.Content.Intent.CategoryOpenable);
                intent.SetType("*/*");
                intent.PutExtra(global::Android.Content.Intent.ExtraMimeTypes, new[] {
                "image/*",
                "application/pdf",
                "application/msword",
                "application/vnd.openxmlformats-officedocument.wordprocessingml.document"
            });
                // Start the file picker intent
                activity.StartActivityForResult(intent, 1);

                // Returning true commits to answering FilePathCallback later; MainActivity does so
                // when a result arrives with request code 1.
                return true; // Indicating that we've handled the file chooser request
            }
            catch (Exception ex)
            {
                // The callback is answered with null and cleared, so no later result reaches it.
                Console.WriteLine($"Error showing file chooser: {ex}");

                // Release the file path callback in case of error
                FilePathCallback?.OnReceiveValue(null);
                FilePathCallback = null;

                return false;
            }
        }

        /// <summary>
        /// Called by MainActivity with the results of the code 101 request; an empty array or any
        /// denial denies the whole web request.
        /// </summary>
        public void HandlePermissionResult(global::Android.Content.PM.Permission[] grantResults)
        {
            if (currentRequest == null)
                return;

            // For example, [Granted, Denied] for camera and audio denies both, while [Granted]
            // grants every resource the page asked for.
            if (grantResults.Length > 0 && grantResults.All(r => r == global::Android.Content.PM.Permission.Granted))
                currentRequest.Grant(currentRequest.GetResources());
            else
                currentRequest.Deny();

            // Cleared so a stray later result has no request to act on.
            currentRequest = null;
        }

        /// <summary>
        /// Another completion path for the file chooser: it acts only for request code 100 with a
        /// pending callback, and returns whether it consumed the result.
        /// </summary>
        public bool HandleActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent data)
        {
            if (requestCode != 100 || FilePathCallback == null)
                return false;

            try
            {
                // If user cancelled the picker
                if (resultCode == global::Android.App.Result.Canceled)
                {
                    FilePathCallback.OnReceiveValue(null);
                }
                else if (resultCode == global::Android.App.Result.Ok && data != null)
                {
                    // Get the selected files and return them to the WebView
                    var results =  WebChromeClient.FileChooserParams.ParseResult((int)resultCode, data);
                    // ParseResult turns the result intent into the URI array, which may hold
                    // several files or be null.
                    FilePathCallback.OnReceiveValue(results);
                }
                else
                {
                    FilePathCallback.OnReceiveValue(null);
                }

                return true;
            }
            finally
            {
                // The finally block clears the callback even if delivering a value throws, so it
                // is never answered twice.
                FilePathCallback = null;
            }
        }
    }

}
