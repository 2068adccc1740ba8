using System;
using System.Reflection;
using System.Collections;

using UnityEngine;


//	ExpansionDownloader operation class.
public class ExpansionOperation
{
	public bool success;
	public bool isDone;
	public int responseCode;
	public int progress;
}


//	ExpansionDownloader class.
public static class ExpansionDownloader
{
	//	Constants.
	public const int NO_ERROR = 0; 
	public const int SD_NOMOUNT_ERROR = 1;
	public const int SD_CAPACITY_ERROR = 2;
	public const int DOWNLOAD_ERROR = 3;
	public const int CRC_NOT_MATCH_ERROR = 4;
	public const int FETCH_URL_ERROR = 5;
	public const int UNKNOWN_ERROR = 6;
	
	public const int MIN_PROGRESS_VALUE = 0;
	public const int MAX_PROGRESS_VALUE = 100;
	
	private static readonly string pluginClassName = "com.evvator.obbdownloadplugin.DownloadPlugin";
	private static readonly string requestDownloadMethod = "requestDownload";
	private static readonly string getExpansionFilePathMethod = "getExpansionFilePath";
	private static readonly string getExpansionFileSizeMethod = "getExpansionFileSize";
	private static readonly string deleteExpansionFileMethod = "deleteExpansionFile";
	private static readonly string checkSDCardCapacityMethod = "checkSDCardCapacity";
	private static readonly string checkSDCardMountMethod = "checkSDCardMount";
	private static readonly string expansionFilesDeliveredMethod = "expansionFilesDelivered";
	private static readonly string isServiceRunningMethod = "isServiceRunning";
	private static readonly string restartActivityMethod = "restartActivity";
		
	//	Request expansion file download.
	public static ExpansionOperation RequestDownloadOperation()
	{
		//	Create ExpansionDownloader operation.
		ExpansionOperation operation = new ExpansionOperation();

		//	Start coroutine to request.
		try {
			// If the coroutine cannot be started, the operation is marked done at once with
			// success false, so polling callers do not wait forever.
			UnitySharedObject.GetSharedObject().StartCoroutine(RequestDownloadOperation(operation));
		}
		catch (Exception) {
			operation.isDone = true;
		}

		return operation;
	}
	
	//	RequestDownload wrapper method.
	private static IEnumerator RequestDownloadOperation(ExpansionOperation operation)
    {
		// Until the plugin's result is read, a throw from the plugin ends as UNKNOWN_ERROR.
		operation.responseCode = UNKNOWN_ERROR;
		try
		{
			using (AndroidJavaClass pluginClass = new AndroidJavaClass(pluginClassName))
			{
				pluginClass.CallStatic(requestDownloadMethod);
				// The plugin reports state through static fields; progress is copied each frame until
				// the plugin sets isDone.
				while (!pluginClass.GetStatic<bool>("isDone"))
				{
					operation.progress = pluginClass.GetStatic<int>("progress");
					yield return null;
				}
				// Final values are read once more after the loop so the last progress and the result
				// code are not lost between frames.
				operation.success = pluginClass.GetStatic<bool>("success");
				operation.responseCode = pluginClass.GetStatic<int>("responseCode");
				operation.progress = pluginClass.GetStatic<int>("progress");
			}
		}
		finally
		{
			// Set after the Java class is disposed, so a caller that sees isDone never reads a
			// half-filled result; in finally, so a throw from the plugin still ends the wait.
			operation.isDone = true;
		}
	}

	//	Obtain expansion file path.
	public static string GetExpansionFilePath()
	{
		return ExecutePlugin<string>(getExpansionFilePathMethod);
	}

	public static Int64 GetExpansionFileSize(int index)
	{
		return ExecutePlugin<Int64>(getExpansionFileSizeMethod, index);
	}

	//	Delete expansion files.
	public static bool DeleteExpansionFile()
	{
		return ExecutePlugin<bool>(deleteExpansionFileMethod);
	}
	
	//	Check the SDCard is mounted.
	public static bool CheckSDCardMount()
	{
		return ExecutePlugin<bool>(checkSDCardMountMethod);
	}

	//	Check the SDCard has enough empty.
	public static bool CheckSDCardCapacity(int requireSize)
	{
		return ExecutePlugin<bool>(checkSDCardCapacityMethod, requireSize);
	}

	//	Expansion files delivered.
	public static bool ExpansionFilesDelivered()
	{
		return ExecutePlugin<bool>(expansionFilesDeliveredMethod);
	}
	
	public static bool IsServiceRunning()
	{
		return ExecutePlugin<bool>(isServiceRunningMethod);
	}
	
	public static bool Reboot()
	{
		return ExecutePlugin<bool>(restartActivityMethod);
	}
	
	//	Common execute plugin method at synchronous.
	[Obfuscation(Exclude = true)]
	private static T ExecutePlugin<T>(string methodName, object arg = null)
	{
		// On any plugin or JNI failure the caller gets default(T): null, 0 or false, which cannot
		// be told apart from a real false or zero result.
		T returnValue = default(T);
		try
		{
			using(AndroidJavaClass pluginClass = new AndroidJavaClass(pluginClassName))
			{
				// A null arg selects the no-argument overload, so a method taking one parameter
				// cannot be passed null.
				if (arg == null)
				{
					returnValue = pluginClass.CallStatic<T>(methodName);
				}
				else
				{
					returnValue = pluginClass.CallStatic<T>(methodName, arg);
				}
			}
		}
		catch (Exception)
		{
			// Nothing to do.
		}
		
		return returnValue;
	}
}
