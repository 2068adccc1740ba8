/*
 * Runs a per-frame packet exchange with native game code. Update writes request records into the
 * input int buffer and ends them with -1. It then calls the native update, rewinds every cursor
 * and reads the output buffers as a stream of command ids. Each id is dispatched through a table
 * to a handler that pulls its own int and float arguments in order. Handlers create, change and
 * release characters, mesh characters, fbx models, rise icons and the field. All handlers share
 * the static cursors, so each must consume exactly the arguments native wrote, or every later
 * command in that frame is misread.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;

static class NativeManager
{
	delegate void NativeCmd();

	/// <summary>
	/// The position in this table is the command id: 0 runs cmd_fld_load, 9 runs cmd_back_color, 40
	/// runs cmd_particle. Inserting or reordering an entry shifts every later id.
	/// </summary>
	static NativeCmd[] m_cmd_tbl =
	{
		cmd_fld_load,
		cmd_fld_color,
		cmd_fld_alpha,
		cmd_fld_pos,
		cmd_fld_rot,
		cmd_fld_common_anim,
		cmd_fld_event_anim,
		cmd_fld_on_off,
		cmd_fld_etc,
		cmd_back_color,
		cmd_fade,
		cmd_camera,
		cmd_camera_sub,
		cmd_chara_load,
		cmd_chara,
		cmd_chara_on_off,
		cmd_chara_shadow,
		cmd_chara_sleep_pose,
		cmd_chara_sleep_near,
		cmd_chara_pose,
		cmd_rise_icon_load,
		cmd_rise_icon,
		cmd_mesh_load,
		cmd_mesh,
		cmd_mesh_on_off,
		cmd_mesh_shader,
		cmd_mesh_color,
		cmd_mesh_tex_offset,
		cmd_mesh_ortho,
		cmd_field_load,
		cmd_field,
		cmd_field_symbol,
		cmd_field_scale,
		cmd_fbx_load,
		cmd_fbx,
		cmd_map_color_rate,
		cmd_screen_effect,
		cmd_se_play,
		cmd_se_stop,
		cmd_bgm,
		cmd_particle,
	};

	/// <summary>
	/// Holds the high bits of the cmd_fld_load flag. cmd_field_load restores the town camera only
	/// when this is nonzero.
	/// </summary>
	static int m_camera_mode = 0;

	//
	// パケット関連
	//

	// ネイティブ送受信パケット
	static int[] m_input = new int[1024];
	/// <summary>
	/// m_output carries ints and m_output_float carries floats; each has its own cursor. Argument
	/// order therefore matters only within one stream, not between them. m_output[0] carries
	/// Global.Flag in both directions.
	/// </summary>
	static int[] m_output = new int[1024 * 8];
	static float[] m_output_float = new float[1024 * 8];
	/// <summary>
	/// Holds native string pointers that GetString reads by index.
	/// </summary>
	static System.IntPtr[] m_string = new System.IntPtr[32];

	/// <summary>
	/// Tags for input records: a camera record is followed by three ints, an animation-end record
	/// by its id, and a map-object position record by its id and three ints.
	/// </summary>
	const int ID_CAMERA_XYZ = 0;
	const int ID_ANIM_END = 1;
	const int ID_FLD_OBJ_POS = 2;

	// カメラ同時転送フラグ
	static int m_camera_flag = 0;

	//
	// ゲームオブジェクト
	//

	// フィールド
	public static FldObject m_fld = new FldObject();
	/// <summary>
	/// Guards m_fld.Term so it runs once per load, and lets Update poll the field only while a map
	/// is loaded.
	/// </summary>
	static bool m_fld_load = false;
	static int m_fld_etc = -1;

	// アニメーション終了通知リスト
	static List<int> m_anim_list = new List<int>();

	//
	// バッファ読み込み関数
	//

	// 入力転送読み込み位置
	static int m_input_offset = 0;

	// 出力転送読み込み位置
	static int m_output_offset = 0;

	// 出力フロート転送読み込み位置
	static int m_float_offset = 0;

	// キャラクター
	static Chara[] m_chara = new Chara[40];
	// 浮上アイコン
	static Riseup[] m_rise = new Riseup[16];
	// メッシュキャラクター
	static MeshChara[] m_dssa = new MeshChara[40];
	// fbxオブジェクト
	static FbxObject[] m_model = new FbxObject[16];

	//
	// NativeBridge
	//

	// フィールド読み込み
	static void cmd_fld_load()
	{
		// The low byte is a string index; the remaining bits are the camera mode. For example,
		// 0x105 reads string 5 and sets mode 1, which gives InitCamera(1) and display scale 6.
		int flag = GetInt();
		int camera_mode = flag >> 8;
		m_camera_mode = camera_mode;
		Global.InitCamera(camera_mode & 3);
		// Characters are released before the old map is terminated and the new one loaded.
		CharaTerm();

		string path = "map/" + GetString(flag & 255);

		if (m_fld_load)
			m_fld.Term();

		// クリア
		m_anim_list.Clear();

		m_fld.Load(path);

		m_fld_load = true;
		m_fld_etc = -1;

		if ((camera_mode & 1) != 0)
			m_fld.SetDispScale(6, 6, 6);

		// 背景色変更
		BackColor.SetColor(m_fld.GetMapEtc().bg_color, 0);

		// 睡眠表示解除
		Chara.SetSleepNear(0, 0);

		Cleaner.Cleaning();
	}

	// フィールドその他
	static void cmd_fld_etc()
	{
		int param = GetInt();
		// The low byte selects the sub-operation; each case unpacks its own higher bits.
		switch (param & 255) {
		case 0:
			// カメラNoの１番目のキー情報に向かって移動
			int frame = param >> 18;
			// Bits 8 to 17 give the camera number and bits 18 and up give the frame count. For
			// example, (30<<18)|(5<<8) moves to camera 5 over 30 frames.
			int camera_no = (param >> 8) & 1023;
			m_fld.MoveToEventCameraFirstKey(frame, camera_no, false);
			break;
		case 1:
			// 終了通知項目に追加
			m_anim_list.Add((param >> 8) | 16384);
			break;
		case 2:
			// ビルボードの位置計算変更
			foreach (Chara ch in m_chara)
				if (ch != null)
					ch.ChangeBillboardCalc();
			break;
		case 3:
			// Passes 4096 or 0, not 1 or 0.
			m_fld.Pause(param & 4096);
			break;
		case 4:
			m_fld.FixSlotPosition();
			break;
		case 5:
			// ステージ移動時にキャラを一時非表示にする
			foreach (Chara ch in m_chara)
				if (ch != null)
					ch.SetVisible(false);
			break;
		}
	}

	// フィールド読み込み
	static void cmd_field_load()
	{
		int index = GetInt();
		// A non-negative index builds that field after dropping any map and restoring the town
		// camera. A negative index releases the field. Characters are released in both cases.
		if (index >= 0) {
			if (m_fld_load) {
				m_fld_load = false;
				m_fld.Term();
			}
			if (m_camera_mode != 0) {
				m_camera_mode = 0;
				Global.InitCamera(Global.INIT_CAMERA_TOWN);
			}
			Field.Init(index);
		}
		else {
			Field.Release();
		}

		CharaTerm();
		Cleaner.Cleaning();
	}

	// フィールド共通
	static void cmd_field()
	{
		int flag = GetInt();

		// When bit 0 is clear, two perspective floats come before the index vector, so the float
		// cursor depends on this bit.
		if ((flag & 1) == 0) {
			// 表示位置のパース加減
			float px = GetFloat();
			float py = GetFloat();
			Field.SetPosition(px, py);
		}

		Field.SetIndexList(GetVector3(), flag);
	}

	// フィールドシンボルNo設定
	static void cmd_field_symbol()
	{
		int param = GetInt();
		// Below 32768, the value holds the symbol number in the low byte and its value in bits 8
		// and up, followed by three coordinate floats. Otherwise, bit 4096 reads a scale float and
		// then a priority float, and anything else only toggles visibility through bit 16384.
		if (param < 32768) {
			// シンボル表示
			float x = GetFloat();
			float y = GetFloat();
			float z = GetFloat();
			Field.SetSymbol(param & 255, param >> 8, x, y, z);
		}
		else if ((param & 4096) != 0) {
			Field.SetSymbolScale(param & 255, GetFloat());
			Field.SetSymbolPrio(param & 255, GetFloat());
		}
		else {
			Field.SetSymbolVisible(param & 255, ((param & 16384) != 0) ? true : false);
		}
	}

	// フィールドシンボル浮遊化
	static void cmd_field_scale()
	{
		int no = GetInt();
		if (no >= 0) {
			// フィールドシンボル浮遊化
			if (no >= 16384) {
				Field.RemoveFloatingObject(m_chara[no & 255].m_chara);
			}
			else {
				Field.SetFloatingObject(m_chara[no].m_chara);
			}
		}
		else {
			// フィールドの倍率設定
			Field.SetScale(GetFloat());
		}
	}

	// フィールドオブジェアニメ
	static void cmd_fld_common_anim()
	{
		int param = GetInt();
		// The low 16 bits give the animation number and the upper bits give the mode.
		m_fld.SetCommonAnimation(param & 65535, param >> 16);

		// パスアニメーションだけスクリプト側で合わせる
		if (param >> 16 < 2)
			return;

		// アニメーション終了通知リストに追加
		m_anim_list.Add(param & 65535);
	}

	// フィールドイベントアニメ
	static void cmd_fld_event_anim()
	{
		int param = GetInt();
		// Below 16384 this is an event animation; otherwise the low 14 bits give a camera number.
		if (param < 16384)
			m_fld.SetEventAnimation(param);
		else
			m_fld.SetCameraNo(param & 16383, 0);
	}

	// フィールドオブジェα設定
	static void cmd_fld_alpha()
	{
		int param = GetInt();
		// Packs the object number in bits 0 to 15, the alpha in bits 16 to 23 and a third value in
		// bits 24 and up. The shift is arithmetic, so a set top bit gives a negative third value.
		m_fld.SetMapObjAlpha(param & 65535, (param >> 16) & 255, param >> 24);
	}

	// フィールドオブジェ位置
	static void cmd_fld_pos()
	{
		int param = GetInt();
		m_fld.SetMapObjPos(param, GetVector3());
	}

	// フィールドオブジェ回転
	static void cmd_fld_rot()
	{
		int param = GetInt();
		Vector3 v;
		// Only two floats are consumed; z is always 0.
		v.x = GetFloat();
		v.y = GetFloat();
		v.z = 0;
		m_fld.SetMapObjRot(param, v);
	}

	// フィールドオブジェ表示
	static void cmd_fld_on_off()
	{
		int param = GetInt();
		m_fld.SetMapObjOnOff(param & 65535, param >> 16);
	}

	// フィールドオブジェ色変更
	static void cmd_fld_color()
	{
		// Consumes no arguments.
		m_fld.calculateExecSepia();
	}

	// キャラ読み込み
	static void cmd_chara_load()
	{
		int no = GetInt();
		int param = GetInt();
		// Reads two ints: the slot, then a parameter. A negative parameter releases the slot,
		// which must be occupied.
		if (param >= 0) {
			Chara o = new Chara(param);

			// 配置キャラ
			if ((param & 4096) != 0) {
				o.m_billboard_request = false;
				o.SetFieldMode();
				o.SetVisible(false);
			}
			m_chara[no] = o;
		}
		else {
			m_chara[no].Release();
			m_chara[no] = null;
		}
	}

	// キャラ共通
	static void cmd_chara()
	{
		int flag = GetInt();
		Chara o = m_chara[flag & 255];

		// スケール
		if ((flag & 2048) != 0) {
			float scale = GetFloat();
			if (o != null)
				o.SetScale(scale);
		}

		// 色
		if ((flag & 4096) != 0) {
			Color col;
			col.r = GetFloat();
			col.g = GetFloat();
			col.b = GetFloat();
			col.a = GetFloat();
			if (o != null)
				o.SetColor(col);
		}

		// 位置
		if ((flag & 8192) != 0) {
			Vector3 v = GetVector3();

			// NULLの場合はキャラロード処理前にたどり着いているのでスキップ
			if (o != null) {
				o.SetPosition(v);
				o.m_billboard_request = true;
			}
		}

		// パターン
		if ((flag & 16384) != 0) {
			int v = GetInt();

			// NULLの場合はキャラロード処理前にたどり着いているのでスキップ
			if (o != null)
				o.SetPattern(v & 255, v >> 8);
		}

		// 配置キャラ
		if ((flag & 32768) != 0) {
			Vector3 v = GetVector3();
			if (o != null)
				o.SetFieldPosition(v);
		}
	}

	// キャラ表示設定
	static void cmd_chara_on_off()
	{
		// The slot is read before the visibility flag because C# evaluates left to right.
		Chara o = m_chara[GetInt()];
		o.SetVisible(GetInt() != 0 ? true : false);
	}

	// キャラ影設定
	static void cmd_chara_shadow()
	{
		int flag = GetInt();
		Chara o = m_chara[flag & 255];
		// Each two-bit pair means change-and-value: any bit in 768 applies a change, and bit 256
		// is the new state. For example, 512 hides the shadow and 256 shows it.
		if ((flag & 768) != 0)
			o.SetShadowVisible((flag & 256) != 0);
		if ((flag & 3072) != 0)
			o.SetSeparateShadow((flag & 1024) != 0);

		if ((flag & 4096) != 0)
			o.SetShadowPosition(GetVector3());

		if ((flag & 8192) != 0)
			o.SetShadowAlpha(GetFloat());

		// Exactly one float is read by either branch: hue setup with bit 16384 as its switch, or a
		// plain hue value.
		if ((flag & 32768) != 0) {
			// 影の RGB調整セットアップ
			o.SetupHue((flag & 16384) != 0, GetFloat());
		}
		else if ((flag & 16384) != 0) {
			// 影の RGB調整値 指定時
			o.SetHue(GetFloat());
		}
	}

	// キャラ 眠りポーズ設定
	static void cmd_chara_sleep_pose()
	{
		int param = GetInt();
		Chara o = m_chara[param & 255];
		if ((param & 768) != 0)
			o.SetSleepPose((param & 256) != 0);
		// The direction comes from bits 12 and up.
		if ((param & 1024) != 0)
			o.SetSleepDir(param >> 12);
	}

	// キャラ 眠りポーズを できる限りで実施する近さ指定
	static void cmd_chara_sleep_near()
	{
		// The first int read becomes the first argument.
		Chara.SetSleepNear(GetInt(), GetInt());
	}

	// キャラ ポーズ設定
	static void cmd_chara_pose()
	{
		int flag = GetInt();
		m_chara[flag & 255].SetTexture(flag >> 8);
	}

	// fbx読み込み
	static void cmd_fbx_load()
	{
		int index = GetInt();
		int param = GetInt();
		if (param >= 0) {
			m_model[index] = new FbxObject(param);
			// Every newly loaded model starts turned 180 degrees about Y.
			m_model[index].SetRotation(new Vector3(0.0f, 180.0f, 0.0f));
		}
		else {
			m_model[index].Release();
			m_model[index] = null;
		}
	}

	// fbx共通
	static void cmd_fbx()
	{
		int flag = GetInt();
		// Unlike cmd_chara, there is no null check here, so the slot must be loaded. Arguments
		// follow this order: scale (3), color (4), position (3), rotation (3), animation (int).
		FbxObject o = m_model[flag & 255];

		// 表示スイッチ
		if ((flag & 768) != 0) {
			o.SetVisible((flag & 256) != 0);
		}

		// スケール
		if ((flag & 2048) != 0) {
			o.SetScale(GetVector3());
		}

		// 色
		if ((flag & 4096) != 0) {
			Color col;
			col.r = GetFloat();
			col.g = GetFloat();
			col.b = GetFloat();
			col.a = GetFloat();
			o.SetColor(col);
		}

		// 位置
		if ((flag & 8192) != 0) {
			o.SetPosition(GetVector3());
		}

		// 回転
		if ((flag & 16384) != 0) {
			o.SetRotation(GetVector3());
		}

		// アニメーション
		if ((flag & 32768) != 0) {
			// 指定のアニメーションを再生
			o.PlayAnimation(GetInt());

			// アニメーション終了通知リストに追加
			m_anim_list.Add((flag & 255) | 4096);
		}
	}

	// 浮上アイコンオブジェクト
	static void cmd_rise_icon_load()
	{
		int index = GetInt();
		int param = GetInt();
		// Indices 0 to 15 create or destroy an icon. Indices 15 and up also set pad blinking, so
		// index 15 does both and index 16 only blinks.
		if (index < 16) {
			if (param >= 0) {
				// 生成
				m_rise[index] = new Riseup(param);
			}
			else {
				// 破棄
				m_rise[index].Release();
				m_rise[index] = null;
			}
		}

		// ボタン管理
		if (index >= 15)
			TouchPad.SetPadBlink(param >= 0);
	}

	static void cmd_rise_icon()
	{
		// Reads the slot, three position floats and one alpha float; the color stays white.
		Riseup rise = m_rise[GetInt()];
		rise.SetPosition(GetVector3());

		// 透過度セット
		Color col;
		col.r = 1;
		col.g = 1;
		col.b = 1;
		col.a = GetFloat();
		rise.m_material.color = col;
		rise.m_billboard_request = true;
	}

	// メッシュキャラクター読込み
	static void cmd_mesh_load()
	{
		int index = GetInt();
		int param = GetInt();

		if (param >= 0) {
			// テクスチャインデックス指定(tximage.bin内)
			m_dssa[index] = new MeshChara(param, param >= 1000 ? 3 : 1 );
			m_dssa[index].m_material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		else {
			// 破棄
			m_dssa[index].Release();
			m_dssa[index] = null;
		}
	}

	// メッシュキャラクタースプライト出力
	static void cmd_mesh()
	{
		MeshChara o = m_dssa[GetInt()];          // 番号 (dssaデータ指定コマンドで游して先に指定しておくこと)
		o.SetPosition(GetVector3());            // 位置 (X, Y のみ)

		// 頂点生成
		int v_num = GetInt();               // 頂点数

		Vector3[] v = new Vector3[v_num];
		Vector2[] uv = new Vector2[v_num];
		Color32[] color = new Color32[v_num];
		Color32 col = (Color32)Color.white;
		// Each vertex reads five floats: uv first, then xyz. One alpha int is read per group of
		// four vertices and shared by that quad; RGB stays white.
		for (int i = 0; i < v_num; i++) {
			uv[i].x = GetFloat();
			uv[i].y = GetFloat();
			v[i].x = GetFloat();
			v[i].y = GetFloat();
			v[i].z = GetFloat();
			if ((i & 3) == 0) {
				col.a = (byte)GetInt();
			}
			color[i] = col;
		}

		// 頂点インデックス作成
		int[] index = new int[v_num * 6 / 4];
		System.Array.Copy(m_output, m_output_offset, index, 0, index.Length);
		m_output_offset += index.Length;

		// メッシュ再構築
		Mesh mesh = o.m_mesh2;
		// The spare mesh is rebuilt and swapped in, and the mesh that was shown becomes the next
		// spare.
		mesh.Clear();
		mesh.vertices = v;
		mesh.uv = uv;
		mesh.colors32 = color;
		mesh.triangles = index;

		// ダブルバッファ切り替え
		o.m_mesh2 = o.m_meshFilter.mesh;
		o.m_meshFilter.mesh = mesh;

		// 表示開始
		o.SetVisible(true);
	}

	// メッシュキャラクター表示ON/OFF
	static void cmd_mesh_on_off()
	{
		int param = GetInt();

		m_dssa[param & 255].SetVisible((param & 4096) != 0);
	}

	// メッシュシェーダー変更
	static void cmd_mesh_shader()
	{
		int param = GetInt();
		// Bit 30 replaces the slot with the special object and its fixed rotation; otherwise bits
		// 8 and up select a shader.
		if ((param & (1 << 30)) != 0) {
			// 523専用オブジェクト
			param &= 255;
			m_dssa[param] = new MeshChara523();
			m_dssa[param].m_material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			// 特殊な姿勢に強制設定
			m_dssa[param & 255].m_chara.rotation = Quaternion.Euler(323.50f, 180.0f, -5.33921f);
		}
		else {
			m_dssa[param & 255].SetShader(param >> 8);
		}
	}

	// メッシュキャラクター カラー値指定
	static void cmd_mesh_color()
	{
		MeshChara ch = m_dssa[GetInt()];
		Color c;
		c.r = GetFloat();              // 色指定、R
		c.g = GetFloat();              // 色指定、G
		c.b = GetFloat();              // 色指定、B
		c.a = 1;
		ch.SetColor(c);
	}

	// メッシュキャラクター テクスチャオフセット
	static void cmd_mesh_tex_offset()
	{
		// The floats are read before the slot int; because the streams are separate, this order is
		// harmless.
		float x = GetFloat();
		float y = GetFloat();
		m_dssa[GetInt()].SetTextureOffset(x, y);
	}

	// メッシュキャラクター 射影行列変更
	static void cmd_mesh_ortho()
	{
		m_dssa[GetInt()].m_chara.gameObject.layer = CONST.LAYER_DSSA_ORTHO;
	}

	// カメラ 位置、視点 角度指定
	static void cmd_camera()
	{
		int flag = GetInt();

		// 位置
		if ((flag & 1) != 0) {
			SceneCamera.SetPosition(GetVector3());
		}

		// 視点
		if ((flag & 2) != 0) {
			SceneCamera.SetTarget(GetVector3());
		}

		// 角度指定
		if ((flag & 4) != 0) {
			SceneCamera.SetAngleDeg(GetVector3());
		}

		// 次回の通信でカメラ情報を転送を要求する
		m_camera_flag = 1;
	}

	// カメラ 情報のみ設定(位置とか視点とかは移動しない)
	static void cmd_camera_sub()
	{
		int flag = GetInt();

		// Each set bit reads one float. Bit 128 reads none.
		if ((flag & 1) != 0)
			SceneCamera.SetNear(GetFloat());
		if ((flag & 2) != 0)
			SceneCamera.SetFar(GetFloat());
		if ((flag & 4) != 0)
			SceneCamera.SetFOV2(GetFloat());
		if ((flag & 16) != 0) {
			// The Y offset takes effect only after the projection is rebuilt.
			SceneCamera.SetYOffset(GetFloat());
			SceneCamera.UpdateProjection();
		}
		if ((flag & 32) != 0)
			SceneCamera.SetLookDownAdjust(GetFloat());

		// ターゲットカメラ補間無効化
		if ((flag & 128) != 0)
			SceneCamera.SetTargetCamera(false);
	}

	// フェード
	static void cmd_fade()
	{
		int flag = GetInt();

		Fade.SetLayer((flag & 16384) != 0 ? 1 : 0);
		// The low 11 bits are the fade parameter. For example, 0x1000|30 fades out to black with
		// 30, and 0x1800 reads an RGB color first.
		int param = flag & 2047;
		if ((flag & 4096) != 0) {
			if ((flag & 2048) != 0) {
				// RGB 指定でのフェードアウト
				Color c;
				c.r = GetFloat();
				c.g = GetFloat();
				c.b = GetFloat();
				c.a = 1.0f;
				Fade.SetFadeOutColor(param, c);
			}
			else if ((flag & 8192) != 0) {
				// カットイン用白フェードアウト
				Fade.SetFadeOutWhite(param);
			}
			else {
				Fade.SetFadeOutBlack(param);
			}
		}
		else {
			Fade.SetFadeIn(param);
		}

	}

	// マップシンボル色変更
	static void cmd_map_color_rate()
	{
		Color c;
		c.r = GetFloat();              // 色指定、R
		c.g = GetFloat();              // 色指定、G
		c.b = GetFloat();              // 色指定、B
		c.a = 1.0f;
		// The color goes to the loaded map if there is one, otherwise to the field.
		if (m_fld_load)
			m_fld.SetMaterialColor(c);
		else
			Field.SetColor(c);
	}

	// 背景色変更
	static void cmd_back_color()
	{
		Color c, c2;
		c.r = GetFloat();              // 色指定、R
		c.g = GetFloat();              // 色指定、G
		c.b = GetFloat();              // 色指定、B
		c.a = 1.0f;
		c2.r = GetFloat();              // 色指定、R
		c2.g = GetFloat();              // 色指定、G
		c2.b = GetFloat();              // 色指定、B
		c2.a = 1.0f;
		// Reads six floats: the first color, then the second.
		BackColor.SetColor(c, c2, 0);
	}

	// スクリーンエフェクト
	static void cmd_screen_effect()
	{
		Capture.ScreenEffect(GetInt());
	}

	// SE演奏
	static void cmd_se_play()
	{
		Sound.PlaySE(GetInt());
	}

	// SE停止
	static void cmd_se_stop()
	{
		Sound.StopSE(GetInt());
	}

	// BGM演奏
	static void cmd_bgm()
	{
		int param = GetInt();
		// Below 16384 plays that BGM; otherwise the low 14 bits are passed to StopBGM.
		if (param < 16384)
			Sound.PlayBGM(param);
		else
			Sound.StopBGM(param & 16383);
	}

	// パーティクル
	static void cmd_particle()
	{
		int param = GetInt();
		// 再生
		ParticleSystem.s_funcs[param & 255](param);
	}

	//
	// フィールド用メソッド
	//

	public static MeshChara GetMeshChara(int index)
	{
		return m_dssa[index];
	}

	//
	// Native通信部
	//

	public static void ReleaseStage()
	{
		// WORLDMAP 戻り時の みかけの表示のちらつき 回避
		if (m_fld_load) {
			m_fld_load = false;
			m_fld.Term();
		}

		// ステージ遷移時はキャラクタを解放しておく
		CharaTerm();
		Cleaner.Cleaning();
	}

	// フラグ判定
	static bool btst(int a, int b)
	{
		return (a & b) != 0;
	}

	public static void SetInt(int i)
	{
		// Appends to the input packet. Update rewinds the cursor after each native call.
		m_input[m_input_offset++] = i;
	}

	static int GetInt()
	{
		return m_output[m_output_offset++];
	}

	/// <summary>
	/// Public variants share the same cursor, so code outside this class can consume arguments
	/// in-stream.
	/// </summary>
	public static int GetIntEx()
	{
		return m_output[m_output_offset++];
	}

	static float GetFloat()
	{
		return m_output_float[m_float_offset++];
	}

	public static float GetFloatEx()
	{
		return m_output_float[m_float_offset++];
	}

	static string GetString(int i)
	{
		return Marshal.PtrToStringAnsi(m_string[i]);
	}

	static void CharaTerm()
	{
		// Releases every occupied character slot and leaves all 40 null.
		for (int i = 0; i < m_chara.Length; i++)
			if (m_chara[i] != null) {
				m_chara[i].Release();
				m_chara[i] = null;
			}
	}

	static Vector3 GetVector3()
	{
		Vector3 v;
		v.x = GetFloat();
		v.y = GetFloat();
		v.z = GetFloat();

		return v;
	}

	public static void Init()
	{
		// Hands the shared buffers to native code; ResetNativePacket passes them again.
		NativeCall.GameInit(m_input, m_output, m_output_float, m_string);
	}
	public static void ResetNativePacket()
	{
		NativeCall.ResetNativePacket(m_input, m_output, m_output_float, m_string);
	}

	public static void Update()
	{
		if (m_camera_flag > 0) {
			m_camera_flag = 0;
			SetInt(ID_CAMERA_XYZ);
			// Positions are sent as fixed point scaled by 4096 with z negated; x = 1.5 becomes
			// 6144.
			SetInt((int)(SceneCamera.s_camera_pos.x * 4096.0f));
			SetInt((int)(SceneCamera.s_camera_pos.y * 4096.0f));
			SetInt((int)(SceneCamera.s_camera_pos.z * -4096.0f));
		}

		if (m_fld_load) {
			List<int> anim_list = null;
			foreach (int req_no in m_anim_list) {
				bool endAnim = false;

				// Ids below 4096 are common field animations, ids from 4096 to 16383 are fbx slots
				// in the low byte, and higher ids are position reports.
				if (req_no < 4096) {
					if (m_fld.IsCommonAnimationEnd(req_no) != 0)
						endAnim = true;
				}
				else if (req_no < 16384) {
					if (m_model[req_no & 255] != null)
						endAnim = m_model[req_no & 255].IsEndAnimation();
				}
				else {
					// Position records never set endAnim, so these ids are reported every frame
					// and never removed.
					Vector3 vec = m_fld.GetMapObjDispPos(req_no & 8191);

					SetInt(ID_FLD_OBJ_POS);
					SetInt(req_no);
					SetInt((int)(vec.x * 4096.0f));
					SetInt((int)(vec.y * 4096.0f));
					SetInt((int)(vec.z * -4096.0f));
				}

				if (endAnim) {
					if (anim_list == null)
						anim_list = new List<int>();
					// Finished ids are collected and removed after the loop, because removing
					// inside the foreach would throw.
					anim_list.Add(req_no);

					SetInt(ID_ANIM_END);
					SetInt(req_no);
				}
			}

			if (anim_list != null) {
				foreach (int req_no in anim_list)
					m_anim_list.Remove(req_no);
			}
		}

		// Marks the end of the input records.
		SetInt(-1);

		// The flag travels in slot 0; native overwrites it, and it is read back as the first int
		// after the rewind.
		m_output[0] = Global.Flag;

		// Native Call
		NativeCall.GameUpdate(TouchPad.m_press, TouchPad.m_toggle);

		// Rewinds all cursors so the commands are read from the start and the next frame's input
		// is written from the start.
		m_output_offset = 0;
		m_float_offset = 0;
		m_input_offset = 0;

		Global.Flag = GetInt();

		// Only the first 24 mesh slots are hidden each frame; only those redrawn by cmd_mesh this
		// frame become visible again.
		for (int i = 0; i < 24; i++) {
			if (m_dssa[i] != null)
				m_dssa[i].SetVisible(false);
		}

		// Dispatches commands until a negative id appears.
		for (; ; ) {
			int cmd = GetInt();
			if (cmd < 0)
				break;
			m_cmd_tbl[cmd]();
		}

		// True only when a camera command arrived this frame, since the flag was cleared above.
		if (m_camera_flag > 0) {
			SceneCamera.Update();
		}

		if (m_fld_load) {
			m_fld.Update();

			// A field billboard change also forces a full billboard refresh and a camera report on
			// the next frame.
			if (m_fld.m_billboard_flag) {
				m_fld.m_billboard_flag = false;
				m_camera_flag = 1;
				SceneCamera.s_billboardRot = Camera.main.transform.rotation * SceneCamera.s_yReverse;
			}
		}

		// After a camera change every billboard is refreshed; otherwise only objects that
		// requested it are.
		if (m_camera_flag > 0) {
			Chara.UpdateBillboardShadows();
			foreach (Chara ch in m_chara)
				if (ch != null)
					ch.SetBillboard();
			foreach (Riseup rise in m_rise)
				if (rise != null)
					rise.SetBillboard();
		}
		else {
			foreach (Chara ch in m_chara)
				if (ch != null && ch.m_billboard_request)
					ch.SetBillboard();
			foreach (Riseup rise in m_rise)
				if (rise != null && rise.m_billboard_request)
					rise.SetBillboard();
		}

		for (int i = 0; i < 24; i++) {
			if (m_dssa[i] != null) {
				m_dssa[i].SetBillboard();
			}
		}

		// Sound is ticked only while BGM is active or the flag requests playback.
		if (Sound.s_bgmState != Sound.BGM_STATE_NONE || (Global.Flag & Global.FLAG_BGM_PLAY) != 0) {
			Sound.SystemUpdate();
		}
	}
}
