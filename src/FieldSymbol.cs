/*
 * Builds one flat, textured quad per symbol, cutting its picture from a shared atlas through the
 * s_symbols table, and then moves, tints, reshapes or frees it. The constructor creates the
 * GameObject, a copy of the base material, and a four-vertex mesh sized from the chosen table
 * entry. SetInfo places and fades the quad, SetColor tints it, SetUV and ChangeMesh swap its
 * picture, and Release destroys what the constructor made.
 */
using UnityEngine;

public class FieldSymbol
{
	/// <summary>
	/// Each Rect is read as left, top, right, bottom in UV space, not as x, y, width, height: the
	/// width field holds the right edge and the height field holds the bottom edge. Entry 1, (1/8,
	/// 0, 2/8, 1/8), is therefore a 1/8-by-1/8 cell. An index past the last entry throws.
	/// </summary>
	public static Rect[] s_symbols = new Rect[]
	{
		new Rect(0,0,0.5f/4,0.5f/4),
		new Rect(1f/8,0,2f/8,1f/8),
		new Rect(2f/8,0,3f/8,1f/8),
		new Rect(3f/8,0,4f/8,1f/8),
		new Rect(4f/8,0,5f/8,(0.5f)/8),
		new Rect(5f/8f,0,6f/8,0.5f/8),
		new Rect(6f/8,0,7f/8,0.5f/8),
		new Rect(7f/8,0,1,0.5f/8),
		new Rect(0,1f/8,(0.5f)/8,3f/16),
		new Rect(1f/16,1f/8,1f/8,3f/16),
		new Rect(1f/8,1f/8,(3f/2)/8,3f/16),
		new Rect(3f/16,1f/8,1f/4,3f/16),
		new Rect(0.25f,1f/8,5f/16,3f/16),
		new Rect(5f/16,1f/8,13f/32,3f/16),
		new Rect(13f/32,1f/8,15f/32,3f/16),
		new Rect(15f/32,1f/8,17f/32,1f/4),
		new Rect(17f/32,1f/8,19f/32,1f/4),
		new Rect(19f/32,1f/8,21f/32,3f/16),
		new Rect(21f/32,1f/8,23f/32,3f/16),
		new Rect(23f/32,1f/8,13f/16,1f/4),
		new Rect(13f/16,1f/8,27f/32,3f/16),
		new Rect(7f/8,1f/8,15f/16,3f/16),
		new Rect(15f/16,1f/8,1f,3f/16),
		new Rect(0,2f/8,(1f/8)*0.5f,6f/16),
		new Rect(3f/32,2f/8,5f/32,6f/16),
		new Rect(3f/16,2f/8,5f/16,3f/8),
		new Rect(5f/16,2f/8,7f/16,3f/8),
		new Rect(7f/16,2f/8,9f/16,3f/8),
		new Rect(9f/16,2f/8,5f/8,6f/16),
		new Rect(21f/32,2f/8,23f/32,5f/16),
		new Rect(23f/32,2f/8,25f/32,5f/16),
		new Rect(25f/32,2f/8,27f/32,5f/16),
		new Rect(27f/32,2f/8,29f/32,5f/16),
		new Rect(29f/32,2f/8,31f/32,5f/16),
		new Rect(0,3f/8,1f/8,1f/2),
		new Rect(1f/8,3f/8,5f/32,7f/16),
		new Rect(5f/32,3f/8,3f/16,13f/32),
		new Rect(3f/16,3f/8,9f/32,7f/16),
		new Rect(9f/32,3f/8,3f/8,7f/16),
		new Rect(3f/8,3f/8,15f/32,7f/16),
		new Rect(15f/32,3f/8,9f/16,7f/16),
		new Rect(9f/16,3f/8,5f/8,7f/16),
		new Rect(5f/8,3f/8,11f/16,7f/16),
		new Rect(11f/16,3f/8,13f/16,1f/2),
		new Rect(13f/16,3f/8,7f/8,7f/16),
		new Rect(7f/8,3f/8,15f/16,7f/16),
		new Rect(15f/16,3f/8,1f,7f/16),
		new Rect(0,8f/16,1f/16,9f/16),
		new Rect(1f/16,8f/16,1f/8,9f/16),
		new Rect(1f/8,8f/16,3f/16,9f/16),
		new Rect(3f/16,8f/16,1f/4,9f/16),
		new Rect(1f/4,8f/16,5f/16,9f/16),
		new Rect(7f/8,7f/8,0.998f,0.998f)
	};

