using UnityEngine;
using System.Collections.Generic;

public class MeshMaker {
	/// <summary>
	/// Vertices, UVs and indices accumulate here until Build or ReBuild copies them into a mesh.
	/// </summary>
	List<Vector3>l_vtxList=new List<Vector3>();
	List<Vector2>l_uvList=new List<Vector2>();
	List<int>l_indicList=new List<int>();
	/// <summary>
	/// Holds one index list per submesh. l_indicList always refers to the last of these, which
	/// receives new quads.
	/// </summary>
	List<List<int>>l_triList=new List<List<int>>();
	public Material[] m_materials=new Material[3];

	/// <summary>
	/// Static scratch arrays shared by every instance. SetVertex and SetUV fill them, and Apply
	/// consumes them.
	/// </summary>
	public static Vector3[] s_vtx=new Vector3[4];
	public static Vector2[] s_uv=new Vector2[4];
	private static int[] s_indicBase=new int[] { 0, 1, 3, 3, 1, 2 };
	private static int[] s_indic=new int[6];

	/// <summary>
	/// x tracks the largest vertex x, and y tracks the smallest vertex z, since quads grow toward
	/// -z. The starting values let the first quad set both.
	/// </summary>
	public Vector2 m_max=new Vector2(float.MinValue, float.MaxValue);

