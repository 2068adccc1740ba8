using UnityEngine;
using System;
using System.IO;
using System.Collections;

#if ( UNITY_ANDROID || UNITY_IPHONE )
public class Boot : MonoBehaviour
{
	const float	c_fadeTime = 1.0f;
	const float	c_waitTime = 3.0f;
	const float	c_skipBias = 10.0f;
	const float	c_fixedDeltaTime = 0.03333333f;
	const float	c_maximumDeltaTime = 0.3333333f;

	public Texture[]	m_logoTexture;
	public Shader		m_logoShader;
	public TextAsset	m_obbMenuParts;
	public Font[]		m_obbFont;
	public Material[]	m_obbMat;
	public TextAsset	m_obbmsg;
	public TextAsset	m_quitmsg;

	private int		m_quiting = 0;
	public static bool s_useFixedUpdate = false;

	// Back key Guard.
	bool Quiting(){
		switch( m_quiting ){
			case 0:
				if( Input.GetKeyDown( KeyCode.Escape ) ){
					m_quiting++;
				}
				break;
			case 1:
				ApplicationQuit.OpenQuitDialog();
				Time.timeScale = 0;
				m_quiting++;
				break;
			case 2:
				switch( ApplicationQuit.GetQuitDialogResult() ){
					case 1:
						m_quiting++;
						break;
					case 2:
						Time.timeScale = 1;
						m_quiting = 0;
						break;
				}
				break;
			case 3:
				ApplicationQuit.ForceQuit();
				break;
		}
		return m_quiting > 0;
	}

	public static bool IsNotNeonSupport(){
		bool ret = false;
		try {
			string s = File.ReadAllText("/proc/cpuinfo");
			if (s != null && s != string.Empty) {
				s = s.ToLower();
				foreach (string line in s.Split('\n')) {
					if (line.StartsWith("features")) {
						ret = line.IndexOf("neon") == -1;
						break;
					}
				}
			}
		} catch(Exception) {
			ret = false;
		}
		return ret;
	}
	bool Touch( ref bool prs ){
		bool touching = Input.touchCount > 0;
		bool res = ( prs ^ touching ) & touching;
		prs = touching;
		return res;
	}

	// Logo演出
	IEnumerator Logo(){
		GameObject	obj = GameObject.CreatePrimitive( PrimitiveType.Quad );
		Material	mat = new Material( m_logoShader );

		camera.orthographicSize = 225f * ( 1f/camera.aspect );
		obj.renderer.enabled = false;
		obj.transform.parent = transform;
		obj.transform.localPosition = new Vector3( 0, 0, 150 );
		obj.transform.localScale = new Vector3( 450, 150, 1 );
		obj.transform.localRotation = Quaternion.identity;
		obj.renderer.material = mat;
		yield return 0;

		foreach( Texture tex in m_logoTexture ){
			bool	press = false;
			bool	bSkip = false;
			mat.mainTexture = tex;
			mat.color = new Color( 1, 1, 1, 0 );
			yield return 0;
			obj.renderer.enabled = true;

			// タップ状態保持部分
			press = true;

			// フェードイン
			for( float t = 0 ; t < c_fadeTime ; t += Time.deltaTime ){
				if( Touch( ref press ) ){
					bSkip = true;
				}
				mat.color = new Color( 1, 1, 1, t / c_fadeTime );
				yield return 0;
			}
			mat.color = Color.white;

			// タップされるか３秒待つ
			if( !bSkip ){
				for( float t = 0 ; t < c_waitTime ; t += Time.deltaTime ){
					if( Touch( ref press ) ){
						break;
					}
					yield return 0;
				}
			}
			// フェードアウト
			for( float t = 0 ; t < c_fadeTime ; t += Time.deltaTime ){
				mat.color = new Color( 1, 1, 1, 1-t / c_fadeTime );
				yield return 0;
			}
			obj.renderer.enabled = false;
		}

		Destroy( mat );
		Destroy( obj );
	}

	IEnumerator Start(){
		Screen.fullScreen = true;
		GetLangages.Init();

		if( Application.dataPath.Substring( Application.dataPath.Length - 4, 4 ).CompareTo( ".obb" ) != 0 ){
			camera.orthographicSize = 225f * ( 1f/camera.aspect );
			ObbDownloadRes.SystemInit( m_obbMenuParts.bytes, m_obbFont, m_obbMat, m_obbmsg.text );
			IEnumerator i = ObbDownloadRes.DLFlow();
			while( i.MoveNext() ){
				yield return 0;
			}
			yield break;
		}

		string	obb = Path.GetFileName( Application.dataPath );
		string	path = Path.GetDirectoryName( Application.dataPath );
		foreach( string s in Directory.GetFiles( path ) ){
			if( Path.GetFileName(s).CompareTo( obb ) != 0 ){
				File.Delete( s );
			}
		}

		ApplicationQuit.SystemInit( m_quitmsg.text );

		// logo
		{
			IEnumerator i = Logo();
			while( i.MoveNext() ){
				for(;Quiting();){ yield return 0; }
				yield return 0;
			}
		}

		s_useFixedUpdate = IsNotNeonSupport();
		if( s_useFixedUpdate ){
			NativeCall.SetNoNeonMode();		// for NEON_NUSupport
			Time.fixedDeltaTime = c_fixedDeltaTime;
			Time.maximumDeltaTime = c_maximumDeltaTime;
		}

		// Native起動待ち
		while( NativeCall.IsLoadNativeCode() == 0 ){
			yield return 0;
		}

		if( !s_useFixedUpdate ){
			using( AndroidJavaClass ajc = new AndroidJavaClass( "com.evvator.unityandroidaccessor.OverrideUnityPlayerNativeActivity" ) ){
				ajc.CallStatic( "loadFilelistFromAssets" );
			}
		}
		// ロードしたよ
		Application.LoadLevel( "dq6sp" );
	}
}
#endif
