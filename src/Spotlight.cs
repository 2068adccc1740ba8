/*
 * Draws a single screen-space spotlight: a frame mesh covering the area from ±1 in to a rectangle
 * around a projected world point, plus a textured quad filling that rectangle. Create builds the
 * one shared instance through Setup and RemakePolygon and parents the mesh to the main loop
 * camera. The static setters only act after Create has run and before Release, which tears down
 * the mesh, materials, texture and object and clears the instance so Create can build again.
 */
using UnityEngine;


public class Spotlight : MonoBehaviour {
	/// <summary>
	/// Scales a size into vertex units in RemakeVertices as (size + 10) / 256.
	/// </summary>
	const float c_1_div_by_256 = 1.0f / 256f;

	GameObject m_LightPoly = null;
	Material m_LightMtl = null;
	Material m_SideMtl = null;
	Texture2D m_LightTex = null;
	bool m_IsSpot = false;
	Color m_LightColor = Color.white;
	Color m_SideColor = Color.white;
	Vector2 m_Pos = Vector2.zero;
	int m_PolySize = 64;

	/// <summary>
	/// Shared instance: Create does nothing while it is set, and Release resets it to null.
	/// </summary>
	private static Spotlight l_self = null;

	public static void Create(bool bTorchMode, float x, float y, float z)
	{
		if(l_self == null)
		{
			l_self = new GameObject().AddComponent<Spotlight>();
			l_self.Setup(bTorchMode, x, y, z);
		}
	}
	public static void Release()
	{
		if(l_self != null)
		{
			Destroy(l_self.m_LightPoly.GetComponent<MeshFilter>().sharedMesh);
			DestroyObject(l_self.m_LightPoly);
			Resources.UnloadAsset(l_self.m_LightMtl.shader);
			Resources.UnloadAsset(l_self.m_LightTex);
			DestroyImmediate(l_self.m_LightMtl);
			Resources.UnloadAsset(l_self.m_SideMtl.shader);
			DestroyImmediate(l_self.m_SideMtl);
			l_self.m_IsSpot = false;
			GameObject.Destroy(l_self.gameObject);
			l_self = null;
		}
	}

	void Setup(bool bTorchMode, float x, float y, float z)
	{
		// The z argument is negated before projection, so callers pass depth as a positive value.
		Vector3 pos = Camera.main.WorldToViewportPoint(new Vector3(x, y, -z));

		if (!m_IsSpot)
		{
			m_IsSpot = true;

			m_LightMtl = new Material(Shader.Find("Custom/Post-Spotlight"));
			m_SideMtl = new Material(Shader.Find("Custom/Pre-Spotlight"));

			if(bTorchMode)
			{
				m_LightTex = Resources.Load("etc/en02") as Texture2D;
			}
			else
			{
				m_LightTex = Resources.Load("etc/en01") as Texture2D;
			}

			m_LightMtl.mainTexture = m_LightTex;
			m_SideMtl.mainTexture = m_LightTex;

			// Maps viewport [0,1] to [-1,1] and shifts y up by 0.04 viewport units first, e.g.
			// viewport (0.5, 0.5) gives m_Pos (0, 0.08).
			m_Pos = new Vector2(pos.x * 2.0f - 1.0f, (pos.y + 0.04f) * 2.0f - 1.0f);
			m_LightPoly = RemakePolygon(ref m_LightPoly, m_PolySize, m_Pos, m_LightColor);
			// Material order matches submesh index: the side material draws submesh 0 and the
			// light material draws submesh 1.
			m_LightPoly.renderer.materials = new Material[]{m_SideMtl, m_LightMtl};

			AttachToCamera(m_LightPoly);
			m_LightMtl.color = m_LightColor;
			m_SideMtl.color = m_SideColor;
		}
	}


	static void AttachToCamera(GameObject go)
	{
		go.transform.parent = MainLoop.m_camera.transform;
		go.transform.localScale = Vector3.one;
		// Keeps the polygon 20 units in front of the camera so it moves with the view.
		go.transform.localPosition = Vector3.forward * 20.0f;
		go.layer = CONST.LAYER_DEFAULT;

	}

	void OnDestroy()
	{
	}

	public static void SetLightColor(float r, float g, float b, float a)
	{
		if(l_self != null && l_self.m_IsSpot)
		{
			l_self.m_LightMtl.color = l_self.m_LightColor = new Color(r, g, b, a);
		}
	}

