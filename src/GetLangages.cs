/*
 * Reads the device locale through Java to pick one of the Lang values, and scans the installed
 * applications for one package to choose which URL OpenPortalSite opens. Init must run before
 * m_langagesNumber is read; until then it holds 0, which is Lang.JAPANESE. When the locale lookup
 * returns null the language falls back to ENGLISH, and the install check swallows Java failures
 * and returns false.
 */
using System;

using UnityEngine;


/// <summary>
/// ランゲージを取得するスクリプト
/// </summary>
public static class GetLangages
{
	/// <summary>
	/// ポータルアプリのスキームとパッケージ名
	/// </summary>
	public const string s_portal         = "com.lanritix.dqportal:";
	public const string s_portalPackageName = "com.lanritix.android_googleplay.dqportal_gp";
	/// <summary>
	/// ストアURL
	/// </summary>
	public const string s_storeURL       = "https://play.google.com/store/apps/details?id=com.lanritix.android_googleplay.dqportal_gp";

	/// <summary>
	/// 言語数
	/// </summary>
	public static int m_langagesNumber;
	
	//----------public static define----------
	/// <summary>
	/// 言語リスト
	/// </summary>
	public enum Lang
	{
		JAPANESE    = 0,
		ENGLISH     = 1,
		KOREA       = 2,
		CHINESE_T   = 3,
		CHINESE_S   = 4,
	}


	//----------public method----------

	//static constructor
	static GetLangages(){
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public static void Init(){
		m_langagesNumber = getLanguagesNumber();
	}

	
	//----------private method----------
	
	/// <summary>
	/// ランゲージ種類を取得する処理
	/// </summary>
	private static int getLanguagesNumber()
	{
		// Stays null if Locale.getDefault returns null, which leads to ENGLISH.
		string currentLangage = null;
		//ロケール取得
		using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
		{
			if (localeClass != null)
			{
				using (AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
				{
					if (locale != null)
					{
						currentLangage = locale.Call<System.String>("toString");
					}
				}
			}
		}
		
		if (currentLangage == null)
		{
			return (int)Lang.ENGLISH;
		}
		
		// Locale strings take the form language_COUNTRY, so "zh_TW" splits to {"zh","TW"}; only
		// the first part decides the language, except for Chinese.
		string[] split = currentLangage.Split(new Char[]{'_'});
		
		// Any language not matched below, such as "fr_FR", stays ENGLISH.
		Lang returnValue = Lang.ENGLISH;
		if (string.Compare(split[0], "ja", true) == 0)
		{
			returnValue = Lang.JAPANESE;
		}
		else if (string.Compare(split[0], "ko", true) == 0)
		{
			returnValue = Lang.KOREA;
		}
		else if (string.Compare(split[0], "zh", true) == 0)
		{
			// Comparisons ignore case: "zh_TW" and "zh_HK" give CHINESE_T, while "zh_CN" or a bare
			// "zh" give CHINESE_S.
			if (split.Length > 1 && (string.Compare(split[1], "TW", true) == 0||string.Compare(split[1], "HK", true) == 0))
			{
				returnValue = Lang.CHINESE_T;
			}
			else
			{
				returnValue = Lang.CHINESE_S;
			}
		}
		
		return (int)returnValue;
	}

	private static string GetPackageName(AndroidJavaObject appInfoList, int index)
	{
		var packageName = string.Empty;
		AndroidJNI.AttachCurrentThread();
		// Each lookup gets its own local frame, so the JNI references made for one list entry are
		// released before the next, keeping a long app list from piling up references inside the
		// caller's frame.
		AndroidJNI.PushLocalFrame(0);
		try
		{
			using (var appInfo = appInfoList.Call<AndroidJavaObject>("get", index))
			{
				packageName = appInfo.Get<string>("packageName");
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
		// Empty when the entry cannot be read; the caller skips such entries.
		return packageName;
	}
	
	/// <summary>
	/// canOpenUrlの確認
	/// </summary>
	public static bool IsCanOpenScheme()
	{
		bool isInstallPortalAPP = false;
		AndroidJNI.AttachCurrentThread();
		AndroidJNI.PushLocalFrame(0);
		try
		{
			using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        	using (var currentActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
        	using (var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
			using (var installedAppInfoList = packageManager.Call<AndroidJavaObject>("getInstalledApplications",0))
				{
					// Checks each installed application's package name and stops at the first
					// exact, case-sensitive match with s_portalPackageName.
					var count = installedAppInfoList.Call<int>("size");
					for (int index = 0; index < count; index++)
					{
						var packageName = GetPackageName(installedAppInfoList, index);
						if (packageName == null || packageName == string.Empty)
						{
							continue;
						}
						if (s_portalPackageName.Equals(packageName))
						{
							isInstallPortalAPP = true;
							break;
						}
					}
				}
			}
		catch (Exception)
		{
		}
		finally
		{
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
		return isInstallPortalAPP;
	}

	/// <summary>
	/// ポータルページを表示
	/// </summary>
	public static void OpenPortalSite()
	{
		// Opens the custom scheme when the package is found and the store page otherwise; a failed
		// check therefore always leads to the store.
		Application.OpenURL(!IsCanOpenScheme() ? s_storeURL : s_portal);
	}


}
