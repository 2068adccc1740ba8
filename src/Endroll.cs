/*
 * Builds and scrolls one end-credits page as a single mesh of textured quads. Setup reads a binary
 * layout asset and its texture from Resources and turns each record into a quad. For the last
 * page, when the language number is non-zero, it also appends a second sheet as a second submesh
 * with its own material. Each frame internalUpdate moves the object up and counts m_counter down;
 * when it reaches zero, the owning MenuPort is sent {1} once. SetExclude hides the page and pauses
 * scrolling, and Setup must run before the first update because it assigns m_port.
 */
using UnityEngine;
using System.IO;

public class Endroll : MonoBehaviour {

	/// <summary>
	/// Vertical offset used as the start height set by EndrollPort and, doubled, as the margin
	/// subtracted from the scroll distance in Setup.
	/// </summary>
	public const float POSITIVE_H = 227.555f;

	public Material m_material;
	public Texture2D m_texture;

	public Material m_material_2;
	public Texture2D m_texture_2;

	public ushort m_width;
	public ushort m_height;

	public float m_scale;
	public int m_index;
	/// <summary>
	/// Remaining scroll distance in world units; reaching zero or below triggers the one-time
	/// notice in internalUpdate.
	/// </summary>
	public float m_counter;

	/// <summary>
	/// Collects the generated mesh, components and materials so OnDestroy can destroy them
	/// together.
	/// </summary>
	private UnityOBJList m_uol = new UnityOBJList();

	private const float SCROLL_DELTA = 1.55f;

	public const int LAST_INDEX = 4;

	/// <summary>
	/// Bit flags: any of the low four bits stops scrolling (bit 1 is set by SetExclude and after
	/// the last page finishes), and bit 16 marks that the end notice was already sent.
	/// </summary>
	public int m_exclude;

	public MenuPort m_port;