	//================================================================
	public MeshMaker(Material material)
	{
		m_materials[0]=material;
		l_triList.Add(l_indicList);
	}
	//================================================================
	public void Clear()
	{
		l_vtxList.Clear();
		l_uvList.Clear();
		l_indicList.Clear();
		l_triList.Clear();
		// The emptied current index list becomes the only submesh again.
		l_triList.Add(l_indicList);
		for( int i=0; i<3; ++i ) {
			// Unlike after the constructor, slot 0 is also left null, so a material must be set
			// before building.
			m_materials[i]=null;
		}
		m_max=new Vector2(float.MinValue, float.MaxValue);
	}
	//================================================================
	public int GetDivNum()
	{
		// Counts the DivTriangles calls, which is also the index of the current submesh and
		// material slot.
		return l_triList.Count-1;
	}
	//================================================================
	public int GetNowVertexIndex()
	{
		return l_vtxList.Count;
	}
	//================================================================
	public Material GetNowMaterial()
	{
		return m_materials[GetDivNum()];
	}
	//================================================================
	public void SetVertex(Vector3 basePoint, float sizeW, float sizeH)
	{
		s_vtx[0]=basePoint;
		// Corners go top-left, top-right, bottom-right, bottom-left, with the height running
		// toward -z.
		s_vtx[1]=basePoint+new Vector3(sizeW, 0.0f, 0.0f);
		s_vtx[2]=basePoint+new Vector3(sizeW, 0.0f, -sizeH);
		s_vtx[3]=basePoint+new Vector3(0.0f, 0.0f, -sizeH);
	}
	//================================================================
	public void SetUV(float u, float v, float uSize, float vSize)
	{
		uSize+=u;
		vSize+=v;
		// V is flipped so the top vertices get v+vSize. For example, u=0.25, v=0.5 and sizes of
		// 0.25 give corner 0 at (0.25,0.75) and corner 2 at (0.5,0.5).
		s_uv[0].Set(u, vSize);
		s_uv[1].Set(uSize, vSize);
		s_uv[2].Set(uSize, v);
		s_uv[3].Set(u, v);
	}
	//================================================================
	public void Apply( bool bInBounds, int insert=-1 )
	{
		// Only quads applied with bInBounds true move m_max, and so only they affect the anchor
		// offset used by Build and ReBuild.
		if( bInBounds ) {
			foreach( Vector3 each in s_vtx ) {
				if(m_max.x<each.x) { m_max.x=each.x; }
				if(m_max.y>each.z) { m_max.y=each.z; }
			}
		}

		if( insert>=0 ) {
			for( int i=0; i<6; ++i ) {
				// Two triangles per quad, (0,1,3) and (3,1,2), offset to where the quad's vertices
				// will sit.
				s_indic[i]=s_indicBase[i]+insert;
			}
			// Inserting shifts later vertices by 4, so indices in the current submesh that point
			// past the insert point are raised by 4.
			l_vtxList.InsertRange(insert, s_vtx);
			l_uvList.InsertRange(insert, s_uv);

			// Converts the vertex position into an index position in the current submesh, with 4
			// vertices and 6 indices per quad, less the indices of the earlier submeshes; insert
			// must be a multiple of 4.
			insert=6*(insert>>2);
			// For example, with insert at 8 and one submesh, the index position becomes 12.
			// Indices from 12 on gain 4, and 8,9,11,11,9,10 are placed at 12.
			for(int i=0;i<l_triList.Count-1;++i) {
				insert-=l_triList[i].Count;
			}
			for(int i=insert;i<l_indicList.Count;++i) {
				l_indicList[i]+=4;
			}

			l_indicList.InsertRange(insert, s_indic);
		} else {
			// Appending a quad after two existing quads gives a base of 8 and the indices
			// 8,9,11,11,9,10.
			int indiNum=l_vtxList.Count;
			for( int i=0; i<6; ++i ) {
				s_indic[i]=s_indicBase[i]+indiNum;
			}
			l_vtxList.AddRange(s_vtx);
			l_uvList.AddRange(s_uv);
			l_indicList.AddRange(s_indic);
		}
	}
	//================================================================
	public void DivTriangles(Material newMaterial)
	{
		// The new material goes in the slot equal to the new submesh's index.
		m_materials[l_triList.Count]=newMaterial;
		l_triList.Add(l_indicList=new List<int>());
	}
	//================================================================
	public Vector3 CalcBoundsPosition(int indent, float x=0, float y=0, float z=0)
	{
		Vector3 addPos=Vector3.zero;
		// LeftTop returns zero and ignores x, y and z. m_max.y is the lowest z, so for example
		// Center with m_max (200,-100) gives (100,y,-50).
		switch(indent) {
		case eIndent.LeftTop: break;
		case eIndent.CenterTop: addPos=new Vector3(m_max.x*0.5f+x, y, 0.0f+z); break;
		case eIndent.RightTop: addPos=new Vector3(m_max.x+x, y, 0.0f+z); break;
		case eIndent.LeftCenter: addPos=new Vector3(0.0f+x, y, m_max.y*0.5f+z); break;
		case eIndent.Center: addPos=new Vector3(m_max.x*0.5f+x, y, m_max.y*0.5f+z); break;
		case eIndent.RightCenter: addPos=new Vector3(m_max.x+x, y, m_max.y*0.5f+z); break;
		case eIndent.LeftBottom: addPos=new Vector3(0.0f+x, y, m_max.y+z); break;
		case eIndent.CenterBottom: addPos=new Vector3(m_max.x*0.5f+x, y, m_max.y+z); break;
		case eIndent.RightBottom: addPos=new Vector3(m_max.x+x, y, m_max.y+z); break;
		}

		return addPos;
	}
	//================================================================
	public void ReBuild(GameObject obj, int indent)
	{
		Mesh mesh=obj.GetComponent<MeshFilter>().mesh;
		Vector3 addPos=CalcBoundsPosition(indent);
		Vector3[] vtx=l_vtxList.ToArray();
		int subMeshNum=l_triList.Count;

		for(int i=0;i<vtx.Length;++i) {
			// Subtracting the anchor offset puts the chosen anchor point at the object's origin.
			vtx[i]-=addPos;
		}

		mesh.Clear();
		mesh.vertices=vtx;
		mesh.uv=l_uvList.ToArray();
		mesh.subMeshCount=subMeshNum;
		for(int i=0;i<subMeshNum;++i) {
			mesh.SetTriangles(l_triList[i].ToArray(), i);
		}
		mesh.RecalculateBounds();
	}
	//================================================================
	public void Build(UnityOBJList uol, GameObject obj, int indent)
	{
		MeshFilter filter=obj.AddComponent<MeshFilter>();
		Mesh mesh=filter.mesh;
		MeshRenderer renderer=obj.AddComponent<MeshRenderer>();
		Vector3[] vtx=l_vtxList.ToArray();
		Vector2[] uv=l_uvList.ToArray();
		Vector3 addPos=CalcBoundsPosition(indent);

		for(int i=0;i<vtx.Length;++i) {
			vtx[i]-=addPos;
		}
		mesh.vertices=vtx;
		mesh.uv=uv;
		mesh.subMeshCount=l_triList.Count;
		for(int i=0;i<l_triList.Count;++i) {
			mesh.SetTriangles(l_triList[i].ToArray(), i);
		}
		// The renderer gets one material per submesh, and a third submesh uses the whole slot
		// array.
		switch(l_triList.Count) {
		case 1:
			renderer.material=m_materials[0];
			break;
		case 2:
			renderer.materials=new Material[2] { m_materials[0], m_materials[1] };
			break;
		case 3:
			renderer.materials=m_materials;
			break;
		default:
			Debug.LogError("Logic Error");
			break;
		}
		mesh.Optimize();
		mesh.RecalculateBounds();
		filter.mesh=mesh;

		// The mesh, filter and renderer are handed to uol together.
		uol.Adds(new Object[3] { mesh, filter, renderer });
		obj.layer=CONST.LAYER_MENU;
		// The renderer starts hidden, and the caller enables it when needed.
		renderer.enabled=false;
	}
	//================================================================
}
