// Stand-in for MAUI's Android layer: MauiApplication, MauiAppCompatActivity, Platform.CurrentActivity, IMauiContext.Context, DeviceInfo on Android, the window's and the WebView's handlers.
using System.Reflection;
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui.ApplicationModel
{
    public static class AndroidPlatform
    {
        static Activity? currentActivity;
        extension(Platform)
        {
            public static Activity? CurrentActivity { get => currentActivity; set => currentActivity = value; }
        }
        extension(IMauiContext mauiContext)
        {
            public Android.Content.Context? Context => mauiContext.Services.GetService(typeof(Android.Content.Context)) as Android.Content.Context;
        }
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiApplication(IntPtr handle, JniHandleOwnership ownership) : Android.App.Application(handle, ownership)
    {
        public static MauiApplication Current { get; private set; } = null!;
        public IServiceProvider Services { get; private set; } = null!;
        public IApplication Application { get; private set; } = null!;
        protected abstract Hosting.MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Current = this;
            Services = CreateMauiApp().Services;
            Application = (IApplication)Services.GetService(typeof(IApplication))!;
            typeof(DeviceInfo).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [new AndroidDeviceInfo()]);
        }

        /// <summary>
        /// Gives fixed values, where MAUI's DeviceInfo on Android reads them from the device.
        /// </summary>
        sealed class AndroidDeviceInfo : IDeviceInfo
        {
            public string Model => "Stand-in";
            public string Manufacturer => "Stand-in";
            public string Name => "Stand-in";
            public string VersionString => "14";
            public Version Version => new(14, 0);
            public DevicePlatform Platform => DevicePlatform.Android;
            public DeviceIdiom Idiom => DeviceIdiom.Phone;
            public DeviceType DeviceType => DeviceType.Virtual;
        }
    }

    // Its MauiContext's services: the activity as Context, the app's services, and pages whose WebViews have their Android handler.
    public class MauiAppCompatActivity : Activity, IServiceProvider
    {
        MauiContext? mauiContext;

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ApplicationModel.Platform.CurrentActivity = this;
            var window = MauiApplication.Current.Application.CreateWindow(null);
            var handler = new ActivityWindowHandler(this);
            handler.SetMauiContext(mauiContext = new MauiContext(this));
            window.Handler = handler;
            ((Controls.IShellContentController)((Controls.Shell)window.Content!).CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
        }

        public object? GetService(Type serviceType)
        {
            if (serviceType == typeof(Android.Content.Context)) return this;
            if (!serviceType.IsSubclassOf(typeof(Controls.Page))) return MauiApplication.Current.Services.GetService(serviceType);
            var page = (Controls.Page)Activator.CreateInstance(serviceType)!;
            foreach (var webView in page.GetVisualTreeDescendants().OfType<IWebView>())
            {
                var handler = new AndroidWebViewHandler();
                handler.SetMauiContext(mauiContext!);
                webView.Handler = handler;
            }
            return page;
        }

        sealed class ActivityWindowHandler(Activity activity) : WindowHandler
        {
            protected override object CreatePlatformElement() => activity;
        }
    }

    // Loads the page's Source into the Android WebView, raising Navigating before and Navigated after, as MAUI's Android client does.
    public sealed class AndroidWebViewHandler() : WebViewHandler(new PropertyMapper<IWebView, AndroidWebViewHandler>(Mapper) { [nameof(IWebView.Source)] = (h, v) => v.Source?.Load(h) }), IWebViewDelegate
    {
        protected override object CreatePlatformView() => new Android.Webkit.WebView();

        public void LoadUrl(string? url)
        {
            if (VirtualView.Navigating(WebNavigationEvent.NewPage, url!)) return;
            ((Android.Webkit.WebView)PlatformView).LoadUrl(url!);
            VirtualView.Navigated(WebNavigationEvent.NewPage, url!, WebNavigationResult.Success);
        }

        // Does nothing, where MAUI's Android handler loads the HTML into the WebView.
        public void LoadHtml(string? html, string? baseUrl) { }
    }
}
