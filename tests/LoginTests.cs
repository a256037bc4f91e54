/*
 * Checks that the login cookie is written to the preferences only on an admin page, and that it is
 * put back into the cookie jar at the next launch. It also checks that a certificate error cancels
 * the page. LaunchWith empties the jar and resets both preference keys before each start, so no
 * earlier test's cookie or time carries over.
 */
using Android.Content;
using Android.Webkit;
using Xunit;

namespace LorveMex.Tests;

public class LoginTests
{
    const string Portal = "https://portal.example";
    static readonly ISharedPreferences Prefs = new Context().GetSharedPreferences("APP_PREFS", FileCreationMode.Private);

    static Android.Webkit.WebView LaunchWith(string? savedCookie)
    {
        CookieManager.Instance.RemoveAllCookies(null);
        Prefs.Edit().PutString("SavedCookies", savedCookie).PutLong("CookieSavedTime", 0).Commit();
        return Launched.Launch();
    }

    [Fact]
    public void TheLoginSavedOnAnAdminPageIsRestoredAtTheNextLaunch()
    {
        var webView = LaunchWith(null);
        Assert.Null(CookieManager.Instance.GetCookie(Portal));

        CookieManager.Instance.SetCookie(Portal, "lang=fa; path=/");
        CookieManager.Instance.SetCookie(Portal, ".AspNetCore.Cookies=ticket; path=/; secure; httponly");
        var before = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        webView.LoadUrl(Portal + "/Admin/Index");
        // The stored value starts with a space: in the jar's string "lang=fa;
        // .AspNetCore.Cookies=ticket" the auth cookie follows "; ". The lang cookie is not kept.
        Assert.Equal(" .AspNetCore.Cookies=ticket", Prefs.GetString("SavedCookies", null));
        // The save time must lie between the clock readings taken before and after the load, in
        // Unix milliseconds.
        Assert.InRange(Prefs.GetLong("CookieSavedTime", 0), before, DateTimeOffset.Now.ToUnixTimeMilliseconds());

        LaunchWith(Prefs.GetString("SavedCookies", null));
        Assert.Equal(".AspNetCore.Cookies=ticket", CookieManager.Instance.GetCookie(Portal));
    }

    [Theory]
    [InlineData("/Admin/Login", true)]
    [InlineData("/about", true)]
    [InlineData("/client/orders", false)]
    public void OtherPagesSaveNothing(string path, bool loggedIn)
    {
        var webView = LaunchWith(null);
        if (loggedIn) CookieManager.Instance.SetCookie(Portal, ".AspNetCore.Cookies=ticket");
        webView.LoadUrl(Portal + path);
        Assert.Null(Prefs.GetString("SavedCookies", null));
        Assert.Equal(0, Prefs.GetLong("CookieSavedTime", 0));
    }

    [Fact]
    public void APageWhoseCertificateFailsIsRefused()
    {
        // Launches without LaunchWith, since only the client's answer to the certificate error
        // matters here.
        var webView = Launched.Launch();
        var handler = new SslErrorHandler();
        webView.WebViewClient!.OnReceivedSslError(webView, handler, new Android.Net.Http.SslError());
        Assert.True(handler.Cancelled);
    }
}
