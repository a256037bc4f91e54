/*
 * Android application entry that builds the MAUI app through MauiProgram.CreateMauiApp; the handle
 * constructor is needed for Java interop.
 */
using Android.App;
using Android.Runtime;

namespace LorveMex;

[Application]
public class MainApplication : MauiApplication
{
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
	}

	protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
