using Android;
using Android.App;
using Android.Content;
using Android.Webkit;
using Microsoft.Maui.ApplicationModel;
using Xunit;

namespace LorveMex.Tests;

public class PageAccessTests
{
    const string Video = PermissionRequest.ResourceVideoCapture, Audio = PermissionRequest.ResourceAudioCapture;

    /// <summary>
    /// Keeps every value it receives in order, so a test can check that the page was answered
    /// exactly once and with what.
    /// </summary>
    sealed class Callback : IValueCallback
    {
        public List<object?> Values { get; } = new();
        public void OnReceiveValue(object? value) => Values.Add(value);
    }

    /// <summary>
    /// Makes building the picker intent throw, to exercise the path where no picker can be opened.
    /// </summary>
    sealed class BrokenChooser : WebChromeClient.FileChooserParams
    {
        public override Intent CreateIntent() => throw new InvalidOperationException("no picker");
    }

    static (Android.Webkit.WebView WebView, WebChromeClient Client, MainActivity Activity) Launch(params string[] held)
    {
        // HeldPermissions is static, and AnswerPermissions(true) adds to it, so it is cleared
        // first to keep earlier grants out of this test.
        Context.HeldPermissions.Clear();
        Context.HeldPermissions.UnionWith(held);
        var webView = Launched.Launch();
        return (webView, webView.WebChromeClient!, (MainActivity)Platform.CurrentActivity!);
    }

    /// <summary>
    /// Only the camera is held in each case: a plain-http origin asking for video is denied, an
    /// unknown resource is denied, and an https origin asking for video is granted, all without
    /// asking the user.
    /// </summary>
    [Theory]
    [InlineData("http://portal.example", Video, false)]
    [InlineData("https://portal.example", "android.webkit.resource.MIDI_SYSEX", false)]
    [InlineData("https://portal.example", Video, true)]
    public void ThePageIsAnsweredAtOnceWhenNothingIsToAsk(string origin, string resource, bool granted)
    {
        var (_, client, activity) = Launch(Manifest.Permission.Camera);
        var request = new PermissionRequest(Android.Net.Uri.Parse(origin), [resource]);
        client.OnPermissionRequest(request);
        // Granted stays null unless Grant was called.
        Assert.Equal(granted ? [resource] : null, request.Granted);
        Assert.Equal(!granted, request.Denied);
        Assert.Null(activity.PermissionsAsked);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AMissingPermissionIsAskedOfTheUser(bool userGrants)
    {
        var (_, client, activity) = Launch(Manifest.Permission.Camera);
        // The camera is held but the microphone is not, so of the two resources only RecordAudio
        // should be asked, under request code 101. The page is left unanswered until the user
        // replies.
        var request = new PermissionRequest(Android.Net.Uri.Parse("https://portal.example/camera"), [Video, Audio]);
        client.OnPermissionRequest(request);
        var (asked, requestCode) = activity.PermissionsAsked!.Value;
        Assert.Equal([Manifest.Permission.RecordAudio], asked);
        Assert.Equal(101, requestCode);
        Assert.Null(request.Granted);

        // AnswerPermissions adds the permissions on a grant, then reports CheckSelfPermission's
        // results, so a refusal reports RecordAudio as Denied. A grant must give the page both
        // resources, and a refusal must deny the request.
        activity.AnswerPermissions(userGrants);
        Assert.Equal(userGrants ? [Video, Audio] : null, request.Granted);
        Assert.Equal(!userGrants, request.Denied);
    }

    [Fact]
    public void APickedFileReachesThePage()
    {
        var (webView, client, activity) = Launch();
        var callback = new Callback();
        Assert.True(client.OnShowFileChooser(webView, callback, new WebChromeClient.FileChooserParams()));
        var (intent, requestCode) = activity.StartedForResult!.Value;
        Assert.Equal(1, requestCode);
        Assert.Contains(Intent.CategoryOpenable, intent.Categories);
        Assert.Equal("*/*", intent.Type);
        Assert.Equal(["image/*", "application/pdf", "application/msword", "application/vnd.openxmlformats-officedocument.wordprocessingml.document"], intent.Extras[Intent.ExtraMimeTypes]);

        var file = Android.Net.Uri.Parse("content://media/documents/7");
        activity.FinishStartedActivity(Result.Ok, new Intent { Data = file });
        Assert.Equal([file], Assert.IsType<Android.Net.Uri[]>(Assert.Single(callback.Values)));
        Assert.Null(MainActivity.GlobalChromeClient.FilePathCallback);
    }

    [Fact]
    public void ACancelledOrFailedPickerHandsNull()
    {
        var (webView, client, activity) = Launch();
        var cancelled = new Callback();
        client.OnShowFileChooser(webView, cancelled, new WebChromeClient.FileChooserParams());
        // Canceled makes ParseResult give null, so the page receives null exactly once.
        activity.FinishStartedActivity(Result.Canceled, null);
        Assert.Null(Assert.Single(cancelled.Values));

        var failed = new Callback();
        // When building the intent throws, the chooser returns false, hands null to the callback
        // once and starts no activity.
        Assert.False(client.OnShowFileChooser(webView, failed, new BrokenChooser()));
        Assert.Null(Assert.Single(failed.Values));
        Assert.Null(activity.StartedForResult);
    }
}
