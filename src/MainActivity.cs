/*
 * Hosts the launcher activity and routes two platform callbacks to the web view's chrome client
 * through the static GlobalChromeClient field. Runtime permission results for request code 101
 * complete a pending web permission prompt. Activity results for code 1 deliver the picked file to
 * the page's file chooser callback. The field is assigned from outside this class, so both
 * handlers do nothing while it is null.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Microsoft.Maui;
using System;
using LorveMex.Platforms.Android.Handlers;
using Android.Content;
using Microsoft.Maui.Controls.Handlers;
namespace LorveMex;

/// <summary>
/// The listed configuration changes are handled in place instead of recreating the activity, so
/// rotation or theme switches keep the current page.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize)]
public class MainActivity : MauiAppCompatActivity
{
    public static CustomWebChromeClient GlobalChromeClient;
    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        Window?.SetSoftInputMode(SoftInput.AdjustResize | SoftInput.StateHidden);
    }
    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        if (requestCode == 101)
            GlobalChromeClient?.HandlePermissionResult(grantResults);
    }
    protected override void OnActivityResult(int requestCode, Result result, Intent data)
    {
        base.OnActivityResult(requestCode, result, data);

        if (requestCode == 1)
        {
            if (GlobalChromeClient?.FilePathCallback != null)
            {
                Android.Net.Uri[] uris = null;
                // Only the single URI in data.Data is read; a cancelled pick or an empty result
                // sends null, which tells the page that no file was chosen.
                if (result == Result.Ok && data != null)
                {
                    var singleFile = data.Data;
                    if (singleFile != null)
                    {
                        uris = new[] { singleFile };
                    }
                }

                GlobalChromeClient.FilePathCallback.OnReceiveValue(uris);
                // Cleared after use so a later result cannot invoke the same callback twice.
                GlobalChromeClient.FilePathCallback = null;
                return;
            }
        }

        // default fallback
        if (GlobalChromeClient?.FilePathCallback != null)
        {
            // Any other request code still answers a pending chooser with null, so the page is not
            // left waiting for a file.
            GlobalChromeClient.FilePathCallback.OnReceiveValue(null);
            GlobalChromeClient.FilePathCallback = null;
        }
    }

}
