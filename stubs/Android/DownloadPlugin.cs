// Stand-in for the expansion-file download plugin. The SD card is the folder the SDCARD_PATH setting names
// (mounted when it exists; free space is that folder's real free space); expansion files go in its
// Android/obb folder. The download stands for Play's licence-backed download server, which refuses here:
// requestDownload always ends at once with FETCH_URL_ERROR and no download service ever runs.
using System;
using System.IO;
using UnityEngine;

namespace com.evvator.obbdownloadplugin
{
	public class DownloadPlugin
	{
		const int FETCH_URL_ERROR = 5;

		public static bool isDone;
		public static bool success;
		public static int responseCode;
		public static int progress;

		static string SDCard { get { return Environment.GetEnvironmentVariable("SDCARD_PATH"); } }

		public static void requestDownload()
		{
			progress = 0;
			success = false;
			responseCode = FETCH_URL_ERROR;
			isDone = true;
		}
		public static bool isServiceRunning() { return false; }
		public static bool checkSDCardMount() { return !string.IsNullOrEmpty(SDCard) && Directory.Exists(SDCard); }
		public static bool checkSDCardCapacity(int requireSize) { return checkSDCardMount() && new DriveInfo(SDCard).AvailableFreeSpace >= requireSize; }

		public static string getExpansionFilePath() { return Path.Combine(SDCard, "Android", "obb"); }
		static string[] ExpansionFiles()
		{
			string dir = getExpansionFilePath();
			return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.obb") : new string[0];
		}
		public static bool expansionFilesDelivered() { return ExpansionFiles().Length > 0; }
		public static long getExpansionFileSize(int index) { return new FileInfo(ExpansionFiles()[index]).Length; }
		public static bool deleteExpansionFile()
		{
			foreach (string file in ExpansionFiles())
				File.Delete(file);
			return true;
		}

		public static bool restartActivity()
		{
			Debug.Log("activity: restartActivity");
			return true;
		}
	}
}
