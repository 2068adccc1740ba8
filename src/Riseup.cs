/*
 * Draws one tilted textured quad that can face the camera or switch to field mode, sharing one
 * static mesh across all instances and giving each instance its own material. SystemInit must run
 * before any instance is built, because the constructor uses the static mesh and shaders it fills.
 * A number of 2000 or more selects the second shader and has 2000 subtracted before the texture is
 * chosen.
 */
using UnityEngine;

public class Riseup : BillboardObject {
	private const int s_offsetExhibit = 2000;					// フラグチェック用固定値
	private const float s_defScale = 1f;						// スケール値
	private const string s_shaderName = "Custom/Riseup";		// 通常のシェーダー名
	private const string s_shaderName_Ex = "Custom/Chara";		// 展示台用のシェーダー名
	private const float s_vtxSize = 0.96f, s_vtxDepth=0.48f;		// 頂点のサイズ
	private const float s_uvSize = 1f/32f;						// UVのサイズ
	
	public Transform m_riseup;
	public Material m_material;
	///////////////////////////////////////////////////////////////////////
	// 魔方陣オブジェクトの作成
	public Riseup( int no ) {
		// ゲームオブジェクトと取っ払った時にゲームオブジェクトも消えるように
		m_riseup = new GameObject().transform;
		m_riseup.localScale = Vector3.one * s_defScale;
		// sharedMesh keeps a single mesh for all instances, so Release destroys only the filter,
		// never s_mesh.
		m_riseup.gameObject.AddComponent<MeshFilter>().sharedMesh = s_mesh;
		
		// フラグチェック用固定値になっていれば、展示台用のシェーダーを使用する
		if( s_offsetExhibit <= no ) {
			// For example, 2005 uses the second shader with texture 5.
			no -= s_offsetExhibit;
			m_material = new Material(s_shader[1]);
		} else {
			m_material = new Material(s_shader[0]);
		}
		SetTexture(no);

		// 表示用のレンダラーをアタッチして、さっきの処理で得たマテリアルを登録
		m_riseup.gameObject.AddComponent<MeshRenderer>().material = m_material;
	}
	///////////////////////////////////////////////////////////////////////
	private static Mesh s_mesh = new Mesh();					// 共通メッシュ
	private static Shader[] s_shader = new Shader[2];					// 通常/展示台用のシェーダー
	///////////////////////////////////////////////////////////////////////
	// 削除処理
	public override void Release() {
		Object.Destroy( m_riseup.GetComponent<MeshFilter>() );
		Object.Destroy( m_material );
		// The material is destroyed separately because it was made per instance with new Material.
		Object.Destroy( m_riseup.gameObject );
		m_riseup = null;
		m_material = null;
	}
	//*************************************************************************
	// テクスチャをセットする
	public override void SetTexture( int no ) {
		MenuParts.SetRiseupMaterial( m_material, 0, no );
	}
	///////////////////////////////////////////////////////////////////////
	// 表示/非表示の切り替え
	public override void SetVisible( bool bVisible ) {
		m_riseup.renderer.enabled = bVisible;
	}
	///////////////////////////////////////////////////////////////////////
	// シェーダのカラー
	public override void SetColor( Color color ) {
		m_material.color = color;
	}
	//*************************************************************************
	// 位置の設定(フィールド以外)
	public override void SetPosition( Vector3 pos ) {
		m_riseup.position = pos;
	}
	//*************************************************************************
	// 常にカメラ方向を向くように回転値を調整(フィールド以外)
	public override void SetBillboard() {
		// Uses the shared camera-facing rotation and clears the base class's pending request.
		m_riseup.rotation = SceneCamera.s_billboardRot;
		m_billboard_request = false;
	}
	//*************************************************************************
	// フィールドモードに移行
	public override void SetFieldMode() {
		m_riseup.gameObject.layer = Field.c_layer;
		// Field objects go to the field layer and take the field scale in place of s_defScale.
		m_riseup.localScale = Vector3.one * Field.c_objScale;
	}
	//*************************************************************************
	// フィールド用の位置を設定する
	public override void SetFieldPosition( Vector3 pos ) {
		// Field coordinates map (x, y, z) to (x, z, -y), so (1, 2, 3) becomes (1, 3, -2).
		m_riseup.position = new Vector3(pos.x, pos.z, -pos.y );
	}
	//*************************************************************************
	// メッシュデータの初期化タスク
	public static void SystemInit() {
		// Two triangles, 0-1-3 and 3-1-2, cover the quad.
		int[] index = new int[]{0,1,3,3,1,2};

		s_shader[0] = Shader.Find(s_shaderName);
		s_shader[1] = Shader.Find(s_shaderName_Ex);
		// The bottom edge sits at y 0, z 0, and the top edge at y 0.96, z 0.48, so the quad leans
		// back; it is 0.96 wide.
		s_mesh.vertices = new Vector3[]{
			new Vector3(-s_vtxDepth,0,+0),
			new Vector3(+s_vtxDepth,0,+0),
			new Vector3(+s_vtxDepth,+s_vtxSize,+s_vtxDepth),
			new Vector3(-s_vtxDepth,+s_vtxSize,+s_vtxDepth),
		};
		// UVs cover one 1/32 cell, with v running below 0.
		s_mesh.uv = new Vector2[]{
			new Vector2(+s_uvSize,-s_uvSize),
			new Vector2(0,-s_uvSize),
			new Vector2(0,0),
			new Vector2(+s_uvSize,0),
		};
		s_mesh.subMeshCount = 1;
		s_mesh.SetTriangles(index, 0);
		
		// Kept across scene loads, because instances built in later scenes still use these shared
		// objects.
		Object.DontDestroyOnLoad( s_shader[0] );
		Object.DontDestroyOnLoad( s_shader[1] );
		Object.DontDestroyOnLoad( s_mesh );
	}
}
