/*
 * Draws a vertical background gradient as one vertex-colored quad parented to MainLoop.m_camera.
 * SetColor either recolors it at once or stores targets that Update blends toward over several
 * frames. SystemInit must run before SetColor, because SetColor relies on l_self being set.
 */
using UnityEngine;

public class BackColor : MonoBehaviour {
#region local_variable
	static BackColor	l_self;
	private static float	l_acc=0.0f;
	private static float	l_now=1.0f;
	private static Color	l_upEnd=Color.black;
	private static Color	l_downEnd=Color.black;
	/// <summary>
	/// Entries 0 and 1 color the top edge, 2 and 3 the bottom.
	/// </summary>
	private static Color[]	l_vtxColor = new Color[]{ Color.black, Color.black, Color.black, Color.black };
#endregion

#region method
	static public void SystemInit(){
	    GameObject	obj = new GameObject();
	    obj.AddComponent< BackColor >();
	    obj.name = "BackColor";
	}

	static public void SetColor( Color all, int frame = 0 ){
		SetColor( all, all, frame );
	}

	/// <summary>
	/// With frame &gt; 0 only the targets are stored; otherwise the mesh is recolored immediately.
	/// </summary>
	static public void SetColor( Color up, Color down, int frame = 0 ){
		if( frame > 0 ){
			l_now = 0.0f;
			l_acc = 1.0f / frame;
			l_upEnd = up;
			l_downEnd = down;
		} else {
			l_now = 1.0f;
			l_vtxColor[ 0 ] = up;
			l_vtxColor[ 1 ] = up;
			l_vtxColor[ 2 ] = down;
			l_vtxColor[ 3 ] = down;
			l_self.GetComponent< MeshFilter >().mesh.colors = l_vtxColor;
		}
	}

	void Awake(){
		Mesh	mesh = gameObject.AddComponent< MeshFilter >().mesh;
		mesh.vertices  = new Vector3[]{ new Vector3(  1,  1,  0 ),
										new Vector3( -1,  1,  0 ),
										new Vector3( -1, -1,  0 ),
										new Vector3(  1, -1,  0 ) };

		mesh.triangles = new int[]{ 0,2,1, 2,0,3 };
		mesh.colors    = l_vtxColor;

		l_self = this;
		gameObject.AddComponent< MeshRenderer >().material = new Material( Shader.Find( "BackColor" ) );
		transform.parent = MainLoop.m_camera.transform;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.forward * 20.0f;
		DontDestroyOnLoad( gameObject );
	}

	void Update () {
		// Each step lerps from the already-blended color. With frame = 4, the steps cover 25%, 50%
		// and 75% of the remaining gap, then snap to the target once l_now reaches 1.
		if( l_now < 1.0f ){
			Color upCur = l_vtxColor[ 0 ];
			Color downCur = l_vtxColor[ 2 ];
			l_now += l_acc;
			if( l_now < 1.0f ){
				upCur = Color.Lerp( upCur, l_upEnd, l_now );
				downCur = Color.Lerp( downCur, l_downEnd, l_now );
			} else {
				upCur = l_upEnd;
				downCur = l_downEnd;
			}

			l_vtxColor[ 0 ] = upCur;
			l_vtxColor[ 1 ] = upCur;
			l_vtxColor[ 2 ] = downCur;
			l_vtxColor[ 3 ] = downCur;
			l_self.GetComponent< MeshFilter >().mesh.colors = l_vtxColor;
		}
	}
#endregion
}
