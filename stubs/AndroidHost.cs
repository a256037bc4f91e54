// Stand-in for Android starting the app (the start): on the main looper it creates the [Application] class and the main launcher activity.
using System.Reflection;
using Android.App;
using Android.Runtime;

namespace LorveMex.StandIn;

public static class AndroidHost
{
    public static void Main() => Launch();

    public static void Launch() => MainLooper.Run(() =>
    {
        var types = typeof(AndroidHost).Assembly.GetTypes();
        var application = (Android.App.Application)Activator.CreateInstance(types.Single(t => t.IsDefined(typeof(ApplicationAttribute))), IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!;
        application.OnCreate();
        var activity = (Activity)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true))!;
        activity.Create(null);
    });
}

// Android's main looper: runs what is posted to the main thread; an exception there is reported to stderr as Android logs it.
sealed class MainLooper : SynchronizationContext
{
    readonly Queue<(SendOrPostCallback Callback, object? State)> queue = new();

    public override void Post(SendOrPostCallback d, object? state) { lock (queue) queue.Enqueue((d, state)); }

    public static void Run(Action start)
    {
        var looper = new MainLooper();
        var previous = Current;
        SetSynchronizationContext(looper);
        try
        {
            start();
            while (looper.Next() is var (callback, state))
                try { callback(state); }
                catch (Exception e) { Console.Error.WriteLine($"E/AndroidRuntime: {e}"); }
        }
        finally { SetSynchronizationContext(previous); }
    }

    (SendOrPostCallback, object?)? Next() { lock (queue) return queue.TryDequeue(out var item) ? item : null; }
}
