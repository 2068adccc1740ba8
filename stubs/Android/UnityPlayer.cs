// Stand-ins for Unity's player class and the Android classes reached from its current activity. The
// installed applications are the INSTALLED_APPS setting: package names split by commas.
using System;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static android.app.Activity currentActivity = new android.app.Activity();
	}
}

namespace android.app
{
	public class Activity
	{
		public android.content.pm.PackageManager getPackageManager() { return new android.content.pm.PackageManager(); }
	}
}

namespace android.content.pm
{
	public class PackageManager
	{
		public java.util.ArrayList getInstalledApplications(int flags)
		{
			java.util.ArrayList apps = new java.util.ArrayList();
			foreach (string name in (Environment.GetEnvironmentVariable("INSTALLED_APPS") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
				apps.Add(new ApplicationInfo { packageName = name });
			return apps;
		}
	}

	public class ApplicationInfo
	{
		public string packageName;
	}
}
