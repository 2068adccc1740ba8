/*
 * Builds and drives a persistent message window made of four parts: a frame part, a quad showing a
 * 512x512 Alpha8 texture canvas, a blinking feed cursor and, when GetLangages.m_langagesNumber is
 * 1, a speaker-name TextMesh. The constructor lays these parts out with layout 0. It then passes
 * the texture's native id, format and size, plus an aspect flag, to the port through SendInts.
 * NoticeReceive handles numbered commands: switch layout, toggle the cursor, shake, scroll the
 * texture and set the name. Update advances the cursor blink and the shake each call. Close
 * refuses to run, so the window lasts for the whole run.
 */
using UnityEngine;
using System;

//================================================================
public class MenuMessage : MenuPort
{
	/// <summary>
	/// One window layout per message type. It holds the frame part id, the anchor indent, the
	/// cursor position, the extra height taken off the canvas, the text scale and how far the
	/// window is moved down.
	/// </summary>
	[Serializable]
	public struct CANVAS_DATA
	{
		public int frame;
		public int indent;
		public Vector2 cursor;	// z, y
		public float canvasYDif;
		public float scale;
		public float dify;
		public bool bCheckYN;

		public CANVAS_DATA(int frame, int indent, Vector2 cursor, float canvasYDif, float scale, float dify, bool bCheckYN=false)
		{
			this.frame=frame;
			this.indent=indent;
			this.cursor=cursor;
			this.canvasYDif=canvasYDif;
			this.scale=scale;
			this.dify=dify;
			this.bCheckYN = bCheckYN;
		}
	};

	public static MenuParts m_window;
	GameObject m_canvas;
	MenuParts m_feed;
	Mesh m_canvasMesh;
	Renderer m_canvasRenderer;
	Material m_canvasMaterial;
	Texture2D m_tex;
	MenuParts.IBase m_frame;
	bool m_bCursor = false;
	int m_count = 0;
	int m_shake = 0;
	short m_shakeCount = 0;
	TextMesh m_who = null;
	bool m_bWho = false;
	/// <summary>
	/// -1 matches no table index, so the first SetCanvasMesh(0) call in the constructor always
	/// applies a layout.
	/// </summary>
	short m_nowType = -1;
	const float DEFAULT_BTL_DIF = 105.0f;
	const int CANVAS_PIXEL_SIZE = 512;
	const int CANVAS_SIZE = CANVAS_PIXEL_SIZE*CANVAS_PIXEL_SIZE;
	const float CANVAS_Z = 4.0f;
	/// <summary>
	/// Height reserved under a bCheckYN layout, so a yes/no choice still fits on screen.
	/// </summary>
	const float CANVAS_YN_HEIGHT = 48.0f;
	const int SHAKE_DIST = 6;

	/// <summary>
	/// Indexed by the message type given to SetCanvasMesh(short). Entries 2 and 3 differ only in
	/// bCheckYN.
	/// </summary>
	public static CANVAS_DATA[] canvas_data = new CANVAS_DATA[] {
		new CANVAS_DATA(212, eIndent.Center, new Vector2(0.0f, -235.0f), 1.5f, 1.0f, -90f, false),
		new CANVAS_DATA(213, eIndent.LeftTop, new Vector2(225.0f, 15.5f), 0.0f, 1.0f, 758f, false),
		new CANVAS_DATA(214, eIndent.LeftTop, new Vector2(225.0f, 15.5f), 0.0f, 0.9f, 692f, false),
		new CANVAS_DATA(214, eIndent.LeftTop, new Vector2(225.0f, 15.5f), 0.0f, 0.9f, 692f, true),
	};

	//================================================================