	public void Setup(MenuPort port, int index){
		m_port = port;
		m_index = index;

		// The header is three ushorts (record count, page width, page height in pixels), followed
		// by listCount records of seven ushorts each.
		TextAsset binHandle = LoadText(index);

		BinaryReader binReader = new BinaryReader(new MemoryStream(binHandle.bytes));

		ushort listCount = binReader.ReadUInt16();

		m_width = binReader.ReadUInt16();
		m_height = binReader.ReadUInt16();

		// Scale maps the page width to 256 world units, so width 512 gives 0.5 and width 256 gives
		// 1.
		m_scale = 256.0f / m_width;

		// Scroll distance is the scaled page height minus two screen heights; for width 256 and
		// height 2000 it is 2000 - 455.11 = 1544.89, reached after about 997 steps of 1.55.
		m_counter = m_scale * m_height - Endroll.POSITIVE_H * 2;

		// The last page finishes 198 units earlier.
		if(m_index == Endroll.LAST_INDEX){
			m_counter -= 198f;
		}	

		MeshFilter mf = gameObject.AddComponent<MeshFilter>();
		Mesh mesh = mf.mesh;
		MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();

		m_material = new Material(MenuParts.l_fontShader);
		m_texture = LoadTexture(index);
	
		int arraySize = listCount;

        TextAsset subBinHandle = null;

        BinaryReader subBinReader = null; 
		
		ushort subListCount = 0;
		ushort subTexWidth = 0;

		// A second sheet exists only for the last page when the language number is non-zero;
		// LoadResource then picks the en prefix with sheet suffix 2.
		if(GetLangages.m_langagesNumber != 0 && index == Endroll.LAST_INDEX){

			subBinHandle = LoadText(index, 2);

			m_texture_2 = LoadTexture(index, 2);
			m_material_2 = new Material(MenuParts.l_fontShader);
			m_material_2.mainTexture = m_texture_2;
			m_material_2.color = Color.white;

			subBinReader = new BinaryReader(new MemoryStream(subBinHandle.bytes));
			
			// The sub header is a 32-bit value whose low 16 bits are the record count, then one
			// ushort that is scaled and added to the scroll distance so the appended sheet also
			// scrolls through.
			subListCount += (ushort)(subBinReader.ReadUInt32() & 0xFFFFU);
			subTexWidth += subBinReader.ReadUInt16();

			m_counter += m_scale * subTexWidth;

			m_uol.Adds(m_material_2);
			// Sub records are stored after the main ones in the same arrays, so they occupy quads
			// listCount to arraySize - 1.
			arraySize += subListCount;
		}

		// Four vertices per quad; shifting left by 2 multiplies by 4.
		Vector3[] vertices = new Vector3[arraySize << 2];
		Vector2[] uvs = new Vector2[arraySize << 2];
		Color32[] colors = new Color32[arraySize << 2];

		int textureW = m_texture.width;
		int textureH = m_texture.height;

		// Subtracting half the page width centres x on the object's origin; y is negated so
		// records further down the page sit lower in world space.
		int halfWidth = m_width >> 1;

		int centerX = textureW >> 1;

		float xRatio = 1f / textureW;
		float zRatio = 1f / textureH;
		
		// Each quad's corners run top-left, top-right, bottom-right, bottom-left, matching the two
		// triangles built later.
		for(ushort counter = 0; counter < listCount; counter++ ){
			
           ushort type = binReader.ReadUInt16();
           ushort texWidth = binReader.ReadUInt16();
           ushort texHeight = binReader.ReadUInt16();
           ushort offsetX = binReader.ReadUInt16();

           ushort offsetY = binReader.ReadUInt16();
           ushort textureOffsetX = binReader.ReadUInt16();
           ushort textureOffsetY = binReader.ReadUInt16();
			
			int idx0 = counter << 2;
			int idx2 = idx0 + 2;
			int idx3 = idx0 + 3;
			
			vertices[idx0]= new Vector3(offsetX - halfWidth,  -offsetY);
			vertices[idx0 + 1] = new Vector3(offsetX + texWidth - halfWidth ,  -offsetY);
			vertices[idx2] = new Vector3(offsetX + texWidth - halfWidth, -(offsetY + texHeight));
			vertices[idx3] = new Vector3(offsetX - halfWidth, -(offsetY+ texHeight));
			
		
			// V is flipped because pixel offsets count from the top while v counts from the
			// bottom: a record at textureOffsetY 0 gets v = 1.
			uvs[idx0] = new Vector2(textureOffsetX * xRatio, (textureH - textureOffsetY) * zRatio);
			uvs[idx0 + 1] = new Vector2((textureOffsetX + texWidth) * xRatio, (textureH - textureOffsetY) * zRatio);
			uvs[idx2] = new Vector2((textureOffsetX + texWidth) * xRatio, (textureH - (textureOffsetY + texHeight )) * zRatio);
			uvs[idx3] = new Vector2((textureOffsetX) * xRatio,(textureH - (textureOffsetY + texHeight )) * zRatio);

			// Records with bit 2 of type get a cyan tint and the others white; all four corners
			// share the colour.
			colors[idx0] = ((type & 2) != 0) ? new Color32(94, 255, 255, 255) : Color.white;
			colors[idx0 + 1] = colors[idx0];
			colors[idx2] = colors[idx0];
			colors[idx3] = colors[idx0];      
		}

		// The binary asset and reader are only needed while parsing, so they are released before
		// the mesh is assembled.
		Resources.UnloadAsset(binHandle);
		binHandle = null;
		binReader.Close();
		binReader = null;
		
		if(GetLangages.m_langagesNumber != 0 && index == Endroll.LAST_INDEX){
			
			for(ushort  counter = listCount; counter < arraySize; counter++ ){
		                ushort type = subBinReader.ReadUInt16();
                   ushort texWidth = subBinReader.ReadUInt16();
                   ushort texHeight = subBinReader.ReadUInt16();
                   ushort offsetX = subBinReader.ReadUInt16();
                   // Sub-sheet rows are shifted down by the main page height so the second sheet
                   // continues below the first.
                   ushort offsetY =(ushort)(subBinReader.ReadUInt16() + m_height);
                   ushort textureOffsetX = subBinReader.ReadUInt16();
                   ushort textureOffsetY = subBinReader.ReadUInt16();
				
				int idx0 = counter << 2;
				int idx2 = idx0 + 2;
				int idx3 = idx0+ 3;

				
				vertices[idx0] = new Vector3(offsetX - halfWidth, -offsetY);
				vertices[idx0 + 1] = new Vector3(offsetX + texWidth - halfWidth, -offsetY);
				vertices[idx2] = new Vector3(offsetX + texWidth - halfWidth, -(offsetY + texHeight));
				vertices[idx3] = new Vector3(offsetX - halfWidth,  -(offsetY + texHeight));
				
				uvs[idx0] = new Vector2(textureOffsetX * xRatio, (textureH - textureOffsetY) * zRatio);
				uvs[idx0 + 1] = new Vector2((textureOffsetX + texWidth)  * xRatio,(textureH - textureOffsetY) * zRatio) ;
				uvs[idx2] = new Vector2((textureOffsetX + texWidth) * xRatio,(textureH - (textureOffsetY + texHeight)) * zRatio);
				uvs[idx3] = new Vector2(textureOffsetX * xRatio,(textureH - (textureOffsetY + texHeight)) * zRatio);
				
				colors[idx0] = ((type & 2)!= 0)? new Color32(94, 255, 255, 255) : Color.white;
				colors[idx0 + 1] = colors[idx0];
				colors[idx2] = colors[idx0];
				colors[idx3] = colors[idx0];      
			}
			
			Resources.UnloadAsset(subBinHandle);
			subBinHandle = null;
			
			subBinReader.Close();
			subBinReader = null;
		}
		
		// Index pattern for one quad; quad n adds n*4, so quad 3 uses 12,13,14 and 12,14,15.
		int[] tris = new int[]{
			0,1,2,
			0,2,3
		};
		
		int[] triangles = new int[listCount * 6];
		
		for(ushort counter = 0; counter < listCount; counter++){  
			for(ushort counter2 = 0; counter2 < 6; counter2++){
				triangles[counter * 6 + counter2] =  tris[counter2] + (counter << 2);
			}
		}

		int[] triangles2 = null;
		
		// Sub-sheet triangles index the vertices after the main quads, hence the listCount offset.
		if(GetLangages.m_langagesNumber != 0 && subListCount != 0){
			triangles2 = new int[subListCount * 6];
	
			for(ushort counter = 0; counter < subListCount; counter ++){
				for(ushort counter2 = 0; counter2 < 6; counter2++){
					triangles2[counter * 6 + counter2] =  tris[counter2] + ((listCount + counter) << 2);
				}
			}
		}

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.colors32 = colors;
		
		m_material.mainTexture = m_texture;
		m_material.color = Color.white;
		
		// With a sub-sheet, the mesh gets two submeshes so each sheet draws with its own texture;
		// otherwise it uses a single triangle list and material.
		if(GetLangages.m_langagesNumber != 0 && subListCount != 0){
			mesh.subMeshCount = 2;
			mesh.SetTriangles(triangles, 0);
			mesh.SetTriangles(triangles2, 1);
			mr.materials = new Material[]{m_material, m_material_2};
		} else {
			mesh.triangles = triangles;
			mr.material = m_material;
		}
		
		gameObject.layer = CONST.LAYER_DSSA_ORTHO;
		
		// Applies the width-based scale so the page is 256 units wide.
		transform.localScale = Vector3.one * m_scale;
		
		m_uol.Adds(mf, mesh, mr, m_material);
	}
	
