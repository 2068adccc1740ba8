using UnityEngine;

static public class Global
{
	/// <summary>
	/// Each flag is a separate bit so several can be set at once in Flag; FLAG_FADE through
	/// FLAG_BGM_PLAY use bits 0 to 9, and FLAG_PAUSE and FLAG_CLEANER use bits 16 and 17.
	/// </summary>
	public const int FLAG_FADE					= 1;
	public const int FLAG_SCREEN_EFFECT			= 1 << 1;
	public const int FLAG_PLAYER_LOCK			= 1 << 2;
	public const int FLAG_TOUCH_DIR				= 1 << 3;
	public const int FLAG_TOUCH_ROT				= 1 << 4;
	public const int FLAG_TOUCH_MAP				= 1 << 5;
	public const int FLAG_GUI_LOCK				= 1 << 6;
	public const int FLAG_SYSTEM_GUI_LOCK		= 1 << 7;
	public const int FLAG_MENU_OFF				= 1 << 8;
	public const int FLAG_BGM_PLAY				= 1 << 9;

	public const int FLAG_PAUSE					= 1 << 16;
	public const int FLAG_CLEANER				= 1 << 17;
	
	/// <summary>
	/// The Flag bits under the names Fade and Endroll use. Fades stop on FLAG_CLEANER, not on
	/// FLAG_PAUSE: ApplicationQuit keeps FLAG_PAUSE set while it waits for its fade to end.
	/// </summary>
	public enum Event {
		Fade		= FLAG_FADE,
		FadeStop	= FLAG_CLEANER,
		Pause		= FLAG_PAUSE,
	}

	/// <summary>
	/// Starts with only FLAG_PAUSE set.
	/// </summary>
	public static int Flag = FLAG_PAUSE;
	
	
	
	// SCRIPT
	public const int INIT_CAMERA_TOWN	= 0;
	public const int INIT_CAMERA_BATTLE	= 1;
	
	public static SceneCamera.InitParam[] CameraInitParams = {
		new SceneCamera.InitParam( 9.5f, -47f, 0, 0, 39.55f,  5.0f, 100, 1/16.0f, true ),						// ◎INIT_CAMERA_TOWN
		new SceneCamera.InitParam( 48f, 0,     0, 0, 39.55f,  0.25f, 850, 1/16.0f, false, 0.275f, 0.42f, 0, true ),// ◎INIT_CAMERA_BATTLE
		new SceneCamera.InitParam( 9.5f, -47f, 0, 0, 39.55f,  5.0f, 100, 1/16.0f, false ),						// ない
		new SceneCamera.InitParam( 48f, 0,     0, 0, 39.55f,  0.25f, 500, 1/16.0f, false ),							// ない
	};

	/// <summary>
	/// mode indexes CameraInitParams directly, so a value outside 0 to 3 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static void InitCamera( int mode )
	{
		CameraInitParams[mode].Apply();
	}
	
}
