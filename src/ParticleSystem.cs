/*
 * Shows one dynamic mesh whose vertex, UV, color and index arrays are static buffers handed to
 * native code in SystemInit; the managed side only copies them into the Unity mesh. s_funcs
 * exposes five handlers by position: set up for town or field, update with new triangles, update
 * without them, and release. The buffers hold up to 196 quads of 4 vertices and 6 indices each.
 * The setup handlers must run before the update handlers, which use s_self.
 */
using UnityEngine;

internal class ParticleSystem : MonoBehaviour {
	private const int c_max = 196;
	private const string c_texName = "etc/particles";
	private const string c_shader = "Custom/Particle";
	public delegate void FUNCS( int param );
	public static FUNCS[] s_funcs = new FUNCS[]{
		c00_init_town,
		c01_init_field,
		c02_updateWithTriangles,
		c03_update,
		c04_release,
	};
	private Mesh m_mesh;
	
	private static int[] s_triangles = new int[c_max*6];					// インデックス
	private static Vector3[] s_posScale = new Vector3[2];					// 位置なんか
	private static Vector3[] s_vertices = new Vector3[c_max*4];			// 頂点
	private static Vector2[] s_uvs = new Vector2[c_max*4];				// テクスチャUV
	private static Color32[] s_colors = new Color32[c_max*4];				// 頂点カラー

	private static ParticleSystem s_self = null;							// 本オブジェクト

	///////////////////////////////////////////////////////////////////////
	// システム関連
	public static void SystemInit() {
		// The same array objects are passed again by ResetNativePacket, so these buffers must
		// never be reallocated.
		s_triangles[0] = c_max;
		NativeCall.ParticleSystemInit.Invoke( s_posScale, s_triangles, s_vertices, s_uvs, s_colors );
	}
	//******************************************************************************
	// パケット初期化要請(会話が終わる時とか)
	public static void ResetNativePacket() {
		NativeCall.ParticleSystemResetNativePacket.Invoke( s_posScale, s_triangles, s_vertices, s_uvs, s_colors );
	}
	///////////////////////////////////////////////////////////////////////
	// 内部
	private static void setup() {
		// Each call makes a new object and stores it in s_self; release clears it again.
		s_self = new GameObject().AddComponent<ParticleSystem>();
		s_self.m_mesh = s_self.gameObject.AddComponent<MeshFilter>().mesh;
		s_self.m_mesh.MarkDynamic();
		s_self.m_mesh.subMeshCount = 1;
		s_self.gameObject.AddComponent<MeshRenderer>();
		s_self.renderer.material = new Material(Shader.Find(c_shader));
		s_self.renderer.material.mainTexture = Resources.Load(c_texName) as Texture;
		s_self.renderer.enabled = true;
	}
	private static void c00_init_town( int param ) {		// 街
		setup();
		c02_updateWithTriangles(param);
	}
	
	private static void c01_init_field( int param ) {		// フィールド
		setup();
		s_self.gameObject.layer = CONST.LAYER_FIELD;
		c02_updateWithTriangles(param);
	}
	
	private static void c02_updateWithTriangles( int param ) {
		s_self.transform.position = s_posScale[0];
		s_self.transform.localScale = s_posScale[1];
		s_self.m_mesh.vertices = s_vertices;
		s_self.m_mesh.uv = s_uvs;
		s_self.m_mesh.colors32 = s_colors;
		// Bits above the lowest 8 of param give the index count. When the count equals the full
		// buffer length (1176), the array is used as it is. Otherwise the first count indices are
		// copied, so 600<<8 draws 100 quads.
		if( (param>>=8) == s_triangles.Length ) {
			s_self.m_mesh.triangles = s_triangles;
		} else {
			int[] idx = new int[param];
			System.Array.Copy( s_triangles, idx, param );
			s_self.m_mesh.triangles = idx;
			idx = null;
		}
	}
	
	/// <summary>
	/// Leaves the triangles and scale unchanged, so it only fits frames where the index count has
	/// not changed.
	/// </summary>
	private static void c03_update( int param ) {
		s_self.transform.position = s_posScale[0];
		s_self.m_mesh.vertices = s_vertices;
		s_self.m_mesh.uv = s_uvs;
		s_self.m_mesh.colors32 = s_colors;
	}
	
	private static void c04_release( int param ) {
		// Does nothing when no object has been set up.
		if( s_self != null ) {
			Resources.UnloadAsset(s_self.renderer.material.mainTexture);
			Object.Destroy(s_self.renderer.material);
			Object.Destroy(s_self.renderer);
			Object.Destroy(s_self.m_mesh);
			Object.Destroy(s_self.GetComponent<MeshFilter>());
			Object.Destroy(s_self.gameObject);
			s_self = null;
		}
	}
}
