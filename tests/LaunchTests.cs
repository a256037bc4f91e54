using Android.Views;
using Android.Webkit;
using LorveMex.Platforms.Android.Handlers;
using LorveMex.StandIn;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Xunit;

// The stand-in device is one, with static state: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorveMex.Tests;

public static class Launched
{
    // Starts the app as the stand-in's Main does and gives the Android WebView of the page it shows.
    public static Android.Webkit.WebView Launch()
    {
        // MainLooper.Run drains its queue before returning, so anything the app posted while
        // starting has already run when the window is read.
        AndroidHost.Launch();
        var shell = (Shell)Microsoft.Maui.Controls.Application.Current!.Windows[0].Page!;
        var webView = (Microsoft.Maui.Controls.WebView)((ContentPage)shell.CurrentPage).Content;
        return (Android.Webkit.WebView)webView.Handler!.PlatformView!;
    }
}

public class LaunchTests
{
    [Fact]
    public void LaunchShowsThePortalInTheSetUpWebView()
    {
        // Only Console.Out is captured, and Log.Info writes to standard error, so the Loading and
        // Loaded lines must come from writes to standard output. The finally block restores the
        // console even if the launch throws.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        Android.Webkit.WebView webView;
        try { webView = Launched.Launch(); }
        finally { Console.SetOut(console); }

        Assert.Equal("https://portal.example", webView.Url);
        Assert.Contains("Loading: https://portal.example", output.ToString());
        Assert.Contains("Loaded: https://portal.example", output.ToString());

        // WebSettings' own defaults are the opposite for MediaPlaybackRequiresUserGesture,
        // MixedContentMode and DisplayZoomControls, so these checks pass only if the app sets
        // them.
        var settings = webView.Settings;
        Assert.True(settings.JavaScriptEnabled && settings.DomStorageEnabled && settings.AllowFileAccess);
        Assert.False(settings.MediaPlaybackRequiresUserGesture);
        Assert.Equal(MixedContentHandling.CompatibilityMode, settings.MixedContentMode);
        Assert.True(settings.UseWideViewPort && settings.LoadWithOverviewMode);
        Assert.False(settings.BuiltInZoomControls || settings.DisplayZoomControls);
        Assert.True(webView.Focusable && webView.FocusableInTouchMode);
        Assert.Equal(ImportantForAutofill.Yes, webView.ImportantForAutofill);

        // The view client may be any subclass of CustomWebViewClient. The chrome client must be
        // exactly CustomWebChromeClient and the same instance as MainActivity.GlobalChromeClient.
        Assert.IsAssignableFrom<CustomWebViewClient>(webView.WebViewClient);
        Assert.IsType<CustomWebChromeClient>(webView.WebChromeClient);
        Assert.Same(webView.WebChromeClient, MainActivity.GlobalChromeClient);

        var activity = Assert.IsType<MainActivity>(Platform.CurrentActivity);
        Assert.Equal(SoftInput.AdjustResize | SoftInput.StateHidden, activity.Window.SoftInputMode);
    }
}
