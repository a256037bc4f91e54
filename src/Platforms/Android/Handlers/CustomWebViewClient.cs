/*
 * Web view client that refuses pages with certificate errors and saves the ASP.NET Core
 * authentication cookie into app preferences after a page finishes loading. Saving happens only
 * for URLs under the /Admin, /client or /camera paths of sourceUrl, and never for a URL containing
 * /Login. MainPage reads the stored value back into CookieManager when its web view loads.
 */
using Android.Webkit;
using System;
using System.Linq;

namespace LorveMex.Platforms.Android.Handlers
{
    public class CustomWebViewClient : global::Android.Webkit.WebViewClient
    {
        private readonly string sourceUrl;
        private readonly global::Android.Content.Context _context;

        public CustomWebViewClient(string sourceUrl, global::Android.Content.Context context)
        {
            this.sourceUrl = sourceUrl;
            _context = context;
        }

        public override void OnReceivedSslError(global::Android.Webkit.WebView view, global::Android.Webkit.SslErrorHandler handler, global::Android.Net.Http.SslError error)
        {
            // Cancel aborts the load, so any certificate problem stops the page instead of letting
            // it proceed.
            handler.Cancel();
        }

        public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);

            var cookieManager = global::Android.Webkit.CookieManager.Instance;
            cookieManager.SetAcceptCookie(true);
            cookieManager.SetAcceptThirdPartyCookies(view, true);

            view.ImportantForAutofill = global::Android.Views.ImportantForAutofill.Yes;
            // Case-sensitive match anywhere in the URL, so a query string containing "/Login" also
            // skips saving.
            if (url.Contains("/Login"))
                return;

            var adminUrl = sourceUrl + "/Admin";  
            var clientUrl = sourceUrl + "/client";
            var cameraUrl = sourceUrl + "/camera";

            if (
           url.StartsWith(adminUrl, StringComparison.OrdinalIgnoreCase)
           || url.StartsWith(clientUrl, StringComparison.OrdinalIgnoreCase) || url.StartsWith(cameraUrl, StringComparison.OrdinalIgnoreCase))
            {
                // Only the first name=value pair containing the cookie name is kept, with the
                // leading space left by the split.
                var cookies = (cookieManager.GetCookie(url) ?? string.Empty).Split(';');
                var authCookie = cookies.FirstOrDefault(c => c.Contains(".AspNetCore.Cookies"));

                if (!string.IsNullOrEmpty(authCookie))
                {
                    var prefs = _context.GetSharedPreferences("APP_PREFS", global::Android.Content.FileCreationMode.Private);
                    var editor = prefs.Edit();
                    editor.PutString("SavedCookies", authCookie);
                    editor.PutLong("CookieSavedTime", DateTimeOffset.Now.ToUnixTimeMilliseconds());
                    // Commit writes the cookie and its save time synchronously before the method
                    // returns.
                    editor.Commit();

                    global::Android.Util.Log.Info("COOKIES", "Saved cookies");
                }
            }
        }
    }
}