	void OnDestroy(){
		m_uol.Destroy();
		
		// Loaded textures are released with UnloadAsset; the second texture exists only when Setup
		// loaded a sub-sheet.
		Resources.UnloadAsset(m_texture);
		m_texture = null;
		
		if(GetLangages.m_langagesNumber != 0 && m_texture_2 != null){
			Resources.UnloadAsset(m_texture_2);
			m_texture_2 = null;
		}
	}
	
	void Update () {
		internalUpdate();	
	}

	protected void internalUpdate(){
		// Scrolling halts while any low exclude bit is set or the global pause flag is on.
		if((m_exclude & 0xF) != 0 || (Global.Flag & (int)Global.Event.Pause) != 0){
			return;
		}

		transform.Translate(0, SCROLL_DELTA, 0);
		m_counter -= SCROLL_DELTA;
		
		// Bit 16 guards the notice so it is sent once even though m_counter keeps decreasing; on
		// the last page bit 1 is also set, which stops further scrolling.
		if((m_exclude & 16) == 0 && m_counter <= 0){
			m_port.Send(new short[]{1});
			
			m_exclude |= 16;
			
			if(m_index == Endroll.LAST_INDEX){
				m_exclude |= 1;
			}
		}
	}

	public void SetExclude(bool exclude){
		// Hiding also pauses scrolling through bit 1, and showing clears only that bit, so other
		// flags stay in effect.
		renderer.enabled = !exclude;

		if(exclude) {
			m_exclude |= 1;
		}else{
			m_exclude &= ~1;
		}
	}
	
	/// <summary>
	/// Builds the asset path from a language prefix (ja when the language number is 0, en
	/// otherwise), the page number index + 1 in two digits, an optional _sheet suffix and an
	/// optional extension; index 4 with sheet 2 and .bin ends in _en_05_2.bin.
	/// </summary>
	Object LoadResource(int _index, int _sheet, string _ext){
		
		string str = null;
		
		if(GetLangages.m_langagesNumber == 0){
			str = "endroll/Retro6_endroll_ja_" + (_index + 1).ToString("D2");
		}else{
			str = "endroll/Retro6_endroll_en_" + (_index + 1).ToString("D2");
		}

		if (_sheet != 0)
		{
			str = str + "_" + _sheet;
		}

		if(_ext != null){
			str += _ext;
		}

		return Resources.Load(str);
	}

	Texture2D LoadTexture(int index, int sheet = 0){
		return LoadResource(index, sheet, null) as Texture2D;
	}
	
	TextAsset LoadText(int index, int sheet = 0){
		return LoadResource(index, sheet, ".bin") as TextAsset;
	}
}
