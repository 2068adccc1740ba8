// Stand-ins for the activity and dialog classes of the project's Android accessor plugin.
using System;
using UnityEngine;

namespace com.evvator.unityandroidaccessor
{
	public class OverrideUnityPlayerNativeActivity
	{
		public static void loadFilelistFromAssets() { Debug.Log("activity: loadFilelistFromAssets"); }
	}

	// The answer to the dialog shown (1 the first button, 2 the second) is the DIALOG_ANSWER setting;
	// 0 while it is unset.
	public class UnityAndroidDialog
	{
		public static void ShowDialog(string title, string message, string yes, string no)
		{
			Debug.Log("dialog: " + title + " / " + message + " [" + yes + "] [" + no + "]");
		}
		public static int m_result {
			get {
				int answer;
				return int.TryParse(Environment.GetEnvironmentVariable("DIALOG_ANSWER"), out answer) ? answer : 0;
			}
		}
	}
}
