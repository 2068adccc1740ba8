/*
 * Loads a field map, which is a model template prefab plus a chunked binary map resource, and
 * builds one instantiated model per map object under a new root GameObject. After that it animates
 * the objects every frame. Load calls Term, parses the chunks into tables, then calls init_fld,
 * which clones models, resolves shared sequence meshes and stores base material colours before
 * destroying the template. Update then runs camera, transform and vertex-morph motions through the
 * shared keyframe stepper fld_motion_update, each motion's updater delegate applying the
 * interpolated keys. Map objects are addressed by table slot through m_obj_tbl, which is the same
 * array as m_map.tbl, where -1 hides a slot. SystemInit must run once before any instance assigns
 * shaders.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One instance owns one loaded field: its parsed tables, the root GameObject holding every cloned
/// model, and the camera slots; Term releases all of it and Load reuses the instance.
/// </summary>
public class FldObject {
	//g3d_custom.cから移植
	private static Shader s_shaderAtest;
	private static Shader s_shaderNormal;
	private static Shader s_shaderTrans;
	private static Shader s_shaderTransZ;
	/// <summary>
	/// Shaders are looked up by name and marked DontDestroyOnLoad so that scene changes do not
	/// unload them while later-loaded fields still assign them.
	/// </summary>
	public static void SystemInit() {
		Object.DontDestroyOnLoad(s_shaderAtest = Shader.Find("Custom/fld_atest"));
		Object.DontDestroyOnLoad(s_shaderNormal = Shader.Find("Custom/fld_normal"));
		Object.DontDestroyOnLoad(s_shaderTrans = Shader.Find("Custom/fld_trans"));
		Object.DontDestroyOnLoad(s_shaderTransZ = Shader.Find("Custom/fld_transz"));
	}
	/// <summary>
	/// Builds one bit per material, in material order, set when the main texture's name contains
	/// "tz_"; for example materials with textures "tz_a" and "b" give {true, false}. Colour passes
	/// skip the m_color tint for set bits.
	/// </summary>
	internal static BitArray GetTransMaterialFlag(Material[] materials) {
		int i = 0;
		BitArray bits = new BitArray(materials.Length);
		foreach(Material mtl in materials) {
			//ハードコードなのがアレだが
			bits[i++] = mtl.mainTexture != null && mtl.mainTexture.name.Contains("tz_");
		}
		return bits;
	}
	/// <summary>
	/// Holds one shape's vertex data; only the arrays whose SEQ flag bit is set are read from the
	/// source mesh, the rest stay null, and seq_build_mesh only reads arrays whose bit is set on
	/// the object.
	/// </summary>
	public class FLD_VTX_DATA {
		public Vector3[] vertices;
		public Vector2[] uv;
		public Color32[] colors32;
		public FLD_VTX_DATA(Mesh src, int flag) {
			if(btst(flag, FLD_OBJ_FLAG_SEQ_VTX)) {
				vertices = src.vertices;
			}
			if(btst(flag, FLD_OBJ_FLAG_SEQ_ST)) {
				uv = src.uv;
			}
			if(btst(flag, FLD_OBJ_FLAG_SEQ_COLOR)) {
				colors32 = src.colors32;
			}
		}
	}
	/// <summary>
	/// Pairs a model's base mesh and materials with one FLD_VTX_DATA per child transform, child i
	/// being the shape that sequence keys select with shape_id i. Several objects with the same
	/// model can share one instance through init_seq_one.
	/// </summary>
	public class FLD_MESH_VTX {
		public Mesh mesh;
		public BitArray transbits;
		public Material[] materials;
		public FLD_VTX_DATA[] vtxs;
		public FLD_MESH_VTX(Transform src, int flag) {
			int n = src.GetChildCount();
			mesh = src.GetComponent<MeshFilter>().sharedMesh;
			materials = src.renderer.materials;
			transbits = GetTransMaterialFlag(materials);
			vtxs = new FLD_VTX_DATA[n];
			for(int i = 0; i < n; i++) {
				vtxs[i] = new FLD_VTX_DATA(src.GetChild(i).GetComponent<MeshFilter>().sharedMesh, flag);
			}
		}
		/// <summary>
		/// Returns new material instances so that colour and shader edits on the receiving object
		/// do not reach the materials held by this shared record or by other objects using it.
		/// </summary>
		public Material[] CloneMaterials() {
			Material[] clonemtl = (Material[])materials.Clone();
			for(int i = 0; i < clonemtl.Length; i++) {
				clonemtl[i] = Object.Instantiate(clonemtl[i]) as Material;
			}
			return clonemtl;
		}
	}
	/// <summary>
	/// Per-object record: Load fills the file fields, init_fld fills model, meshFilter, transbits
	/// and the sequence meshes. alpha runs 0..31 and starts at 31; dirty holds
	/// FLD_OBJ_MODEL_DIRTY_* bits consumed by fld_set_obj_matrix.
	/// </summary>
	public class FLD_MAP_OBJ {
		public Vector3 pos;
		public int id;
		public Vector3 rot;
		public short mdl_id;
		public short common_id;
		public Vector3 scl;
		public int uid;
		public int flag;
		public int priority;
		/// <summary>
		/// Two words form a 64-bit mask with bit i selecting material i; init_fld reads word i
		/// &gt;&gt; 5, bit i &amp; 31.
		/// </summary>
		public int[] a_matNoBit = new int[2];
		public short seq_obj_id;
		public short pmv_id;
		public short org_mdl_id;
		public short org_seq_id;
		public short org_pmv_id;
		public short canim_id;
		public short canim_no;
		public int a_priority;
		public Transform model;
		public MeshFilter meshFilter;
		public BitArray transbits;
		public FLD_MESH_VTX cur_seq;
		public FLD_MESH_VTX org_seq;
		/// <summary>
		/// Created in init_fld only when the object has a sequence id or an original sequence id;
		/// sequence updaters call it to skip unchanged key/time triples.
		/// </summary>
		public UpdateChecker ucheck_seq;
		public UpdateChecker ucheck_pmv = new UpdateChecker();
		public int dirty;
		public FLD_MOTION m_motion;
		public int alpha;
	}
	/// <summary>
	/// Remembers the last key pair (by reference) and time, and check reports true only when one of
	/// them changed. For example check(a, b, 0.5) is true, the same call again is false, and
	/// check(a, b, 0.75) is true again.
	/// </summary>
	public class UpdateChecker {
		float btime = float.MaxValue;
		FLD_KEY[] bkeys = new FLD_KEY[2];
		/// <summary>
		/// Resetting to float.MaxValue and null keys makes the next check report a change for any t
		/// in the 0..1 range the updaters pass, forcing the pose to be re-applied.
		/// </summary>
		public void Clear() {
			btime = float.MaxValue;
			bkeys[0] = null;
			bkeys[1] = null;
		}
		public bool check(FLD_KEY key1, FLD_KEY key2, float time) {
			if(time != btime || !object.ReferenceEquals(key1, bkeys[0]) || !object.ReferenceEquals(key2, bkeys[1])) {
				bkeys[0] = key1;
				bkeys[1] = key2;
				btime = time;
				return true;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// One palette step: how many frames it lasts and the texture shown, loaded by name in
	/// init_fld.
	/// </summary>
	class FLD_PAM {
		public short frame;
		public Texture texture;
	}
	/// <summary>
	/// Playback state for a palette cycle: _cur_key indexes clut and _cur_frame counts frames spent
	/// on that entry; update_plp advances both.
	/// </summary>
	class FLD_PAM_DATA {
		public short _cur_frame;
		public short _cur_key;
		public short nclut;
		public short flag;
		public FLD_PAM[] clut;
	}
	/// <summary>
	/// Links a palette name to a pam_data entry and to the object (an index into m_map_objs) whose
	/// textures it swaps; event_id above 0 ties it to that event animation.
	/// </summary>
	class FLD_PLP_DATA {
		public string pal_name;
		public short pam_id;
		public short event_id;
		public short obj_id;
	}
	/// <summary>
	/// Per-object playback state of a sequence. update_seq_one copies it into the shared group
	/// motion before stepping and back afterwards, and the underscored fields are the reset values.
	/// </summary>
	public class FLD_SEQ_OBJ {
		public short obj_id;
		public short seq_id;
		public short grp_id;
		public short start_delay;
		public short repeat_delay;
		public short repeat_num;
		public short _start_delay;
		public short _repeat_num;
		public short cur_frame;
	}
	public class FLD_MDL_EXT {
		public int vanish_max;
		public int vanish_range;
		public int vanish_alpha;
		public int mdl_id;
	}
	public class FLD_MDL_DATA {
		public int size;
		public int flag;
		public FLD_MDL_EXT ext;
		public int common_id;
		public string name;
		public int display_size;
		public int shape_id1;
		public int shape_id2;
		public float time;
	}
	/// <summary>
	/// One entry of a common animation table; SetCommonAnimation(no) uses data[no - 1]. flag
	/// carries the SEQ2 bits, which are shifted up by FLD_OBJ_FLAG_SEQ2_SHIFT when applied, and seq
	/// is resolved in init_fld.
	/// </summary>
	public class FLD_COMMON_ANIM_DATA {
		public short mdl_id;
		public short seq_obj_id;
		public short pmv_id;
		public short flag;
		public FLD_MESH_VTX seq;
	}
	public class FLD_COMMON_ANIM_TBL {
		public int ndata;
		public FLD_COMMON_ANIM_DATA[] data;
	}
	/// <summary>
	/// Base key with its frame number. Clone is a memberwise copy, which fully copies every key
	/// type here because they only add value-type fields.
	/// </summary>
	public class FLD_KEY {
		public int frame;
		public FLD_KEY Clone() {
			return (FLD_KEY)MemberwiseClone();
		}
	}
	public class FLD_EMV_KEY : FLD_KEY {
		public Vector3 pos;
		public Vector3 tag;
		public Vector3 vec;
	}
	public class FLD_PMV_KEY : FLD_KEY {
		public Vector3 pos;
		public Vector3 rot;
		public Vector3 scl;
	}
	public class FLD_SEQ_KEY : FLD_KEY {
		public int shape_id;
	}
	public class FLD_SEQ_KEY_SRT : FLD_SEQ_KEY {
		public Vector3 pos;
		public Vector3 rot;
		public Vector3 scl;
	}
	//loktに無くても大丈夫
	public class FLD_SRA_KEY : FLD_KEY {
		public Color amb;
		public Color diffuse;
		public Color spec;
		public Color emissive;
	}
	/// <summary>
	/// A keyframe track with its playback counters; updater applies the interpolated keys. The
	/// underscored fields are the reset values from the file. In fld_motion_update a positive
	/// repeat_num counts down to 0, where the track stops on end_frame, while a negative one never
	/// reaches 0 and loops.
	/// </summary>
	public class FLD_MOTION {
		public string mtl_name;
		public ArrayList mtl_list;
		public short flag;
		public short nkey;
		public short repeat_num;
		public short start_delay;
		public short repeat_delay;
		public short key_size;
		public int cur_frame;
		public int end_frame;
		public int obj_id;
		public int _start_delay;
		public int _repeat_num;
		public FLD_KEY[] key;
		public UpdateFilter updater;
		public UpdateChecker ucheck = null;
		/// <summary>
		/// The clone shares the key array and updater delegate but gets its own counters.
		/// start_delay and repeat_delay are not copied, so they start at 0, and a source with a
		/// checker gets a fresh UpdateChecker.
		/// </summary>
		public FLD_MOTION Clone() {
			FLD_MOTION clone = new FLD_MOTION();
			clone.flag = this.flag;
			clone.nkey = this.nkey;
			clone.repeat_num = this.repeat_num;
			clone.key_size = this.key_size;
			clone.cur_frame = this.cur_frame;
			clone.end_frame = this.end_frame;
			clone.obj_id = this.obj_id;
			clone._start_delay = this._start_delay;
			clone._repeat_num = this._repeat_num;
			clone.key = this.key;
			clone.updater = this.updater;
			if(this.ucheck != null) {
				clone.ucheck = new UpdateChecker();
			}
			return clone;
		}
	}
	/// <summary>
	/// Default view values used until an FETC chunk replaces the whole object.
	/// </summary>
	public class FLD_MAP_ETC {
		public float limit_r;
		public float limit_l;
		public float limit_u;
		public float limit_d;
		public Color bg_color = new Color(0,0,0,1f);
		public float fov = 20;
		public float height = 10;
		public float dist = 20;
		public int[] reserve = new int[2];
	}
	public class FLD_SEQ_DATA {
		public int ngrp;
		public FLD_MOTION[] grp;
	}
	/// <summary>
	/// nobj and mobj are read from the FMAP chunk; obj holds mobj records and tbl maps a table slot
	/// to an index in obj, -1 meaning hidden. merge_flg makes SetEventAnimation treat the last slot
	/// separately.
	/// </summary>
	public class FLD_MAP {
		public int nobj;
		public int mobj;
		public int flag;
		public bool merge_flg;
		public FLD_MAP_OBJ[] obj;
		public short[] tbl;
	}
	/// <summary>
	/// Selects the key layout and updater that ReadMotion builds.
	/// </summary>
	enum KEY_TYPE {
		EMV=0,
		PMV,
		SEQ,
		SEQ_SRT,
		CPMV,
		SRA
	}
	/// <summary>
	/// Signature shared by every motion updater: the two keys to blend, the blend factor, the
	/// object (null for camera and material-colour motions) and the motion itself.
	/// </summary>
	public delegate int UpdateFilter(FLD_KEY key1, FLD_KEY key2, float time, FLD_MAP_OBJ obj, FLD_MOTION mot);
	FLD_MAP_ETC m_etc = new FLD_MAP_ETC();
	Transform m_fld_model;
	GameObject m_root_obj;
	/// <summary>
	/// ORG bits push the stored pos/scl/rot into the transform; FX32 bits pull the transform back
	/// into the stored fields. For each component fld_set_obj_matrix honours FX32 before ORG.
	/// </summary>
	public const int FLD_OBJ_MODEL_DIRTY_POS_ORG = 1;
	public const int FLD_OBJ_MODEL_DIRTY_SCL_ORG = 2;
	public const int FLD_OBJ_MODEL_DIRTY_ROT_ORG = 4;
	public const int FLD_OBJ_MODEL_DIRTY_ALL_ORG = 7;
	public const int FLD_OBJ_MODEL_DIRTY_POS_FX32 = 8;
	public const int FLD_OBJ_MODEL_DIRTY_SCL_FX32 = 16;
	public const int FLD_OBJ_MODEL_DIRTY_ROT_FX32 = 32;
	public const int FLD_OBJ_MODEL_DIRTY_ALL_FX32 = 56;
	public const int FLD_LIGHT_MAX = 8;
	public const int FLG_FLD_INIT = 1 << 0;
	public const int FLG_FLD_HIDE = 1 << 1;
	public const int FLG_FLD_PAUSE = 1 << 2;
	public const int FLG_FLD_HAS_LIGHT = 1 << 3;
	public const int FLG_FLD_HAS_FOG = 1 << 4;
	public const int FLG_FLD_SUB = 1 << 5;
	public const int FLG_FLD_CALC_PALETTE = 1 << 6;
	public const int FLG_FLD_NEED_PALETTE_SEND = 1 << 7;
	public const int FLG_FLD_DISABLE_PALETTE_SEND = 1 << 8;
	/// <summary>
	/// Object flag bits, tested on FLD_MAP_OBJ.flag.
	/// </summary>
	public const int FLD_OBJ_FLAG_GROUND = 1 << 0;
	public const int FLD_OBJ_FLAG_LOOP = 1 << 1;
	public const int FLD_OBJ_FLAG_BILLBOARD_Y = 1 << 2;
	public const int FLD_OBJ_FLAG_BILLBOARD_XYZ = 1 << 5;
	public const int FLD_OBJ_FLAG_FARM = 1 << 16;
	public const int FLD_OBJ_FLAG_HIDE = 1 << 17;
	public const int FLD_OBJ_FLAG_COMMON = 1 << 18;
	public const int FLD_OBJ_FLAG_UV_ANIME = 1 << 19;
	public const int FLD_OBJ_FLAG_VANISH = 1 << 20;
	public const int FLD_OBJ_FLAG_VANISH_C = 1 << 21;
	public const int FLD_OBJ_FLAG_PAUSE = 1 << 22;
	public const int FLD_OBJ_FLAG_DOOR_PAIR = 1 << 23;
	public const int FLD_OBJ_FLAG_SKIP = 1 << 24;
	public const int FLD_OBJ_FLAG_ONOFF = 1 << 25;
	public const int FLD_OBJ_FLAG_KEEP_PRIORITY = 1 << 26;
	public const int FLD_OBJ_FLAG_ALPHA_DRAW = 1 << 27;
	public const int FLD_OBJ_FLAG_SEQ_COLOR = 1 << 28;
	public const int FLD_OBJ_FLAG_SEQ_VTX = 1 << 29;
	public const int FLD_OBJ_FLAG_SEQ_ST = 1 << 30;
	/// <summary>
	/// A billboard test with this mask is true for either the Y-only or the full variant.
	/// </summary>
	public const int FLD_OBJ_FLAG_BILLBOARD = (FLD_OBJ_FLAG_BILLBOARD_Y|FLD_OBJ_FLAG_BILLBOARD_XYZ);
	/// <summary>
	/// The three per-object bits that pick which mesh arrays a sequence rewrites: colours, vertices
	/// and UVs.
	/// </summary>
	public const int FLD_OBJ_FLAG_SEQ_CVS = (FLD_OBJ_FLAG_SEQ_COLOR|FLD_OBJ_FLAG_SEQ_VTX|FLD_OBJ_FLAG_SEQ_ST);
	/// <summary>
	/// The SEQ2 variants sit 18 bits lower: 1 &lt;&lt; 28 &gt;&gt; 18 = 1 &lt;&lt; 10 = 1024, and
	/// likewise 2048 for VTX and 4096 for ST. Shifting a flag word left by 18 moves them back onto
	/// the SEQ_CVS bits.
	/// </summary>
	public const int FLD_OBJ_FLAG_SEQ2_COLOR =  (FLD_OBJ_FLAG_SEQ_COLOR >> FLD_OBJ_FLAG_SEQ2_SHIFT);
	public const int FLD_OBJ_FLAG_SEQ2_VTX =  (FLD_OBJ_FLAG_SEQ_VTX >> FLD_OBJ_FLAG_SEQ2_SHIFT);
	public const int FLD_OBJ_FLAG_SEQ2_ST =  (FLD_OBJ_FLAG_SEQ_ST >> FLD_OBJ_FLAG_SEQ2_SHIFT);
	public const int FLD_OBJ_FLAG_SEQ2_SHIFT = 18;
	public const int FLG_PAM_256 = 1 << 0;
	public const int FLG_PAM_CALC_END = 1 << 1;
	/// <summary>
	/// Motion flag bits, tested on FLD_MOTION.flag.
	/// </summary>
	public const int FLD_MOTION_LOOP = 1 << 0;
	public const int FLD_MOTION_PAUSE = 1 << 1;
	public const int FLD_MOTION_COMMON = 1 << 2;
	public const int FLD_MOTION_EX_SEQ = 1 << 3;
	int m_flags;
	int m_vanish_flag;
	/// <summary>
	/// Frames advanced per update call. Update sets it to 2; before the first Update it is 0, so
	/// motions stepped earlier do not advance.
	/// </summary>
	int m_seq_frame_rate_step;
	/// <summary>
	/// 0 means no event animation; n selects m_ean[n - 1].
	/// </summary>
	int m_event_anim_id;
	FLD_MAP m_map;
	int[] m_camera_no = new int[2];
	public FLD_MAP_OBJ[] m_map_objs;
	FLD_MOTION[] m_emv_mot;
	FLD_MOTION[] m_pmv_mot;
	FLD_MOTION[] m_sra_mot;
	FLD_MDL_DATA[] m_model_data;
	FLD_SEQ_OBJ[] m_seq_obj;
	FLD_PLP_DATA[] m_plp_data;
	FLD_PAM_DATA[] m_pam_data;
	FLD_COMMON_ANIM_TBL[] m_canim;
	/// <summary>
	/// FLD_SEQ_DATA entries in the order their FSQD chunks appear; FLD_SEQ_OBJ.seq_id indexes this
	/// list.
	/// </summary>
	ArrayList m_seq_data;
	/// <summary>
	/// A half-open range start..end-1 of table slots shown by one event animation.
	/// </summary>
	struct FLD_EVENT_ANIM_DATA {
		public short start;
		public short end;
	};
	FLD_EVENT_ANIM_DATA[] m_ean;
	/// <summary>
	/// After Load this is the same array as m_map.tbl, so ChangeMapTable edits are seen by
	/// GetMapObjPtr and by Update's visibility pass.
	/// </summary>
	short[] m_obj_tbl;
	int m_model_num;
	public int m_camera_idx = 0;
	public bool m_billboard_flag;
	Color m_color;
	Vector3 m_scale;
	Vector3 m_key_pos;
	Vector3 m_key_tag;
	Vector3 m_org_pos;
	Vector3 m_org_tag;
	static Dictionary<string,int> dp;
	public string m_data_path = string.Empty;
	/// <summary>
	/// -1 when idle; MoveToEventCameraFirstKey arms it at 0, and update_emv then counts it up to
	/// run the return move.
	/// </summary>
	int m_emv_back_frame = -1;
	/// <summary>
	/// While set, Update recomputes every material colour once and clears it.
	/// </summary>
	System.Boolean m_update_color_flag = true;
	public static bool btst(int x, int mask) {
		return (x & mask) != 0;
	}
	public static void bset(ref int x, int mask) {
		x = x | mask;
	}
	/// <summary>
	/// The result is cast to short, so mask bits above bit 15 are dropped; bset on a short with 1
	/// &lt;&lt; 16 leaves it unchanged.
	/// </summary>
	public static void bset(ref short x, int mask) {
		x = (short)(x | mask);
	}
	public static void bclr(ref int x, int mask) {
		x = x & ~mask;
	}
	public static void bclr(ref short x, int mask) {
		x = (short)(x & ~mask);
	}
	public static float FX_Mul(float a, float b) {
		return a * b;
	}
	/// <summary>
	/// Quaternion products apply right to left, so the Z rotation is applied first, then X, then Y.
	/// The X and Z angles are negated; for example (0, 90, 0) is a plain 90 degree turn about up.
	/// </summary>
	Quaternion rotateXZY(Vector3 rot) {
		Quaternion qx = Quaternion.AngleAxis(-rot.x, Vector3.right);
		Quaternion qy = Quaternion.AngleAxis(rot.y, Vector3.up);
		Quaternion qz = Quaternion.AngleAxis(-rot.z, Vector3.forward);
		return qy * qx * qz;
	}
	/// <summary>
	/// Camera numbers 1..this value select a camera motion; 0 selects none.
	/// </summary>
	public int GetCameraNoLength() {
		return m_emv_mot != null ? m_emv_mot.Length : 0;
	}
	public FLD_MAP_ETC GetMapEtc() {
		return m_etc;
	}
	public FLD_MAP GetMap() {
		return m_map;
	}
	public int GetMapObjNum() {
		return m_map_objs.Length;
	}
	/// <summary>
	/// Maps a table slot to its object. The result is null when the slot is outside 0..mobj-1 or
	/// its entry is negative, so tbl[3] = -1 makes slot 3 return null.
	/// </summary>
	public FLD_MAP_OBJ GetMapObjPtr(int obj_id) {
		if(obj_id < 0 || obj_id >= m_map.mobj) {
			return null;
		}
		if(m_map.tbl[obj_id] < 0) {
			return null;
		}
		return m_map.obj[m_map.tbl[obj_id]];
	}
	public int GetMapObjUid(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			return obj.uid;
		}
		return 0;
	}
	public int GetCameraNo(int idx = 0) {
		return m_camera_no[idx];
	}
	/// <summary>
	/// Camera 0 clears the camera to the origin looking along +z with +y up. Numbers 1..Length
	/// restart motion no - 1 and apply its first key at once to slot idx. Out-of-range numbers
	/// reset the vectors and return false without storing the number.
	/// </summary>
	public bool SetCameraNo(int no, int idx) {
		FLD_MOTION mot = null;
		if(m_emv_mot == null || no > m_emv_mot.Length || no < 0) {
			SetCameraPos(0, 0, 0, idx);
			SetCameraCent(0, 0, 1, idx);
			SetCameraUp(0, 1, 0, idx);
			return false;
		}
		m_camera_no[idx] = no;
		if(no > 0) {
			mot = m_emv_mot[no - 1];
		}
		// A motion with no keys or a zero reset repeat count cannot play, so the slot gets the
		// default vectors instead, although the number is still stored and true returned.
		if (mot != null && mot._repeat_num != 0 && mot.nkey != 0) {
			mot.repeat_num = (short)mot._repeat_num;
			mot.start_delay = (short)mot._start_delay;
			mot.cur_frame = 0;
			// emv_func writes into slot m_camera_idx, so the slot must be chosen before the first
			// key is applied.
			m_camera_idx = idx;
			emv_func(mot.key[0], mot.key[0], 0);
		} else {
			SetCameraPos(0, 0, 0, idx);
			SetCameraCent(0, 0, 1, idx);
			SetCameraUp(0, 1, 0, idx);
		}
		return true;
	}
	/// <summary>
	/// The camera vectors live in two slots; update_emv only copies slot 0 to Camera.main.
	/// </summary>
	public void SetCameraPos(float x, float y, float z, int idx) {
		m_x32_camera_pos[idx].x = x;
		m_x32_camera_pos[idx].y = y;
		m_x32_camera_pos[idx].z = z;
	}
	public void SetCameraCent(float x, float y, float z, int idx) {
		m_x32_camera_tag[idx].x = x;
		m_x32_camera_tag[idx].y = y;
		m_x32_camera_tag[idx].z = z;
	}
	public void SetCameraUp(float x, float y, float z, int idx) {
		m_x32_camera_vec[idx].x = x;
		m_x32_camera_vec[idx].y = y;
		m_x32_camera_vec[idx].z = z;
	}
	public void SetCameraPos(Vector3 pos, int idx) {
		m_x32_camera_pos[idx] = pos;
	}
	public void SetCameraCent(Vector3 cent, int idx) {
		m_x32_camera_tag[idx] = cent;
	}
	public void SetCameraUp(Vector3 up, int idx) {
		m_x32_camera_vec[idx] = up;
	}
	public Vector3 GetCameraPos(int idx = 0) {
		return m_x32_camera_pos[idx];
	}
	public Vector3 GetCameraCent(int idx = 0) {
		return m_x32_camera_tag[idx];
	}
	public Vector3 GetCameraUp(int idx = 0) {
		return m_x32_camera_vec[idx];
	}
	Vector3[] m_x32_camera_pos = new Vector3[2];
	Vector3[] m_x32_camera_tag = new Vector3[2];
	Vector3[] m_x32_camera_vec = new Vector3[2];
	
	/// <summary>
	/// alpha is a 0..1 factor applied to each material's _OrgColor alpha, and the result is tinted
	/// by m_color unless the material's transbit is set. For example, an object alpha of 15 gives
	/// 15/31, about 0.48, and a transparent shader.
	/// </summary>
	void set_obj_material_alpha(FLD_MAP_OBJ obj, float alpha) {
		Shader shader = s_shaderTrans;
		if(btst(obj.flag, FLD_OBJ_FLAG_ALPHA_DRAW)) {
			shader = s_shaderTransZ;
		}
		int i = 0;
		BitArray bits = obj.transbits;
		foreach(Material mtl in obj.model.renderer.materials) {
			Color col = mtl.GetColor("_OrgColor");
			col.a *= alpha;
			// Any reduced alpha switches to a transparent shader (fld_transz for ALPHA_DRAW
			// objects); fully opaque materials get their normal shader back through set_shader.
			if(col.a < 1.0f) {
				mtl.shader = shader;
			} else {
				mtl.color = col;
				set_shader(mtl);
			}
			// transbits is indexed in renderer material order, so it must hold a bit for each
			// material.
			if(!bits[i++]) {
				col *= m_color;
			}
			mtl.color = col;
		}
	}
	/// <summary>
	/// alpha is on a 0..31 scale, and values outside it are ignored, as is an unknown slot. A
	/// non-zero keep_priority sets FLD_OBJ_FLAG_KEEP_PRIORITY, and nothing in this method clears
	/// it.
	/// </summary>
	public void SetMapObjAlpha(int obj_id, int alpha, int keep_priority = 0) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj == null) {
			return;
		}
		if(alpha < 0 || alpha > 31) {
			return;
		}
		obj.alpha = alpha;
		set_obj_material_alpha(obj, alpha/31.0f);
		if(keep_priority != 0) {
			bset(ref obj.flag, FLD_OBJ_FLAG_KEEP_PRIORITY);
		}
	}
	/// <summary>
	/// A non-zero flag hides the object and sets FLD_OBJ_FLAG_ONOFF, which Update re-checks each
	/// frame so the object stays hidden. Flag 0 clears it, but a slot whose table entry is -1 is
	/// still hidden by Update.
	/// </summary>
	public void SetMapObjOnOff(int obj_id, int flag) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			if(flag == 0) {
				bclr(ref obj.flag, FLD_OBJ_FLAG_ONOFF);
				obj_visible(obj, true);
			} else {
				bset(ref obj.flag, FLD_OBJ_FLAG_ONOFF);
				obj_visible(obj, false);
			}
		}
	}
	/// <summary>
	/// Only the stored value and the dirty bit change here; the transform follows on the next
	/// Update through fld_set_obj_matrix unless a motion updater clears dirty first.
	/// </summary>
	public void SetMapObjPos(int obj_id, Vector3 pos) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			obj.pos = pos;
			obj.dirty |= FLD_OBJ_MODEL_DIRTY_POS_ORG;
		}
	}
	public void SetMapObjRot(int obj_id, Vector3 rot) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			obj.rot = rot;
			obj.dirty |= FLD_OBJ_MODEL_DIRTY_ROT_ORG;
		}
	}
	public void SetMapObjScl(int obj_id, Vector3 scl) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			obj.scl = scl;
			obj.dirty |= FLD_OBJ_MODEL_DIRTY_SCL_ORG;
		}
	}
	/// <summary>
	/// Returns the stored base values, without motion offsets, and zero for an unknown slot; the
	/// Disp getters read the live transform instead.
	/// </summary>
	public Vector3 GetMapObjPos(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			return obj.pos;
		}
		return Vector3.zero;
	}
	public Vector3 GetMapObjRot(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			return obj.rot;
		}
		return Vector3.zero;
	}
	public Vector3 GetMapObjScl(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			return obj.scl;
		}
		return Vector3.zero;
	}
	public Vector3 GetMapObjDispPos(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			return obj.model.position;
		}
		return Vector3.zero;
	}
	public Vector3 GetMapObjDispRot(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			// Unity's world euler angles, which use a different axis order from the XZY convention
			// of the stored rot.
			return obj.model.rotation.eulerAngles;
		}
		return Vector3.zero;
	}
	public Vector3 GetMapObjDispScl(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			return obj.model.localScale;
		}
		return Vector3.zero;
	}
	/// <summary>
	/// A transform motion takes precedence over a sequence. The frame comes from the shared
	/// m_pmv_mot entry, not from a per-object clone.
	/// </summary>
	public int GetMapObjFrame(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		int frame = 0;
		if(obj != null) {
			if(m_pmv_mot != null && obj.pmv_id != -1) {
				FLD_MOTION mot = m_pmv_mot[obj.pmv_id];
				frame = mot.cur_frame;
			} else if(m_seq_obj != null && obj.seq_obj_id != -1) {
				FLD_SEQ_OBJ seq_obj = m_seq_obj[obj.seq_obj_id];
				frame = seq_obj.cur_frame;
			}
		}
		return frame;
	}
	/// <summary>
	/// For a sequence, the end frame comes from the group motion that the sequence object's seq_id
	/// and grp_id select.
	/// </summary>
	public int GetMapObjEndFrame(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		int frame = 0;
		if(obj != null) {
			if(m_pmv_mot != null && obj.pmv_id != -1) {
				FLD_MOTION mot = m_pmv_mot[obj.pmv_id];
				frame = mot.end_frame;
			} else if(m_seq_obj != null && obj.seq_obj_id != -1 && m_seq_obj[obj.seq_obj_id].seq_id != -1) {
				FLD_SEQ_OBJ seq_obj = m_seq_obj[obj.seq_obj_id];
				FLD_MOTION mot = ((FLD_SEQ_DATA)m_seq_data[seq_obj.seq_id]).grp[seq_obj.grp_id];
				frame = mot.end_frame;
			}
		}
		return frame;
	}
	/// <summary>
	/// Adds to the stored base value and marks it dirty like the Set variants.
	/// </summary>
	public void AddMapObjPos(int obj_id, Vector3 pos) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			obj.pos += pos;
			obj.dirty |= FLD_OBJ_MODEL_DIRTY_POS_ORG;
		}
	}
	public void AddMapObjRot(int obj_id, Vector3 rot) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			obj.rot += rot;
			obj.dirty |= FLD_OBJ_MODEL_DIRTY_ROT_ORG;
		}
	}
	public void AddMapObjScl(int obj_id, Vector3 scl) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			obj.scl += scl;
			obj.dirty |= FLD_OBJ_MODEL_DIRTY_SCL_ORG;
		}
	}
	/// <summary>
	/// Applies to every table slot whose object has this uid, passing the slot index so that
	/// GetMapObjPtr maps it again; slots with negative entries are skipped and several matches are
	/// all changed. The other uid helpers below follow the same loop.
	/// </summary>
	public void SetMapUidAlpha(int uid_id, int alpha, int keep_priority = 0) {
		for(int i = 0; i < this.m_map.mobj; i++) {
			if(m_map.tbl[i] < 0) {
				continue;
			}
			if(this.m_map.obj[this.m_map.tbl[i]].uid == uid_id) {
				SetMapObjAlpha(i, alpha, keep_priority);
			}
		}
	}
	public void SetMapUidOnOff(int uid_id, int flag) {
		for(int i = 0; i < this.m_map.mobj; i++) {
			if(this.m_map.tbl[i] < 0) {
				continue;
			}
			if(this.m_map.obj[this.m_map.tbl[i]].uid == uid_id) {
				SetMapObjOnOff(i, flag);
			}
		}
	}
	public void SetMapUidPos(int uid_id, Vector3 pos) {
		for(int i = 0; i < this.m_map.mobj; i++) {
			if(this.m_map.tbl[i] < 0) {
				continue;
			}
			if(this.m_map.obj[this.m_map.tbl[i]].uid == uid_id) {
				SetMapObjPos(i, pos);
			}
		}
	}
	public void SetMapUidRot(int uid_id, Vector3 rot) {
		for(int i = 0; i < this.m_map.mobj; i++) {
			if(this.m_map.tbl[i] < 0) {
				continue;
			}
			if(this.m_map.obj[this.m_map.tbl[i]].uid == uid_id) {
				SetMapObjRot(i, rot);
			}
		}
	}
	public void SetMapUidScl(int uid_id, Vector3 scl) {
		for(int i = 0; i < this.m_map.mobj; i++) {
			if(this.m_map.tbl[i] < 0) {
				continue;
			}
			if(this.m_map.obj[this.m_map.tbl[i]].uid == uid_id) {
				SetMapObjScl(i, scl);
			}
		}
	}
	public void AddMapUidPos(int uid_id, Vector3 pos) {
		for(int i = 0; i < this.m_map.mobj; i++) {
			if(this.m_map.tbl[i] < 0) {
				continue;
			}
			if(this.m_map.obj[this.m_map.tbl[i]].uid == uid_id) {
				AddMapObjPos(i, pos);
			}
		}
	}
	public void AddMapUidRot(int uid_id, Vector3 rot) {
		for(int i = 0; i < this.m_map.mobj; i++) {
			if(this.m_map.tbl[i] < 0) {
				continue;
			}
			if(this.m_map.obj[this.m_map.tbl[i]].uid == uid_id) {
				AddMapObjRot(i, rot);
			}
		}
	}
	public void AddMapUidScl(int uid_id, Vector3 scl) {
		for(int i = 0; i < this.m_map.mobj; i++) {
			if(this.m_map.tbl[i] < 0) {
				continue;
			}
			if(this.m_map.obj[this.m_map.tbl[i]].uid == uid_id) {
				AddMapObjScl(i, scl);
			}
		}
	}
	/// <summary>
	/// The value is only stored.
	/// </summary>
	public void SetVanishFlag(int flag) {
		m_vanish_flag = flag;
	}
	/// <summary>
	/// Returns 1 when the event number is accepted and 0 when there is no event data or no is
	/// outside 0..m_ean.Length. Event 0 restores the default table; event n shows its slot range,
	/// hides same-uid slots and restarts the colour and palette animations tied to n.
	/// </summary>
	public int SetEventAnimation(int no) {
		if(m_ean == null || (no < 0 || no > m_ean.Length)) {
			return 0;
		}
		m_event_anim_id = no;
		int i,j;
		// Default table trace with nobj = 5, mobj = 8 and merge_flg set: slots 0-3 map to
		// themselves, slots 4-6 become -1, and slot 7 maps to 7, so the merged object takes the
		// last slot.
		if(no == 0) {
			int max = m_map.nobj;
			for(i = 0; i < max; i++) {
				ChangeMapTable((short)i, (short)i);
			}
			if(m_map.merge_flg) {
				ChangeMapTable((short)(i-1), -1);
			}
			for(; i < m_map.mobj; i++) {
				ChangeMapTable((short)i, -1);
			}
			if(m_map.merge_flg) {
				ChangeMapTable((short)(i-1), (short)(m_map.mobj-1));
			}
		} else {
			// Event numbers start at 1, so event n reads m_ean[n - 1].
			int start = m_ean[no-1].start;
			int end = m_ean[no-1].end;
			int max = m_map.nobj;
			if(m_map.merge_flg) {
				max--;
			}
			for(i = start; i < end; i++) {
				ChangeMapTable((short)i, (short)i);
				// The reset reads m_obj_tbl[i], which the line above has just pointed back at i.
				MapObjAnimReset(i);
				if(m_pmv_mot != null) {
					// Applies the motion's first pose right away so that the shown object does not
					// appear at its base pose for a frame; it also advances by the current step.
					update_pmv_one(i);
				}
				// max leaves out the merged last object. Every slot below max whose object has the
				// same non-zero uid as object i is hidden.
				for(j = 0; j < max; j++) {
					if(m_map_objs[i].uid != 0 && m_map_objs[i].uid == m_map_objs[j].uid) {
						ChangeMapTable((short)j, -1);
					}
				}
			}
			if(m_sra_mot != null) {
				for(i = 0; i < m_sra_mot.Length; i++) {
					FLD_MOTION mot = m_sra_mot[i];
					// Only material-colour motions tied to this event are restarted and applied.
					if(mot.obj_id > 0 && mot.obj_id == m_event_anim_id) {
						mot.repeat_num = (short)mot._repeat_num;
						mot.start_delay = (short)mot._start_delay;
						mot.cur_frame = 0;
						fld_motion_update(mot, null);
					}
				}
			}
			// Palette cycles tied to this event restart from their first entry.
			if(m_plp_data != null && m_pam_data != null) {
				for(i = 0; i < m_plp_data.Length; i++) {
					FLD_PLP_DATA plp_data = m_plp_data[i];
					FLD_PAM_DATA pam_data = m_pam_data[plp_data.pam_id];
					if(plp_data.event_id > 0 && plp_data.event_id == m_event_anim_id) {
						pam_data._cur_key = 0;
						pam_data._cur_frame = 0;	
					}
				}
			}
		}
		return 1;
	}
	/// <summary>
	/// obj_id is a table slot. Objects without a sequence object are refused, and each refused call
	/// returns 0. no = 0 returns the object to its original model, transform motion and sequence;
	/// no &gt; 0 applies entry no - 1 of the object's common animation table.
	/// </summary>
	public int SetCommonAnimation(int obj_id, int no) {
		if(m_canim == null) {
			return 0;
		}
		if(no < 0) {
			return 0;
		}
		if(obj_id <= -1 || obj_id >= m_map_objs.Length) {
			return 0;
		}
		int tbl_id = m_obj_tbl[obj_id];
		if(tbl_id <= -1 || tbl_id >= m_map_objs.Length) {
			return 0;
		}
		FLD_MAP_OBJ obj = m_map_objs[tbl_id];
		if(obj.seq_obj_id == -1) {
			return 0;
		}
		if(no == 0) {
			if(obj.mdl_id != obj.org_mdl_id) {
				obj.cur_seq = obj.org_seq;
				obj.flag &= ~FLD_OBJ_FLAG_SEQ_CVS;
				// The object's own SEQ2 bits become its SEQ_CVS bits: with SEQ2_VTX (2048) set,
				// 2048 << 18 = 1 << 29 = SEQ_VTX, and the mask drops every other shifted bit.
				obj.flag |= (FLD_OBJ_FLAG_SEQ_CVS & (obj.flag << FLD_OBJ_FLAG_SEQ2_SHIFT));
				obj.transbits = obj.cur_seq.transbits;
				// The mesh is instantiated per object because morphing writes into it directly; the
				// object's previous copy is released.
				Object.Destroy(obj.meshFilter.mesh);
				// MarkDynamic only follows when a sequence will rewrite the mesh.
				obj.meshFilter.mesh = Object.Instantiate(obj.cur_seq.mesh) as Mesh;
				if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_CVS)) {
					obj.meshFilter.mesh.MarkDynamic();
				}
				obj.model.renderer.sharedMaterials = obj.cur_seq.CloneMaterials();
			}
			obj.mdl_id = obj.org_mdl_id;
			obj.pmv_id = obj.org_pmv_id;
			// All three ORG bits make fld_set_obj_matrix reset the transform to the stored base
			// pose, dropping any motion offset.
			obj.dirty = FLD_OBJ_MODEL_DIRTY_ALL_ORG;
				fld_set_obj_matrix(obj);
			// The materials' colours are recomputed after the checker reset below, but a
			// non-opaque object also needs a transparent shader here.
			if(obj.alpha != 31) {
				set_obj_material_alpha(obj, obj.alpha/31.0f);
			}
			m_seq_obj[obj.seq_obj_id].seq_id = obj.org_seq_id;
		} else {
			// Valid entries are 1..ndata.
			if(no > m_canim[obj.canim_id].ndata) {
				return 0;
			}
			FLD_COMMON_ANIM_DATA data = m_canim[obj.canim_id].data[no-1];
			if(obj.mdl_id != data.mdl_id) {
				obj.cur_seq = data.seq;
				obj.flag &= ~FLD_OBJ_FLAG_SEQ_CVS;
				// Same shift as in the no = 0 branch, but the SEQ2 bits come from the animation
				// entry, not from the object.
				obj.flag |= (FLD_OBJ_FLAG_SEQ_CVS & (data.flag << FLD_OBJ_FLAG_SEQ2_SHIFT));
				obj.transbits = obj.cur_seq.transbits;
				Object.Destroy(obj.meshFilter.mesh);
				obj.meshFilter.mesh = Object.Instantiate(obj.cur_seq.mesh) as Mesh;
				obj.model.renderer.sharedMaterials = obj.cur_seq.CloneMaterials();
				if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_CVS)) {
					obj.meshFilter.mesh.MarkDynamic();
				}
				obj.dirty = FLD_OBJ_MODEL_DIRTY_ALL_ORG;
				fld_set_obj_matrix(obj);
			}
			obj.mdl_id = data.mdl_id;
			obj.pmv_id = data.pmv_id;
			if(obj.alpha != 31) {
				set_obj_material_alpha(obj, obj.alpha/31.0f);
			}
			// The motion is cloned per object, so that when it carries FLD_MOTION_COMMON,
			// update_pmv_one and fld_motion_update step this object's own counters and keys
			// instead of the shared entry.
			if(obj.pmv_id != -1) {
				FLD_MOTION mot = m_pmv_mot[obj.pmv_id];
				obj.m_motion = mot.Clone();
			}
			FLD_SEQ_OBJ seq = m_seq_obj[obj.seq_obj_id];
			// seq_id -1 makes update_seq_one skip the object, which stops its sequence.
			if(data.seq_obj_id == -1) {
				seq.seq_id = -1;
			} else {
				// Copies another sequence object's playback settings and restarts from frame 0.
				FLD_SEQ_OBJ dat_seq = m_seq_obj[data.seq_obj_id];
				seq.seq_id = dat_seq.seq_id;
				seq.grp_id = dat_seq.grp_id;
				seq.start_delay = dat_seq.start_delay;
				seq.repeat_delay = dat_seq.repeat_delay;
				seq.repeat_num = dat_seq.repeat_num;
				seq._repeat_num = dat_seq._repeat_num;
				seq.cur_frame = 0;
			}
		}
		// Cleared checkers report a change on the next update, so the new pose or mesh is applied
		// even if the key pair and time match the previous ones.
		if(obj.ucheck_seq != null) {
			obj.ucheck_seq.Clear();
		}
		if(obj.ucheck_pmv != null) {
			obj.ucheck_pmv.Clear();
		}
		// Colours are recomputed from _OrgColor for the new materials, keeping the object's alpha.
		int i = 0;
		BitArray bits = obj.transbits;
		foreach(Material mtl in obj.model.renderer.sharedMaterials) {
			Color col = mtl.GetColor("_OrgColor");
			col.a *= obj.alpha/31.0f;
			if(bits[i++]) {
				mtl.color = col;
			} else {
				mtl.color = col * m_color;
			}
		}
		// Stored for GetCommonAnimationNo.
		obj.canim_no = (short)no;
		return 1;
	}
	public int GetEventAnimationNum() {
		if(m_ean == null) {
			return 0;
		}
		return m_ean.Length;
	}
	public int GetCommonAnimationNo(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			return obj.canim_no;
		}
		return -1;
	}
	/// <summary>
	/// Returns 1 when nothing is left to wait for, and 0 while the transform motion or the sequence
	/// still has repeats left. A negative repeat count never reaches 0, so a looping motion never
	/// reports an end.
	/// </summary>
	public int IsCommonAnimationEnd(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(m_canim == null || obj == null) {
			return 1;
		}
		if(obj.canim_id == -1) {
			return 1;
		}
		if(obj.pmv_id != -1) {
			// Only common motions play through the object's clone (see update_pmv_one).
			FLD_MOTION mot = m_pmv_mot[obj.pmv_id];
			if(btst(mot.flag, FLD_MOTION_COMMON)) {
				mot = obj.m_motion;
			}
			if(mot.repeat_num != 0) {
				return 0;
			}
		}
		if(obj.seq_obj_id != -1) {
			FLD_SEQ_OBJ seq_obj = m_seq_obj[obj.seq_obj_id];
			if(seq_obj.seq_id != -1 && seq_obj.repeat_num != 0) {
				return 0;
			}
		}
		return 1;
	}
	/// <summary>
	/// obj_id is a table slot. Sequence counters and non-common transform motions go back to their
	/// reset values; common motions keep their counters, which live in the object's own clone.
	/// </summary>
	public void MapObjAnimReset(int obj_id) {
		if(obj_id <= -1 || obj_id >= m_map.mobj) {
			return;
		}
		int tbl_id = m_obj_tbl[obj_id];
		if(tbl_id <= -1 || tbl_id >= m_map.mobj) {
			return;
		}
		FLD_MAP_OBJ obj = m_map_objs[tbl_id];
		if(m_seq_obj != null && obj.seq_obj_id != -1) {
			FLD_SEQ_OBJ seq_obj = m_seq_obj[obj.seq_obj_id];
			if(seq_obj.seq_id != -1) {
				seq_obj.repeat_num = seq_obj._repeat_num;
				seq_obj.start_delay = seq_obj._start_delay;
				seq_obj.cur_frame = 0;
			}
		}
		if(m_pmv_mot != null && obj.pmv_id != -1) {
			FLD_MOTION mot = m_pmv_mot[obj.pmv_id];
			if(!btst(mot.flag, FLD_MOTION_COMMON)) {
				mot.repeat_num = (short)mot._repeat_num;
				mot.start_delay = (short)mot._start_delay;
				mot.cur_frame = 0;
			}
		}
	}
	public int GetMapObjCommonId(int obj_id) {
		FLD_MAP_OBJ obj = GetMapObjPtr(obj_id);
		if(obj != null) {
			return obj.common_id;
		}
		return -1;
	}
	/// <summary>
	/// While paused, Update returns at once, so nothing moves, animates or changes visibility.
	/// </summary>
	public void Pause(int sw) {
		if(sw != 0) {
			m_flags |= FLG_FLD_PAUSE;
		} else {
			m_flags &= ~FLG_FLD_PAUSE;
		}
	}
	/// <summary>
	/// Update applies this scale to the root unless FLG_FLD_HIDE is set.
	/// </summary>
	public void SetDispScale(float sx, float sy, float sz) {
		m_scale.x = sx;
		m_scale.y = sy;
		m_scale.z = sz;
	}
	/// <summary>
	/// Only materials in render queue 3000, Unity's Transparent queue, are offset, so priority 5
	/// gives 3005 and other queues are left alone.
	/// </summary>
	void set_priority(FLD_MAP_OBJ obj, int priority) {
		Renderer rend = obj.model.GetComponent<Renderer>();
		foreach(Material mtl in rend.materials) {
			if(mtl.renderQueue == 3000) {
				mtl.renderQueue = 3000 + priority;
			}
		}
	}
	/// <summary>
	/// Sets an absolute queue on every material of the object, whatever queue it had.
	/// </summary>
	void set_priority2(FLD_MAP_OBJ obj, int priority) {
		Renderer rend = obj.model.GetComponent<Renderer>();
		foreach(Material mtl in rend.materials) {
			mtl.renderQueue = priority;
		}
	}
	/// <summary>
	/// Collects the materials of every object whose name contains the given text after its first
	/// character, because a match at index 0 is not counted. Each matching material gets a
	/// transparent shader. init_fld stores the list on each material-colour motion.
	/// </summary>
	ArrayList get_material_list(string name) {
		ArrayList list = new ArrayList();
		for(int j = 0; j < this.m_map_objs.Length; j++) {
			FLD_MAP_OBJ obj = m_map_objs[j];
			Renderer rend = obj.model.GetComponent<Renderer>();
			foreach(Material mtl in rend.materials) {
				if(mtl.name.IndexOf(name) > 0) {
					list.Add(mtl);
					if(btst(obj.flag, FLD_OBJ_FLAG_ALPHA_DRAW)) {
						mtl.shader = s_shaderTransZ;
					} else {
						mtl.shader = s_shaderTrans;
					}
				}
			}
		}
		return list;
	}
	/// <summary>
	/// Sets every material's _OrgColor to white with the material's current alpha. Every later
	/// colour pass starts from this value, so calling it again discards any animated colour.
	/// </summary>
	void save_org_color() {
		Color col = Color.white;
		foreach(Renderer rend in m_root_obj.GetComponentsInChildren<Renderer>()) {
			foreach(Material mtl in rend.materials) {
				col.a = mtl.color.a;
				mtl.SetColor("_OrgColor", col);
			}
		}
	}
	/// <summary>
	/// For a texture name containing ".tim", a non-opaque colour selects fld_trans, an opaque
	/// non-RGBA32 texture fld_normal with _TexScale (1, 1, 0, 0), and an opaque RGBA32 texture
	/// fld_atest. Any other texture gets fld_trans.
	/// </summary>
	void set_shader(Material mtl) {
		Texture2D tex = (Texture2D)mtl.mainTexture;
		if(tex.name.IndexOf(".tim") != -1) {
			if(mtl.color.a != 1.0f) {
				mtl.shader = s_shaderTrans;
			} else {
				if(tex.format != TextureFormat.RGBA32) {
					mtl.shader = s_shaderNormal;
					mtl.SetVector("_TexScale", new Vector4(1,1));
				} else {
					mtl.shader = s_shaderAtest;
				}
			}
		} else {
			mtl.shader = s_shaderTrans;
		}
	}
	/// <summary>
	/// Gives every textured material under the model a shader from set_shader, with point filtering
	/// and clamped wrapping.
	/// </summary>
	void init_model(Transform model) {
		foreach(Renderer rend in model.GetComponentsInChildren<Renderer>()) {
			foreach(Material mtl in rend.materials) {
				if(mtl.mainTexture != null) {
					set_shader(mtl);
					mtl.mainTexture.filterMode = FilterMode.Point;
					mtl.mainTexture.wrapMode = TextureWrapMode.Clamp;
				}
			}
		}
	}
	/// <summary>
	/// Sets the active state of the transform and each of its descendants, recursing through every
	/// child.
	/// </summary>
	void disable_game_object(Transform obj, bool sw) {
		obj.gameObject.active = sw;
		foreach(Transform child in obj) {
			disable_game_object(child, sw);
		}
	}
	/// <summary>
	/// Builds the scene from the parsed tables. The template is deactivated, each object gets a
	/// clone under a new root, and palettes, colour-motion materials, priorities and base colours
	/// are set up. Sequence and common-animation meshes are resolved next. The template is
	/// destroyed last, because FLD_MESH_VTX reads its shape children.
	/// </summary>
	void init_fld() {
		m_scale = Vector3.one;
		m_color = Color.white;
		disable_game_object(m_fld_model, false);
		m_root_obj = new GameObject();
		for(int i = 0; i < m_map_objs.Length; i++) {
			FLD_MAP_OBJ obj = m_map_objs[i];
			string name = obj.mdl_id.ToString("000");
			var child = m_fld_model;
			// A template without children serves as the model for every object; otherwise child
			// mdl_id is that object's model.
			if(m_fld_model.GetChildCount() > 0) {
				child = m_fld_model.GetChild(obj.mdl_id);
			}
			if(child != null) {
				if(child.GetChildCount() > 0) {
					// The shape children are detached so that the clone carries only the base
					// model; they are re-attached afterwards so that FLD_MESH_VTX can still read
					// them from the template.
					var children = new Transform[child.GetChildCount()];
					for(var n = 0; n < children.Length; n++){
						children[n] = child.GetChild(n);
					}
					foreach(var c in children) c.parent = null;
					obj.model = Object.Instantiate(child, obj.pos, rotateXZY(obj.rot)) as Transform;
					obj.model.localScale = obj.scl;
					obj.model.parent = m_root_obj.transform;
					for(var n = 0; n < children.Length; n++){
						children[n].parent = child;
					}
					children = null;
				} else {
					obj.model = Object.Instantiate(child, obj.pos, rotateXZY(obj.rot)) as Transform;
					obj.model.localScale = obj.scl;
					obj.model.parent = m_root_obj.transform;
				}
				obj.meshFilter = obj.model.GetComponent<MeshFilter>();
				if(obj.seq_obj_id != -1 || obj.org_seq_id != -1) {
					obj.ucheck_seq = new UpdateChecker();
				}
				obj.transbits = GetTransMaterialFlag(obj.model.renderer.sharedMaterials);
				// The clone copied the template's inactive state, so it is activated here.
				obj.model.gameObject.active = true;
			} else {
				Debug.Log("model not found " + name);
			}
		}
		if(m_plp_data != null && m_pam_data != null) {
			string pam_path = "pam/";
			for(int i = 0; i < m_plp_data.Length; i++) {
				FLD_PLP_DATA plp_data = m_plp_data[i];
				FLD_PAM_DATA pam_data = m_pam_data[plp_data.pam_id];
				for(int j = 0; j < pam_data.clut.Length; j++) {
					FLD_PAM pam = pam_data.clut[j];
					if(pam.texture == null) {
						// Texture path example: pal_name "abc" with j = 2 loads "pam/abc.002" from
						// Resources.
						string path = pam_path + plp_data.pal_name + "." + j.ToString("000");
						pam.texture = Resources.Load(path) as Texture;
						pam.texture.filterMode = FilterMode.Point;
						pam.texture.wrapMode = TextureWrapMode.Clamp;
					}
				}
			}
		}
		if(m_sra_mot != null) {
			for(int j = 0; j < m_sra_mot.Length; j++) {
				FLD_MOTION mot = m_sra_mot[j];
				mot.mtl_list = get_material_list(mot.mtl_name);
			}
		}
		for(int i = 0; i < m_map_objs.Length; i++) {
			FLD_MAP_OBJ obj = m_map_objs[i];
			set_priority(obj, obj.priority);
		}
		// Must follow the shader and queue setup and come before any colour pass, which multiplies
		// from _OrgColor.
		save_org_color();
		// Needs the template's shape children, so it must run before the template is destroyed
		// below.
		init_seq();
		if(m_canim != null) {
			foreach(FLD_COMMON_ANIM_TBL tbl in m_canim) {
				foreach(FLD_COMMON_ANIM_DATA data in tbl.data) {
					if(data.mdl_id != -1) {
						FLD_MESH_VTX seq = null;
						// Prefers a sequence mesh already built for an object with the same model,
						// then one held by another entry with the same model, and builds a new one
						// from the template only when neither exists.
						foreach(FLD_MAP_OBJ obj in m_map_objs) {
							if(data.mdl_id == obj.mdl_id) {
								seq = obj.cur_seq;
								break;
							} else if(data.mdl_id == obj.org_mdl_id) {
								seq = obj.org_seq;
								break;
							}

						}
						if(seq == null) {
							foreach(FLD_COMMON_ANIM_TBL tbl2 in m_canim) {
								foreach(FLD_COMMON_ANIM_DATA data2 in tbl2.data) {
									if(!object.ReferenceEquals(data, data2) && data.mdl_id == data2.mdl_id) {
										seq = data2.seq;
										break;
									}
								}
							}
						}
						if(seq == null) {
							seq = new FLD_MESH_VTX(m_fld_model.GetChild(data.mdl_id), data.flag << FLD_OBJ_FLAG_SEQ2_SHIFT);
						}
						data.seq = seq;
					}
				}
			}
		}
		// Each material whose bit is set gets a transparent shader and queue 3000 + a_priority;
		// for example material 33 is word 1, bit 1.
		foreach(var obj in m_map_objs) {
			if(obj.a_matNoBit[0] != 0 || obj.a_matNoBit[1] != 0) {
				int i = 0;
				int priority = 3000 + obj.a_priority;
				foreach(var mtl in obj.model.renderer.sharedMaterials) {
					if((obj.a_matNoBit[i >> 5] & (1 << (i & 31))) != 0) {
						mtl.shader = s_shaderTrans;
						mtl.renderQueue = priority;
					}
					i++;
				}
			}
		}
		if(m_fld_model != null) {
			Object.Destroy(m_fld_model.gameObject);
			m_fld_model = null;
		}
		// Makes the first Update apply the colours.
		m_update_color_flag = true;
	}
	/// <summary>
	/// Only materials currently using src are switched.
	/// </summary>
	void ReplaceShader(FLD_MAP_OBJ obj, Shader src, Shader dst) {
		foreach(Material mtl in obj.model.renderer.materials) {
			if(mtl.shader == src) {
				mtl.shader = dst;
			}
		}
	}
	~FldObject () {
	}
	/// <summary>
	/// Resets an active camera number to 0 and destroys the template and the root with all clones.
	/// The parsed tables are then dropped; m_map and m_obj_tbl stay until the next Load replaces
	/// them. Load calls this first.
	/// </summary>
	public void Term() {
		if(this.GetCameraNo(0) > 0) {
			this.SetCameraNo(0, 0);
		}
		if(m_fld_model != null) {
			Object.Destroy(m_fld_model.gameObject);
			m_fld_model = null;
		}
		if(m_root_obj != null) {
			GameObject.Destroy(m_root_obj);
			m_root_obj = null;
		}
		m_flags = 0;
		m_event_anim_id = 0;
		m_map_objs = null;
		m_model_data = null;
		m_seq_data = null;
		m_seq_obj = null;
		m_emv_mot = null;
		m_pmv_mot = null;
		m_sra_mot = null;
		m_pam_data = null;
		m_plp_data = null;
		m_canim = null;
		m_ean = null;
	}
	/// <summary>
	/// idx is an index into m_map_objs, not a table slot. An object whose SEQ_CVS bits are set
	/// reuses another object's FLD_MESH_VTX for its current and original models when one exists.
	/// Otherwise one is built from the template, so objects of one model share the same shape
	/// arrays.
	/// </summary>
	void init_seq_one(int idx) {
		FLD_MAP_OBJ obj = this.m_map_objs[idx];
		if(obj.seq_obj_id < 0) {
			return;
		}
		FLD_SEQ_OBJ seq_obj = this.m_seq_obj[obj.seq_obj_id];
		if(seq_obj.seq_id < 0) {
			return;
		}
		if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_CVS)) {
			FLD_MESH_VTX seq = null;
			foreach(FLD_MAP_OBJ src in m_map_objs) {
				if(!object.ReferenceEquals(obj, src)) {
					if(obj.mdl_id == src.mdl_id && src.cur_seq != null) {
						seq = src.cur_seq;
						break;
					}
					if(obj.mdl_id == src.org_mdl_id && src.org_seq != null) {
						seq = src.org_seq;
						break;
					}
				}
			}
			if(seq == null) {
				seq = new FLD_MESH_VTX(m_fld_model.GetChild(obj.mdl_id), obj.flag);
			}
			obj.cur_seq = seq;
			seq = null;
			foreach(FLD_MAP_OBJ src in m_map_objs) {
				if(!object.ReferenceEquals(obj, src)) {
					if(obj.org_mdl_id == src.mdl_id && src.cur_seq != null) {
						seq = src.cur_seq;
						break;
					}
					if(obj.org_mdl_id == src.org_mdl_id && src.org_seq != null) {
						seq = src.org_seq;
						break;
					}
				}
			}
			if(seq == null) {
				// The original model's mesh is built with the object's SEQ2 bits moved up into
				// SEQ_CVS position.
				seq = new FLD_MESH_VTX(m_fld_model.GetChild(obj.org_mdl_id), obj.flag << FLD_OBJ_FLAG_SEQ2_SHIFT);
			}
			obj.org_seq = seq;
			if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_CVS)) {
				obj.meshFilter.mesh.MarkDynamic();
			}
		}
	}
	void init_seq() {
		if(m_seq_obj == null) {
			return;
		}
		for(int i = 0; i < m_map.mobj; i++) {
			init_seq_one(i);
		}
	}
	/// <summary>
	/// Steps one track and calls its updater, returning the updater's result, or -1 when the track
	/// has no keys or a zero reset repeat count. It holds the first key while start_delay counts
	/// down. Otherwise it blends the keys around cur_frame, advances unless FLD_MOTION_PAUSE is
	/// set, and on passing end_frame decrements repeats, then clamps or wraps.
	/// </summary>
	int fld_motion_update(FLD_MOTION mot, FLD_MAP_OBJ obj) {
		int result = -1;
		FLD_KEY[] key = mot.key;
		// Common motions read keys from the object's clone, so obj must be non-null for them.
		if(btst(mot.flag, FLD_MOTION_COMMON)) {
			key = obj.m_motion.key;
		}
		if(mot.nkey != 0 && mot._repeat_num != 0) {
			if(mot.start_delay > 0) {
				result = mot.updater(key[0], key[0], 0, obj, mot);
				// Delay counts down by the frame step without advancing cur_frame.
				mot.start_delay -= (short)m_seq_frame_rate_step;
			} else {
				FLD_KEY prev_key;
				FLD_KEY next_key;
				if(mot.cur_frame == mot.end_frame) {
					prev_key = next_key = key[mot.nkey-1];
				} else {
					int start = 0;
					int end = mot.nkey;
					// Binary search for the first key whose frame is not below cur_frame: with key
					// frames 0, 10, 20 and cur_frame 14 it stops at index 2, so the blend is
					// between keys 1 and 2.
					while(start < end) {
						int mid = (start+end) >> 1;
						if(key[mid].frame < mot.cur_frame) {
							start = mid + 1;
						} else {
							end = mid;
						}
					}
					// After the search, prev_key ends up as the key at or before cur_frame and
					// next_key as the key after it. A key that lands exactly on cur_frame is used
					// alone.
					prev_key = next_key = key[start];
					if(prev_key.frame > mot.cur_frame) {
						prev_key = key[start-1];
					} else if(prev_key.frame < mot.cur_frame) {
						next_key = key[start+1];
					}
				}
				float t;
				if(object.ReferenceEquals(prev_key, next_key)) {
					t = 0;
				} else {
					// Continuing the example: t = (14 - 10) / (20 - 10) = 0.4.
					t = (float)(mot.cur_frame - prev_key.frame) / (next_key.frame - prev_key.frame);
					// An end point collapses to one key so that the updater sees a same-reference
					// pair, which also keeps UpdateChecker comparisons stable.
					if(t == 1) {
						t = 0;
						prev_key = next_key;
					} else if(t == 0) {
						next_key = prev_key;
					}
				}
				result = mot.updater(prev_key, next_key, t, obj, mot);
				if(!btst(mot.flag, FLD_MOTION_PAUSE)) {
					mot.cur_frame += m_seq_frame_rate_step;
				}
				// Wrap example with end_frame 20 and step 2: cur_frame 22 with repeat_num 3
				// becomes 2 with 2 repeats left. With repeat_num 1 the count hits 0 and cur_frame
				// stays at 20.
				if(mot.cur_frame > mot.end_frame) {
					if(mot.repeat_num > 0) {
						mot.repeat_num--;
					}
					if(mot.repeat_num == 0) {
						mot.cur_frame = mot.end_frame;
					} else {
						mot.cur_frame -= mot.end_frame;
					}
					// Each repeat, including the last, waits repeat_delay frames before stepping
					// again.
					mot.start_delay = mot.repeat_delay;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Blends position, target and up vector into camera slot m_camera_idx, which callers set
	/// beforehand.
	/// </summary>
	int emv_func(FLD_KEY _key1, FLD_KEY _key2, float t) {
		FLD_EMV_KEY key1 = (FLD_EMV_KEY)_key1;
		FLD_EMV_KEY key2 = (FLD_EMV_KEY)_key2;
		int idx = m_camera_idx;
		SetCameraPos(Vector3.Lerp(key1.pos, key2.pos, t), idx);
		SetCameraCent(Vector3.Lerp(key1.tag, key2.tag, t), idx);
		SetCameraUp(Vector3.Lerp(key1.vec, key2.vec, t), idx);
		return 0;
	}
	/// <summary>
	/// Writes the blended shape into the object's own mesh instance. At either end of the blend, or
	/// when both keys select one shape, one shape's arrays are copied; otherwise vertices, UVs and
	/// colours are lerped per vertex. A shape whose vertex count differs from the mesh leaves the
	/// mesh unchanged for that update.
	/// </summary>
	void seq_build_mesh(FLD_KEY _key1, FLD_KEY _key2, float t, FLD_MAP_OBJ obj) {
		FLD_SEQ_KEY key1 = (FLD_SEQ_KEY)_key1;
		FLD_SEQ_KEY key2 = (FLD_SEQ_KEY)_key2;
		Mesh mesh = obj.meshFilter.mesh;
		FLD_MESH_VTX seq = obj.cur_seq;
		if(seq == null || seq.vtxs == null) {
			return;
		}
		if(object.ReferenceEquals(key1, key2) || key1.shape_id == key2.shape_id || t <= 0 || t >= 1) {
			// t <= 0 takes key1's shape and anything else key2's, so t = 1 shows the second shape.
			FLD_VTX_DATA src = seq.vtxs[t <= 0 ? key1.shape_id : key2.shape_id];
			if(src.vertices != null && mesh.vertexCount != src.vertices.Length) {
				return;
			}
			if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_VTX)) {
				mesh.vertices = src.vertices;
			}
			if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_ST)) {
				mesh.uv = src.uv;
			}
			if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_COLOR)) {
				mesh.colors32 = src.colors32;
			}
		} else {
			// Example: t = 0.25 moves each vertex a quarter of the way from shape key1 to shape
			// key2.
			int mc = mesh.vertexCount;
			FLD_VTX_DATA src1 = seq.vtxs[key1.shape_id];
			FLD_VTX_DATA src2 = seq.vtxs[key2.shape_id];
			if(src1.vertices != null && mc != src1.vertices.Length ||
				src2.vertices != null && mc != src2.vertices.Length) {
				return;
			}
			if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_VTX)) {
				Vector3[] dv = mesh.vertices;
				Vector3[] sv1 = src1.vertices;
				Vector3[] sv2 = src2.vertices;
				for(int i = 0; i < mc; i++) {
					dv[i] = Vector3.Lerp(sv1[i], sv2[i], t);
				}
				mesh.vertices = dv;
			}
			if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_ST)) {
				Vector2[] duv = mesh.uv;
				Vector2[] suv1 = src1.uv;
				Vector2[] suv2 = src2.uv;
				for(int i = 0; i < mc; i++) {
					duv[i] = Vector2.Lerp(suv1[i], suv2[i], t);
				}
				mesh.uv = duv;
			}
			if(btst(obj.flag, FLD_OBJ_FLAG_SEQ_COLOR)) {
				Color32[] dcol = mesh.colors32;
				Color32[] scol1 = src1.colors32;
				Color32[] scol2 = src2.colors32;
				for(int i = 0; i < mc; i++) {
					dcol[i] = Color32.Lerp(scol1[i], scol2[i], t);
				}
				mesh.colors32 = dcol;
			}
		}
	}
	int seq_func(FLD_KEY _key1, FLD_KEY _key2, float t, FLD_MAP_OBJ obj) {
		FLD_SEQ_KEY key1 = (FLD_SEQ_KEY)_key1;
		FLD_SEQ_KEY key2 = (FLD_SEQ_KEY)_key2;
		seq_build_mesh(key1, key2, t, obj);
		return 0;
	}
	/// <summary>
	/// Same blend as pmv_func plus the shape blend. Clearing dirty stops Update's dirty pass from
	/// resetting the transform to the base pose in the same frame.
	/// </summary>
	int seq_srt_func(FLD_KEY _key1, FLD_KEY _key2, float t, FLD_MAP_OBJ obj) {
		FLD_SEQ_KEY_SRT key1 = (FLD_SEQ_KEY_SRT)_key1;
		FLD_SEQ_KEY_SRT key2 = (FLD_SEQ_KEY_SRT)_key2;
		obj.model.transform.localPosition = obj.pos + Vector3.Lerp(key1.pos, key2.pos, t);
		obj.model.transform.localScale = Vector3.Scale(obj.scl, Vector3.Lerp(key1.scl, key2.scl, t));
		obj.model.transform.localRotation = rotateXZY(obj.rot + Vector3.Lerp(key1.rot, key2.rot, t));
		seq_build_mesh(key1, key2, t, obj);
		obj.dirty = 0;
		return 0;
	}
	/// <summary>
	/// Blends the diffuse colour only. Materials with a texture whose name lacks "tz_" get it
	/// tinted by m_color; other materials, including untextured ones, get it untinted. The flag
	/// makes the next Update re-run the colour pass.
	/// </summary>
	int sra_func(FLD_KEY _key1, FLD_KEY _key2, float t, FLD_MOTION mot) {
		FLD_SRA_KEY key1 = (FLD_SRA_KEY)_key1;
		FLD_SRA_KEY key2 = (FLD_SRA_KEY)_key2;
		Color col = Color.Lerp(key1.diffuse, key2.diffuse, t);
		Color rgb = col * m_color;
		for(int i = 0; i < mot.mtl_list.Count; i++) {
			Material mtl = (Material)mot.mtl_list[i];
			if(mtl.mainTexture != null && mtl.mainTexture.name.IndexOf("tz_") == -1) {
				mtl.color = rgb;
				// The untinted colour is stored as _OrgColor so later alpha and colour passes
				// start from the animated colour and tint it once.
				mtl.SetColor("_OrgColor", col);
			} else {
				mtl.color = col;
				mtl.SetColor("_OrgColor", col);
			}
		}
		m_update_color_flag = true;
		return 0;
	}
	/// <summary>
	/// Key values are offsets from the object's base pose: position is added, scale multiplied per
	/// component, and euler angles added before rotateXZY.
	/// </summary>
	int pmv_func(FLD_KEY _key1, FLD_KEY _key2, float t, FLD_MAP_OBJ obj) {
		FLD_PMV_KEY key1 = (FLD_PMV_KEY)_key1;
		FLD_PMV_KEY key2 = (FLD_PMV_KEY)_key2;
		obj.model.transform.localPosition = obj.pos + Vector3.Lerp(key1.pos, key2.pos, t);
		obj.model.transform.localScale = Vector3.Scale(obj.scl, Vector3.Lerp(key1.scl, key2.scl, t));
		obj.model.transform.localRotation = rotateXZY(obj.rot + Vector3.Lerp(key1.rot, key2.rot, t));
		obj.dirty = 0;
		return 0;
	}
	/// <summary>
	/// Unlike pmv_func, the position key is carried through the object's base transform, so it
	/// moves along the object's rotated, scaled axes. With base pos zero, rot (0, 90, 0), scale 1
	/// and key pos (1, 0, 0), the model goes to (0, 0, -1).
	/// </summary>
	int c_pmv_func(FLD_KEY _key1, FLD_KEY _key2, float t, FLD_MAP_OBJ obj) {
		FLD_PMV_KEY key1 = (FLD_PMV_KEY)_key1;
		FLD_PMV_KEY key2 = (FLD_PMV_KEY)_key2;
		Matrix4x4 mtx = Matrix4x4.TRS(obj.pos, rotateXZY(obj.rot), obj.scl);
		obj.model.transform.localPosition = mtx.MultiplyPoint(Vector3.Lerp(key1.pos, key2.pos, t));;
		obj.model.transform.localScale = Vector3.Scale(obj.scl, Vector3.Lerp(key1.scl, key2.scl, t));
		obj.model.transform.localRotation = rotateXZY(obj.rot + Vector3.Lerp(key1.rot, key2.rot, t));
		obj.dirty = 0;
		return 0;
	}
	/// <summary>
	/// no is used both as the object index and as the table slot. Hidden slots, skipped objects and
	/// objects without a transform motion do nothing.
	/// </summary>
	void update_pmv_one(int no) {
		FLD_MAP_OBJ obj = this.m_map_objs[no];
		if(m_obj_tbl[no] == -1) {
			return;
		}
		if(btst(obj.flag, FLD_OBJ_FLAG_SKIP)) {
			return;
		}
		if(obj.pmv_id < 0) {
			return;
		}
		FLD_MOTION mot = this.m_pmv_mot[obj.pmv_id];
		if(btst(mot.flag, FLD_MOTION_COMMON)) {
			mot = obj.m_motion;
		}
		// An object pause applies the pose without advancing the frame; delay countdown still
		// runs.
		if(btst(obj.flag, FLD_OBJ_FLAG_PAUSE)) {
			bset(ref mot.flag, FLD_MOTION_PAUSE);
			fld_motion_update(mot, obj);
			bclr(ref mot.flag, FLD_MOTION_PAUSE);
		} else {
			fld_motion_update(mot, obj);
		}
	}
	/// <summary>
	/// Plays camera motion number m_camera_no[idx] and copies slot 0 to Camera.main. Once the
	/// motion has reached its end and the return move is armed, the counter runs 23 to 45, giving
	/// MoveToEventCameraFirstKey steps 1..23 of 23. At 45, t = 1 lands on the saved origin and the
	/// counter goes back to -1.
	/// </summary>
	void update_emv(int idx) {
		int no = this.m_camera_no[idx];
		if(m_emv_mot == null || no == 0) {
			return;
		}
		if(no > m_emv_mot.Length) {
			return;
		}
		FLD_MOTION camera_action = this.m_emv_mot[no-1];
		if(camera_action.cur_frame >= camera_action.end_frame) {
			if(m_emv_back_frame >= 0) {
				m_emv_back_frame++;
				if(m_emv_back_frame >= 23) {
					MoveToEventCameraFirstKey(m_emv_back_frame-22, 23, true);
				}
				if(m_emv_back_frame >= 45) {
					m_emv_back_frame = -1;
				}
			}
			return;
		}
		m_camera_idx = idx;
		m_billboard_flag = true;
		fld_motion_update(camera_action, null);
		Camera.main.transform.position = m_x32_camera_pos[0];
		Camera.main.transform.LookAt(m_x32_camera_tag[0], m_x32_camera_vec[0]);
	}
	/// <summary>
	/// Steps every table slot, hidden slots being skipped inside update_pmv_one.
	/// </summary>
	void update_pmv() {
		if(m_pmv_mot == null) {
			return;
		}
		for(int i = 0; i < m_map.mobj; i++) {
			update_pmv_one(i);
		}
	}
	/// <summary>
	/// A group motion is shared by every object using that sequence, so this object's counters are
	/// copied in, stepped and copied back. The last key is rewritten to close the loop: a copy of
	/// the first key for FLD_OBJ_FLAG_LOOP objects, else of the second-to-last. Non-looping motions
	/// drop the last key for this call only.
	/// </summary>
	void update_seq_one(int idx) {
		FLD_MAP_OBJ obj = this.m_map_objs[idx];
		if(obj.seq_obj_id < 0) {
			return;
		}
		FLD_SEQ_OBJ seq_obj = this.m_seq_obj[obj.seq_obj_id];
		if(seq_obj.seq_id < 0) {
			return;
		}
		if(m_obj_tbl[idx] == -1) {
			return;
		}
		FLD_MOTION mot = ((FLD_SEQ_DATA)m_seq_data[seq_obj.seq_id]).grp[seq_obj.grp_id];
		mot.start_delay = seq_obj.start_delay;
		mot.repeat_delay = seq_obj.repeat_delay;
		mot.repeat_num = seq_obj.repeat_num;
		mot.cur_frame = seq_obj.cur_frame;
		mot._repeat_num = seq_obj._repeat_num;
		// nkey is restored after stepping, but the rewritten last key stays in the shared key
		// array.
		int org_nkey = mot.nkey;
			if(btst(mot.flag, FLD_MOTION_LOOP)) {
				if(btst(mot.flag, FLD_MOTION_EX_SEQ)) {
					int frame = mot.key[mot.nkey-1].frame;
					if(btst(obj.flag, FLD_OBJ_FLAG_LOOP)) {
						mot.key[mot.nkey-1] = mot.key[0].Clone();
					} else {
						mot.key[mot.nkey-1] = mot.key[mot.nkey-2].Clone();
					}
					mot.key[mot.nkey-1].frame = frame;
				} else {
					int shape_id;
					if(btst(obj.flag, FLD_OBJ_FLAG_LOOP)) {
						shape_id = ((FLD_SEQ_KEY)mot.key[0]).shape_id;
					} else {
						// Example with key shapes 0, 1, 2, 3: a looping object's last key becomes
						// shape 0, any other object's becomes shape 2, and the frame of that key
						// is kept.
						shape_id = ((FLD_SEQ_KEY)mot.key[mot.nkey-2]).shape_id;
					}
					((FLD_SEQ_KEY)mot.key[mot.nkey-1]).shape_id = shape_id;
				}
			} else {
				mot.nkey--;
			}
		if(btst(obj.flag, FLD_OBJ_FLAG_PAUSE)) {
			bset(ref mot.flag, FLD_MOTION_PAUSE);
			fld_motion_update(mot, obj);
			bclr(ref mot.flag, FLD_MOTION_PAUSE);
		} else {
			fld_motion_update(mot, obj);
		}
		seq_obj.start_delay = mot.start_delay;
		seq_obj.repeat_delay = mot.repeat_delay;
		seq_obj.repeat_num = mot.repeat_num;
		seq_obj.cur_frame = (short)mot.cur_frame;
		seq_obj._repeat_num = (short)mot._repeat_num;
		mot.nkey = (short)org_nkey;
	}
	void update_seq() {
		if(m_seq_obj == null) {
			return;
		}
		for(int i = 0; i < m_map.mobj; i++) {
			update_seq_one(i);
		}
	}
	/// <summary>
	/// plp obj_id indexes m_map_objs directly. The texture name is cut at its last '.', when that
	/// dot is not the first character, and any material whose remaining name contains pal_name gets
	/// clut[key]'s texture.
	/// </summary>
	void set_palette_data(FLD_PLP_DATA plp_data, FLD_PAM_DATA pam_data, int key) {
		FLD_MAP_OBJ obj = this.m_map_objs[plp_data.obj_id];
		Renderer rend = obj.model.GetComponent<Renderer>();
		foreach(Material mtl in rend.materials) {
			if(mtl.mainTexture != null) {
				string str = mtl.mainTexture.name;
				int loc = str.LastIndexOf('.');
				if(loc > 0) {
					str = str.Substring(0, loc);
				}
				if(str.IndexOf(plp_data.pal_name) != -1) {
					mtl.mainTexture = pam_data.clut[key].texture;
				}
			}
		}
	}
	/// <summary>
	/// First pass: entries without an event show their current key, entries for another event are
	/// forced to key 0, and entries for the active event wait for the second pass. Then every cycle
	/// advances: with an entry frame of 6 and step 2, _cur_frame goes 2, 4, 6, which resets it to 0
	/// and moves to the next key, wrapping at nclut.
	/// </summary>
	void update_plp() {
		if(m_plp_data == null || m_pam_data == null) {
			return;
		}
		for(int i = 0; i < m_plp_data.Length; i++) {
			FLD_PLP_DATA plp_data = m_plp_data[i];
			FLD_PAM_DATA pam_data = m_pam_data[plp_data.pam_id];
			int key = pam_data._cur_key;
			if(plp_data.event_id > 0) {
				if(plp_data.event_id != m_event_anim_id) {
					key = 0;
				} else {
					continue;
				}
			}
			set_palette_data(plp_data, pam_data, key);
		}
		if(m_event_anim_id > 0) {
			for(int i = 0; i < m_plp_data.Length; i++) {
				FLD_PLP_DATA plp_data = m_plp_data[i];
				if(plp_data.event_id == m_event_anim_id) {
					FLD_PAM_DATA pam_data = m_pam_data[plp_data.pam_id];
					set_palette_data(plp_data, pam_data, pam_data._cur_key);
				}
			}
		}
		for(int i = 0; i < m_pam_data.Length; i++) {
			FLD_PAM_DATA pam_data = m_pam_data[i];
			short frame = pam_data.clut[pam_data._cur_key].frame;
			pam_data._cur_frame += (short)m_seq_frame_rate_step;
			if(pam_data._cur_frame >= frame) {
				pam_data._cur_frame -= frame;
				pam_data._cur_key++;
				if(pam_data._cur_key >= pam_data.nclut) {
					pam_data._cur_key = 0;
				}
			}
		}
		bset(ref m_flags, FLG_FLD_NEED_PALETTE_SEND);
	}
	/// <summary>
	/// Motions with obj_id at or below 0 always run; the others only while their event animation is
	/// active.
	/// </summary>
	void update_sra() {
		if(m_sra_mot == null) {
			return;
		}
		for(int i = 0; i < m_sra_mot.Length; i++) {
			FLD_MOTION mot = m_sra_mot[i];
			if(mot.obj_id <= 0 || mot.obj_id == m_event_anim_id) {
				fld_motion_update(mot, null);
			}
		}
	}
	public void update_material_color_force() {
		if(m_root_obj != null) {
			update_material_color();
		}
	}
	/// <summary>
	/// Recomputes every object's shared material colours from _OrgColor scaled by alpha/31 and
	/// tinted by m_color unless transbit is set. For example _OrgColor white, alpha 31 and m_color
	/// (0.5, 0.5, 0.5, 1) give (0.5, 0.5, 0.5, 1), while a "tz_" material stays white.
	/// </summary>
	void update_material_color() {
		foreach(FLD_MAP_OBJ obj in m_map_objs) {
			int i = 0;
			BitArray bits = obj.transbits;
			float alpha = obj.alpha/31.0f;
			foreach(Material mtl in obj.model.renderer.sharedMaterials) {
				Color col = mtl.GetColor("_OrgColor");
				col.a *= alpha;
				if(!bits[i++]) {
					col *= m_color;
				}
				mtl.color = col;
			}
		}
	}
	void obj_visible(FLD_MAP_OBJ obj, bool sw) {
		obj.model.gameObject.active = sw;
	}
	/// <summary>
	/// Order per frame: camera, transform motions, sequences, then per object visibility, dirty
	/// transforms and billboards, then colours, palettes and colour motions. Nothing runs without a
	/// main camera or while paused. Hiding scales the root to zero instead of deactivating it.
	/// </summary>
	public void Update() {
		var cam = Camera.main;
		if(cam == null) {
			return;
		}
		if(btst(this.m_flags, FLG_FLD_PAUSE)) {
			return;
		}
		if(btst(m_flags, FLG_FLD_HIDE)) {
			m_root_obj.transform.localScale = Vector3.zero;
		} else {
			m_root_obj.transform.localScale = m_scale;
		}
		m_seq_frame_rate_step = 2;
		m_camera_idx = -1; //vsync 内だと毎回 camera動かしちゃうのでvschの1フレーム目だけ
		update_emv(0);
		update_pmv();
		update_seq();
		for(int i = 0; i < this.m_map_objs.Length; i++) {
			var obj = m_map_objs[i];
			// Table visibility is applied first and FLD_OBJ_FLAG_ONOFF then overrides it.
			obj_visible(obj, m_obj_tbl[i] != -1);
			if(btst(obj.flag, FLD_OBJ_FLAG_ONOFF)) {
				obj_visible(obj, false);
			}
			// Runs after the motions, whose updaters clear dirty when they apply a pose.
			if(obj.dirty != 0) {
				fld_set_obj_matrix(obj);
			}
			// Billboards overwrite whatever rotation the motions set. The full variant points the
			// model's +z at the camera and turns it 180 degrees; the Y variant only copies the
			// camera's yaw.
			if(btst(obj.flag, FLD_OBJ_FLAG_BILLBOARD_XYZ)) {
				obj.model.transform.LookAt(cam.transform.position);
				obj.model.transform.Rotate(0, 180, 0);
			} else if(btst(obj.flag, FLD_OBJ_FLAG_BILLBOARD_Y)) {
				obj.model.transform.localRotation = Quaternion.AngleAxis(cam.transform.eulerAngles.y, Vector3.up);
			}
		}
		if(m_update_color_flag) {
			update_material_color();
			m_update_color_flag = false;
		}
		update_plp();
		// Colour motions run after the colour pass; sra_func sets the flag, so the next frame's
		// pass re-tints their materials.
		update_sra();
	}
	/// <summary>
	/// Layout: n offsets first, then each motion at its offset, colour motions starting with a
	/// material name and 32 skipped bytes. Each motion then has a fixed header and nkey keys whose
	/// type and updater follow key_type. Transform and sequence updaters use the object's checker,
	/// colour motions their own.
	/// </summary>
	FLD_MOTION[] ReadMotion(ChunkFile file, int n, KEY_TYPE key_type) {
		FLD_MOTION[] motions = new FLD_MOTION[n];
		int[] offsets = new int[n];
		for(int j = 0; j < n; j++) {
			offsets[j] = file.ReadInt32();
			motions[j] = new FLD_MOTION();
		}
		for(int j = 0; j < n; j++) {
			file.fseek(offsets[j]);
			var mot = motions[j];
			if(key_type == KEY_TYPE.SRA) {
				mot.mtl_name = file.getString(-1);
				file.skip(32);
			}
			mot.flag = file.ReadInt16();
			mot.nkey = file.ReadInt16();
			mot.repeat_num = file.ReadInt16();
			mot.start_delay = file.ReadInt16();
			mot.repeat_delay = file.ReadInt16();
			mot.key_size = file.ReadInt16();
			mot.cur_frame = file.ReadInt32();
			mot.end_frame = file.ReadInt32();
			mot.obj_id = file.ReadInt32();
			mot._start_delay = file.ReadInt32();
			mot._repeat_num = file.ReadInt32();
			mot.key = new FLD_KEY[mot.nkey];
			switch(key_type) {
			case KEY_TYPE.EMV:
				for(int k = 0; k < mot.key.Length; k++) {
					FLD_EMV_KEY key = new FLD_EMV_KEY();
					key.frame = file.ReadInt32();
					key.pos = file.readPosition();
					key.tag = file.readPosition();
					key.vec = file.readPosition();
					mot.key[k] = key;
				}
				// Camera updaters have no checker, so every step re-applies the camera.
				mot.updater = (key1,key2,time,obj,m)=>emv_func(key1,key2,time);
				break;
			case KEY_TYPE.PMV:
				for(int k = 0; k < mot.key.Length; k++) {
					FLD_PMV_KEY key = new FLD_PMV_KEY();
					key.frame = file.ReadInt32();
					key.pos = file.readPosition();
					key.rot = file.readRotation();
					key.scl = file.readVector3();
					mot.key[k] = key;
				}
				// Common motions use c_pmv_func, which moves along the object's own axes.
				if(btst(mot.flag, FLD_MOTION_COMMON)) {
					mot.updater = (key1,key2,time,obj,m)=>{return obj.ucheck_pmv.check(key1,key2,time) ? c_pmv_func(key1,key2,time,obj) : 0;};
				} else {
					mot.updater = (key1,key2,time,obj,m)=>{return obj.ucheck_pmv.check(key1,key2,time) ? pmv_func(key1,key2,time,obj) : 0;};
				}
				break;
			case KEY_TYPE.SEQ:
				if(btst(mot.flag, FLD_MOTION_EX_SEQ)) {
					for(int k = 0; k < mot.key.Length; k++) {
						FLD_SEQ_KEY_SRT key = new FLD_SEQ_KEY_SRT();
						key.frame = file.ReadInt32();
						key.shape_id = file.ReadInt32();
						key.pos = file.readPosition();
						key.rot = file.readRotation();
						key.scl = file.readVector3();
						mot.key[k] = key;
					}
					mot.updater = (key1,key2,time,obj,m)=>{return obj.ucheck_seq.check(key1,key2,time) ? seq_srt_func(key1,key2,time,obj) : 0;};
				} else {
					for(int k = 0; k < mot.key.Length; k++) {
						FLD_SEQ_KEY key = new FLD_SEQ_KEY();
						key.frame = file.ReadInt32();
						key.shape_id = file.ReadInt32();
						mot.key[k] = key;
					}
					mot.updater = (key1,key2,time,obj,m)=>{return obj.ucheck_seq.check(key1,key2,time) ? seq_func(key1,key2,time,obj) : 0;};
				}
				break;
			case KEY_TYPE.SRA:
				for(int k = 0; k < mot.key.Length; k++) {
					FLD_SRA_KEY key = new FLD_SRA_KEY();
					key.frame = file.ReadInt32();
					key.amb = file.readColorf();
					key.diffuse = file.readColorf();
					key.spec = file.readColorf();
					key.emissive = file.readColorf();
					mot.key[k] = key;
				}
				mot.ucheck = new UpdateChecker();
				// mot is declared inside the loop body, so each lambda captures its own motion and
				// checker.
				mot.updater = (key1,key2,time,obj,m)=>{return mot.ucheck.check(key1,key2,time) ? sra_func(key1,key2,time,m) : 0;};
				break;
			}
		}
		return motions;
	}
	//デバッグ用
	public void SetBilinearFilter(bool sw) {
		FilterMode flt = sw ? FilterMode.Bilinear : FilterMode.Point;
		for(int i = 0; i < m_map_objs.Length; i++) {
			FLD_MAP_OBJ obj = m_map_objs[i];
			Renderer rend = obj.model.GetComponent<Renderer>();
			foreach(Material mtl in rend.materials) {
				if(mtl.mainTexture != null) {
					mtl.mainTexture.filterMode = flt;
				}
			}
		}
		if(m_plp_data != null && m_pam_data != null) {
			for(int i = 0; i < m_plp_data.Length; i++) {
				var plp_data = m_plp_data[i];
				FLD_PAM_DATA pam_data = m_pam_data[plp_data.pam_id];
				for(int j = 0; j < pam_data.clut.Length; j++) {
					FLD_PAM pam = pam_data.clut[j];
					if(pam.texture != null) {
						pam.texture.filterMode = flt;
					}
				}
			}
		}
	}
	/// <summary>
	/// Loads the template "&lt;fname&gt;.fld" and the chunk data "&lt;fname&gt;.map", returning
	/// false if the data asset is missing. Each chunk fills one table, and an unknown chunk id is
	/// logged and skipped. init_fld then builds the scene, so every table it uses must come from
	/// chunks of this one file.
	/// </summary>
	public bool Load(string fname) {
		Term();
		m_data_path = fname;
		m_fld_model = Object.Instantiate(Resources.Load(fname + ".fld", typeof(Transform))) as Transform;
		TextAsset tex = Resources.Load(fname + ".map") as TextAsset;
		if(tex == null) {
			Debug.LogError(fname + "not found");
			return false;
		}
		Stream sm = new MemoryStream(tex.bytes);
		ChunkFile file = new ChunkFile(sm);
		while(file.nextChunk()) {
			switch(file.getIDString()) {
			case "FHDR":
				//サイズと旧データは利用しないので
				break;
			case "FMAP":
				m_map = new FLD_MAP();
				// FMAP layout: counts, flag, 8 skipped bytes, merge flag, mobj object records,
				// mobj * 4 skipped bytes, then mobj 16-bit table entries.
				m_map.nobj = file.ReadInt32();
				m_map.mobj = file.ReadInt32();
				m_map.flag = file.ReadInt32();
				file.skip(8);
				m_map.merge_flg = file.ReadInt32() != 0;
				m_map_objs = new FLD_MAP_OBJ[m_map.mobj];
				for(int i = 0; i < m_map.mobj; i++) {
					FLD_MAP_OBJ obj = new FLD_MAP_OBJ();
					m_map_objs[i] = obj;
					obj.pos = file.readPosition();
					obj.id = file.ReadInt32();
					obj.rot = file.readRotation();
					obj.mdl_id = file.ReadInt16();
					obj.common_id = file.ReadInt16();
					obj.scl = file.readVector3();
					obj.uid = file.ReadInt32();
					obj.flag = file.ReadInt32();
					obj.priority = file.ReadInt32();
					obj.a_matNoBit[0] = file.ReadInt32();
					obj.a_matNoBit[1] = file.ReadInt32();
					obj.seq_obj_id = file.ReadInt16();
					obj.pmv_id = file.ReadInt16();
					obj.org_mdl_id = file.ReadInt16();
					obj.org_seq_id = file.ReadInt16();
					obj.org_pmv_id = file.ReadInt16();
					obj.canim_id = file.ReadInt16();
					obj.canim_no = file.ReadInt16();
					obj.a_priority = file.ReadInt16();
					// Every object starts fully opaque on the 0..31 alpha scale.
					obj.alpha = 31;
				}
				file.skip(m_map.mobj * 4);
				m_obj_tbl = new short[m_map.mobj];
				for(int i = 0; i < m_obj_tbl.Length; i++) {
					m_obj_tbl[i] = file.ReadInt16();
				}
				m_map.tbl = m_obj_tbl; //保険
				m_map.obj = m_map_objs;
				break;
			case "FMDL":
				m_model_num = file.ReadInt32();
				file.skip(4);
				m_model_data = new FLD_MDL_DATA[m_model_num];
				for(int i = 0; i < m_model_num; i++) {
					FLD_MDL_DATA mdl = new FLD_MDL_DATA();
					m_model_data[i] = mdl;
					file.skip(4); //GrpSnd_Id
					file.skip(4); //BspSnd_Bank
					file.skip(4); //BspSnd_IdBase
					mdl.flag = file.ReadInt32();
					file.skip(4);
					mdl.common_id = file.ReadInt32();
					var name_offs = file.ReadInt32();
					mdl.name = file.getString(name_offs);
					file.skip(4);
					mdl.display_size = file.ReadInt32();
					mdl.shape_id1 = file.ReadInt32();
					mdl.shape_id2 = file.ReadInt32();
					mdl.time = file.ReadSingle();
				}
				break;
			case "FETC":
				m_etc = new FLD_MAP_ETC();
				m_etc.bg_color = file.readColor();
				m_etc.fov = file.readFX32();
				m_etc.height = file.readFX32();
				m_etc.dist = file.readFX32();
				m_etc.limit_r = file.readFX32();
				m_etc.limit_l = file.readFX32();
				m_etc.limit_u = file.readFX32();
				m_etc.limit_d = file.readFX32();
				break;
			case "FLGT":
				//これは見かけと違ってもう使われていない事になってる。
				break;
			case "FFOG":
				//これもこれまでの情報から使われてないと判断していいと思われる
				break;
			case "FSEQ":
				int snum = file.ReadInt32();
				m_seq_obj = new FLD_SEQ_OBJ[snum];
				for(int i = 0; i < snum; i++) {
					FLD_SEQ_OBJ obj = new FLD_SEQ_OBJ();
					m_seq_obj[i] = obj;
					obj.obj_id = file.ReadInt16();
					obj.seq_id = file.ReadInt16();
					obj.grp_id = file.ReadInt16();
					obj.start_delay = file.ReadInt16();
					obj.repeat_delay = file.ReadInt16();
					obj.repeat_num = file.ReadInt16();
					obj._start_delay = file.ReadInt16();
					obj._repeat_num = file.ReadInt16();
					obj.cur_frame = file.ReadInt16();
					file.skip(2); //reserv
				}
				break;
			// Each FSQD chunk appends one entry, so seq_id is the chunk's order among FSQD chunks.
			case "FSQD":
				if(m_seq_data == null) {
					m_seq_data = new ArrayList();
				}
				FLD_SEQ_DATA seq_data = new FLD_SEQ_DATA();
				seq_data.ngrp = file.ReadInt32();
				seq_data.grp = ReadMotion(file, seq_data.ngrp, KEY_TYPE.SEQ);
				m_seq_data.Add(seq_data);
				break;
			case "FPMV":
				int pmv_num = file.ReadInt32();
				m_pmv_mot = ReadMotion(file, pmv_num, KEY_TYPE.PMV);
				break;
			case "FEMV":
				int emv_num = file.ReadInt32();
				m_emv_mot = ReadMotion(file, emv_num, KEY_TYPE.EMV);
				break;
			// Offsets first, then each record. The colour table bytes are skipped, since the
			// textures are loaded by name in init_fld.
			case "FPAM":
				int pam_num = file.ReadInt32();
				int[] src_offset = new int[pam_num];
				m_pam_data = new FLD_PAM_DATA[pam_num];
				for(int j = 0; j < pam_num; j++) {
					src_offset[j] = file.ReadInt32();
					m_pam_data[j] = new FLD_PAM_DATA();
				}
				for(int j = 0; j < src_offset.Length; j++) {
					file.fseek(src_offset[j]);
					var pam = m_pam_data[j];
					pam._cur_frame = file.ReadInt16();
					pam._cur_key = file.ReadInt16();
					pam.nclut = file.ReadInt16();
					pam.flag = file.ReadInt16();
					pam.clut = new FLD_PAM[pam.nclut];
					for(int k = 0; k < pam.nclut; k++) {
						pam.clut[k] = new FLD_PAM();
						pam.clut[k].frame = file.ReadInt16();
						// The skip is 32 * 16 bytes per entry when FLG_PAM_256 is set and 32
						// otherwise.
						if(btst(pam.flag, FLG_PAM_256)) {
							file.skip(32 * 16);
						} else {
							file.skip(32);
						}
					}
				}
				break;
			case "FPLP":
				int plp_num = file.ReadInt32();
				m_plp_data = new FLD_PLP_DATA[plp_num];
				for(int j = 0; j < plp_num; j++) {
					FLD_PLP_DATA plp_data = new FLD_PLP_DATA();
					m_plp_data[j] = plp_data;
					plp_data.pal_name = file.getString(-1);
					file.skip(16); //全部0なので使わないはず
					plp_data.pam_id = file.ReadByte();
					plp_data.event_id = file.ReadByte();
					plp_data.obj_id = file.ReadInt16();
					file.skip(4);
				}
				break;
			case "FPTX":
				//reserv
				break;
			case "FCRT":
				break;
			case "FCRS":
				break;
			case "FTEX":
				//未実装
				break;
			case "FTTL":
				//reserv
				break;
			case "FEAN":
				int ean_num = file.ReadInt32();
				file.skip(4); //reserv
				m_ean = new FLD_EVENT_ANIM_DATA[ean_num];
				for(int j = 0; j < ean_num; j++) {
					m_ean[j].start = file.ReadInt16();
					m_ean[j].end = file.ReadInt16();
				}
				break;
			case "FATB":
				break;
			case "FNAM":
				break;
			// All table headers come first, then the entries of every table in order.
			case "FCAN":
				int canim_num = file.ReadInt32();
				m_canim = new FLD_COMMON_ANIM_TBL[canim_num];
				for(int j = 0; j < canim_num; j++) {
					FLD_COMMON_ANIM_TBL tbl = new FLD_COMMON_ANIM_TBL();
					m_canim[j] = tbl;
					tbl.ndata = file.ReadInt32();
					file.skip(4); //reserv
					tbl.data = new FLD_COMMON_ANIM_DATA[tbl.ndata];
				}
				for(int j = 0; j < canim_num; j++) {
					FLD_COMMON_ANIM_TBL tbl = m_canim[j];
					for(int k = 0; k < tbl.ndata; k++) {
						FLD_COMMON_ANIM_DATA data = new FLD_COMMON_ANIM_DATA();
						tbl.data[k] = data;
						data.mdl_id = file.ReadInt16();
						data.seq_obj_id = file.ReadInt16();
						data.pmv_id = file.ReadInt16();
						data.flag = file.ReadInt16();
					}
				}
				break;
			case "FSRA":
				int sra_num = file.ReadInt32();
				m_sra_mot = ReadMotion(file, sra_num, KEY_TYPE.SRA);
				break;
			default:
				Debug.LogError("ChunkError:" + file.getIDString());
				break;
			}
		}
		init_fld();
		return true;
	}
	/// <summary>
	/// Slots outside 0..mobj-1 are ignored; obj_id -1 hides the slot.
	/// </summary>
	void ChangeMapTable(short tbl_id, short obj_id) {
		if(tbl_id < 0 || tbl_id >= m_map_objs.Length) {
			return;
		}
		m_obj_tbl[tbl_id] = obj_id;
	}
	/// <summary>
	/// For each component an FX32 bit copies the transform into the stored field (world position,
	/// local scale, world euler angles), else an ORG bit writes the stored value into the local
	/// transform. All dirty bits are then cleared.
	/// </summary>
	void fld_set_obj_matrix(FLD_MAP_OBJ obj) {
		Transform trans = obj.model;
		if((obj.dirty & FLD_OBJ_MODEL_DIRTY_POS_FX32) != 0) {
			obj.pos = trans.position;
		} else if((obj.dirty & FLD_OBJ_MODEL_DIRTY_POS_ORG) != 0) {
			trans.localPosition = obj.pos;
		}
		if((obj.dirty & FLD_OBJ_MODEL_DIRTY_SCL_FX32) != 0) {
			obj.scl = trans.localScale;
		} else if((obj.dirty & FLD_OBJ_MODEL_DIRTY_SCL_ORG) != 0) {
			trans.localScale = obj.scl;
		}
		if((obj.dirty & FLD_OBJ_MODEL_DIRTY_ROT_FX32) != 0) {
			obj.rot = trans.rotation.eulerAngles;
		} else if((obj.dirty & FLD_OBJ_MODEL_DIRTY_ROT_ORG) != 0) {
			trans.localRotation = rotateXZY(obj.rot);
		}
		obj.dirty = 0;
	}
	/// <summary>
	/// Takes effect on the next Update through the colour pass.
	/// </summary>
	public void SetMaterialColor(Color color) {
		m_color = color;
		m_update_color_flag = true;
	}
	/// <summary>
	/// Overwrites every vertex colour of each mesh under the root; a mesh without vertex colours
	/// has an empty array and is left unchanged.
	/// </summary>
	public void SetVertexColor(Color color) {
		foreach(MeshFilter filter in m_root_obj.GetComponentsInChildren<MeshFilter>()) {
			Color[] col = filter.mesh.colors;
			for(int i = 0; i < col.Length; i++) {
				col[i] = color;
			}
			filter.mesh.colors = col;
		}
	}
	/// <summary>
	/// Switches every material to the shader named "&lt;current name&gt;_sepia". save_org_color
	/// then resets _OrgColor to white with the current alpha, discarding animated colours.
	/// </summary>
	public void calculateExecSepia() {
		for(int i = 0; i < m_map_objs.Length; i++) {
			FLD_MAP_OBJ obj = m_map_objs[i];
			Renderer rend = obj.model.GetComponent<Renderer>();
			foreach(Material mtl in rend.materials) {
				string name = mtl.shader.name;
				name += "_sepia";
				mtl.shader = Shader.Find(name);
			}
		}
		save_org_color();
	}
	public void SetRootVisible(bool sw) {
		m_root_obj.SetActive(sw);
	}
	void test() {
	}
	/// <summary>
	/// Moves Camera.main from a captured start toward the first key of the first camera motion, t =
	/// frame / end_frame; for example frame 5 of 20 gives 0.25. Frame 1 captures the current
	/// position and a target ahead at the key's position-to-target distance, keeping the view
	/// direction. With end_frame 1 it also saves the origin and arms update_emv's return.
	/// </summary>
	public void MoveToEventCameraFirstKey(int frame, int end_frame, bool back = false) {
		const int camera_id = 0; //first camera action
		if(m_emv_mot != null && camera_id >= 0 && camera_id < m_emv_mot.Length) {
			FLD_MOTION mot = m_emv_mot[camera_id];
			if(mot.key.Length > 0 ) {
				FLD_EMV_KEY key = (FLD_EMV_KEY)mot.key[0];
				if(frame == 1) {
					Transform cam = Camera.main.transform;
					Vector3 org_tag = cam.position + cam.rotation * Vector3.forward * Vector3.Distance(key.pos, key.tag);
					m_key_pos = Camera.main.transform.position;
					m_key_tag = org_tag;
					if(end_frame == 1) {
						m_emv_back_frame = 0;
						m_org_pos = m_key_pos;
						m_org_tag = m_key_tag;
					}
				}
				float t = (float)frame / end_frame;
				Vector3 pos = Vector3.Lerp(m_key_pos, key.pos, t);
				Vector3 tag = Vector3.Lerp(m_key_tag, key.tag, t);
				// The return move blends from the captured start toward the saved origin instead
				// of the key.
				if(back) {
					pos = Vector3.Lerp(m_key_pos, m_org_pos, t);
					tag = Vector3.Lerp(m_key_tag, m_org_tag, t);
				}
				Camera.main.transform.position = pos;
				Camera.main.transform.LookAt(tag, key.vec);
				m_billboard_flag = true;
			}
		}
	}
	public void FixSlotPosition() {
		// Moves the root along its own y axis by -10.24 * (aspect - 0.5625): zero at aspect
		// 0.5625, and -1.92 at aspect 0.75. Each call adds to the previous offset.
		m_root_obj.transform.Translate(0, -10.24f * (Camera.main.aspect-0.5625f), 0);
	}
	public void FixProblem(int mapId) {
	}
}