	public static void SetSideColor(float r, float g, float b, float a)
	{
		if(l_self != null && l_self.m_IsSpot)
		{
			l_self.m_SideMtl.color = l_self.m_SideColor = new Color(r, g, b, a);
		}
	}
	public static void SetSize(int size)
	{
		if(l_self != null && l_self.m_IsSpot)
		{
			l_self.m_PolySize = size;
			// The polygon already exists here, so only the vertices are rebuilt around the stored
			// m_Pos; triangles, UVs and materials stay as they are.
			l_self.m_LightPoly = RemakePolygon(ref l_self.m_LightPoly, l_self.m_PolySize, l_self.m_Pos, l_self.m_LightColor);
		}
	}

	public static void SetVisible(bool b)
	{
		if(l_self != null && l_self.m_IsSpot)
		{
			l_self.m_LightPoly.SetActive(b);
		}
	}

	static GameObject RemakePolygon(ref GameObject poly, float radius, Vector2 pos, Color color)
	{
		if (poly == null)
		{
			GameObject obj = new GameObject();
			Mesh mesh = obj.AddComponent<MeshFilter>().mesh;
			MeshRenderer render = obj.AddComponent<MeshRenderer>();

			RemakeVertices(mesh, radius, pos);

			// Submesh 0 holds the four frame strips between the outer corners (0-3) and the hole
			// (4-7), plus the inner quad (8-11); submesh 1 holds only the inner quad.
			mesh.subMeshCount = 2;
			mesh.SetTriangles(new int[] {
				0, 1, 5, 0, 5, 4,
				5, 1, 2, 5, 2, 6,
				7, 2, 3, 7, 6, 2,
				0, 4, 7, 0, 7, 3,
				8, 9, 10, 8, 10, 11}, 0);
			mesh.SetTriangles(new int[] { 8, 9, 10, 8, 10, 11 }, 1);
			// Frame vertices all sample UV (0,0); only the inner quad spans the whole texture.
			mesh.uv = new Vector2[]
			{
				Vector2.zero,
				Vector2.zero,
				Vector2.zero,
				Vector2.zero,
				Vector2.zero,
				Vector2.zero,
				Vector2.zero,
				Vector2.zero,
				new Vector2(0, 1),
				new Vector2(1, 1),
				new Vector2(1, 0),
				new Vector2(0, 0),
			};

			render.castShadows		= false;
			render.receiveShadows	= false;

			MonoBehaviour.DontDestroyOnLoad(obj);


			poly = obj;
		}
		else
		{
			RemakeVertices(poly.GetComponent<MeshFilter>().mesh, radius, pos);
		}

		return poly;
	}

	static void RemakeVertices(Mesh mesh, float radius, Vector2 pos)
	{
		// For size 64, distX = 74 / 256 ≈ 0.289; at aspect 16:9, distY ≈ 0.514, so the half-height
		// is scaled by the aspect ratio.
		float distX = (radius + 10.0f) * c_1_div_by_256;
		float distY = distX * MainLoop.m_camera.aspect;
		float posX = pos.x;
		float posY = pos.y;

		// Vertices 4-7 and 8-11 share positions but are kept separate, so the quad can carry its
		// own UVs.
		mesh.vertices = new Vector3[]
		{
			new Vector3(-1.0f, 1.0f),
			new Vector3( 1.0f, 1.0f),
			new Vector3( 1.0f, -1.0f),
			new Vector3(-1.0f, -1.0f),

			new Vector3(-distX + posX, distY + posY),
			new Vector3( distX + posX, distY + posY),
			new Vector3( distX + posX, -distY + posY),
			new Vector3(-distX + posX, -distY + posY),

			new Vector3(-distX + posX, distY + posY),
			new Vector3( distX + posX, distY + posY),
			new Vector3( distX + posX, -distY + posY),
			new Vector3(-distX + posX, -distY + posY),
		};
	}

	static void DestroyObject(GameObject go)
	{
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			DestroyObject2(go.transform.GetChild(i).gameObject);
		}

		MeshFilter mf;
		if (null != (mf = go.GetComponent<MeshFilter>()))
		{
			DestroyImmediate(mf);
		}

		// Detached from the camera before the immediate destroy.
		go.transform.parent = null;
		DestroyImmediate(go);
	}

	static void DestroyObject2(GameObject go)
	{
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			DestroyObject2(go.transform.GetChild(i).gameObject);
		}

		MeshFilter mf;
		if (null != (mf = go.GetComponent<MeshFilter>()))
		{
			DestroyImmediate(mf);
		}

		DestroyImmediate(go);
	}
}
