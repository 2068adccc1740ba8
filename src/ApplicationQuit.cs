#if ( ( UNITY_IPHONE ) || ( UNITY_ANDROID ) )

using UnityEngine;

public class ApplicationQuit : MonoBehaviour
{
	private static string	s_title;
	private static string	s_message;
	private static string	s_yes;
	private static string	s_no;

	private static int s_quitStatus = -1;

	public static bool s_disable = false;

	static public void SystemInit( string quitmsg ){
		string[]	msg = quitmsg.Split( new char[]{ '\t' });
		int idx = GetLangages.m_langagesNumber * 4;
		s_title = msg[ idx ];
		s_message = msg[ ++idx ];
		s_yes = msg[ ++idx ];
		s_no = msg[ ++idx ];
		s_quitStatus = 0;
	}
	static public void OpenQuitDialog(){
		using( AndroidJavaClass ajc = new AndroidJavaClass( "com.evvator.unityandroidaccessor.UnityAndroidDialog" ) ){
			ajc.CallStatic( "ShowDialog" , s_title , s_message , s_yes , s_no );
		}
	}

	static public int GetQuitDialogResult(){
		int      res = 0;
		using( var ajc = new AndroidJavaClass( "com.evvator.unityandroidaccessor.UnityAndroidDialog" ) ){
			res = ajc.GetStatic< int >( "m_result" );
		}
		return res;
	}

	static public void ForceQuit(){
		s_quitStatus = 5;
		Application.Quit();
	}

	static public void Create(){
		if( s_quitStatus == 0 && !s_disable ){
			new GameObject().AddComponent< ApplicationQuit >();
			s_quitStatus = 1;
		}
	}

	void Update(){
		switch( s_quitStatus ){
		  case 1:
				if( ( Global.Flag & Global.FLAG_CLEANER ) == 0 ){
					ApplicationQuit.OpenQuitDialog();
					Global.Flag |= Global.FLAG_PAUSE;
					Time.timeScale = 0;
					++s_quitStatus;
				}
				break;
		  case 2:
				switch( ApplicationQuit.GetQuitDialogResult() ){
				  case 1:
						++s_quitStatus;
						break;
				  case 2:
						Global.Flag &= ~Global.FLAG_PAUSE;
						Time.timeScale = 1;
						s_quitStatus = 0;
						Destroy( this.gameObject );
						break;
				}
				break;
		  case 3:
				Time.timeScale = 1;
				Fade.SetLayer(0);
				Fade.SetFadeOutBlack(30);
				++s_quitStatus;
				break;
		  case 4:
				if( Fade.IsEnd() ){
					++s_quitStatus;
				}
				break;
		  case 5:
				Application.Quit();
				break;
		}
	}
}
#endif
