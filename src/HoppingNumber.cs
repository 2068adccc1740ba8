/*
 * Shows a number as a row of digit quads that pop up one after another, bounce, and then destroy
 * their own GameObject. Create picks the Update-driven or FixedUpdate-driven variant. Setup builds
 * one quad per digit, blanks them, and stores the rest positions and UVs. internalUpdate then
 * moves each quad's z by offsets from c_db until all have finished.
 */
using UnityEngine;

public class HoppingNumber : MenuParts
{
	/// <summary>
	/// Per-digit counter. A negative start is a delay before the digit appears. Four slots are
	/// enough because c_firstColumn limits output to four digits.
	/// </summary>
	int[]	m_waits = new int[4];
	int		m_num = 0;
	const int	c_firstColumn = 1000;
	const int	c_maxColumn = 4;		// 文字数
	const float	c_scale = 0.8f;		// スケール値

	MeshFilter m_meshFilter;
	Mesh	m_mesh;
	Vector3[]	m_vertices;
	Vector2[]	m_uv;
	
	static float[] c_db = new float[]{
		0.0f, 0.0f, -4.0f, -4.0f, -6.0f, -6.0f,		-6.0f, -6.0f, -4.0f, -4.0f, -2.0f, -2.0f,
		 0.0f, 0.0f, -2.0f, -2.0f, 0.0f, 0.0f,		 0.0f, 0.0f,  0.0f,  0.0f,  0.0f,  0.0f,
		 0.0f, 0.0f,  0.0f,  0.0f, 0.0f, 0.0f,		 0.0f, 0.0f,  0.0f,  0.0f,  0.0f,  0.0f,
		 0.0f, 0.0f
	};
	
	// コンストラクタ
	public	HoppingNumber(){}
	
	//======================================
	public static void Create( Vector3 dispPos, int number )
	{
		if (Boot.s_useFixedUpdate) {
			new GameObject().AddComponent<HoppingNumberEx>().Setup(dispPos,number);
		}else{
			new GameObject().AddComponent<HoppingNumber>().Setup(dispPos,number);
		}
	}
	
	//======================================
	void Setup( Vector3 dispPos, int number)
	{
		int column = c_firstColumn;
		Vector3	drawPos = Vector3.zero;
		float		add;
		add = s_info[ICON_HOPNUM].m_dps;

		int	delay = 1;
		
		m_maker = new MeshMaker( s_info[m_nowParts = ICON_HOPNUM].GetMaterial(false) );
		bool noZero = false;
		// For 305: the 1000s digit 0 is skipped as a leading zero, then 3, 0 and 5 are added with
		// waits -1, -5 and -9. Only the lowest four digits of larger numbers are shown, and 0
		// produces no digits.
		for( ; column != 0; column /= 10 ){
			int n = (number/column)%10;
			if( n!=0 || noZero ){
				AddIcon( drawPos, n, true, 2.0f );
				drawPos.x += add;
				m_waits[m_num] = -delay;
				m_num++;
				delay += 4;
				noZero = true;
			}
		}
		Build(c_maxColumn, Vector3.zero, null);
		m_meshFilter = gameObject.GetComponent<MeshFilter>();
		// m_mesh is a second mesh, so the two can be swapped each frame.
		m_mesh = Instantiate( m_meshFilter.mesh ) as Mesh;
		m_vertices = m_mesh.vertices;
		m_uv = m_mesh.uv;
		
		Vector2[]	uv = m_meshFilter.mesh.uv;
		int vtxCount = m_num*4;
		// Setting y to 0 on the four UVs of each digit keeps it blank until its wait reaches zero.
		for( int i = 0; i < vtxCount; i++ ){
			uv[i].y = 0.0f;
		}
		m_meshFilter.mesh.uv = uv;
		
					
		
		// 表示設定
		SetVisible( true );

		transform.position = dispPos;
		transform.localScale = new Vector3( c_scale, 1, c_scale );
		
	}
	
	//======================================
	void Update()
	{
		internalUpdate();
	}
	//======================================
	protected void internalUpdate()
	{
		int		endCnt = 0;
		Vector2[] uvs = m_mesh.uv;
		Vector3[] vtxs = m_mesh.vertices;
		Mesh	tmp = m_meshFilter.mesh;
		
		// m steps through vertices and UVs, four per digit, in digit order.
		for( int i = 0, m = 0; i < m_num; i++ ){
			// A wait of -1 becomes 1 on the first frame. Steps of 2 through the 38-entry table
			// make each digit bounce for 19 frames.
			m_waits[i]+=2;
			if( m_waits[i] >= 0 ){
				// 上下処理
				if( m_waits[i] < c_db.Length ){
					float db = c_db[m_waits[i]]; 
					for( int j = 0; j < 4; j++ ){
						vtxs[m].z = m_vertices[m].z - db;
						uvs[m] = m_uv[m];
						++m;
					}
				}else{
					++endCnt;
					for( int j = 0; j < 4; j++ ){
						uvs[m++].y = 0.0f;
					}
				}
			}else{
				for( int j = 0; j < 4; j++ ){
					uvs[m++].y = 0.0f;
				}
			}
		}
		
		// With no digits, m_num is 0 and the object is destroyed on the first frame.
		if( endCnt == m_num ){
			Destroy( m_mesh );
			Destroy( m_meshFilter.mesh );
			Destroy( m_meshFilter );
			Destroy( gameObject );
		}else{
			// The edited mesh becomes the displayed one, and the mesh just shown is kept in m_mesh
			// for the next frame's writes.
			m_mesh.uv = uvs;
			m_mesh.vertices = vtxs;
			m_meshFilter.mesh = m_mesh;
			m_mesh = tmp;
		}
		
	}
}
