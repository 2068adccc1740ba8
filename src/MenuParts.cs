/*
 * Builds menu screen pieces (framed windows, buttons, icons, bars, text and pictures) as
 * GameObjects whose meshes are cut from shared atlas textures described by the static s_info
 * table. SystemInit must run once before anything else: it applies the language font settings,
 * finds shaders, builds the color font materials, loads frame meshes and sets up atlas materials
 * and UV metrics. A part is made by a static factory that sets m_maker and m_nowParts. Add calls
 * then append quads and register an IBase controller in m_list. Build finishes the mesh. Callers
 * later change a piece through m_list[i].Change, and objects in m_uol are destroyed with the part.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


//ボタン等のパーツ
public class MenuParts : MonoBehaviour
{
    /// <summary>
    /// Per-language font settings. Each row of s_langParam is one of these, and the fields are
    /// copied into the outer class's static fields by Apply.
    /// </summary>
    private struct LangParam
    {
		public string fontName;
        public float size;
        public float line;
		public float dif_y;
		public int nameScale;
        public LangParam( string fontName, float size, float line, float dif_y, int nameScale )
        {
			this.fontName = fontName;
            this.size = size;
            this.line = line;
			this.dif_y = dif_y;
			this.nameScale = nameScale;
        }

        /// <summary>
        /// Writes into the enclosing class's static fields, so every text created afterwards uses
        /// the last applied entry. SystemInit calls it once, and nameScale is widened from int to
        /// float.
        /// </summary>
        public void Apply()
        {
            FONT_NAME = fontName;
            BIAS_FONT_SIZE = size;
            BIAS_FONT_LINE = line;
			BIAS_FONT_Y = dif_y;
			NAME_BASE_SCALE = nameScale;
        }
    }

    /// <summary>
    /// Resources path of the menu font. It stays empty until Apply runs, and SystemInit loads it
    /// into l_unityFont.
    /// </summary>
    public static string FONT_NAME            = string.Empty;
    public static float BIAS_FONT_SIZE        = 0.0f;  // 言語毎の調整用フォントサイズ補正値
    public static float BIAS_FONT_LINE        = 0.0f;  // 言語毎の調整用フォント行間補正値
	/// <summary>
	/// Added to the z position of text in AddTextMesh and CreateBuildTextMenu. Only the second
	/// table row sets it, to 3.5.
	/// </summary>
	public static float BIAS_FONT_Y           = 0.0f;
    public static float NAME_BASE_SCALE       = 1.0f;  // 英語時名前表示の伸縮時の基準値
	/// <summary>
	/// One-shot switch. When nonzero and the language number is nonzero, AddTextMesh creates the
	/// scaling IText, and that constructor resets it to 0 only when it equals 1.
	/// </summary>
	public static int APPLY_HERO              = 0;
    /// <summary>
    /// m_se becomes true when the gamepad value shares any bit with this mask.
    /// </summary>
    const  short        SOUND_BUTTON_MASK     = 0x0010 | 0x0200 | 0x0800;

	/// <summary>
	/// Indexed by GetLangages.m_langagesNumber in SystemInit, so the row order must follow that
	/// numbering, and an index outside the five rows throws there.
	/// </summary>
	private static LangParam[] s_langParam =
	{
		//	フォント名, 文字サイズ補正, 行間補正, y座標補正

		//----------------------------------------------
		// 日本語 
		//----------------------------------------------
		new LangParam( "Menu/GMaruGoPro-M/GMaruGoPro-M",			1.105f,		0.500f,		0.0f ,			0 ),

		//----------------------------------------------
		// 英語    
		//----------------------------------------------
		new LangParam( "Menu/SE-GARRIR/SE-GARRIR",					1.105f,		0.8013f,    3.5f,			76 ),

		//----------------------------------------------
		// フランス語 
		//----------------------------------------------
		new LangParam( "Menu/FOTK-YDHopeL/FOTK-YDHopeL",			1.105f,		1.0f,		0.0f,			76 ),

		//----------------------------------------------
		// 中国語
		//----------------------------------------------
		new LangParam( "Menu/FZHTK_TL/FZHTK_TL",					1.105f,		0.895f,		0.0f,			72 ),

		//----------------------------------------------
		// 簡体字
		//----------------------------------------------
		new LangParam( "Menu/FZHTK_SL/FZHTK_SL",					1.105f,		0.895f,		0.0f,			72 )

	};

    /// <summary>
    /// One atlas texture with its material. PartsInfo.m_texNo picks an entry of l_texInfo.
    /// </summary>
    public class TexInfo
    {
        public string   m_file;
        public Material m_material;

        public TexInfo(string file)
        {
            m_file = file;
        }

        /// <summary>
        /// Loads "Menu/" plus the file name into a new material. DontDestroyOnLoad keeps the
        /// material and texture alive across scene loads, because every part made later shares
        /// them.
        /// </summary>
        public void Init(Shader shader)
        {
            m_material = new Material(shader);
            m_material.mainTexture =  Resources.Load( "Menu/" + m_file ) as Texture;

            DontDestroyOnLoad( m_material );
            DontDestroyOnLoad( m_material.mainTexture );
        }
    }

    /// <summary>
    /// Describes a grid of square cells, each m_pixelSize pixels, in one atlas, starting at pixel
    /// (m_startX, m_startY). m_dps is the world size one cell is drawn at.
    /// </summary>
    public class PartsInfo
    {
        public int m_texNo;
        public int m_startX;
        public int m_startY;
        public int m_pixelSize;
        public int m_dps;
        public Material m_material;

        public float m_uvsize;
        public float m_startV;
        public int m_widthNum;
        public int m_startNo;
        
        public PartsInfo( int texNo, int startX, int startY, int pixelSize, int dps )
        {
            m_texNo = texNo;
            m_startX = startX;
            m_startY = startY;
            m_pixelSize = pixelSize;
            m_dps = dps;
        }

        /// <summary>
        /// Turns pixel numbers into UV units by dividing by the texture width, which is also used
        /// for the vertical start. For a 1024-wide texture and the third table row (48 px, y 768),
        /// m_uvsize is 0.046875, m_startV is 0.75 and m_widthNum is 21. m_startNo counts whole
        /// cells before startX, for example 192 / 32 gives 6. The method throws if the material has
        /// no Texture2D.
        /// </summary>
        public void Init(Material material)
        {
            int width = (material.mainTexture as Texture2D).width;
            m_material = material;
            m_uvsize = (float)m_pixelSize / width;
            m_startV = (float)m_startY / width;
            m_widthNum = width / m_pixelSize;
            m_startNo = m_startX / m_pixelSize;
        }

        public Texture2D GetTexture()
        {
            return m_material.mainTexture as Texture2D;
        }

        /// <summary>
        /// A clone lets a caller change shader or color without touching every part that shares the
        /// atlas material. ChangeParts and the button factories add clones to m_uol so they are
        /// destroyed with the part.
        /// </summary>
        public Material GetMaterial(bool bClone)
        {
            return bClone ? Instantiate( m_material ) as Material : m_material;
        }

        /// <summary>
        /// Cell no is counted from the table's start column. Column is no % m_widthNum and row is
        /// no / m_widthNum, and V is negated. Example with m_uvsize 0.0625, m_widthNum 16,
        /// m_startNo 0, m_startV 0.5 and no 18: x 0.125, y 0.5625, x2 0.1875, y2 0.625. Four
        /// entries are written from offset in the order (x,y), (x2,y), (x2,y2), (x,y2).
        /// </summary>
        public void SetUV(Vector2[] dst, int no, int offset = 0)
        {
            no += m_startNo;
            float x, y;
            float x2 = m_uvsize + (x = m_uvsize * (no % m_widthNum));
            float y2 = m_uvsize + (y = m_uvsize * (no / m_widthNum) + m_startV);
            
            dst[offset++].Set(x,  -y );
            dst[offset++].Set(x2, -y );
            dst[offset++].Set(x2, -y2);
            dst[offset++].Set(x,  -y2);
        }

        /// <summary>
        /// Same as the single-cell form, but the rectangle spans noWidth cells across and noHeight
        /// cells down from cell no.
        /// </summary>
        public void SetUV(Vector2[] dst, int no, int noWidth, int noHeight, int offset = 0)
        {
            no += m_startNo;
            float x, y;
            float x2 = m_uvsize * noWidth  + (x = m_uvsize * (no % m_widthNum));
            float y2 = m_uvsize * noHeight + (y = m_uvsize * (no / m_widthNum) + m_startV);
            
            dst[offset++].Set(x,  -y );
            dst[offset++].Set(x2, -y );
            dst[offset++].Set(x2, -y2);
            dst[offset++].Set(x,  -y2);
        }

        /// <summary>
        /// Adds one quad of m_dps by m_dps. Vertices and UVs pass through MeshMaker's static s_vtx
        /// and s_uv buffers, so SetVertex, then SetUV, then Apply must run in this order with no
        /// other quad in between.
        /// </summary>
        public void AddParts(MeshMaker maker, Vector3 pos, int no, bool bInBounds)
        {
            maker.SetVertex( pos, m_dps, m_dps );
            SetUV( MeshMaker.s_uv, no, 0 );
            maker.Apply( bInBounds );
        }

        /// <summary>
        /// size is a multiple of the cell size. For example, 1.5 with m_dps 48 gives a 72 by 72
        /// quad.
        /// </summary>
        public void AddParts(MeshMaker maker, Vector3 pos, int no, bool bInBounds, float size)
        {
            size *= m_dps;
            maker.SetVertex( pos, size, size );
            SetUV( MeshMaker.s_uv, no, 0 );
            maker.Apply( bInBounds );
        }

        /// <summary>
        /// sizeW and sizeH are absolute world sizes and are not multiplied by m_dps.
        /// </summary>
        public void AddParts(MeshMaker maker, Vector3 pos, int no, bool bInBounds, float sizeW, float sizeH)
        {
            maker.SetVertex( pos, sizeW, sizeH );
            SetUV( MeshMaker.s_uv, no, 0 );
            maker.Apply( bInBounds );
        }

        /// <summary>
        /// One quad that covers a block of cells. With noWidth 2, noHeight 1, size 1 and m_dps 48,
        /// it is 96 by 48 and maps two adjacent cells.
        /// </summary>
        public void AddContiguousParts(MeshMaker maker, Vector3 pos, int no, int noWidth, int noHeight, bool bInBounds, float size = 1)
        {
            size *= m_dps;
            maker.SetVertex( pos, size * noWidth, size * noHeight );
            SetUV( MeshMaker.s_uv, no, noWidth, noHeight, 0 );
            maker.Apply( bInBounds );
        }

        /// <summary>
        /// Nine-slice frame from a 3 by 3 block of cells whose top-left is no. Rows are no,
        /// no+m_widthNum and no+2*m_widthNum. Corners stay m_dps square, edges stretch to sizeW or
        /// sizeH, and the center is sizeW by sizeH. Each following quad in a row starts at s_vtx[1]
        /// of the previous one, so pieces chain right. The outer size is given by CalcSquareSize.
        /// </summary>
        public void AddSquare(MeshMaker maker, Vector3 pos, int no, bool bInBounds, float sizeW, float sizeH)
        {
            AddParts(maker, pos, no, bInBounds);
            AddParts(maker, MeshMaker.s_vtx[1], no+1, bInBounds, sizeW,    (float)m_dps);
            AddParts(maker, MeshMaker.s_vtx[1], no+2, bInBounds);
            no += m_widthNum;
            // x stays at the original pos.x, while z comes from the bottom edge of the row just
            // added, which drops the next row directly beneath.
            pos.z = MeshMaker.s_vtx[2].z;
            AddParts(maker, pos,                no,   bInBounds, (float)m_dps, sizeH  );
            AddParts(maker, MeshMaker.s_vtx[1], no+1, bInBounds, sizeW,    sizeH  );
            AddParts(maker, MeshMaker.s_vtx[1], no+2, bInBounds, (float)m_dps, sizeH  );
            no += m_widthNum;
            pos.z = MeshMaker.s_vtx[2].z;
            AddParts(maker, pos,                no,   bInBounds);
            AddParts(maker, MeshMaker.s_vtx[1], no+1, bInBounds, sizeW,    (float)m_dps);
            AddParts(maker, MeshMaker.s_vtx[1], no+2, bInBounds);
        }

	    /// <summary>
	    /// Only the top row of the nine-slice: a corner cell, the middle cell stretched to sizeW,
	    /// then the right corner.
	    /// </summary>
	    public void AddBar(MeshMaker maker, Vector3 pos, int no, bool bInBounds, float sizeW)
        {
            AddParts(maker, pos, no, bInBounds);
            AddParts(maker, MeshMaker.s_vtx[1], no+1, bInBounds, sizeW, (float)m_dps);
            AddParts(maker, MeshMaker.s_vtx[1], no+2, bInBounds);
        }

        /// <summary>
        /// Outer size of an AddSquare frame. For sizeW 100, sizeH 40 and m_dps 12, this is (124, 0,
        /// 64), with y 0 because layout uses the x-z plane.
        /// </summary>
        public Vector3 CalcSquareSize(float sizeW, float sizeH)
        {
            return new Vector3(sizeW + m_dps * 2, 0.0f, sizeH + m_dps * 2);
        }
        
		/// <summary>
		/// Moves the material's texture offset to the corner of cell no. Unlike SetUV, no is not
		/// shifted by m_startNo, so it counts from the atlas's left edge.
		/// </summary>
		public void SetPartsOffset(Material material, int no)
		{
			float x = m_uvsize * (no % m_widthNum);
			float y = m_uvsize * (no / m_widthNum) + m_startV;
			material.SetTextureOffset("_MainTex", new Vector2(x, -y));
		}
    }

    /// <summary>
    /// Controller stored in m_list and driven through Change. The default delegates log an error,
    /// so an unsupported Change call shows up in the log. Hit tests read m_bEnable, and the
    /// hero-name IText reads m_sprm.
    /// </summary>
    public class IBase
    {
        public delegate void IntChanger(int prm);
        public delegate void StringChanger(string prm);
        public IntChanger    m_intChanger;
        public StringChanger m_stringChanger;
        public bool m_bEnable;
        public short m_sprm;

        public IBase()
        {
            m_intChanger = (i) => { 
                Debug.LogError("Unimplemented. int");
            };
            m_stringChanger    = (s) => {
                Debug.LogError("Unimplemented. string");

            };
            m_bEnable    = true;
        }

        /// <summary>
        /// One shared placeholder added to m_list for quads without a controller, which keeps later
        /// indices aligned with their pieces.
        /// </summary>
        public static IBase s_dummy = new IBase();

        public void Change(int i)
        {
            m_intChanger.Invoke(i);
        }

        public void Change(string s)
        {
            m_stringChanger.Invoke(s);
        }

    }
    
    /// <summary>
    /// Button state controller. The three-argument constructor swaps shaders and colors, the
    /// one-material constructor dims, and the empty constructor does nothing.
    /// </summary>
    public class IButton : IBase
    {
		public bool m_enableTextColorChange;
        private Color m_baseColor       = Color.white;
        private Material[] m_shaderMats = null;
        /// <summary>
        /// 48 * 0.5 / 128 = 0.1875. This horizontal texture offset is applied to the first material
        /// in the pushed and reversed states.
        /// </summary>
        private static Vector2 s_pushedUV = new Vector2(48 * 0.5f / 128.0f, 0);

        public IButton(MenuParts parts, Material material, Color baseColor)
        {
            (m_shaderMats = new Material[]{ material }) [0].color = m_baseColor = baseColor;
            // Maps a BUTTON_STATE value to enable flag, shader, text color and pushed offset.
            // Values outside the list fall to the default and act as NORMAL.
            m_intChanger = (value) => {

                bool bInvisible = false;
                int texColor = TEXT_COLOR_WHITE;
                Shader shader = l_pictureShader;
                bool bPush   = false;
                switch(value)
                {
                case BUTTON_STATE_NORMAL: default: m_bEnable = true;                 break;
                case BUTTON_STATE_PUSHED:          m_bEnable = true; bPush   = true; break;
                case BUTTON_STATE_UNVISIBLE:       m_bEnable = false; bInvisible = true; break;
                case BUTTON_STATE_GRAY:            m_bEnable = false; shader = l_grayShader;     texColor = TEXT_COLOR_GRAY;                             break;
                // REVERSE and REVERSE2 look the same, but only REVERSE2 keeps the button hittable.
                case BUTTON_STATE_REVERSE:         m_bEnable = false; shader = l_reverseShader;  bPush = true; texColor = TEXT_COLOR_BLACK;    break;
                case BUTTON_STATE_REVERSE2:        m_bEnable = true; shader = l_reverseShader;  bPush = true; texColor = TEXT_COLOR_BLACK;    break;
                }
				// Text recoloring happens only after SetEnableButtonTextColorChange. It goes
				// through MenuParts.SetTextColor, so only texts flagged in m_textColorTargetBits
				// change.
				if(m_enableTextColorChange)
				{
					parts.SetTextColor(texColor);
				}
                Color color = bInvisible ? Color.clear : m_baseColor;
                // Every material, including ones from AddChangeGrayMaterials, gets the shader and
                // color, but only the first gets the pushed offset.
                foreach(Material m in m_shaderMats)
                {
                    m.shader = shader;
                    m.color = color;
                }
                m_shaderMats[0].SetTextureOffset("_MainTex", bPush ? s_pushedUV : Vector2.zero);
            };
        }

        /// <summary>
        /// A negative value hides and disables the button with all channels 0. Zero shows it at
        /// full brightness, and any positive value dims it to 0.75, for example Change(2) gives
        /// color (0.75, 0.75, 0.75, 0.75).
        /// </summary>
        public IButton(Material material)
        {
            m_intChanger = (i) => {
                float v;
                if(i < 0)
                {
                    v = 0.0f;
                    m_bEnable = false;
                }
                else
                {
                    m_bEnable = true;
                    v = (i == 0) ? 1.0f : 0.75f;
                }
                material.color = new Color( v, v, v, v );
            };
        }

        /// <summary>
        /// Silent changers, so Change on a button made only for hit testing does nothing. m_bEnable
        /// stays true from the base constructor.
        /// </summary>
        public IButton()
        {
            m_intChanger    = (prm) => { };
            m_stringChanger = (str) => { };
        }

        /// <summary>
        /// Grows m_shaderMats so extra materials follow the state shader and color. Only the
        /// three-argument constructor's changer reads this array.
        /// </summary>
        public void AddChangeGrayMaterials(params Material[] mats)
        {
            int length = m_shaderMats.Length;
            Array.Resize(ref m_shaderMats, length + mats.Length);
            mats.CopyTo(m_shaderMats, length);
        }
    }

    /// <summary>
    /// Change(n) remaps the quad added at vertexIndex to cell n of parts entry partsNo. The UV
    /// array is read as a copy, patched at four entries and assigned back, because writing into the
    /// copy alone would not reach the mesh.
    /// </summary>
    public class IIcon : IBase
    {
        public IIcon(MenuParts parts, int partsNo, int vertexIndex)
        {
            m_intChanger = (value) => {
                MeshFilter meshFilter = parts.GetComponent< MeshFilter >();
                Vector2[] uvList      = meshFilter.mesh.uv;
                s_info[partsNo].SetUV(uvList, value, vertexIndex);
                meshFilter.mesh.uv    = uvList;

            };
        }
    }

    /// <summary>
    /// A string sets the text, and an int picks a color material by TEXT_COLOR index, for example 2
    /// for red.
    /// </summary>
    public class IText : IBase
    {
        public IText(TextMesh textMesh)
        {
            m_stringChanger = (text) => {
                textMesh.text = text;
            };
            m_intChanger    = (value) => {
                textMesh.renderer.sharedMaterial = l_colorFontList[value];
            };
        }
        
        /// <summary>
        /// Hero variant. The top four bits of m_sprm pick the layout, and for 0x1000 the low twelve
        /// bits divide NAME_BASE_SCALE. Example: 76 with m_sprm 0x1026 (low part 38) gives x scale
        /// 2. m_sprm is read on each call, so it may be set after construction.
        /// </summary>
        public IText(TextMesh textMesh, Transform transform, float fsize)
        {
            // Consumes the switch so only one text per APPLY_HERO setting gets the scaling
            // behavior.
            if( APPLY_HERO == 1 )
            {
                APPLY_HERO = 0;
                m_stringChanger = (text) => {
                    switch( m_sprm & 0xF000 )
                    {
                    case 0x1000:	// 主人公の名前で作られたもの
                        transform.localScale = new Vector3( NAME_BASE_SCALE / (m_sprm & 0x0FFF), 1.0f, 1.0f );
                        textMesh.characterSize = fsize;
                    break;
						
                    case 0x2000:	// Original (タイトル)
                        transform.localScale = Vector3.one;
                        textMesh.characterSize = 8;
                    break;

                    case 0x3000: 	// Shadow Vault (タイトル、闇の金庫)
                        transform.localScale = Vector3.one;
                        textMesh.characterSize = 9;
                    break;

                    case 0x4000:	// Title (ロード)
                        transform.localScale = Vector3.one;
                        textMesh.characterSize = 6.25f;
                    break;
						
                    default:		// 画面の名前
                        transform.localScale = Vector3.one;
                        textMesh.characterSize = fsize;
                    break;
                    }
					textMesh.text = text;
                };
            }
            else
            {
                m_stringChanger = (text) => {
                    textMesh.text = text;
                };
            }
            m_intChanger    = (value) => {
                textMesh.renderer.sharedMaterial = l_colorFontList[value];
            };
        }
    }

    /// <summary>
    /// Change(color) recolors every text flagged in the owner's m_textColorTargetBits.
    /// </summary>
    public class ITextColorChanger : IBase
    {
        public ITextColorChanger(MenuParts parts)
        {
            m_intChanger = parts.SetTextColor;
        }
    }
    
    /// <summary>
    /// value indexes l_frameData loaded in SystemInit. The dynamic path registers the mesh once and
    /// rebuilds it in place through MeshList. The static path assigns the mesh returned by Build to
    /// the filter and, when given, the collider.
    /// </summary>
    public class IFrame : IBase
    {
        public IFrame(bool bDynamicMesh, MeshFilter meshFilter, MeshCollider collider)
        {
            if(bDynamicMesh)
            {
                MeshList.SetDynamicMesh(meshFilter.mesh);
                m_intChanger = (value) => {
                    l_frameData[value].BuildDynamicMesh(meshFilter, collider);
                };
            }
            else
            {
                m_intChanger = (value) => {
                    Mesh mesh = l_frameData[value].Build(meshFilter.mesh);
                    meshFilter.mesh = mesh;
                    collider.sharedMesh = mesh;
                };
            }
        }

        public IFrame(bool bDynamicMesh, MeshFilter meshFilter)
        {
            if(bDynamicMesh)
            {
                MeshList.SetDynamicMesh(meshFilter.mesh);
                m_intChanger = (value) => {
                    l_frameData[value].BuildDynamicMesh(meshFilter);
                };
            }
            else
            {
                m_intChanger = (value) => {
                    meshFilter.mesh = l_frameData[value].Build(meshFilter.mesh);
                };
            }
        }
    }
    
    /// <summary>
    /// Bar length controller that works on the quad starting at m_vtxIndex. The first Change
    /// measures the quad, and later calls move its right edge.
    /// </summary>
    public class IBar : IBase
    {
        private MenuParts m_parts;
        private int m_vtxIndex;
        private float m_left;
        private float m_width;

        public IBar(MenuParts menuParts, int vtxIndex)
        {
            m_parts = menuParts;
            m_vtxIndex = vtxIndex;
            m_intChanger = firstFunc;
        }

        /// <summary>
        /// A negative value targets the quad four vertices earlier and is mapped back to a
        /// percentage: -1 becomes 0 and -51 becomes 50.
        /// </summary>
        private void normalFunc(int value)
        {
            Mesh mesh           = m_parts.GetComponent<MeshFilter>().mesh;
            Vector3[] vertex    = mesh.vertices;
            int index;

            if(value < 0)
            {
                value   = -(value + 1);
                index   = m_vtxIndex - 4;
            }
            else
            {
                index = m_vtxIndex;
            }

            // value is a percentage of the width captured on first use. For example, if m_left is
            // 10 and m_width is 200, 50 puts the right edge at x 110. Values outside 0 to 100 are
            // not clamped.
            float pos = m_left + m_width * value * (1 / 100.0f);
            // Only the right-hand vertices, 1 and 2, move, so the left edge stays fixed at m_left.
            vertex[index + 1].x = pos;
            vertex[index + 2].x = pos;
            mesh.vertices = vertex;

            vertex = null;
        }

        /// <summary>
        /// Measures the left x and full width from vertices 0 and 1 while the bar still has its
        /// built length. It then replaces m_intChanger, so later calls skip the measurement.
        /// </summary>
        private void firstFunc(int value)
        {
            Vector3[] vertex = m_parts.GetComponent<MeshFilter>().mesh.vertices;
            m_left  = vertex[m_vtxIndex].x;
            m_width = vertex[m_vtxIndex+1].x - m_left;
            vertex  = null;

            (m_intChanger = normalFunc).Invoke(value);
        }

    }

    /// <summary>
    /// Change(n) loads "Menu/face/f" with n padded to two digits, so 7 gives "f07". A missing
    /// texture leaves the material clear, so nothing is drawn. The material starts clear, before
    /// any Change.
    /// </summary>
    public class ITexture : IBase
    {
        public ITexture(Material material)
        {
            material.color = Color.clear;
            m_intChanger = (value) => {
                material.mainTexture = Resources.Load("Menu/face/f" + value.ToString("D2")) as Texture;
                material.color       = (material.mainTexture != null) ? Color.white : Color.clear;
            };
        }
    }


    
    /// <summary>
    /// Hit test run by the menu input code. Awake sets defaultIsHit, and the SetTouchScreenButton
    /// and SetButtonColliderOut calls replace it.
    /// </summary>
    public delegate bool FuncIsHit(ref Ray ray);

    public MenuParts()
    {
    }

    /// <summary>
    /// Shared by all parts. SystemInit fills these and marks them DontDestroyOnLoad.
    /// </summary>
    public static Shader l_fontShader;
    public static Shader l_grayShader;
    public static Shader l_reverseShader;
    public static Shader l_pictureShader;
    public static Shader l_partsShader;
    public static Font l_unityFont;

    // パーツの種類を統一する際に用いた定数
    public const int ICON_ITEM          = 0;
    public const int ICON_CHAR          = 1;
    public const int ICON_MENU          = 3;
    /// <summary>
    /// PARTS_WINDOW0 is the entry used by the window factories and as the frame material in
    /// CreateBuildFrameParts.
    /// </summary>
    public const int PARTS_WINDOW0      = 4;
    public const int ICON_CURSOR        = 5;
    public const int ICON_FONT          = 6;
    public const int PARTS_BUTTON       = 7;
    public const int ICON_TRIANGLE      = 8;
    public const int ICON_BTL_BAR       = 9;
    public const int ICON_ALLOW         = 10;
    public const int ICON_HOPNUM        = 11;
    public const int ICON_ITEM_NUM      = 12;
    public const int ICON_STATUS        = 13;
    public const int ICON_SUGOROKU_ARROW= 14;

    // テキストカラー
    public const int TEXT_COLOR_WHITE   = 0;
    public const int TEXT_COLOR_YELLOW  = 1;
    public const int TEXT_COLOR_RED     = 2;
    public const int TEXT_COLOR_GRAY    = 3;
    public const int TEXT_COLOR_BLACK     = 4;
	public const int TEXT_COLOR_CYAN      = 5;
	public const int TEXT_COLOR_GREEN     = 6;
                                        
    // ボタンの状態を関数にした時の意味を持たせた定数
    public const int BUTTON_STATE_NORMAL    = 0;
    public const int BUTTON_STATE_PUSHED    = 1;
    public const int BUTTON_STATE_UNVISIBLE = 2;
    public const int BUTTON_STATE_GRAY      = 3;
    public const int BUTTON_STATE_REVERSE   = 4;
    public const int BUTTON_STATE_REVERSE2  = 5;

    /// <summary>
    /// Indexed by PartsInfo.m_texNo. SystemInit gives entry 0 the parts shader and entry 1 the
    /// picture shader.
    /// </summary>
    private static TexInfo[] l_texInfo = {
        new TexInfo("MenuTexture"),
        new TexInfo("Button"),
    };

	/// <summary>
	/// Indexed by the ICON_/PARTS_ numbers above. Columns are texture number, start x, start y,
	/// cell pixel size and world size.
	/// </summary>
	public static PartsInfo[] s_info = {
	    new PartsInfo( 0, 0,    0, 32, 48),
	    new PartsInfo( 0, 0,  352, 32, 48),
	    new PartsInfo( 0, 0,  768, 48, 96),
	    new PartsInfo( 0, 0,  576, 32, 48),
	    new PartsInfo( 0, 0,  480,  8, 12),
	    new PartsInfo( 0, 0,  640, 16, 18),
	    new PartsInfo( 1, 192, 64, 32, 48),
	    new PartsInfo( 1, 0,    0, 32, 16),
	    new PartsInfo( 1,192,   0, 48, 64),
	    new PartsInfo( 1,352, 104, 16,  8),
        new PartsInfo( 0, 96, 640, 48, 64),
        new PartsInfo( 0, 576,640, 16, 16),
	    new PartsInfo( 1, 192,192, 32, 48),
        new PartsInfo( 0, 0,    656, 16,18),
        new PartsInfo( 0, 448,608, 32, 32)
	};

    /// <summary>
    /// Indexed by the TEXT_COLOR constants, whose values must keep following this order.
    /// </summary>
    public static Color [] s_colorList =
    {
        Color.white,
        Color.yellow,
        Color.red,
        Color.gray,
        Color.black,
        Color.cyan,
		new Color(0.0f, 1f, 0.0f,1.0f)
    };
    
    /// <summary>
    /// One font material per color in s_colorList, created in SystemInit and shared by every text
    /// renderer.
    /// </summary>
    private static Material[] l_colorFontList = new Material[s_colorList.Length];

    private static MeshList[] l_frameData;


    /// <summary>
    /// Set by the factories and cleared by Build(int, ...). The Add calls and VariableWindow need
    /// it, so they must run before Build.
    /// </summary>
    public MeshMaker m_maker;
    /// <summary>
    /// Objects owned by this part, destroyed in OnDestroy.
    /// </summary>
    public UnityOBJList m_uol           = new UnityOBJList();
    /// <summary>
    /// Controllers in the order pieces were added. Callers address pieces by this index, and bit i
    /// of m_textColorTargetBits refers to m_list[i].
    /// </summary>
    public List<IBase> m_list           = new List<IBase>();
    public FuncIsHit m_isHit;    
    public short m_buttonId;
    public short m_gamepad              = 0;
    public bool m_se                    = false;
    public bool m_externalToggle        = false;
    /// <summary>
    /// Only the first 32 list entries can be flagged.
    /// </summary>
    public uint m_textColorTargetBits = 0;
    /// <summary>
    /// Current s_info entry used by the Add calls. It is 0 until a factory or ChangeParts sets it.
    /// </summary>
    protected int m_nowParts;
    public IButton m_button {
        get;
        protected set;
    }

    /// <summary>
    /// Requires m_button to be set by a button method first.
    /// </summary>
    public void SetEnableButtonTextColorChange()
    {
        m_button.m_enableTextColorChange = true;
    }
    
    /// <summary>
    /// Example: with bits 0b101, entries 0 and 2 receive Change(color). With no bits set, nothing
    /// changes.
    /// </summary>
    public void SetTextColor(int color)
    {
        if(m_textColorTargetBits != 0)
        {
            for(int i=0,num=m_list.Count;i<num && i<32;i++)
            {
                if((m_textColorTargetBits & (1 << i)) != 0)
                {
                    m_list[i].m_intChanger.Invoke(color);
                }
            }
        }
    }

    /// <summary>
    /// Order matters. Apply must come first because FONT_NAME is read for the font load, and atlas
    /// materials must exist before PartsInfo.Init reads their texture width.
    /// </summary>
    public static void SystemInit()
    {
        s_langParam[ GetLangages.m_langagesNumber ].Apply();
        l_partsShader   = Shader.Find("Custom/MenuParts");
        l_fontShader    = Shader.Find("Custom/FontAlpha8");
        l_pictureShader = Shader.Find("Custom/Picture");
        l_grayShader    = Shader.Find("Custom/ButtonGray");
        l_reverseShader = Shader.Find("Custom/ButtonReverse");

        l_unityFont = Resources.Load( FONT_NAME, typeof(Font) ) as Font;
        for(int i=0;i<s_colorList.Length;i++)
        {
            l_colorFontList[i] = new Material(l_fontShader);
            l_colorFontList[i].mainTexture = l_unityFont.material.mainTexture;
            l_colorFontList[i].color       = s_colorList[i];
            DontDestroyOnLoad( l_colorFontList[i] );
        }

        // The frame data asset is parsed from bytes, then unloaded because only the parsed list is
        // kept.
        TextAsset asset = Resources.Load("Menu/frameData") as TextAsset;
        l_frameData     = MeshList.Load(asset.bytes);
        Resources.UnloadAsset(asset);

        DontDestroyOnLoad(l_unityFont);
        DontDestroyOnLoad(l_partsShader);
        DontDestroyOnLoad(l_fontShader);
        DontDestroyOnLoad(l_grayShader);
        DontDestroyOnLoad(l_reverseShader);
        DontDestroyOnLoad(l_pictureShader);

        l_texInfo[0].Init(l_partsShader);
        l_texInfo[1].Init(l_pictureShader);

        foreach(PartsInfo info in s_info)
        {
            info.Init(l_texInfo[info.m_texNo].m_material);
        }
    }

    /// <summary>
    /// Points an outside material at the atlas texture for partsNo and offsets it to cell no.
    /// </summary>
    public static void SetRiseupMaterial(Material material, int partsNo, int no)
    {
        material.mainTexture = s_info[partsNo].GetTexture();
        s_info[partsNo].SetPartsOffset(material, no);
    }

    /// <summary>
    /// Assigns a shared material, so every text using that color shares one material.
    /// </summary>
    public static void SetTextColor(Renderer textRenderer, int color)
    {
        textRenderer.sharedMaterial = l_colorFontList[color];
    }


    /// <summary>
    /// Shared raycast output buffer. Its contents are never read.
    /// </summary>
    private static RaycastHit l_hit = new RaycastHit();

    /// <summary>
    /// Requires m_button and a collider. Build adds the BoxCollider only when m_button is set.
    /// </summary>
    public bool defaultIsHit(ref Ray ray)
    {
        return m_button.m_bEnable && collider.Raycast(ray, out l_hit, float.MaxValue);
    }

    /// <summary>
    /// Resets button fields so a part starts with no button, id -1 and the collider hit test.
    /// </summary>
    private void Awake()
    {
        m_button = null;
        m_buttonId = -1;
        m_isHit    = new FuncIsHit( defaultIsHit );
        m_gamepad  = 0;
    }

    private void OnDestroy()
    {
        m_uol.Destroy();
    }

	public void DontDestroyOnLoad()
	{
		m_uol.DontDestroyOnLoad();
	}

    /// <summary>
    /// Also reaches the text renderers parented by AddTextMesh, which start disabled.
    /// </summary>
    public void SetVisible(bool bShow)
    {
        if(renderer != null)
        {
            renderer.enabled = bShow;
        }

        Renderer[] all = gameObject.GetComponentsInChildren<Renderer>();
        foreach(Renderer r in all)
        {
            r.enabled = bShow;
        }
    }

    /// <summary>
    /// Does nothing when the part has no button.
    /// </summary>
    public void SetPush(bool bPushed)
    {
        if(m_button != null)
        {
            m_button.Change( (bPushed) ? (BUTTON_STATE_PUSHED) : (BUTTON_STATE_NORMAL) );
        }
    }

    /// <summary>
    /// The hit test always returns true, so any ray counts. m_button is not created here.
    /// </summary>
    public void SetTouchScreenButton(short buttonId, short gamePad)
    {
        m_isHit     = new FuncIsHit( ( ref Ray ray ) => { return true; } );
        m_buttonId  = buttonId;
        m_gamepad   = gamePad;
        m_se        = ((gamePad & SOUND_BUTTON_MASK) != 0);
    }

    //--------------------------------------------------------------------------
    // パーツ変更    bCloneMaterial = true の場合はマテリアルを複製する
    //--------------------------------------------------------------------------
    // ボタン素材を指定し、そのまま追加している場合は bCloneMaterial = true が必須
    // Chars.ItemSubMenu 等参照
    //--------------------------------------------------------------------------
    public void ChangeParts(int partsNo, bool bCloneMaterial = false, bool bForceDivTriangles = false)
    {
        if((s_info[m_nowParts].m_texNo != s_info[partsNo].m_texNo) || bCloneMaterial || bForceDivTriangles)
        {
            m_maker.DivTriangles(s_info[partsNo].GetMaterial(bCloneMaterial));
            if(bCloneMaterial)  m_uol.Add(m_maker.GetNowMaterial());
        }
        m_nowParts = partsNo;
    }

    /// <summary>
    /// Reads the static buffer, so it returns vertices from the last SetVertex call of any part.
    /// </summary>
    public Vector3 GetVertex(int index)
    {
        return MeshMaker.s_vtx[ index ];
    }
    
    public Vector3 CalcBoundsPosition(int indent, float x = 0, float y = 0, float z = 0)
    {
        return m_maker.CalcBoundsPosition(indent, x, y, z);
    }
    
    /// <summary>
    /// Converts an anchor to the top-left corner of a quad dx by dy cells in size. Example:
    /// RightBottom with dx 1 and m_dps 48 adds (-48, 0, 48).
    /// </summary>
    public Vector3 CalcPartsCenterPosition(int indent, float dx = 1.0f, float dy = 1.0f)
    {
        // 座標設定（中央合わせになっているので、ここで端パターンを調節するが、 サイズのdpsを掛けて端がぴったりくっつくようにする）
        Vector3 pos = m_maker.CalcBoundsPosition(indent, 0, 0, 0);
        dx *= s_info[m_nowParts].m_dps;
        dy *= s_info[m_nowParts].m_dps;
        switch(indent)
        {
        case eIndent.LeftTop:           break;
        case eIndent.CenterTop:         pos += new Vector3( -dx * 0.5f, 0, 0 ); break;
        case eIndent.RightTop:          pos += new Vector3( -dx, 0, 0 ); break;
        case eIndent.LeftCenter:        pos += new Vector3( 0, 0,  dy * 0.5f ); break;
        case eIndent.Center:            pos += new Vector3( -dx * 0.5f, 0, dy * 0.5f ); break;
        case eIndent.RightCenter:       pos += new Vector3( -dx, 0, dy * 0.5f ); break;
        case eIndent.LeftBottom:        pos += new Vector3( 0, 0, dy ); break;
        case eIndent.CenterBottom:      pos += new Vector3( -dx * 0.5f, 0, dy ); break;
        case eIndent.RightBottom:       pos += new Vector3( -dx, 0, dy ); break;
        }

        return pos;
    }

    /// <summary>
    /// Adds an absolute offset to the anchored corner.
    /// </summary>
    public Vector3 CalcPartsPosition(int indent, float x, float y, float z, float dx = 1.0f, float dy = 1.0f)
    {
        Vector3 pos = CalcPartsCenterPosition(indent, dx, dy);
        pos.x += x;
        pos.y += y;
        pos.z += z;
        return pos;
    }

    /// <summary>
    /// The IIcon is registered before the quad is added, so the vertex index it captures is the
    /// first vertex of that quad.
    /// </summary>
    public void AddIcon(Vector3 pos, int no, bool bInBounds)
    {
        m_list.Add( new IIcon( this, m_nowParts, m_maker.GetNowVertexIndex() ) );
        s_info[m_nowParts].AddParts( m_maker, pos, no, bInBounds);
    }

    public void AddIcon(int indent, int no, bool bInBounds)
    {
        m_list.Add( new IIcon( this, m_nowParts, m_maker.GetNowVertexIndex() ) );
        s_info[m_nowParts].AddParts( m_maker, CalcPartsCenterPosition(indent, 1.0f, 1.0f), no, bInBounds );
    }


    public void AddIcon(Vector3 pos, int no, bool bInBounds, float size)
    {
        m_list.Add( new IIcon( this, m_nowParts, m_maker.GetNowVertexIndex() ) );
        s_info[m_nowParts].AddParts( m_maker, pos, no, bInBounds, size);
    }

    public void AddIcon(int indent, int no, bool bInBounds, float size)
    {
		m_list.Add( new IIcon( this, m_nowParts, m_maker.GetNowVertexIndex() ) );
        s_info[m_nowParts].AddParts( m_maker, CalcPartsCenterPosition(indent, size, size), no, bInBounds, size );
    }

    public void AddIcon(Vector3 pos, int no, bool bInBounds, float sizeW, float sizeH)
    {
        m_list.Add( new IIcon( this, m_nowParts, m_maker.GetNowVertexIndex() ) );
        s_info[m_nowParts].AddParts( m_maker, pos, no, bInBounds, sizeW, sizeH );
    }

    public void AddIcon(int indent, int no, bool bInBounds, float sizeW, float sizeH)
    {
        m_list.Add( new IIcon( this, m_nowParts, m_maker.GetNowVertexIndex() ) );
        // Sizes are divided by m_dps because CalcPartsCenterPosition multiplies them back.
        // Example: 96 with m_dps 48 becomes 2, then 96 again.
        s_info[m_nowParts].AddParts( m_maker, CalcPartsCenterPosition(indent, sizeW / s_info[m_nowParts].m_dps, sizeH / s_info[m_nowParts].m_dps), no, bInBounds, sizeW, sizeH );
    }

    public void AddIcon(int indent, float x, float y, float z, int no, bool bInBounds, float size = 1.0f)
    {
        Vector3 pos = CalcPartsPosition(indent, x, y, z, size, size);
        m_list.Add( new IIcon( this, m_nowParts, m_maker.GetNowVertexIndex() ) );
        s_info[m_nowParts].AddParts( m_maker, pos, no, bInBounds, size );
    }

    /// <summary>
    /// The whole block is anchored, and a dummy entry keeps indices aligned because the block has
    /// no controller.
    /// </summary>
    public void AddContiguousIcon(int indent, float x, float y, float z, int no, int noWidth, int noHeight, bool bInBounds, float size)
    {
        Vector3 pos = CalcPartsPosition(indent, x, y, z, noWidth * size, noHeight * size);
        m_list.Add(IBase.s_dummy);
        s_info[m_nowParts].AddContiguousParts(m_maker, pos, no, noWidth, noHeight, bInBounds, size);
    }

    //----------------------------------------------------------------------
    // ウインドウ等の素材の正方形・長方形の中央を指定して追加する
    //----------------------------------------------------------------------
    public void AddSquare(Vector3 pos, int no, bool bInBounds, float sizeW, float sizeH)
    {
    	// A window frame has no controller, so a dummy fills its slot in m_list.
    	m_list.Add(IBase.s_dummy);
        s_info[m_nowParts].AddSquare( m_maker, pos, no, bInBounds, sizeW, sizeH );
    }

    /// <summary>
    /// Dim-or-hide button on the current material. No mesh is added.
    /// </summary>
    public void SetButtonIcon( short buttonId, short gamepad )
    {
        m_buttonId      = buttonId;
        m_gamepad       = gamepad;
        m_se            = ((gamepad & SOUND_BUTTON_MASK) != 0);
        m_button        = new IButton( m_maker.GetNowMaterial() );
        m_list.Add( m_button );
    }

    /// <summary>
    /// Silent button for hit testing only.
    /// </summary>
    public void SetButton(short buttonId, short gamepad)
    {
        m_buttonId      = buttonId;
        m_gamepad       = gamepad;
        m_se            = ((gamepad & SOUND_BUTTON_MASK) != 0);
        m_button        = new IButton();
        m_list.Add( m_button );
    }

    /// <summary>
    /// Hits when enabled and the ray misses the collider. The button is not added to m_list.
    /// </summary>
    public void SetButtonColliderOut(short buttonId, short gamepad)
    {
        m_buttonId      = buttonId;
        m_gamepad       = gamepad;
        m_se            = ((gamepad & SOUND_BUTTON_MASK) != 0);
        m_button        = new IButton();
        m_isHit         = new FuncIsHit(( (ref Ray ray) => { return m_button.m_bEnable && !collider.Raycast(ray, out l_hit, float.MaxValue); }));
    }

    /// <summary>
    /// buttonType is the top-left cell of the nine-slice drawn for the button.
    /// </summary>
    public void AddButton(Vector3 pos, float sizeW, float sizeH, short buttonId, short gamepad, short buttonType, Color color )
    {
        m_buttonId      = buttonId;
        m_gamepad       = gamepad;
        m_se            = ((gamepad & SOUND_BUTTON_MASK) != 0);
        m_button        = new IButton(this, m_maker.GetNowMaterial(), color );
        m_list.Add( m_button );
        s_info[m_nowParts].AddSquare(m_maker, pos, buttonType, true, sizeW, sizeH);
    }

    /// <summary>
    /// One icon quad that acts as a dim-or-hide button.
    /// </summary>
    public void AddButtonIcon(Vector3 pos, int no, float size, short buttonId, short gamepad)
    {
        m_buttonId  = buttonId;
        m_gamepad   = gamepad;
        m_se        = ((gamepad & SOUND_BUTTON_MASK) != 0);
        m_button    = new IButton( m_maker.GetNowMaterial() );
        m_list.Add( m_button );
        s_info[m_nowParts].AddParts( m_maker, pos, no, true, size );
    }

    //----------------------------------------------
    // TextMeshオブジェクトを作成する
    // 作った直後は文字が何もないのでなし
    //----------------------------------------------
    public GameObject AddTextMesh(Vector3 pos, float size, TextAlignment alignment = TextAlignment.Left, TextAnchor anchor = TextAnchor.UpperLeft, float lineSpace = 1.0f)
    {
        // The color bit is set before the IText is added, so the bit number equals its list index.
        // For example, with three entries it is bit 3. The text starts empty and disabled.
        GameObject obj   = new GameObject();
        TextMesh mesh    = obj.AddComponent<TextMesh>();
        MeshRenderer render = obj.GetComponent<MeshRenderer>();

        mesh.font           = l_unityFont;
        mesh.alignment      = alignment;
        mesh.anchor         = anchor;
        // Example: lineSpace 1 with the second table row gives 0.8013.
        mesh.lineSpacing    = lineSpace * BIAS_FONT_LINE;
        mesh.characterSize  = size * BIAS_FONT_SIZE;
        mesh.text           = string.Empty;
		pos.z += BIAS_FONT_Y;
	    render.sharedMaterial = l_colorFontList[0];
        render.enabled        = false;

        m_uol.Adds(render, mesh, obj);
       	if(m_list.Count < 32) m_textColorTargetBits |= 1u << m_list.Count;
		if(GetLangages.m_langagesNumber != 0)
		{
       		m_list.Add( (APPLY_HERO != 0) ? new IText( mesh, obj.transform, size * BIAS_FONT_SIZE ) : new IText(mesh ) );
		}
		else
		{
			m_list.Add( new IText(mesh) );
		}

        obj.transform.parent = transform;
        obj.transform.localPosition   = pos;
        // Rotating 90 degrees about x lays the text in the x-z plane used by the meshes.
        obj.transform.Rotate( 90, 0, 0 );
        obj.layer            = CONST.LAYER_MENU; // MenuButton
        obj.name             = "Text";

        return obj;
    }

    /// <summary>
    /// Same as the position form, except the world position comes from eIndent.CalcScreenPosition
    /// after parenting.
    /// </summary>
    public GameObject AddTextMesh(int indent, float x, float y, float z, float size, TextAlignment alignment = TextAlignment.Left, TextAnchor anchor = TextAnchor.UpperLeft, float lineSpace = 1.0f)
    {
        GameObject obj   = new GameObject();
        TextMesh mesh    = obj.AddComponent<TextMesh>();
        MeshRenderer render = obj.GetComponent<MeshRenderer>();

        mesh.font           = l_unityFont;
        mesh.alignment      = alignment;
        mesh.anchor         = anchor;
        mesh.lineSpacing    = lineSpace * BIAS_FONT_LINE;
        mesh.characterSize  = size * BIAS_FONT_SIZE;
        mesh.text           = string.Empty;
		z += BIAS_FONT_Y;
	    render.sharedMaterial = l_colorFontList[0];
        render.enabled        = false;

        m_uol.Adds(render, mesh, obj);
       	if(m_list.Count < 32) m_textColorTargetBits |= 1u << m_list.Count;
		if(GetLangages.m_langagesNumber != 0)
		{
       		m_list.Add( (APPLY_HERO != 0) ? new IText( mesh, obj.transform, size * BIAS_FONT_SIZE ) : new IText(mesh ) );
		}
		else
		{
			m_list.Add( new IText(mesh) );
		}

        obj.transform.parent         = transform;
        obj.transform.position       = eIndent.CalcScreenPosition (indent, x, y, z);
        obj.transform.Rotate( 90, 0, 0 );
        obj.layer            = CONST.LAYER_MENU; // MenuButton
        obj.name             = "Text";

        return obj;
    }

    /// <summary>
    /// Finishes the mesh and clears m_maker. A button gets a BoxCollider from the mesh bounds, with
    /// y forced to 1 so rays have depth.
    /// </summary>
    public void Build(int indent, Vector3 pos, Transform parent = null)
    {
        m_maker.Build(m_uol, this.gameObject, indent);
        m_maker = null;

        if(parent != null)
        {
            transform.parent = parent;
            transform.localPosition   = pos;
        }
        else
        {
            transform.position = pos;
        }

        if(m_button != null)
        {
            Bounds bounds       = gameObject.GetComponent<MeshFilter>().mesh.bounds;
            BoxCollider coll    = gameObject.AddComponent<BoxCollider>();
            Vector3 size        = bounds.size;
            size.y              = 1.0f;
            coll.size           = size;
            coll.center         = bounds.center;
        }
    }

    public void Build(int indent, int screenIndent, float x, float y, float z, Transform parent = null)
    {
        Vector3 pos = eIndent.CalcScreenPosition (screenIndent, x, y, z);
        m_maker.Build(m_uol, this.gameObject, indent);
        m_maker = null;

        if(parent != null)
        {
            // The position is in world space, so the parent's height is added. Setting the
            // position before the parent keeps that world position.
            pos.y += parent.position.y;
        }

        transform.position = pos;
        transform.parent   = parent;

        if(m_button != null)
        {
            Bounds bounds       = gameObject.GetComponent<MeshFilter>().mesh.bounds;
            BoxCollider coll    = gameObject.AddComponent<BoxCollider>();
            Vector3 size        = bounds.size;
            size.y              = 1.0f;
            coll.size           = size;
            coll.center         = bounds.center;
        }
    }


    /// <summary>
    /// Adds a three-piece frame, then the bar quad, then an optional back quad, each 0.5 lower in
    /// y. v is the vertex count before the frame and is passed to Apply. When a back quad exists,
    /// IBar gets v+4, and negative Change values reach the quad at v. Width example: w 100, m_dps
    /// 12, adjustX 4 gives 120, with x shifted by 2.
    /// </summary>
    public IBar AddBar(int no, int barNo, int backNo, float x, float y, float z, float w, float adjustX)
    {
        int v = m_maker.GetNowVertexIndex();
        Vector3 pos = new Vector3( x, y, z );

        s_info[m_nowParts].AddBar(m_maker, pos, no, true, w);

        w += (s_info[m_nowParts].m_dps * 2 - adjustX );
        pos.x += adjustX * 0.5f;
        pos.y -= 0.5f;
        m_maker.SetVertex(pos, w, (float)s_info[m_nowParts].m_dps);
        s_info[m_nowParts].SetUV( MeshMaker.s_uv, barNo );

        m_maker.Apply( false, v);

        if(backNo >= 0)
        {
            pos.y -= 0.5f;
            m_maker.SetVertex(pos, w, (float)s_info[m_nowParts].m_dps);
            s_info[m_nowParts].SetUV( MeshMaker.s_uv, backNo );
            m_maker.Apply( false, v);
            v += 4;
        }

        IBar barClass = new IBar(this, v);
        m_list.Add( barClass );

        return barClass;
    }


    //----------------------------------------------
    // アクティブになっているマテリアルのUVを素材作成時と同様にする関数
    //----------------------------------------------
    public void VariableWindow(int no, float sizeW, float sizeH, int indent)
    {
        // Rebuilds with only the new frame, so it needs m_maker still present.
        // CreateBuildVariableWindow keeps it, while Build(int, ...) clears it.
        m_maker.Clear();

        s_info[m_nowParts].AddSquare( m_maker, Vector3.zero, no, true, sizeW, sizeH );
        m_maker.ReBuild(this.gameObject, indent);
    }

    /// <summary>
    /// m_list[0] is the ITexture, so Change(n) shows face n. The part is not built yet.
    /// </summary>
    public static MenuParts CreateIconTexture(int indent, float x, float y, float z, float size)
    {
        MenuParts parts = new GameObject().AddComponent< MenuParts >( );
        Material material = new Material(l_partsShader);

        parts.m_list.Add( new ITexture( material ) );
        parts.m_uol.Adds(parts, material);

        parts.m_maker   = new MeshMaker(material);
        parts.m_maker.SetVertex(parts.CalcPartsPosition( indent, x, y, z, size, size ), size, size);
        parts.m_maker.SetUV(0, 0, 1, 1);
        parts.m_maker.Apply( true );

        return parts;
    }

    /// <summary>
    /// The texture gets its own material and submesh, with UVs covering the whole image.
    /// </summary>
    public void AddChangeIconTexture(int indent, float x, float y, float z, float size, bool bInBounds)
    {
        Material material = new Material(l_partsShader);
        m_list.Add( new ITexture( material ) );
        m_uol.Add(material);

        m_maker.DivTriangles(material);
        m_maker.SetVertex(CalcPartsPosition( indent, x, y, z, 1.0f, 1.0f ), size, size);
        m_maker.SetUV(0, 0, 1, 1);
        m_maker.Apply( bInBounds );
    }

    public static MenuParts CreateBuildVariableWindow(int no, float sizeW, float sizeH, int indent, bool bCloneMaterial)
    {
        MenuParts parts = new GameObject().AddComponent< MenuParts >( );

        // Builds through the maker directly, leaving m_maker set so VariableWindow can rebuild
        // later.
        parts.m_maker   = new MeshMaker(s_info[parts.m_nowParts = PARTS_WINDOW0].GetMaterial(bCloneMaterial));
        parts.AddSquare(Vector3.zero, no, true, sizeW, sizeH);
        parts.m_maker.Build(parts.m_uol, parts.gameObject, indent);
        return parts;
    }

    //----------------------------------------------
    // n*dps 形式の長方形サイズを算出する
    //----------------------------------------------
    public static Vector3 CalcSquareSize(int partsNo, float sizeW, float sizeH)
    {
        // Static shortcut to the entry's CalcSquareSize.
        return s_info[partsNo].CalcSquareSize(sizeW, sizeH);
    }

    public static T Create<T>(int partsNo, bool bCloneMaterial = false) where T : MenuParts
    {
        T parts         = new GameObject().AddComponent< T >( );
        // m_nowParts is assigned inside the index expression, so it is set before the material is
        // fetched.
        parts.m_maker   = new MeshMaker(s_info[parts.m_nowParts = partsNo].GetMaterial(bCloneMaterial));
        return parts;
    }

    public static MenuParts Create(int partsNo, bool bCloneMaterial = false)
    {
        return Create< MenuParts >( partsNo, bCloneMaterial );
    }

    /// <summary>
    /// Frame from cell 0 of the window entry, not yet built.
    /// </summary>
    public static MenuParts CreateWindow0(float width, float height)
    {
        MenuParts parts = new GameObject().AddComponent< MenuParts >( );

        parts.m_maker   = new MeshMaker(s_info[parts.m_nowParts = PARTS_WINDOW0].GetMaterial(false));
        parts.AddSquare(Vector3.zero, 0, true, width, height);

        return parts;

    }

    public static MenuParts CreateButton(float width, float height, short buttonId, short gamepad)
    {
        return MenuParts.CreateButton( width, height, buttonId, gamepad, 0, Color.white );
    }

    public static MenuParts CreateButton(float width, float height, short buttonId, short gamepad, short buttonType, Color color)
    {
        MenuParts parts = new GameObject().AddComponent< MenuParts >( );
        // The cloned material lets IButton recolor only this button, and the clone is owned
        // through m_uol.
        parts.m_maker   = new MeshMaker(s_info[parts.m_nowParts = PARTS_BUTTON].GetMaterial(true));               //ボタン用メッシュの作成
        parts.m_uol.Add(parts.m_maker.GetNowMaterial());
        parts.AddButton(Vector3.zero, width, height, buttonId, gamepad, buttonType, color);
        return parts;
    }

    public static MenuParts CreateButtonIcon(int partsNo, int no, float size, short buttonId, short gamepad)
    {
        MenuParts parts = new GameObject().AddComponent< MenuParts >( );
        // Cloned like CreateButton so dimming affects only this icon.
        parts.m_maker   = new MeshMaker(s_info[parts.m_nowParts = partsNo].GetMaterial(true));              //ボタン用メッシュの作成
        parts.m_uol.Add(parts.m_maker.GetNowMaterial());
        parts.AddButtonIcon(Vector3.zero, no, size, buttonId, gamepad);
        return parts;
    }
    
    public static MenuParts CreateBuildTextMenu(int indent, float x, float y, float z, Transform parent, float size, TextAlignment alignment = TextAlignment.Left, TextAnchor anchor = TextAnchor.UpperLeft, float lineSpace = 1.0f)
    {
        // The MenuParts lives on the text object itself, so its m_list[0] is the IText and bit 0
        // is flagged. BIAS_FONT_Y is added before the screen position is computed.
        Vector3 pos = eIndent.CalcScreenPosition (indent, x, y, z + BIAS_FONT_Y );
        GameObject obj   = new GameObject();
        MenuParts parts  = obj.AddComponent<MenuParts>();
        TextMesh mesh    = obj.AddComponent<TextMesh>();
        MeshRenderer render = obj.GetComponent<MeshRenderer>();

        mesh.font           = l_unityFont;
        mesh.alignment      = alignment;
        mesh.anchor         = anchor;
        mesh.lineSpacing    = lineSpace * BIAS_FONT_LINE;
        mesh.characterSize  = size * BIAS_FONT_SIZE;
        mesh.text           = string.Empty;
        render.sharedMaterial = l_colorFontList[0];
        render.enabled        = false;

        parts.m_uol.Adds(render, mesh, obj);
       	parts.m_textColorTargetBits |= 1u << parts.m_list.Count;
		if(GetLangages.m_langagesNumber != 0)
		{
       		parts.m_list.Add( (APPLY_HERO != 0) ? new IText( mesh, obj.transform, size * BIAS_FONT_SIZE ) : new IText(mesh ) );
		}
		else
		{
			parts.m_list.Add( new IText(mesh) );
		}

        if(parent != null)
        {
            pos.y += parent.position.y;
        }

        obj.transform.position = pos;
        obj.transform.parent   = parent;
        obj.transform.Rotate( 90, 0, 0 );
        obj.layer              = CONST.LAYER_MENU; // MenuButton
        
        return parts;
    }

	//--------------------------------------------------------------
	// ビルドした後にMeshなどを外部から設定する場合はbDynamicMesh に 
	// true を設定してください  Event.cs -> changeScreenModeへ
	//--------------------------------------------------------------
	public static T CreateBuildFrameParts<T>(int frameNo, int indent, float x, float y, float z, bool bUseCollider = false, bool bDynamicMesh = false) where T : MenuParts
    {
        GameObject obj      = new GameObject();
        T parts             = obj.AddComponent<T>();
        MeshFilter filter   = obj.AddComponent<MeshFilter>();
        
        if(bUseCollider)
        {
            MeshCollider mCollider = obj.AddComponent<MeshCollider>();
            parts.m_uol.Adds(mCollider, filter, obj.AddComponent<MeshRenderer>(), obj);
            parts.m_list.Add( new IFrame(bDynamicMesh, filter, mCollider) );
        }
        else
        {
            parts.m_uol.Adds(filter, obj.AddComponent<MeshRenderer>(), obj);
            parts.m_list.Add( new IFrame(bDynamicMesh, filter) );
        }

        obj.transform.position = eIndent.CalcScreenPosition (indent, x, y, z);
        obj.layer              = CONST.LAYER_MENU;
        obj.renderer.sharedMaterial = s_info[PARTS_WINDOW0].GetMaterial(false);
        obj.renderer.enabled        = false;

        if(frameNo >= 0)    parts.m_list[0].Change(frameNo);

        return parts;

    }

    public static MenuParts CreateBuildFrameParts(int frameNo, int indent, float x, float y, float z, bool bUseCollider = false, bool bDynamicMesh = false)
    {
        return CreateBuildFrameParts<MenuParts>(frameNo, indent, x, y, z, bUseCollider, bDynamicMesh );
    }

    public static MenuParts AttachMenuParts(GameObject target, int indent, float x = 0, float y = 0, float z = 0)
    {
        // The target goes into m_uol, so it is destroyed along with this component.
        MenuParts parts = target.AddComponent<MenuParts>();
        target.transform.position = eIndent.CalcScreenPosition (indent, x, y, z);
        parts.m_uol.Add(target);
        return parts;
    }

    public static MenuParts CreateBuildDummy(int indent, float x = 0, float y = 0, float z = 0)
    {
        return AttachMenuParts( new GameObject(), indent, x, y, z );
    }

    /// <summary>
    /// Example: a 900 by 600 texture with haspect 1 and bFitWidth gives 450 by 300. Without
    /// fitting, pixel sizes are kept. haspect scales the height and is also passed to the UV
    /// rectangle.
    /// </summary>
    public static MenuParts CreateFromTexture(string filename, bool bFitWidth, float haspect = 1.0f)
    {
        GameObject obj       = new GameObject();
        MenuParts parts      = obj.AddComponent<MenuParts>();
        Texture2D tex        = Resources.Load( filename ) as Texture2D;
        Material material    = new Material(l_pictureShader);
        MeshMaker maker      = new MeshMaker(material);
        float w = (float)tex.width;
        float h = (float)tex.height * haspect;

        if(bFitWidth)
        {
            w = (w * 450)  / tex.width;
            h = (h * 450) / tex.width;
        }

        material.mainTexture = tex;
        parts.m_maker        = maker;
        parts.m_uol.Adds(obj, material);

        maker.SetVertex(Vector3.zero, w, h);
        maker.SetUV(0, 1 - haspect, 1, haspect);
        maker.Apply( true );
        return parts;
    }

    public static MenuParts CreateFromTextureWindow(Texture2D tex, int window_w, int window_h)
    {
        GameObject obj       = new GameObject();
        MenuParts parts      = obj.AddComponent<MenuParts>();
        Material material    = new Material(l_pictureShader);
        MeshMaker maker      = new MeshMaker(material);
        // w is always 450 and h keeps the window's aspect. For example, 800 by 600 gives h 337.5.
        float w = (window_w * 450f) / window_w;
        float h = (window_h * 450f) / window_w;

        material.mainTexture = tex;
        parts.m_maker        = maker;
        parts.m_uol.Adds(obj, material);

        maker.SetVertex(Vector3.zero, w, h);
        // A negative UV height maps the texture the other way up.
        maker.SetUV(0, 0, 1,-1);
        maker.Apply(true);
        return parts;
    }

}
