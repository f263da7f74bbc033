// Stand-in device: Xamarin.Forms' Android platform, which NuGet serves for no platform that runs
// here. Forms.Init gives Xamarin.Forms plain platform services that run all on the calling
// thread, and LoadApplication puts the app's page on the stand-in device's screen.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		public static int TabLayoutResource { get; set; }
		public static int ToolbarResource { get; set; }

		protected void LoadApplication(Application application)
		{
			global::Android.StandInDevice.Screen = application.MainPage;
		}
	}
}

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
		{
			Device.PlatformServices = new StandInPlatformServices();
			DependencyService.RegisterSingleton<ISystemResourcesProvider>(new StandInSystemResources());
		}
	}

	class StandInSystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			return new ResourceDictionary();
		}
	}

	// There is no display, so nothing ever ticks: an animation runs until it is cancelled.
	class StandInTicker : Ticker
	{
		protected override void EnableTimer()
		{
		}

		protected override void DisableTimer()
		{
		}
	}

	class StandInPlatformServices : IPlatformServices
	{
		public bool IsInvokeRequired => false;

		public string RuntimePlatform => Device.Android;

		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action)
		{
			action();
		}

		public Ticker CreateTicker()
		{
			return new StandInTicker();
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Large: return 22;
				default: return 18;
			}
		}

		// The device has no display, network, storage or timer; nothing the app does asks for them.
		public string GetHash(string input) => throw new NotSupportedException();
		public string GetMD5Hash(string input) => throw new NotSupportedException();
		public Color GetNamedColor(string name) => throw new NotSupportedException();
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void OpenUriAction(Uri uri) => throw new NotSupportedException();
		public void QuitApplication() => throw new NotSupportedException();
		public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
	}
}