	public MenuMessage(short port) : base(port)
	{
		m_window=MenuParts.CreateBuildFrameParts(-1, eIndent.Center, 0, 0, 0);
		m_window.name="MessageWindow";
		m_window.DontDestroyOnLoad();
		// The first part of the built window is the frame whose id SetCanvasMesh and command 4
		// switch between.
		m_frame=m_window.m_list[0];

		m_canvas=new GameObject();
		m_canvas.transform.parent=m_window.transform;
		m_canvas.layer=CONST.LAYER_MENU;
		m_canvas.name="TextCanvas";
		m_canvasMesh=m_canvas.AddComponent<MeshFilter>().mesh;
		m_canvasRenderer=m_canvas.AddComponent<MeshRenderer>();
		m_canvasMaterial=new Material(Shader.Find("Custom/CanvasAlpha8"));
		m_tex=new Texture2D(CANVAS_PIXEL_SIZE, CANVAS_PIXEL_SIZE, TextureFormat.Alpha8, false);
		m_canvasMaterial.mainTexture=m_tex;
		m_canvasRenderer.material=m_canvasMaterial;
		// The canvas stays hidden until SetVisible(true).
		m_canvasRenderer.enabled=false;
		GameObject.DontDestroyOnLoad(m_canvas);

		m_feed=MenuParts.Create(MenuParts.ICON_CURSOR, false);
		m_feed.name="MessageCursor";
		m_feed.AddIcon(Vector3.zero, 1, true);
		m_feed.Build(eIndent.Center, Vector3.zero, m_window.transform);
		m_feed.DontDestroyOnLoad();

		// The name TextMesh exists only for this language setting. SetVisible and command 4 each
		// guard their use of it.
		if(GetLangages.m_langagesNumber==1){
		GameObject msgwho=new GameObject();
		m_who=msgwho.AddComponent<TextMesh>();
		m_who.gameObject.layer=CONST.LAYER_MENU;
		m_who.transform.Rotate(90f, 0f, 0f);
		m_who.transform.parent=m_window.transform;
		m_who.transform.localPosition=new Vector3(-104.5f, 4f, -104.0f);
		m_who.font=MenuParts.l_unityFont;
		m_who.characterSize=10.0f;
		m_who.anchor=TextAnchor.UpperCenter;
		m_who.alignment=TextAlignment.Center;
		MenuParts.SetTextColor(m_who.renderer, MenuParts.TEXT_COLOR_WHITE);
		m_who.renderer.enabled=false;
		}

		// The layout must be in place before the texture details are sent.
		SetCanvasMesh(0);

		// The last value is 1 when the camera aspect is above 0.74. For example, 0.75 gives 1 and
		// 0.5625 gives 0.
		SendInts(new int[]{ m_tex.GetNativeTextureID(), (int) m_tex.format, m_tex.width, m_tex.height, MainLoop.m_camera.aspect > 0.74f ? 1 : 0 } );
	}
	//================================================================
	public void SetCanvasMesh(short no)
	{
		// A repeated type is skipped. Otherwise the window is placed absolutely by the
		// four-argument overload and then moved down by difY.
		if( m_nowType != no ){
			float difY=canvas_data[no].dify;
			m_nowType=no;
			// For example, with a SCREEN_HEIGHT of 720, entry 1's 758 is clamped to 719. For entry
			// 3, 692 plus 48 exceeds 720, so difY drops to 672.
			if( difY>eIndent.SCREEN_HEIGHT ){
				difY=eIndent.SCREEN_HEIGHT-1.0f;
			}
			if( canvas_data[no].bCheckYN ){
				if( difY+CANVAS_YN_HEIGHT>eIndent.SCREEN_HEIGHT ){
					difY-=(difY+CANVAS_YN_HEIGHT)-eIndent.SCREEN_HEIGHT;
				}
			}
			m_frame.Change(canvas_data[no].frame);
			// The scale is passed as a reciprocal, so 0.9 becomes about 1.11. This widens the UV
			// range, fitting more texels on the quad and showing the text smaller.
			SetCanvasMesh(canvas_data[no].indent, canvas_data[no].cursor, canvas_data[no].canvasYDif, 1.0f/canvas_data[no].scale );
			m_window.transform.Translate(0f, 10.0f, -difY);

			Fade.SetFadePriority( 1, (no==0) ? 1 : 0 );
		}
	}
	//================================================================
	public void SetCanvasMesh(int indent, Vector2 cursor, float canvasYDif, float scale)
	{
		Vector3[] vtx=new Vector3[4];
		Vector2[] uv=new Vector2[4];
		int[] indic=new int[]{ 2, 3, 1, 1, 3, 0};

		Bounds bounds = m_window.GetComponent<MeshFilter>().mesh.bounds;

		// スクリーンサイズ決定
		float frameSize=MenuParts.s_info[MenuParts.PARTS_WINDOW0].m_dps;
		// The extra height scales against screen width. At 900 pixels wide, 1.5 gives 0.75.
		float dify=canvasYDif*450.0f/Screen.width;
		float w=bounds.size.x-frameSize*1.5f;
		float h=bounds.size.z-frameSize*2.0f-dify;
		float left=bounds.min.x;
		float top=bounds.min.z;

		// メッシュ作成
		vtx[0].Set(left+frameSize*0.5f, CANVAS_Z, top+frameSize+h-dify);
		vtx[1]=vtx[0]+new Vector3(w, 0.0f, 0.0f);
		vtx[2]=vtx[0]+new Vector3(w, 0.0f, -h);
		vtx[3]=vtx[0]+new Vector3(0.0f, 0.0f, -h);
		// UVs are fractions of the 512-pixel texture. At scale 1, a 256-unit width maps to 0.5,
		// one texel per unit.
		w=w/CANVAS_PIXEL_SIZE*scale;
		h=h/CANVAS_PIXEL_SIZE*scale;
		uv[0].Set(0.0f, 0.0f);
		uv[1].Set(w, 0.0f);
		uv[2].Set(w, h);
		uv[3].Set(0.0f, h);

		// The window is placed absolutely here, which cancels any earlier Translate and shake
		// offset.
		m_window.transform.position=eIndent.CalcScreenPosition(indent, 0.0f, 0.0f, -CANVAS_Z);
		m_canvas.transform.localPosition=Vector3.zero;
		m_canvasMesh.Clear();
		m_canvasMesh.vertices=vtx;
		m_canvasMesh.uv=uv;
		m_canvasMesh.triangles=indic;

		m_feed.transform.localPosition=new Vector3(cursor.x, 8f, cursor.y);
	}
	//================================================================
	public override void Close()
	{
		// Only logs an error, and the window is not closed.
		Debug.LogError("Don't Close.");
	}
	//================================================================
	public override void SetVisible(bool bShow)
	{
		m_window.renderer.enabled=bShow;
		m_canvas.renderer.enabled=bShow;

		if(!bShow) {
			m_feed.renderer.enabled=false;
			// Puts the blink counter in its off half. If the cursor is still on, it reappears when
			// the cycle next wraps to 0.
			m_count=17;
		}

		if(GetLangages.m_langagesNumber==1){
			m_who.renderer.enabled=bShow;
			if(!bShow) {
				m_who.text=string.Empty;
			}
		}
	}
	//================================================================
	public override void NoticeReceive(Param prm)
	{
		// prm[0] selects the command, and prm[1] is its argument.
		switch( prm[0] ) {
		case 0:
			SetCanvasMesh(prm[1]);
			break;
		case 1:
			m_bCursor=prm[1]==1;
			m_count=0;
			m_feed.renderer.enabled=m_bCursor;
			break;
		case 2:
			m_shake=8;
			m_shakeCount=prm[1];
			break;
		case 3: {
				// The argument is read as unsigned and wrapped to one texture height. For example,
				// 600 gives 88/512 ≈ 0.17, and -1 becomes 65535, giving 511/512.
				float offY=((ushort)prm[1]%CANVAS_PIXEL_SIZE)/((float)CANVAS_PIXEL_SIZE);
				m_canvasMaterial.SetTextureOffset("_MainTex", new Vector2( 0.0f, offY));
			}
			break;
		case 4:
			if(m_who!=null) {
				// A name is only shown in layout 0. Any other layout clears it.
				if(m_nowType==0) {
					if(prm[1]==0) {
						if(m_bWho) {
							m_frame.Change(212);
							m_who.text=string.Empty;
							m_bWho=false;
						}
					}
					else {
						if(!m_bWho) {
							// Frame 211 is used while a name is shown, and 212 restores the plain
							// frame.
							m_frame.Change(211);
							m_bWho=true;
						}
						m_who.text=Receive().ConvertString();
					}
				}
				else {
					m_bWho=false;
					m_who.text=string.Empty;
				}
			}
			break;
		case 5: break;
		}
	}
	//================================================================
	public override void Update(int pushState, ref Ray ray)
	{
		// The cursor shows at count 0 and hides at 16, and the count wraps after 31. This gives a
		// 32-call cycle, half on and half off.
		if( m_bCursor ) {
			if( m_count==0 ) {
				m_feed.renderer.enabled=true;
			}
			else if( m_count==16 ) {
				m_feed.renderer.enabled=false;
			}
			else if( m_count==31 ) {
				m_count=-1;
			}
			m_count+=1;
		}

		// Each shake runs 8 table steps that cancel out, so the window ends where it started;
		// FLAG_GUI_LOCK is cleared when all shakes are done.
		if(m_shakeCount>0) {
			m_shake-=1;
			// m_shake steps from 7 down to 0, so the table is read back to front.
			m_window.transform.Translate((float) s_shakeTable[m_shake,0], 0.0f, (float) s_shakeTable[m_shake,1]);
			if(m_shake<=0) {
				if((m_shakeCount-=1)>0) { m_shake=8; }
			}
			if(m_shakeCount<=0) {
				Global.Flag&=~Global.FLAG_GUI_LOCK;
			}
		}
	}

	public static int[,] s_shakeTable=new int[,]{ {-SHAKE_DIST, SHAKE_DIST}, {SHAKE_DIST, -SHAKE_DIST}, {SHAKE_DIST, -SHAKE_DIST}, {-SHAKE_DIST, SHAKE_DIST}, {SHAKE_DIST, SHAKE_DIST}, {-SHAKE_DIST, -SHAKE_DIST}, {-SHAKE_DIST, -SHAKE_DIST}, {SHAKE_DIST, SHAKE_DIST} };
	//================================================================
}
