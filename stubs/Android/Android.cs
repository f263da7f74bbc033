// Stand-in device: the Android types that MainActivity names, and nothing more. There is no
// Android here; StandInDevice creates the launcher activity and calls OnCreate as Android does.
using System;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	public class Activity
	{
		protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
		{
		}

		internal void Create(Android.OS.Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
		}
	}
}

namespace Android.OS
{
	public class Bundle
	{
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400,
	}
}

namespace Android.Runtime
{
}

namespace Android.Views
{
}

namespace Android.Widget
{
}

namespace Android.Views.InputMethods
{
}
