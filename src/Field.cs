/*
 * Static renderer for a tiled field seen from above. Init disables the main camera and creates an
 * orthographic camera pointing down the y axis. It builds a 25 by 40 grid of 16-unit quads as one
 * or two mesh layers and loads the field and symbol textures. Release undoes all of this and turns
 * the main camera back on. Tile UVs are written by a native call in SetIndexList, symbols are
 * created lazily by index, and registered floating objects are rescaled whenever the zoom changes.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Field {
	
	public class MeshField {
		public GameObject      m_field;
    	public Material        m_material;
		public Mesh            m_mesh;
		
		/// <summary>
		/// A pri greater than 0 selects the symbol shader and a render queue of 2000 + pri, so
		/// higher values draw later.
		/// </summary>
		public MeshField(Texture2D texture, Vector3[] vtx, Vector2[] uv, int[] tri, int pri = 0){
			m_field = new GameObject();
			m_field.layer = Field.c_layer;
			m_field.transform.localScale = Vector3.one;
	    	m_mesh = m_field.AddComponent<MeshFilter>().mesh;
	    	m_mesh.vertices = vtx;
	    	m_mesh.uv = uv;
	    	m_mesh.triangles = tri;
	    	m_mesh.Optimize();
			m_material = new Material(  Shader.Find( pri > 0 ? "Custom/FieldSymbol" : "Custom/Field") );
	    	m_material.mainTexture = texture;
	    	if(pri > 0){
	    		m_material.renderQueue = 2000 + pri;
	    	}
	    	m_field.AddComponent<MeshRenderer>().material = m_material;
		}
	
		/// <summary>
		/// Each part is destroyed individually because the material and mesh were created here.
		/// </summary>
		public void Release(){
			Object.Destroy(m_field.GetComponent<MeshRenderer>());
			Object.Destroy(m_material);
			Object.Destroy(m_mesh);
			Object.Destroy(m_field.GetComponent<MeshFilter>());
			Object.Destroy(m_field);
			m_material = null;
			m_mesh = null;
			m_field = null;
		}
	}	 
	
	public const int    c_viewWidth = 16;
	public const int    c_keepW = 9;
	public const int    c_sizeH = 40;
	public const float  c_far = 950f;
	public const float  c_cameraZ = 850f;
	public const float  c_symbolZ = -47f;
	public const float  c_fieldZ = -49f;
	public const int    c_symbolsMax = 21;
	public const int    c_layer = CONST.LAYER_FIELD;
	public const int    c_vtxOne = 16;
	public const float  c_symbolSize = 512f;
	public const int    c_sizeW = 25;
	/// <summary>
	/// 1000 quads, giving 4000 vertices and 6000 triangle indices.
	/// </summary>
	public const int    c_quadNum = c_sizeH*c_sizeW;
	public const int    c_vtxsNum = c_quadNum*4;
	public const int    c_trisNum = c_quadNum*6;
	public const float  c_objScale = 28.8f;

	private static Texture2D        m_texture;
	private static Texture2D        m_symbolTexture;
	private static Vector2[]        m_uv;
	public static float            m_uvAdjustBase;
	public static float            m_uvAdjust;
    
	private static float            m_orthoOriginalSize;
	private static float            m_orthoSize;
	private static FieldSymbol[]    m_symbols;
	private static Material         m_symbolsMaterial;
	private static Vector2          m_cpos  = Vector2.zero;
	private static List<FloatingObject>  m_floating = new List<FloatingObject>();
	public static Camera           m_camera = null;

	public static int               m_type;

	public static Quaternion        m_objRot = Quaternion.identity;
	public static Color             m_color = Color.white;

	public static MeshField[] m_meshField = new MeshField[2];
	
	public static void Init(int type){
		
		m_objRot.eulerAngles = new Vector3(90f,0f,0f);
		
		m_uv = new Vector2[c_vtxsNum];
	
		MainLoop.m_camera.enabled = false;
		
		m_camera = new GameObject().AddComponent<Camera>();
		m_camera.orthographic = true;
		// Orthographic size is the half height; dividing 128 by the aspect makes the half width
		// 128, so the view is 256 units, or 16 tiles, wide at scale 1.
		m_orthoOriginalSize = (128) / m_camera.aspect;
		m_camera.orthographicSize = m_orthoOriginalSize;
		// This camera sees only the field layer.
		m_camera.cullingMask =  1 << c_layer;
		m_camera.nearClipPlane = 1;
		m_camera.farClipPlane = c_far;
		m_camera.depth = 0;
		// Clears only depth so the field draws over what earlier cameras rendered.
		m_camera.clearFlags = CameraClearFlags.Depth;
		m_camera.transform.Rotate(90,0,0);
		m_camera.gameObject.layer = c_layer;

		// Bits 0-3 pick the texture, bits 8-15 and 16-23 give the priorities of layers 0 and 1,
		// and bit 4 enables layer 1; type 0x10213 gives texture 3, priorities 2 and 1, and two
		// layers.
		m_type = type & 15;


		m_texture = Resources.Load("Field/field" + m_type.ToString("D1"), typeof(Texture2D)) as Texture2D;
		 Vector3[] vtxs = new Vector3[ c_vtxsNum ];
		 int[] tris = new int[ c_trisNum ];
		
		int hCount = 0;
		int vPos = 0;
		int tPos = 0;
		int vZ = 0;
		// Quads are laid out row by row, left to right, with rows stepping toward negative z; each
		// quad's corners run top-left, top-right, bottom-right, bottom-left and form triangles
		// 0,1,3 and 3,1,2.
		while( hCount < c_sizeH ) {
			int wCount = 0;
			int vX = 0;
			while( wCount < c_sizeW )
			{
				tris[tPos++] = vPos;
				tris[tPos++] = vPos+1;
				tris[tPos++] = vPos+3;
				tris[tPos++] = vPos+3;
				tris[tPos++] = vPos+1;
				tris[tPos++] = vPos+2;
				vtxs[vPos++].Set( (float)vX, 0, (float)vZ );
				vtxs[vPos++].Set( (float)vX+c_vtxOne, 0, (float)vZ );
				vtxs[vPos++].Set( (float)vX+c_vtxOne, 0, (float)vZ-c_vtxOne );
				vtxs[vPos++].Set( (float)vX, 0, (float)vZ-c_vtxOne );
				wCount++;
				vX+=c_vtxOne;
			}
			hCount++;
			vZ-=c_vtxOne;
		}
		
		// Both layers share the same vertices, triangles and initially zero UV buffer; real UVs
		// arrive through SetIndexList.
		m_meshField[0] = new MeshField( m_texture, vtxs, m_uv, tris, (type >> 8) & 0xFF );
		
 		if((type & 0x10) != 0){
 			m_meshField[1] = new MeshField( m_texture, vtxs, m_uv, tris, (type >> 16) & 0xFF );
 		}

		m_color = Color.white;
		
		m_symbolTexture = Resources.Load("Field/symbol", typeof(Texture2D)) as Texture2D;
		m_symbols = new FieldSymbol[ c_symbolsMax ];
		m_symbolsMaterial = new Material( Shader.Find("Custom/FieldSymbol") );
		m_symbolsMaterial.mainTexture = m_symbolTexture;
	}

	public static void SetSymbol(int ctrl, int picid, float x, float y, float alpha){
		// The first call for an index creates the symbol; later calls only swap its picture.
		if ( m_symbols[ctrl] == null ){
			m_symbols[ctrl] = new FieldSymbol(picid, m_symbolsMaterial);
		} else {
			m_symbols[ctrl].ChangeMesh(picid);
		}
		m_symbols[ctrl].SetInfo(x, y, alpha);
	}

	public static void SetSymbolVisible(int ctrl, bool bShow){
		if ( m_symbols[ctrl] != null )
			m_symbols[ctrl].m_symbol.active = bShow;
	}

	/// <summary>
	/// Unlike SetSymbolVisible, this and SetSymbolPrio expect the symbol at ctrl to exist already.
	/// </summary>
	public static void SetSymbolScale(int ctrl, float scale){
		m_symbols[ctrl].m_symbol.transform.localScale = new Vector3( scale, 1, scale );
	}

	/// <summary>
	/// The camera looks down the y axis, so the y position sets how close to the camera the symbol
	/// is.
	/// </summary>
	public static void SetSymbolPrio(int ctrl, float prio){
		Vector3 pos = m_symbols[ctrl].m_symbol.transform.position;
		pos.y = prio;
		m_symbols[ctrl].m_symbol.transform.position = pos;
	}
	
	public static void Release(){
		foreach ( FieldSymbol s in m_symbols ){
			if ( s != null )
				s.Release();
		}
		m_symbols = null;
		Object.Destroy(m_symbolsMaterial);
		m_symbolsMaterial = null;
		m_meshField[0].Release();
		m_meshField[0]=null;
		if ( m_meshField[1] != null ){
			m_meshField[1].Release();
			m_meshField[1]=null;
		}
		Resources.UnloadAsset(m_texture);
		m_texture = null;
		Resources.UnloadAsset(m_symbolTexture);
		m_symbolTexture = null;
		
		Object.Destroy(m_camera.gameObject);
		m_camera = null;
		
		m_floating.Clear();
		m_uv = null;
		
		// The main camera is turned back on only after the field camera is gone.
		MainLoop.m_camera.enabled = true;
	}

	public static void SetPosition(float x, float y){
		m_cpos.Set(x,y);
		// The camera stays at height c_cameraZ, and field y maps to negative world z.
		m_camera.transform.position = new Vector3( x, c_cameraZ, -y );
	}

	public static void SetColor(Color color){
		m_meshField[0].m_material.color = m_color = color;
		if(m_meshField[1] != null){
			m_meshField[1].m_material.color = color;
		}
		foreach( FieldSymbol s in m_symbols ){
			if ( s !=null )
				s.SetColor(color);
		}
	}

	public static void SetScale(float scale){
		// A scale above 1 widens the view and switches on the UV adjustment; floating objects
		// scale from the size they had when registered.
		if(scale > 1f){
			m_uvAdjust = m_uvAdjustBase;
		} else {
			m_uvAdjust = 0f;
		}
		m_camera.orthographicSize = m_orthoOriginalSize * scale;
		foreach(FloatingObject obj in m_floating){
			obj.SetScale(scale);
		}
	}

	public static void SetFloatingObject(Transform target){
		m_floating.Add( new FloatingObject(target) );
	}

	public static void RemoveFloatingObject(Transform target){
		// Stops after the first match, since removing from the list would break the running
		// foreach.
		foreach(FloatingObject obj in m_floating){
			if(obj.m_transform == target){
				m_floating.Remove(obj);
				break;
			}
		}
	}

	public static void SetIndexList(Vector3 pos, int opt)
	{
		// Bit 0 of opt picks the layer; the native call fills the shared UV buffer, which is then
		// assigned to that layer's mesh, and a missing layer leaves the buffer untouched.
		int bgIndex = opt & 1;
	
		if (m_meshField[bgIndex] != null)
		{
			m_meshField[bgIndex].m_field.transform.position = pos;
			NativeCall.FieldSet.Invoke(m_uv, opt);
			m_meshField[bgIndex].m_mesh.uv = m_uv;
		}
	}

	private class FloatingObject{
		public Transform  m_transform;
		public Vector3    m_scale;
		public FloatingObject(Transform t){
			m_scale = (m_transform = t).localScale;
		}
		
		public void SetScale(float scale){
			m_transform.localScale = m_scale * scale;
		}
	}
}
