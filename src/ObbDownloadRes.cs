/*
 * Builds a small in-game UI (a message window with a blinking cursor, a yes/no window and a
 * progress gauge) from a binary resource, then runs the expansion download flow as a frame-stepped
 * enumerator that shows messages, asks yes/no questions, and ends by quitting or rebooting.
 * SystemInit must run first: it parses the message table for the current language, reads the
 * object tree, and caches objects by fixed list positions into the static fields the tasks use.
 * Nested tasks are run by stepping the inner enumerator with MoveNext and yielding once per frame.
 * A saved "Reboot" key marks that the last run ended in a retry, so the opening question is
 * skipped next time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ObbDownloadRes : MonoBehaviour {
	const int c_obbFileSize = 210;						// obbファイルのサイズ
	const string c_rebootSaveName = "Reboot";			// 再起動をかけるかどうかの
	/// <summary>
	/// Indexed by the language number and multiplied into each text mesh's line spacing; only five
	/// languages have an entry.
	/// </summary>
	private static float[] c_langLine = new float[]{	// 言語別の行送り量
		1f, 1.6026f, 2f, 1.79f, 1.79f,
	};
	/// <summary>
	/// Entries 0 and 1 are the yes and no labels; message number n is read from entry 1+n.
	/// </summary>
	private static string[] s_msg;				// 表示メッセージのリスト
	private static GameObject s_roMsg;			// メッセージウィンドウのGameObject
	private static TextMesh s_rtMsg;			// メッセージウィンドウのTextMesh
	private static Renderer s_rrMsgCur;			// メッセージウィンドウのカーソルのRenderer
	/// <summary>
	/// 0 means nothing chosen, 1 yes, 2 no; DLFlow reads it after each yes/no task.
	/// </summary>
	private static int s_selectYN = 0;			// はいいえで選択されてるもの
	private static GameObject s_roYN;			// はい/いいえウィンドウのGameObject
	private static Collider s_rcYes;			// はいスイッチのCollider
	private static Collider s_rcNo;				// いいえスイッチのCollider
	private static GameObject s_roPrg;			// ゲージウィンドウのGameObject
	private static MeshFilter s_rmPrg;			// プログレスメーターのMeshFilter
	///////////////////////////////////////////////////////////////////////
	// リソースの読み込み処理
	private static void ReadMeshCaptureData( BinaryReader rb, Font font, float biasLine, float dify, Material[] materials, List<GameObject> lst, Transform parent=null ) {
		// The leading type decides the record layout; an unknown type reads nothing more and adds
		// no object.
		int type = rb.ReadInt32();
		switch( type ) {
		case 0:							// 背景メッシュオブジェクト
		case 1: {						// 背景メッシュオブジェクト(当たり判定あり)
			GameObject obj = new GameObject();
			MeshFilter mf = obj.AddComponent<MeshFilter>();
			Renderer mr = obj.AddComponent<MeshRenderer>();
			Mesh mesh = mf.mesh;

			// Adding the object before reading its children stores the list in depth-first order,
			// parent first, which SystemInit's fixed positions depend on.
			lst.Add( obj );
			obj.transform.parent = parent;
			obj.transform.localPosition = new Vector3( rb.ReadSingle(), rb.ReadSingle(), rb.ReadSingle() );
		
			Vector3[] vtx = new Vector3[ rb.ReadInt32() ];
			Vector2[] uv = new Vector2[vtx.Length];
			for( int i=0 ; i<vtx.Length ; i++ ){ vtx[i].x = rb.ReadSingle(); vtx[i].y = rb.ReadSingle(); vtx[i].z = rb.ReadSingle(); }
			for( int i=0 ; i<vtx.Length ; i++ ){ uv[i].x = rb.ReadSingle(); uv[i].y = rb.ReadSingle(); }
			int[] idx = new int[ rb.ReadInt32() ];
			for( int i=0 ; i<idx.Length ; i++ ){ idx[i] = rb.ReadInt32(); }

			mesh.subMeshCount = 1;
			mesh.vertices = vtx;
			mesh.uv = uv;
			mesh.triangles = idx;

			mesh.RecalculateBounds();

			// Type 1 gets a collider and its own copy of materials[1], so the texture offset IsHit
			// changes on one button does not spread to other objects; type 0 objects share
			// materials[0].
			if( type == 1 ) {			// アニメなし
				obj.AddComponent<MeshCollider>();
				mr.material = Instantiate(materials[1]) as Material;
			} else {					// アニメあり
				mr.material = materials[0];
			}
			mf.mesh = mesh;

			int flag;
			// Each flag of 1 is followed by one child record; any other value ends this object's
			// child list.
			while( (flag=rb.ReadInt32())==1 ){		// オブジェクトに対する補助オブジェクトがあるか
				ReadMeshCaptureData(rb, font, biasLine, dify, materials, lst, obj.transform );	// 補助オブジェクトの読み込み
			}
			break; }
		case 2: {						// テキストメッシュオブジェクト
			GameObject obj = new GameObject();
			TextMesh tm = obj.AddComponent<TextMesh>();
			// Adding a TextMesh also adds the MeshRenderer that is fetched here.
			MeshRenderer mr = obj.GetComponent<MeshRenderer>();

			lst.Add( obj );
			obj.transform.parent = parent;
			// dify shifts text along z; SystemInit passes 2.5 for language 1 and 0 otherwise.
			obj.transform.localPosition = new Vector3( rb.ReadSingle(), rb.ReadSingle(), rb.ReadSingle()+dify );
			obj.transform.Rotate(90,0,0);

			tm.font = font;
			tm.alignment = (TextAlignment)rb.ReadInt32();
			tm.anchor = (TextAnchor)rb.ReadInt32();
			tm.characterSize = rb.ReadSingle();
			// For example, a stored spacing of 1 becomes 1.6026 for language 1.
			tm.lineSpacing = rb.ReadSingle() * biasLine;
			mr.material = font.material;
			break; }
		}
	}
	///////////////////////////////////////////////////////////////////////
	// メッセージウィンドウのカーソル点滅サブタスク
	private static IEnumerator SubTask_CurWait() {
		// The first yield skips the current frame before watching for a tap, so the wait does not
		// end at once. The cursor flips each time more than 0.5 s has built up, and any leftover
		// time is discarded.
		float time = 0f;
		s_rrMsgCur.enabled = true;
		yield return 0;
		while( TouchPad.m_pad.bIsToggle==false ) {
			if( (time += Time.deltaTime) > 0.5f ) {
				s_rrMsgCur.enabled = !s_rrMsgCur.enabled;
				time = 0f;
			}
			yield return 0;
		}
		s_rrMsgCur.enabled = false;
	}
	///////////////////////////////////////////////////////////////////////
	// 待ち時間サブタスク
	private static IEnumerator SubTask_TimeWait( float time ) {
		// A time of zero or less yields nothing; 0.2 s lasts about 12 frames at 60 fps.
		while( time > 0f ) {
			time -= Time.deltaTime;
			yield return 0;
		}
	}
	///////////////////////////////////////////////////////////////////////
	// はい/いいえウィンドウの処理サブタスク
	private static IEnumerator SubTask_YNSelect() {
		// Press changes are found by comparing the stored state with the current one. A new press
		// picks the button under the touch. A release confirms only if the touch is still on that
		// button. A press already held when the window opens ends with nothing chosen, because its
		// release finds no button.
		bool bPress = TouchPad.m_pad.bIsPress;
		Collider tgt = null;
		bool bOn = false;
		
		s_roYN.SetActiveRecursively(true);
		// Cleared so a choice left from an earlier question is not read as the new answer.
		s_selectYN = 0;
		while( true ) {
			if( bPress ^ TouchPad.m_pad.bIsPress ) {
				if( bPress==false ) {
					Ray ray = TouchPad.m_pad.Ray(Camera.main);
					if( IsHit(ref ray, s_rcYes) == true ) {
						s_selectYN = 1;
						tgt = s_rcYes;
						bOn = true;
					} else if( IsHit(ref ray, s_rcNo) == true ) {
						s_selectYN = 2;
						tgt = s_rcNo;
						bOn = true;
					} else {
						s_selectYN = 0;
						tgt = null;
						bOn = false;
					}
					bPress = true;
				} else {
					if( bOn ) {
						// Removes the highlight before the window is hidden, so it looks unpressed
						// the next time it opens.
						tgt.renderer.material.SetTextureOffset( "_MainTex", new Vector2(0f,0f) );
						for( IEnumerator sub = SubTask_TimeWait(0.2f) ; sub.MoveNext() ; ) yield return 0;
						s_roYN.SetActiveRecursively(false);
						yield break;
					} else {
						s_selectYN = 0;
						bPress = false;
					}
				}
			}else if( bPress && tgt != null ) {
				Ray ray = TouchPad.m_pad.Ray(Camera.main);
				bOn = IsHit(ref ray, tgt);
			}
			yield return 0;
		}
	}
	///////////////////////////////////////////////////////////////////////
	// ボタン判定処理
	private static bool IsHit( ref Ray ray, Collider tgt ) {
		RaycastHit info;
		// Hit-tests against this one collider only. The hit result also sets the button's look by
		// shifting its texture 3/16 along u when touched and back to 0 when not.
		if( tgt.Raycast(ray, out info, float.MaxValue) == true ) {
			tgt.renderer.material.SetTextureOffset( "_MainTex", new Vector2(3f/16f,0f) );
			return true;
		} else {
			tgt.renderer.material.SetTextureOffset( "_MainTex", new Vector2(0f,0f) );
			return false;
		}
	}
	///////////////////////////////////////////////////////////////////////
	// メッセージ処理タスク
	private static IEnumerator Task_Message( int mode, params int[] nos ) {
		// After a 0.2 s pause, each message waits for a tap, except the last one when mode is not
		// 0. Mode 1 then asks yes/no, and mode 2 returns with the last message still shown. For
		// example, (1, 1, 2) shows message 1, waits for a tap, shows message 2 and asks yes/no.
		// The window is left visible on return.
		int ct=0;
		s_roMsg.SetActiveRecursively(true);
		foreach( int no in nos ) {
			s_rtMsg.text = s_msg[1+no];
			++ct;
			for( IEnumerator sub = SubTask_TimeWait(0.2f) ; sub.MoveNext() ; ) yield return 0;
			if( ct<nos.Length || mode==0 )
				for( IEnumerator sub = SubTask_CurWait() ; sub.MoveNext() ; ) yield return 0;
		}
		if( mode == 1 )		// はい/いいえで選択される
			for( IEnumerator sub = SubTask_YNSelect() ; sub.MoveNext() ; ) yield return 0;
	}
	///////////////////////////////////////////////////////////////////////
	// アプリ終了処理タスク
	private static IEnumerator Task_AppQuit() {
		// Ends by looping forever, so callers never resume past it.
		SetVisiblePrograss(false);
		s_roMsg.SetActiveRecursively(false);
		yield return 0;		// 消えるタイミングがあるのでワンテンポ待つ
		yield return 0;		// 消えるタイミングがあるのでワンテンポ待つ

		Application.Quit();
		while( true ) yield return 0;

	}
	//------------------------------------
	// プログレスゲージの設定
	private static void SetPrograss( int value ) {
		// value is a percentage: 0 puts the right edge of the bar at -197, 50 at 0, and 100 at
		// +197. The vertex array is written back because Unity's mesh.vertices returns a copy.
		Mesh mesh = s_rmPrg.mesh;
		Vector3[] vtx = mesh.vertices;
		float x = -197f + 394f*value*0.01f;
		vtx[1].x = x;
		vtx[2].x = x;
		mesh.vertices = vtx;
		vtx = null;
	}
	private static void SetVisiblePrograss( bool bShow ) {
		s_roPrg.SetActiveRecursively( bShow );
	}
	///////////////////////////////////////////////////////////////////////
	// システム開始時の処理
	public static void SystemInit( byte[] res, Font[] font, Material[] materials, string msg ) {
		// msg holds one section per language split by '@', each holding tab-separated entries;
		// newlines are stripped from entry 0 only.
		int langagesNumber = GetLangages.m_langagesNumber;
		BinaryReader rb = new BinaryReader(new MemoryStream(res));
		List<GameObject> obj = new List<GameObject>();
		
		s_msg = msg.Split('@')[langagesNumber].Split('\t');
		s_msg[0] = s_msg[0].Replace("\n",string.Empty);
		
		// One root record is read, so every later list entry is a descendant of obj[0].
		ReadMeshCaptureData(rb, font[langagesNumber], c_langLine[langagesNumber], (langagesNumber==1)?2.5f:0f, materials, obj, null);
		
		// メッセージウィンドウの設定
		s_roMsg = obj[0];
		// Positions are fixed by the resource order: 0 message root, 6 cursor, 7 message text, 1
		// yes/no root, 2 and 4 button colliders, 3 and 5 their labels, 8 gauge root, 9 bar.
		s_rtMsg = obj[7].GetComponent<TextMesh>();
		s_rrMsgCur = obj[6].renderer;
		s_rrMsgCur.enabled = false;
		s_roMsg.SetActiveRecursively(false);
		
		// はい/いいえウィンドウの設定
		s_roYN = obj[1];
		// Detached so that turning the message window on or off does not also change the yes/no
		// window.
		s_roYN.transform.parent = null;
		s_rcYes = obj[2].collider;
		s_rcNo  = obj[4].collider;
		obj[3].GetComponent<TextMesh>().text = s_msg[0];
		obj[5].GetComponent<TextMesh>().text = s_msg[1];
		s_roYN.SetActiveRecursively(false);
		
		// プログレスウィンドウの設定
		s_roPrg = obj[8];
		// Detached for the same reason, so the gauge is shown independently of the message window.
		s_roPrg.transform.parent = null;
		s_rmPrg = obj[9].GetComponent<MeshFilter>();
		// The bar gets its own material copy, so changes to it stay separate from the objects
		// sharing materials[1].
		obj[9].renderer.material = Instantiate(materials[1]) as Material ;
		
		rb.Close();
		// The host object's Update pumps touch input, which the waiting tasks read.
		new GameObject().AddComponent<ObbDownloadRes>();
	}
	///////////////////////////////////////////////////////////////////////
	// ダウンロード処理タスク
	public static IEnumerator DLFlow() {
		int nowProgress = 0;
		ExpansionOperation service = null;

		// The key is present only after a retry, so the opening confirmation is skipped and the
		// key is cleared.
		if( PlayerPrefs.HasKey(c_rebootSaveName) ) {
			PlayerPrefs.DeleteKey(c_rebootSaveName);
			PlayerPrefs.Save();
		} else {
			// Messages 1 and 2 and then yes/no; a "no" ends the app.
			for( IEnumerator sub = Task_Message(1, 1, 2) ; sub.MoveNext() ; ) yield return 0;
			if( s_selectYN == 2 ) {
				for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
				// end... no return!
			}
		}

		// サービスが動いていない場合はエラーチェックをする
		if( ExpansionDownloader.IsServiceRunning()==false ) {
			// SDカードのチェック
			if( ExpansionDownloader.CheckSDCardMount()==false ) {
				for( IEnumerator sub = Task_Message(0, 8) ; sub.MoveNext() ; ) yield return 0;
				for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
				// end... no return!
			}
			// SDカードの容量チェック
			if( ExpansionDownloader.CheckSDCardCapacity( 220200960 )==false ) {
				for( IEnumerator sub = Task_Message(0, 7) ; sub.MoveNext() ; ) yield return 0;
				for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
				// end... no return!
			}
			// 通信状態をチェック
			for( ;Application.internetReachability==NetworkReachability.NotReachable; ) {
				for( IEnumerator sub = Task_Message(1, 4, 5) ; sub.MoveNext() ; ) yield return 0;
				if( s_selectYN == 2 ) {
					for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
					// end... no return!
				}
			}
		} else {
			// SDカードのチェック
			if( ExpansionDownloader.CheckSDCardMount()==false ) {
				for( IEnumerator sub = Task_Message(0, 8) ; sub.MoveNext() ; ) yield return 0;
				for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
				// end... no return!
			}
		}
		
		service = ExpansionDownloader.RequestDownloadOperation();				// DLオペレーションの作成
		SetVisiblePrograss(true);					// インジケータの表示

		nowProgress = service.progress;
		SetPrograss(nowProgress);

		// Mode 2 leaves message 3 on screen without waiting for a tap, so polling starts at once.
		for( IEnumerator sub = Task_Message(2, 3) ; sub.MoveNext() ; ) yield return 0;
		// The gauge only moves forward; a lower progress value is ignored.
		do {													// DLオペレーションが終了するまでループ
			int progress = service.progress;
			if( nowProgress < progress ) {						// DLが進んでいたらインジケーターを更新
				nowProgress = progress;
				SetPrograss(nowProgress);
			}

			yield return 0;
		} while( service.isDone == false );

		switch( service.responseCode ) {
		case ExpansionDownloader.NO_ERROR:												// DLに成功
			// Fills the gauge fully on success, whatever the last polled value was.
			SetPrograss(ExpansionDownloader.MAX_PROGRESS_VALUE);
			for( IEnumerator sub = Task_Message(0, 6) ; sub.MoveNext() ; ) yield return 0;
			break;
		case ExpansionDownloader.SD_NOMOUNT_ERROR:												// キャンセルされたので終了
			for( IEnumerator sub = Task_Message(0, 8) ; sub.MoveNext() ; ) yield return 0;
			for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
			// end... no return!
			break;
		case ExpansionDownloader.SD_CAPACITY_ERROR:												// 容量がたりない
			for( IEnumerator sub = Task_Message(0, 7) ; sub.MoveNext() ; ) yield return 0;
			for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
			// end... no return!
			break;
		case ExpansionDownloader.CRC_NOT_MATCH_ERROR:												// 継続不可
			// Asks with message 10; a "yes" shows message 11, saves the retry key and falls
			// through to the reboot.
			for( IEnumerator sub = Task_Message(1, 10) ; sub.MoveNext() ; ) yield return 0;
			if( s_selectYN == 2 ) {
				for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
				// end... no return!
			}
			for( IEnumerator sub = Task_Message(0, 11) ; sub.MoveNext() ; ) yield return 0;
			PlayerPrefs.SetInt( c_rebootSaveName, 1 );
			PlayerPrefs.Save();
			break;
		default:											// リトライ(決定以外はリトライ)
			// Message 4 is used when the network is down and message 9 otherwise, followed by
			// question 5 in both cases.
			if( Application.internetReachability == NetworkReachability.NotReachable )
				for( IEnumerator sub = Task_Message(1, 4, 5) ; sub.MoveNext() ; ) yield return 0;
			else
				for( IEnumerator sub = Task_Message(1, 9, 5) ; sub.MoveNext() ; ) yield return 0;
			if( s_selectYN == 2 ) {
				for( IEnumerator sub = Task_AppQuit() ; sub.MoveNext() ; ) yield return 0;
				// end... no return!
			}
			for( IEnumerator sub = Task_Message(0, 11) ; sub.MoveNext() ; ) yield return 0;
			// Saved so the next start skips the opening question.
			PlayerPrefs.SetInt( c_rebootSaveName, 1 );
			PlayerPrefs.Save();
			break;
		}
		SetVisiblePrograss(false);					// インジケータを隠す
		s_roMsg.SetActiveRecursively(false);
		// Both UI windows are hidden first; the loop after Reboot keeps the caller from going on.
		ExpansionDownloader.Reboot();
		while(true) yield return 0;
	}
	//--------------------
	private void Update() {
		// bIsPress and bIsToggle are read by the subtasks, so input is refreshed once per frame
		// here.
		TouchPad.m_pad.Update();
	}
}