	public GameObject	m_symbol;
	public Material		m_material;
	public Mesh			m_mesh;
	public int			m_picid;
	/// <summary>
	/// SetInfo sets this alpha, and SetColor keeps it.
	/// </summary>
	public float		m_alpha = 1.0f;

	public void		SetColor(Color color)
	{
		// The incoming alpha is dropped, so a tint never undoes the fade set by SetInfo.
		color.a = m_alpha;
		m_material.color = color;
	}

	public void		SetInfo(float x, float y,float alpha)
	{
		Color c = m_material.color;
		m_alpha = alpha;
		c.a = m_alpha;
		m_material.color = c;
		// Only the final table entry, index 52, sits at a fixed height of 30; every other entry
		// uses the field's symbol height. Screen y maps to negative world z.
		float height = m_picid == 52 ? 30.0f : Field.c_symbolZ;
		m_symbol.transform.position = new Vector3(x, height, -y);
	}

	public void		Release() // 释放
	{
		UnityEngine.Object.Destroy(m_symbol.GetComponent<MeshRenderer>());
		UnityEngine.Object.Destroy(m_material);
		UnityEngine.Object.Destroy(m_mesh);
		UnityEngine.Object.Destroy(m_symbol.GetComponent<MeshFilter>());
		UnityEngine.Object.Destroy(m_symbol);
		// The fields are nulled, so any later call on this instance throws a
		// NullReferenceException.
		m_symbol = null;
		m_material = null;
		m_mesh = null;
	}

	public FieldSymbol(int picid, Material baseMaterial)
	{
		Rect rect = s_symbols[picid];
		// The size is the right edge minus the left edge, times the symbol scale; for example,
		// entry 0 gives 0.125 * c_symbolSize.
		float w = (rect.width - rect.x) * Field.c_symbolSize;
		float h = (rect.height - rect.y) * Field.c_symbolSize;
		m_symbol = new GameObject();
		m_material = new Material(baseMaterial);
		m_material.color = Field.m_color;
		MeshFilter filter = m_symbol.AddComponent<MeshFilter>();
		Mesh mesh = filter.mesh;
		MeshRenderer render = m_symbol.AddComponent<MeshRenderer>();
		render.material = m_material;

		// The quad lies flat in the XZ plane, with its pivot at the top-left corner, and extends
		// along +x and -z.
		mesh.vertices = new Vector3[]{
			new Vector3(0.0f,0.0f,  0.0f),
			new Vector3(w,0.0f,	 0.0f),
			new Vector3(w,0.0f, -h),
			new Vector3(0.0f,   0.0f, -h)
		};

		mesh.uv = new Vector2[]{
			new Vector2(rect.x,  rect.y ),
			new Vector2(rect.width, rect.y ),
			new Vector2(rect.width, rect.height ),
			new Vector2(rect.x,  rect.height )
		};
		// The two triangles, 0-1-3 and 1-2-3, share the 1-3 diagonal.
		mesh.triangles = new int[]{0,1,3,1,2,3};
		m_symbol.layer = Field.c_layer;
		m_mesh = mesh;
		m_picid = picid;
	}

	/// <summary>
	/// Swaps only the texture region; the quad keeps its old size, and m_picid is left unchanged.
	/// </summary>
	public void SetUV(int picid)
	{
		Rect rect = s_symbols[picid];
		MeshFilter filter = m_symbol.GetComponent<MeshFilter>();
		Mesh mesh = filter.mesh;
		mesh.uv = new Vector2[]{
			new Vector2(rect.x,  rect.y ),
			new Vector2(rect.width, rect.y ),
			new Vector2(rect.width, rect.height ),
			new Vector2(rect.x,  rect.height )
		};
	}

	public void ChangeMesh(int picid)
	{
		// Skips the rebuild when the picture is the same; otherwise it resizes the existing mesh
		// the same way the constructor does.
		if(m_picid != picid)
		{
			m_picid = picid;
			Rect rect = s_symbols[picid];
			float w = (rect.width - rect.x) * Field.c_symbolSize;
			float h = (rect.height - rect.y) * Field.c_symbolSize;
			m_mesh.vertices = new Vector3[]{
				new Vector3(0.0f,0.0f,  0.0f),
				new Vector3(w,0.0f,	 0.0f),
				new Vector3(w,0.0f, -h),
				new Vector3(0.0f,    0.0f, -h)
			};
			m_mesh.uv = new Vector2[]{
				new Vector2(rect.x,  rect.y ),
				new Vector2(rect.width, rect.y ),
				new Vector2(rect.width, rect.height ),
				new Vector2(rect.x,  rect.height )
			};
		}
	}
}
