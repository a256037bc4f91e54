using Android.Webkit;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;
using Application = Android.App.Application;
using Platform = Microsoft.Maui.ApplicationModel.Platform;
using WebView = Microsoft.Maui.Controls.WebView;

namespace LorveMex
{
    public partial class MainPage : ContentPage
    {


        string sourceUrl = "https://portal.example"; // آدرس امن، اجباری

        public MainPage()
        {
            InitializeComponent();
            webView.Source = sourceUrl;
            webView.Loaded += MyWebView_Loaded;
        }
        private void MyWebView_Loaded(object sender, EventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var nativeHandler = webView.Handler;
                if (nativeHandler is not null)
                {
                    if (nativeHandler.PlatformView is Android.Webkit.WebView androidWebView)
                    {
                        androidWebView.ImportantForAutofill = global::Android.Views.ImportantForAutofill.Yes;

                        // کانتکست برای کوکی‌ها
                        var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? Android.App.Application.Context;


                        var cookieManager = Android.Webkit.CookieManager.Instance;
                        cookieManager.SetAcceptCookie(true);

                        // فقط کوکی ASP.NET Core Cookies را از SharedPreferences لود کن
                        var prefs = Android.App.Application.Context.GetSharedPreferences("APP_PREFS", Android.Content.FileCreationMode.Private);
                        var savedCookie = prefs.GetString("SavedCookies", null);
                        if (!string.IsNullOrEmpty(savedCookie))
                        {
                            cookieManager.SetCookie(sourceUrl, savedCookie);
                            cookieManager.Flush();
                        }

                        // تنظیمات مهم WebView

                        androidWebView.Settings.JavaScriptEnabled = true;
                        androidWebView.Settings.DomStorageEnabled = true;
                        androidWebView.Settings.MediaPlaybackRequiresUserGesture = false;
                        androidWebView.Settings.AllowFileAccess = true;
                        androidWebView.Settings.MixedContentMode = Android.Webkit.MixedContentHandling.CompatibilityMode;
                        androidWebView.Settings.UseWideViewPort = true;
                        androidWebView.Settings.LoadWithOverviewMode = true;
                        androidWebView.Settings.BuiltInZoomControls = false;
                        androidWebView.Settings.DisplayZoomControls = false;
                        androidWebView.Focusable = true;
                        androidWebView.FocusableInTouchMode = true;

                        androidWebView.SetWebViewClient(new CustomWebViewClientWithScroll(sourceUrl, context));
                        var chromeClient = new LorveMex.Platforms.Android.Handlers.CustomWebChromeClient(nativeHandler.MauiContext);
                        androidWebView.SetWebChromeClient(chromeClient);
                        MainActivity.GlobalChromeClient = chromeClient;
#if DEBUG
                        // فعال‌سازی دیباگ، فقط در نسخهٔ Debug
                        Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
#endif

                    }
                }
            }
        }


        private class CustomWebViewClientWithScroll : LorveMex.Platforms.Android.Handlers.CustomWebViewClient
        {
            public CustomWebViewClientWithScroll(string sourceUrl, Android.Content.Context context) : base(sourceUrl, context)
            {
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
            }
        }
        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // نمایش لود شدن صفحه
            Console.WriteLine($"Loading: {e.Url}");
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // بعد از لود شدن صفحه
            Console.WriteLine($"Loaded: {e.Url}");
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var granted = await CheckAndRequestPermissionsAsync();
            if (!granted)
            {
                await DisplayAlert("اجازه دسترسی", "برای استفاده از دوربین و میکروفون لطفاً دسترسی‌ها را فعال کنید", "باشه");
                return;
            }
            await Permissions.RequestAsync<Permissions.Camera>();
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                var window = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.Window;
                window?.DecorView.SystemUiVisibility = (global::Android.Views.StatusBarVisibility)global::Android.Views.SystemUiFlags.Fullscreen;
                window?.SetSoftInputMode(global::Android.Views.SoftInput.AdjustResize | global::Android.Views.SoftInput.StateHidden);
            }
        }

        public async Task<bool> CheckAndRequestPermissionsAsync()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
                status = await Permissions.RequestAsync<Permissions.Camera>();

            return status == PermissionStatus.Granted;
        }
    }
}
