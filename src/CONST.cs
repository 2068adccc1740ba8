/*
 * Holds layer numbers, version numbers and debug switches, plus logging helpers that join their
 * arguments into one string and pass it to Unity's Debug log. Log and Warning print only while LOG
 * is true, but Assert writes an error whatever LOG is.
 */
using UnityEngine;


//=======================================================
public static class CONST
{

	public const int LAYER_DEFAULT = 0;			// デフォルト レイヤ
	public const int LAYER_MENU = 8;			// メニュー
	public const int LAYER_FIELD = 9;			// フィールド
	public const int LAYER_INPUT_NAME	= 10;				// 名前入力
	public const int LAYER_DSSA_ORTHO	= 11;				// 平行投影レイヤ　
	public const int VERSION = 0;
	public const int MINOR_VERSION = 0;

	public static bool	DEBUG = true;
	public static bool	LOG = true;
	public static bool	COLLISION = true;

	//*********************************************************************
	public static string ToStringArray( params object[] args )
	{
		string s = string.Empty;

		foreach (object o in args) {
			// Every argument, including the last, is followed by one space, so ("a", 1) gives "a 1
			// ".
			s += o.ToString() + " ";
		}
		return s;
	}

	//*********************************************************************
	public static void Log( string msg)
	{
		if (LOG) {
			Debug.Log(msg);
		}
	}

	public static void Log( params object[] args)
	{
		if (LOG) {
			Debug.Log(ToStringArray(args));
		}
	}

	/// <summary>
	/// Logs only when condition is false and, because it goes through Log, only while LOG is true.
	/// </summary>
	public static void Warning( bool condition, params object[] args )
	{
		if (!condition) {
			Log ("-------------------- Warning ----------------------\n" + ToStringArray( args ) );
		}
	}
	
	/// <summary>
	/// Only logs an error when condition is false and does not stop execution.
	/// </summary>
	public static void Assert( bool condition, params object[] args )
	{
		if (!condition) {
			Debug.LogError ("******************** Assert **********************\n" + ToStringArray( args ) );
		}
	}
}
