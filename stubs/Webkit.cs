// Stand-in for Android.Webkit: the WebView, its settings and clients, and the cookie jar, as src/ and the tests call them.
namespace Android.Webkit
{
    using Android.Content;

    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }
    public interface IValueCallback { void OnReceiveValue(object? value); }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public bool AllowFileAccess { get; set; }
        public MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
    }

    public class WebView
    {
        public WebSettings Settings { get; } = new();
        public Views.ImportantForAutofill ImportantForAutofill { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public string? Url { get; private set; }
        public WebViewClient? WebViewClient { get; private set; }
        public WebChromeClient? WebChromeClient { get; private set; }
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient? client) => WebChromeClient = client;
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
        public void LoadUrl(string url)
        {
            Url = url;
            // Calls the client's OnPageFinished at once on the caller's thread, where Android
            // loads the page asynchronously and reports it later.
            WebViewClient?.OnPageFinished(this, url);
        }
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new();
        readonly Dictionary<string, Dictionary<string, string>> jars = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Ignored, so cookies are always accepted, unlike Android.
        /// </summary>
        public void SetAcceptCookie(bool accept) { }
        public void SetAcceptThirdPartyCookies(WebView webview, bool accept) { }
        public void Flush() { }
        public void SetCookie(string url, string value)
        {
            // Keeps only the name and value per host, and drops the path, the expiry and flags
            // such as secure.
            var pair = value.Split(';')[0];
            var i = pair.IndexOf('=');
            var host = new System.Uri(url).Host;
            if (!jars.TryGetValue(host, out var jar)) jars[host] = jar = new();
            jar[pair[..i].Trim()] = pair[(i + 1)..].Trim();
        }
        public string? GetCookie(string url)
        {
            return jars.TryGetValue(new System.Uri(url).Host, out var jar) && jar.Count > 0 ? string.Join("; ", jar.Select(c => $"{c.Key}={c.Value}")) : null;
        }
        public void RemoveAllCookies(IValueCallback? callback)
        {
            jars.Clear();
            // Answers true at once even when the jar was empty, where Android answers later with
            // whether any cookie was removed.
            callback?.OnReceiveValue(true);
        }
    }

    public class SslErrorHandler
    {
        public bool Cancelled { get; private set; }
        public void Cancel() => Cancelled = true;
    }

    public class WebViewClient
    {
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Net.Http.SslError error) => handler.Cancel();
    }

    public class PermissionRequest(Net.Uri origin, string[] resources)
    {
        public const string ResourceVideoCapture = "android.webkit.resource.VIDEO_CAPTURE", ResourceAudioCapture = "android.webkit.resource.AUDIO_CAPTURE";
        public Net.Uri Origin => origin;
        public string[]? Granted { get; private set; }
        public bool Denied { get; private set; }
        public string[] GetResources() => resources;
        public void Grant(string[] resources) => Granted = resources;
        public void Deny() => Denied = true;
    }

    public class WebChromeClient
    {
        public virtual void OnPermissionRequest(PermissionRequest request) => request.Deny();
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public class FileChooserParams
        {
            public virtual Intent CreateIntent() => new();
            public static Net.Uri[]? ParseResult(int resultCode, Intent? data) =>
                resultCode == (int)App.Result.Ok && data?.Data is { } uri ? [uri] : null;
        }
    }
}
