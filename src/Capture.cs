/*
 * Plays full-screen transition effects by capturing the scene camera into a render texture and
 * drawing that image on a mesh placed in front of the overlay camera (TouchPad.m_camera).
 * ScreenEffect decodes a packed int. It either configures Spotlight, Sepia or the mask directly,
 * or stores an effect coroutine in l_doFunc. Each frame LateUpdate calls UpdateEffect, which first
 * does any capture and blur-feedback renders the coroutine asked for through l_bCapture and
 * l_bBlur, and then advances the coroutine one step. The effect coroutines build a two-submesh
 * mesh: a grid textured with the capture (l_capMat) and a full-screen quad textured with the
 * alternating blur texture (l_blurMat). All state is static and belongs to the one instance that
 * Start sets up.
 */
using UnityEngine;
using System.Collections;

public class Capture : MonoBehaviour
{
	/// <summary>
	/// Effect ids live in the low byte of the ScreenEffect argument. Ids without a case of their
	/// own there (NONE, CURE_FLOOR, RURA, BATTLE and any unlisted value) all run BattleEffect.
	/// </summary>
	public const int SCREEN_EFFECT_NONE		= 0;
	public const int SCREEN_EFFECT_CURE_FLOOR	= 1;
	public const int SCREEN_EFFECT_RURA		= 2;
	public const int SCREEN_EFFECT_TABI		= 3;
	public const int SCREEN_EFFECT_BATTLE		= 4;
	public const int SCREEN_EFFECT_RANARUTA	= 5;
	public const int SCREEN_EFFECT_RIREMITO	= 6;
	public const int SCREEN_EFFECT_SPOTLIGHT	= 7;
	public const int SCREEN_EFFECT_SEPIA		= 8;
	public const int SCREEN_EFFECT_PEGASUS	= 9;
	public const int SCREEN_EFFECT_IDO		= 10;
	public const int SCREEN_EFFECT_MASK		= 11;

	/// <summary>
	/// Grid columns for SetMesh, Pegasus and IDO. Start derives m_divY from this and the camera
	/// aspect so that grid cells come out close to square.
	/// </summary>
	const int m_divX = 32;
	/// <summary>
	/// Per-frame amounts BattleEffect adds to a moving cell's vertices; c_decAlpha is taken off
	/// that cell's vertex alpha on each frame it moves.
	/// </summary>
	const float	c_dropBiasX	= 0.25f;
	const float	c_dropAccX	= -0.001953125f;
	const float	c_dropBiasY	= 0.1f;
	const float	c_dropMulY	= -0.0015625f;
	const float	c_rotBias	= 0.001f;
	const byte	c_decAlpha	= 8;
	const float	c_dropAccZ	= -0.01f;
	const int	c_rota		= 120;
	const int	c_roty		= 49152;
	static Mesh		l_mesh;
	static Capture l_self	= null;
	/// <summary>
	/// Target of LateUpdate: DummyFunc while idle, UpdateEffect while an effect coroutine is stored
	/// in l_doFunc.
	/// </summary>
	dgLateUpdate l_lateUpdate;
	delegate void dgLateUpdate();
	/// <summary>
	/// Grid rows, set once in Start; e.g. aspect 16:9 gives (int)(32 * 0.5625) = 18.
	/// </summary>
	static int		m_divY;
	/// <summary>
	/// Full-resolution snapshot of the scene camera; it is the texture of l_capMat, which draws
	/// submesh 0.
	/// </summary>
	static RenderTexture	l_capTex	= null;
	/// <summary>
	/// Two half-size targets used in turn: one is rendered into while l_blurMat shows the other, so
	/// the blur quad keeps showing the previous composite.
	/// </summary>
	static RenderTexture[]	l_blurTexs	= new RenderTexture[2];
	/// <summary>
	/// Index of the blur texture rendered into next; it is toggled with &amp; 1, so it stays 0 or
	/// 1.
	/// </summary>
	static int				l_blurTexNum = 0;
	static Material			l_capMat	= null;
	static Material			l_blurMat	= null;
	/// <summary>
	/// Requests from the coroutines to UpdateEffect. l_bCapture is served once and then cleared.
	/// l_bBlur is served every frame until a coroutine clears it. l_bBlurFirst adds one extra
	/// render into the second buffer.
	/// </summary>
	static bool l_bCapture	= false;
	static bool l_bBlur		= false;
	static bool l_bBlurFirst	= false;
	/// <summary>
	/// Running effect coroutine, null when idle. UpdateEffect calls MoveNext on it without a null
	/// check, so l_lateUpdate may point at UpdateEffect only while this is set.
	/// </summary>
	static System.Collections.IEnumerator l_doFunc = null;
	static Color32 c_white	= new Color32( 255, 255, 255, 255 );
	/// <summary>
	/// Colour given to every vertex of a BattleEffect cell once its alpha would drop below
	/// c_decAlpha.
	/// </summary>
	static Color32 c_alpha0	= new Color32( 255, 255, 255, 0 );
	
	/// <summary>
	/// Awake runs inside AddComponent, but Start runs on a later frame and may wait on FLAG_PAUSE,
	/// so the static setup is not ready when this returns.
	/// </summary>
	public static void SystemInit()
	{
		GameObject obj	= new GameObject();
		Capture capture	= obj.AddComponent< Capture >();
		
		obj.name		= "CaptureCTRL";
	}

	public static void ScreenEffect( int screen_effect )
	{
		// Bit 0x8000 selects the variant: bMorning for DarkLamp, bReverse for Tabi, bOut for
		// Pegasus and IDO, and release for Spotlight, Sepia and MASK.
		switch( screen_effect & 0xff ) {
		case SCREEN_EFFECT_RANARUTA:
			l_doFunc	= DarkLamp( ( screen_effect & 0x8000 ) != 0 );
			break;
		case SCREEN_EFFECT_RIREMITO:
			// Assigning l_doFunc replaces any coroutine still stored there, and the replaced one
			// never reaches its restore steps.
			l_doFunc	= Riremito();
			break;
		case SCREEN_EFFECT_TABI:
			l_doFunc	= Tabi( ( screen_effect & 0x8000 ) != 0 );
			break;
		case SCREEN_EFFECT_SPOTLIGHT:
			// Spotlight packing: 0x0100 creates it, with 0x0800 as the bool; 0x0200 sets the side
			// colour; 0x0400 sets the light colour; 0x1000 sets visibility; bits 16 to 31 give the
			// size.
			if( ( screen_effect & 0x8000 ) != 0 ) {
				Spotlight.Release();
			} else {
				if( ( screen_effect & 0x0100 ) != 0 ) {
					// C# evaluates arguments left to right, so the GetFloatEx calls consume native
					// values in parameter order. The set bits decide how many values are read (3,
					// 4, 4), so the native side must push them in this same order.
					Spotlight.Create( ( screen_effect & 0x0800 ) != 0, NativeManager.GetFloatEx(), NativeManager.GetFloatEx(), NativeManager.GetFloatEx() );
				}
				if( ( screen_effect & 0x0200 ) != 0 ) {
					Spotlight.SetSideColor( NativeManager.GetFloatEx(), NativeManager.GetFloatEx(), NativeManager.GetFloatEx(), NativeManager.GetFloatEx() );
				}
				if( ( screen_effect & 0x0400 ) != 0 ) {
					Spotlight.SetLightColor( NativeManager.GetFloatEx(), NativeManager.GetFloatEx(), NativeManager.GetFloatEx(), NativeManager.GetFloatEx() );
				}
				Spotlight.SetSize( ( screen_effect >> 16 ) & 0xffff );
				Spotlight.SetVisible( ( screen_effect & 0x1000 ) != 0 );
			}
			// Spotlight, Sepia and MASK return here, without activating the object, installing
			// UpdateEffect or setting FLAG_SCREEN_EFFECT.
			return;
		case SCREEN_EFFECT_SEPIA:
			if( ( screen_effect & 0x8000 ) != 0 ) {
				Sepia.Release();
			} else {
				Sepia.Setup();
			}
			return;
		case SCREEN_EFFECT_PEGASUS:
			l_doFunc	= Pegasus( ( screen_effect & 0x8000 ) != 0 );
			// Pegasus returns before FLAG_SCREEN_EFFECT is set, unlike the effects that break out
			// of the switch.
			l_self.gameObject.active	= true;
			l_self.l_lateUpdate			= new dgLateUpdate( l_self.UpdateEffect );
			return;
		case SCREEN_EFFECT_IDO:
			l_doFunc	= IDO( ( screen_effect & 0x8000 ) != 0 );
			// One MoveNext runs IDO up to its first yield now, before UpdateEffect's next call. With
			// bOut set, that starts the fade to black straight away.
			l_doFunc.MoveNext();
			break;
		case SCREEN_EFFECT_MASK:
			if( ( screen_effect & 0x8000 ) == 0 ) {
				// The mask mesh replaces the effect materials and stays on screen until a MASK
				// call with 0x8000 set.
				l_self.SetupMaskEffect();
			} else {
				l_self.ReleaseMaskEffect();
			}
			return;
		default:
			// Every id not matched above lands here, including 0.
			l_doFunc	= BattleEffect();
			// Running the coroutine once here sets l_bCapture and l_bBlur before the first
			// LateUpdate, so UpdateEffect grabs the scene in the same frame.
			l_doFunc.MoveNext();
			break;
		}
		
		// Coroutines deactivate the object as their last step, so it is switched on again for each
		// new effect.
		l_self.gameObject.active	= true;
		l_self.l_lateUpdate			= new dgLateUpdate( l_self.UpdateEffect );
		// FLAG_SCREEN_EFFECT stays set while an effect coroutine runs. UpdateEffect clears it when
		// the coroutine ends.
		Global.Flag					|= Global.FLAG_SCREEN_EFFECT;
	}

	static void DummyFunc()
	{
	}

	void Awake()
	{
		// Gives LateUpdate a delegate it can always call, so LateUpdate needs no null check.
		l_lateUpdate	= new dgLateUpdate( DummyFunc );
	}

	/// <summary>
	/// LateUpdate runs after every Update in the frame, so captures and mesh changes reflect that
	/// frame's game state.
	/// </summary>
	void LateUpdate()
	{
		l_lateUpdate();
	}

	/// <summary>
	/// Setup waits while Global.FLAG_PAUSE is set. Until Start finishes, l_self is null, so
	/// ScreenEffect must not be called before then.
	/// </summary>
	IEnumerator Start()
	{
		while( ( Global.Flag & Global.FLAG_PAUSE ) != 0 ) {
			yield return 0;
		}
		MeshRenderer	mr	= gameObject.AddComponent< MeshRenderer >();
		Material[]		ma	= new Material[ 2 ];
		
		l_mesh				= gameObject.AddComponent< MeshFilter >().mesh;
		l_mesh.MarkDynamic();
		// Truncation toward zero: an aspect of 1.5 gives (int)21.33 = 21 rows.
		m_divY				= (int)( (float)m_divX * ( 1.0f / MainLoop.m_camera.aspect ) );
		l_bCapture			= false;
		// The mesh is drawn by the overlay camera, so it uses that camera's menu layer.
		gameObject.layer	= CONST.LAYER_MENU;

		// The third argument is the depth buffer size in bits. The blur targets are half size, and
		// with bilinear filtering repeated feedback passes soften the image.
		l_capTex		= new RenderTexture( Screen.width, Screen.height, 16 );
		l_blurTexs[ 0 ]	= new RenderTexture( Screen.width >> 1, Screen.height >> 1, 16 );
		l_blurTexs[ 1 ]	= new RenderTexture( Screen.width >> 1, Screen.height >> 1, 16 );
		l_blurTexs[ 0 ].filterMode	= FilterMode.Bilinear;
		l_blurTexs[ 1 ].filterMode	= FilterMode.Bilinear;
		
		// Renderer material i draws submesh i, so the capture material must stay first and the
		// blur material second.
		ma[ 0 ] = l_capMat	= new Material( Shader.Find( "Custom/Capture" ) );
		l_capMat.mainTexture		= l_capTex;
		ma[ 1 ] = l_blurMat	= new Material( Shader.Find( "Custom/CaptureBlur" ) );
		l_blurMat.mainTexture		= l_blurTexs[ 0 ];
		mr.materials				= ma;
		// Hidden until an effect has a valid capture and enables it.
		mr.enabled					= false;
		
		// A child of the overlay camera at 180 units ahead, so the mesh follows that camera.
		transform.parent			= TouchPad.m_camera.transform;
		transform.localRotation		= Quaternion.identity;
		transform.localPosition	= Vector3.forward * 180;
		
		l_self						= this;
		
		// Keeps the object and its static textures alive across scene loads.
		DontDestroyOnLoad( gameObject );
	}

	/// <summary>
	/// Runs once per frame while an effect is active. Capture and blur renders happen before the
	/// coroutine step, so a flag set by a step is served on the next frame.
	/// </summary>
	void UpdateEffect()
	{
		if( l_bCapture ) {
			// The field camera is preferred whenever it exists; otherwise the main camera is
			// captured.
			Camera camera	= ( Field.m_camera != null ) ? Field.m_camera : MainLoop.m_camera;

			camera.targetTexture	= l_capTex;
			camera.Render();
			camera.targetTexture	= null;
			l_bCapture				= false;
		}
		
		if( l_bBlur ) {
			// The overlay camera renders the mesh, whose blur quad shows the previous buffer, into
			// the current buffer. The material then switches to that new buffer, giving a feedback
			// trail.
			TouchPad.m_camera.targetTexture	= l_blurTexs[ l_blurTexNum ];
			TouchPad.m_camera.Render();
			TouchPad.m_camera.targetTexture	= null;
			
			l_blurMat.mainTexture	= l_blurTexs[ l_blurTexNum ];
			l_blurTexNum			= ( l_blurTexNum + 1 ) & 1;
			
			// On the first blur frame the other buffer is also filled, so the following frame does
			// not sample an empty texture.
			if( l_bBlurFirst ) {
				TouchPad.m_camera.targetTexture	= l_blurTexs[ l_blurTexNum ];
				TouchPad.m_camera.Render();
				TouchPad.m_camera.targetTexture	= null;
				l_bBlurFirst		= false;
			}
		}
		
		// When the coroutine finishes, the last MoveNext has already run its cleanup. The flag is
		// cleared and the idle delegate is restored in the same call.
		if( !l_doFunc.MoveNext() ) {
			Global.Flag &= ~Global.FLAG_SCREEN_EFFECT;
			
			l_doFunc		= null;
			l_lateUpdate	= new dgLateUpdate( DummyFunc );
		}
	}
	
	/// <summary>
	/// Builds m_divX by m_divY cells, each with four vertices of its own so that cells can move
	/// apart, plus one full-screen quad. The vertex and colour arrays are returned by ref so
	/// BattleEffect can animate them in place.
	/// </summary>
	static void SetMesh( ref Vector3[] vertices, ref Color32[] colors )
	{
		int i			= 0;
		int quadNum		= m_divX * m_divY;
		// The extra quad is the full-screen one; e.g. 32 by 18 gives 577 quads and 2308 vertices.
		int vnm			= quadNum + 1;
		int v4m			= vnm - 1;
		int[] tri		= new int[ v4m * 6 ];
		Vector2[] uv	= new Vector2[ vnm * 4 ];
		vertices		= new Vector3[ vnm * 4 ];
		colors			= new Color32[ vnm * 4 ];
		
		for( i = 0; i < colors.Length; ++i ) {
			colors[ i ]	= c_white;
		}
		
		i			= 0;
		float fy	= +1.0f;
		float fv	= +1.0f;
		float ay	=      -2.0f / m_divY;
		float avy	=      -1.0f / m_divY;
		for( int y = 0; y < m_divY; ++y ) {
			float fx	= -1.0f;
			float fu	= 0.0f;
			float ey	= fy + ay;
			float fv2	= fv + avy;
			for( int x = 0; x < m_divX; ++x ) {
				int		tx		= ( y * m_divX + x ) * 6;
				float	ex		= fx + ( 2.0f / m_divX );
				float	fu2		= fu + ( 1.0f / m_divX );
				// The cells are counted row by row in i, so cell i owns vertices 4i to 4i+3;
				// BattleEffect depends on this same numbering.
				int		idx		= i << 2;
				vertices[ idx ].Set( fx, fy, 0.0f );
				vertices[ idx + 1 ].Set( fx, ey, 0.0f );
				vertices[ idx + 2 ].Set( ex, fy, 0.0f );
				vertices[ idx + 3 ].Set( ex, ey, 0.0f );
				uv[ idx ].Set( fu, fv );
				uv[ idx + 1 ].Set( fu, fv2 );
				uv[ idx + 2 ].Set( fu2, fv );
				uv[ idx + 3 ].Set( fu2, fv2 );
				// Every quad uses the order (0,2,1),(2,3,1) for its two triangles.
				tri[ tx + 0 ]	= idx;
				tri[ tx + 1 ]	= idx + 2;
				tri[ tx + 2 ]	= idx + 1;
				tri[ tx + 3 ]	= idx + 2;
				tri[ tx + 4 ]	= idx + 3;
				tri[ tx + 5 ]	= idx + 1;
				fx 	= ex;
				fu	= fu2;
				++i;
			}
			fy	= ey;
			fv	= fv2;
		}
		
		// The last four vertices form the full-screen quad at z 0.1, which becomes submesh 1 (blur
		// material).
		int idv	= v4m << 2;
		vertices[ idv ].Set( -1.0f,  1.0f, 0.1f );
		vertices[ idv + 1 ].Set( -1.0f, -1.0f, 0.1f );
		vertices[ idv + 2 ].Set(  1.0f,  1.0f, 0.1f );
		vertices[ idv + 3 ].Set(  1.0f, -1.0f, 0.1f );
		uv[ idv ].Set( 0.0f, 1.0f );
		uv[ idv + 1 ].Set( 0.0f, 0.0f );
		uv[ idv + 2 ].Set( 1.0f, 1.0f );
		uv[ idv + 3 ].Set( 1.0f, 0.0f );
		
		l_mesh.Clear();
		l_mesh.vertices				= vertices;
		l_mesh.uv					= uv;
		l_mesh.colors32				= colors;
		l_mesh.subMeshCount			= 2;
		l_mesh.SetTriangles( tri, 0 );
		idv							= v4m << 2;
		l_mesh.SetTriangles( new int[]{ idv, idv + 2, idv + 1, idv + 2, idv + 3, idv + 1 }, 1 );
	}
	
	/// <summary>
	/// Breaks the captured screen into cells that fall, spread and fade row by row over a
	/// feedback-blurred background, then fades to black and restores the cameras.
	/// </summary>
	static System.Collections.IEnumerator BattleEffect()
	{
		Vector3[] vertices	= null;
		Color32[] colors	= null;
		// It is sized so the capture fades out over the second half of the rows; with 18 rows, 10
		// steps of 2/18 reach 0.
		float fadeAlpha	= 2.0f / m_divY;
		
		l_blurMat.color	= Color.white;
		l_capMat.color	= Color.white;
		
		// The first yield lets UpdateEffect capture and blur before the mesh exists.
		l_bBlurFirst	= l_bBlur = l_bCapture = true;
		// The first yield lets UpdateEffect take the capture and the blur before the mesh replaces
		// what is on screen.
		yield return 0;

		SetMesh( ref vertices, ref colors );
		// Waits until UpdateEffect has consumed the capture request, so the mesh is never shown with
		// an empty texture.
		do {
			yield return 0;
		} while( l_bCapture );
		
		// Black background and the scene camera switched off, so the gaps between falling cells
		// show black.
		l_self.renderer.enabled	= true;
		TouchPad.m_camera.backgroundColor	= Color.black;
		TouchPad.m_camera.clearFlags		= CameraClearFlags.SolidColor;
		if( Field.m_camera != null ) {
			Field.m_camera.enabled	= false;
		} else {
			MainLoop.m_camera.enabled	= false;
		}

		l_blurMat.color	= new Color( 0.8f, 0.8f, 0.8f, 1.0f );
		yield return 0;
		int counterA		= 0;
		int counterB		= 0;
		// Runs m_divY + 1 frames. Row py starts moving once a counter exceeds py, so rows fall
		// from the top downward.
		while( counterA <= m_divY ) {
			int py	= 0;
			int idm	= 0;
			while( py < m_divY ) {
				int px	= 0;
				while( px < m_divX ) {
					int	cellCounter, otherCounter;
					// Each cell has a 1 in 3 chance per frame of using counterB, which starts
					// later, so cells in a row break loose unevenly.
					if( Utility.Rand( 3 ) == 0 ) {
						cellCounter		= counterB;
						otherCounter	= counterA;
					} else {
						cellCounter		= counterA;
						otherCounter	= counterB;
					}
					bool bReached	= ( cellCounter > py );
					if( bReached || otherCounter > py ) {
						int idx		= idm << 2;
						// The drop speed grows with the frames since the row was reached and is
						// larger for left columns. For example, counter 5, row 0 and column 0 give
						// (5 + 32) * -0.0015625 - 0.00195 ≈ -0.0598.
						float fy	= ( float ) ( cellCounter - py + ( m_divX - px ) ) * c_dropMulY + -0.001953125f;
						float fx	= c_rotBias * Mathf.Cos( ( c_roty + ( cellCounter * c_rota ) ) / 65535.0f );
						// A cell moved only by the other counter moves at half speed.
						if( !bReached ) {
							fy *= 0.5f;
							fx *= 0.5f;
						}
						// Only vertex 0 is tested, because all four vertices of a cell always
						// share one alpha. From 255 a cell reaches 0 after 32 moving frames.
						if( colors[ idx ].a != 0 ) {
							if( colors[ idx ].a < c_decAlpha ) {
								colors[ idx ]		= c_alpha0;
								colors[ idx + 1 ]	= c_alpha0;
								colors[ idx + 2 ]	= c_alpha0;
								colors[ idx + 3 ]	= c_alpha0;
							} else {
								colors[ idx ].a		-= c_decAlpha;
								colors[ idx + 1 ].a	-= c_decAlpha;
								colors[ idx + 2 ].a	-= c_decAlpha;
								colors[ idx + 3 ].a	-= c_decAlpha;
							}
						}
						// The left and right edges get opposite x offsets, so the cell narrows or
						// widens while it drifts.
						vertices[ idx ].x			+= c_dropAccX + fx;
						vertices[ idx ].y			+= fy;
						vertices[ idx ].z			+= c_dropAccZ;
						vertices[ idx + 1 ].x		+= c_dropAccX + fx;
						vertices[ idx + 1 ].y		+= fy;
						vertices[ idx + 1 ].z		+= c_dropAccZ;
						vertices[ idx + 2 ].x		+= c_dropAccX - fx;
						vertices[ idx + 2 ].y		+= fy;
						vertices[ idx + 2 ].z		+= c_dropAccZ;
						vertices[ idx + 3 ].x		+= c_dropAccX - fx;
						vertices[ idx + 3 ].y		+= fy;
						vertices[ idx + 3 ].z		+= c_dropAccZ;
					}
					++px;
					++idm;
				}
				++py;
			}
			l_mesh.colors32			= colors;
			l_mesh.vertices			= vertices;
			// counterB equals counterA - 20 once counterA passes 20, and stays 0 before that.
			if( ++counterA > 20 ) {
				++counterB;
			}
			if( counterA > ( m_divY >> 1 ) ) {
				float	s			= l_capMat.color.a - fadeAlpha;
				
				if( s < 0 ) {
					s	= 0;
				}
				l_capMat.color		= new Color( s, s, s, s );
			}
			
			yield return 0;
		}
		
		// The fade to black is started one frame before the cameras are restored, so the switch is
		// hidden.
		l_bBlur						= false;
		
		Fade.SetLayer( 0 );
		Fade.SetFadeOutBlack( 0 );
		yield return 0;

		l_mesh.Clear();
		l_self.renderer.enabled		= false;
		if( Field.m_camera != null ) {
			Field.m_camera.enabled	= true;
		} else {
			MainLoop.m_camera.enabled	= true;
		}
		TouchPad.m_camera.clearFlags	= CameraClearFlags.Depth;
		l_self.gameObject.active		= false;
	}

	/// <summary>
	/// Deforms a grid of shared vertices with smoothing and a centre-column wave, while a
	/// per-vertex colour channel darkens over 60 frames. bMorning selects the blue channel;
	/// otherwise red and green darken, and waveB starts at 1 instead of 0.
	/// </summary>
	static System.Collections.IEnumerator DarkLamp( bool bMorning )
	{
		int		iv;
		int		divX	= 16;
		// Grid of 16 columns and m_divY / 4 rows, with (divX+1)*(divY+1) shared vertices plus four
		// for the full-screen quad.
		int		divY	= m_divY >> 2;
		int		idv		= divX + 1;
		int		idu		= divY + 1;
		int		inm;
		float	ay		= 2.0f / divY;

		l_blurMat.color	= Color.white;
		l_capMat.color	= Color.white;

		l_bBlurFirst	= l_bBlur = l_bCapture = true;
		yield return 0;

		iv					= 0;
		float	fv			= 1.0f;
		float	au			= 1.0f / divX;
		float	av			= -1.0f / divY;
		float	fy			= 1.0f;
		float	ax			= 2.0f / divX;
		Vector2[] uv		= new Vector2[ idv * idu + 4 ];
		int[] tri			= new int[ divX * divY * 6 ];
		Vector3[] vt		= new Vector3[ uv.Length ];
		Color32[] cl		= new Color32[ vt.Length ];
		// Rest y of each grid vertex, kept for the smoothing and wave passes.
		float[] bk			= new float[ vt.Length - 4 ];
		for( int y = 0; y < idu; ++y ) {
			float fx		= -1.0f;
			float fu		= 0.0f;
			for( int x = 0; x < idv; ++x ) {
				// z starts at 0.255 because the colour passes treat z*1000 as the stored channel
				// byte (255).
				vt[ iv ].Set( fx, bk[ iv ] = fy, 0.255f );
				uv[ iv ].Set( fu, fv );
				cl[ iv++ ]	= c_white;

				fx				+= ax;
				fu				+= au;
			}

			fy	-= ay;
			fv	+= av;
		}
		
		inm		= iv;
		vt[ inm ].Set( -1.0f,  1.0f, 0.1f );
		vt[ inm + 1 ].Set( -1.0f, -1.0f, 0.1f );
		vt[ inm + 2 ].Set(  1.0f,  1.0f, 0.1f );
		vt[ inm + 3 ].Set(  1.0f, -1.0f, 0.1f );
		uv[ inm ].Set( 0.0f, 1.0f );
		uv[ inm + 1 ].Set( 0.0f, 0.0f );
		uv[ inm + 2 ].Set( 1.0f, 1.0f );
		uv[ inm + 3 ].Set( 1.0f, 0.0f );

		iv		= 0;
		// u is a vertex of the current row and d the vertex below it; the extra ++u/++d at the end
		// of each row skips the row's last vertex.
		for( int y = 0, u = 0, d = idv; y < divY; ++y, ++u, ++d ) {
			for( int x = 0; x < divX; ++x, ++u, ++d ) {
				tri[ iv++ ]	= u;
				tri[ iv++ ]	= u + 1;
				tri[ iv++ ]	= d;
				tri[ iv++ ]	= u + 1;
				tri[ iv++ ]	= d + 1;
				tri[ iv++ ]	= d;
			}
		}

		l_mesh.Clear();
		l_mesh.vertices				= vt;
		l_mesh.uv					= uv;
		l_mesh.colors32				= cl;
		l_mesh.subMeshCount			= 2;
		l_mesh.SetTriangles( tri, 0 );
		l_mesh.SetTriangles( new int[]{ inm, inm + 2, inm + 1, inm + 2, inm + 3, inm + 1 }, 1 );
		
		do {
			yield return 0;
		} while( l_bCapture );
		
		l_self.renderer.enabled		= true;
		TouchPad.m_camera.backgroundColor	= Color.black;
		TouchPad.m_camera.clearFlags		= CameraClearFlags.SolidColor;
		if( Field.m_camera != null ) {
			Field.m_camera.enabled	= false;
		} else {
			MainLoop.m_camera.enabled	= false;
		}

		int		counter				= 0;
		int		cmax				= 10;
		int		lup					= idu - 1;
		int		llf					= 1;
		int		lrt					= idv - 1;
		int		mid					= idv >> 1;
		float	bias				= -0.015258789f;
		float	waveA				= 1.0f;
		float	waveB				= ( bMorning ) ? 0.0f : 1.0f;
		
		float	cAlpha				= 0.9125f;
		float	bAlpha				= 0;
		float	fade				= 1.0f;
		
		while( counter < 60 ) {
			// Over the first 10 frames blur alpha rises to 0.875 and capture alpha drops from
			// 0.9125 to 0.8125.
			if( counter < cmax ) {
				l_blurMat.color	= new Color( 1, 1, 1, bAlpha += 0.0875f );
				l_capMat.color	= new Color( 1, 1, 1, cAlpha += -0.01f );
			}
			
			// Interior vertices only, so the neighbour reads at ±1 and ±idv stay inside the grid.
			for( int iy = llf; iy < lup; ++ iy ) {
				for( int ix = llf, ip = ix + iy * idv; ix < lrt; ++ix, ++ip ) {
					float	kvb	= bk[ ip ];
					
					vt[ ip ].x	*= 1.0015f;
					vt[ ip ].y	*= 1.0015f;
					// Eight relaxation steps pull each y a quarter of the way toward its
					// neighbours' mean, smoothing out the outward 0.15% scaling.
					for( int c = 0; c < 8; ++c ) {
						float	d	= ( vt[ ip - 1 ].y + vt[ ip + 1 ].y + vt[ ip - idv ].y + vt[ ip + idv ].y ) * 0.25f - kvb;
						kvb			+= d * 0.25f;
						vt[ ip ].y	= kvb;
					}
				}
			}

			// For each row, the centre vertex and its neighbours are blended toward rest y scaled
			// by waveA; kb shrinks by squaring at each step out, so the wave fades away from the
			// centre.
			for( int ix = 0, ip = mid; ix < idu; ++ix ) {
				float	kvb	= bk[ ip ];
				float	kb	= Mathf.Abs( kvb );
				vt[ ip ].y	= kvb * ( 1.0f - kb ) + bk[ ip ] * waveA * kb;
				kb			-= 0.1f;
				for( int c = 1; c < mid; ++c ) {
					vt[ ip  - c ].y	= kvb * ( 1.0f - kb ) + bk[ ip - c ] * waveA * kb;
					vt[ ip  + c ].y	= kvb * ( 1.0f - kb ) + bk[ ip + c ] * waveA * kb;
					kb				*= kb;
				}
				ip	+= idv;
			}
			
			if( bMorning ) {
				for( int ix = 0; ix < idv; ix++ ) {
					// Darkening per frame is (2 - |x|)^2 * waveB, largest at the centre: x 0 and
					// waveB 1 takes 4 off the byte, 255 to 251.
					float	kb	= 2.0f - Mathf.Abs( vt[ ix ].x );
					kb			= kb * ( kb * waveB );
					for( int iy = 0, ip = ix; iy < idu; iy++ ) {
						float	f	= vt[ ip ].z * 1000.0f;
						
						f		-= kb;
						if( f < 0.0f ) {
							f	= 0.0f;
						} else if( f > 255.0f ) {
							f	= 255.0f;
						}
						cl[ ip ].b		= (byte)f;
						vt[ ip ].z		= f * 0.001f;
						ip				+= idv;
					}
				}
			} else {
				for( int ix = 0; ix < idv; ix++ ) {
					float	kb	= 2.0f - Mathf.Abs( vt[ ix ].x );
					kb			= kb * ( kb * waveB );
					for( int iy = 0, ip = ix; iy < idu; iy++ ) {
						float	f	= vt[ ip ].z * 1000.0f;
						
						f		-= kb;
						if( f < 0.0f ) {
							f	= 0.0f;
						} else if( f > 255.0f ) {
							f	= 255.0f;
						}
						cl[ ip ].r	= cl[ ip ].g	= (byte)f;
						vt[ ip ].z		= f * 0.001f;
						ip				+= idv;
					}
				}
			}
			
			// waveB rises by 0.25 per frame up to 5, so darkening speeds up over time.
			if( waveB < 5.0f ) {
				waveB 	+= 0.25f;
			}			

			// waveA swings between about 0.6 and 1.2, flipping direction at each limit.
			waveA	+= bias;
			if( waveA < 0.6f || ( bias > 0.0f && waveA > 1.2f ) ) {
				bias	= -bias;
			}
			
			l_mesh.vertices	= vt;
			l_mesh.colors32	= cl;
			
			// From frame 30 the capture colour drops by 1/30 per frame and reaches 0 by frame 59.
			if( counter >= 30 && fade > 0.0f ) {
				fade	-= 1.0f / 30.0f;
				if( fade < 0 ) {
					fade	= 0;
				}
				l_capMat.color	= new Color( fade, fade, fade, cAlpha );
			}
			
			yield return 0;
			
			++counter;
		}
		
		l_bBlur						= false;
	
		Fade.SetLayer( 0 );
		Fade.SetFadeOutBlack( 0 );
		yield return 0;

		l_mesh.Clear();
		l_self.renderer.enabled		= false;
		if( Field.m_camera != null ) {
			Field.m_camera.enabled	= true;
		} else {
			MainLoop.m_camera.enabled	= true;
		}
		TouchPad.m_camera.clearFlags	= CameraClearFlags.Depth;
		l_self.gameObject.active		= false;
	}

	/// <summary>
	/// Shows four stacked copies of the capture that rotate and drift apart toward the four
	/// diagonals over a blurred background, then fades to black.
	/// </summary>
	static System.Collections.IEnumerator Riremito()
	{
		// Five quads: four moving copies and the full-screen blur quad.
		Vector3[] vt	= new Vector3[ 20 ];
		
		l_blurMat.color	= Color.white;
		l_capMat.color	= Color.white;
		
		l_bBlurFirst	= l_bBlur = l_bCapture = true;
		yield return 0;

		int		vnm		= vt.Length;
		Color32[] cl	= new Color32[ vnm ];
		Vector2[] uv	= new Vector2[ vnm ];
		int[] tri		= new int[ 6 * ( vnm >> 2 ) ];

		for( int i = 0; i < vnm; ++i ) {
			cl[ i ]	= c_white;
		}

		// Every quad maps the whole texture, so each copy shows the full screen.
		for( int i = 0, iw = vnm >> 2; i < iw; ++i ) {
			int	ix	= i << 2;
			uv[ ix ].Set( 0, 1 );
			uv[ ix + 1 ].Set( 0, 0 );
			uv[ ix + 2 ].Set( 1, 1 );
			uv[ ix + 3 ].Set( 1, 0 );
		}

		// Triangles are written only for the first four quads; the last four vertices are drawn as
		// submesh 1.
		for( int i = 0, iw = ( vnm >> 2 ) - 1; i < iw; ++i ) {
			int ix	= i << 2;
			int iz	= i * 6;
			tri[ iz ]			= ix + 0;
			tri[ iz + 1 ]		= ix + 2;
			tri[ iz + 2 ]		= ix + 1;
			tri[ iz + 3 ]		= ix + 2;
			tri[ iz + 4 ]		= ix + 3;
			tri[ iz + 5 ]		= ix + 1;
		}
		
		vnm		-= 4;
		vt[ vnm ].Set( -1.0f,  1.0f, 0.5f );
		vt[ vnm + 1 ].Set( -1.0f, -1.0f, 0.5f );
		vt[ vnm + 2 ].Set(  1.0f,  1.0f, 0.5f );
		vt[ vnm + 3 ].Set(  1.0f, -1.0f, 0.5f );

		l_mesh.Clear();
		l_mesh.vertices				= vt;
		l_mesh.uv					= uv;
		l_mesh.colors32				= cl;
		l_mesh.subMeshCount			= 2;
		l_mesh.SetTriangles( tri, 0 );
		l_mesh.SetTriangles( new int[]{ vnm, vnm + 2, vnm + 1, vnm + 2, vnm + 3, vnm + 1 }, 1 );

		do {
			yield return 0;
		} while( l_bCapture );
		
		l_self.renderer.enabled				= true;
		TouchPad.m_camera.backgroundColor	= Color.black;
		TouchPad.m_camera.clearFlags		= CameraClearFlags.SolidColor;
		if( Field.m_camera != null ) {
			Field.m_camera.enabled	= false;
		} else {
			MainLoop.m_camera.enabled	= false;
		}

		float	cAlpha	= 0.9f;
		float	bAlpha	= 0;
		float	rot		= 0;
		float	fade	= 1.0f;
		Vector2[] vbs	= new Vector2[ 4 ];
		vbs[ 0 ].Set( -1, 1 );
		vbs[ 1 ].Set( -1, -1 );
		vbs[ 2 ].Set( 1, 1 );
		vbs[ 3 ].Set( 1, -1 );
		int		counter	= 0;
		// counter runs from 1 to 59, so the loop lasts 59 frames.
		while( ++counter < 60 ) {
			// The angle is in degrees, 0.11 more each frame.
			Quaternion	q	= Quaternion.Euler( 0, 0, rot += 0.11f );
			if( counter < 10 ) {
				bAlpha			+= 0.1f;
				l_blurMat.color	= new Color( bAlpha, bAlpha, bAlpha, 1 );
				// Over frames 1 to 9 the blur brightens to 0.9 while capture alpha falls from 0.9
				// to 0.18.
				l_capMat.color	= new Color( 1, 1, 1, cAlpha += -0.08f );
			}
			int 		id	= 0;
			for( int ix = 0; ix < 4; ++ix ) {
				// Later copies move faster and sit deeper; e.g. counter 30 with ix 3 gives an
				// offset of (-0.18, -0.06).
				float	ft		= 10 * ( ix + 1 );
				Vector3	v;
				v.x				= ( float ) counter * ft * 3.0f * -0.00005f;
				v.y				= ( float ) counter * ft * -0.00005f;
				v.z				= ix * 0.1f;
				// Flips the signs so each copy heads to a different diagonal: ix 0 right-down, 1
				// right-up, 2 left-up, 3 left-down.
				switch( 3 - ix ) {
				case 1:
					v.x			= + v.x;
					v.y			= - v.y;
					break;
				case 2:
					v.x			= - v.x;
					v.y			= - v.y;
					break;
				case 3:
					v.x			= - v.x;
					v.y			= + v.y;
					break;
				}
				for( int iy = 0; iy < 4; ++id, ++iy ) {
					vt[ id ]	= q * vbs[ iy ] + v;
				}
			}
			
			if( counter >= 30 && fade > 0.0f ) {
				fade	-= 1.0f / 30.0f;
				if( fade < 0 ) {
					fade	= 0;
				}
				l_capMat.color	= new Color( fade, fade, fade, cAlpha );
			}
			
			l_mesh.vertices	= vt;
			
			yield return 0;
		}

		l_bBlur						= false;
			
		Fade.SetLayer( 0 );
		Fade.SetFadeOutBlack( 0 );
		yield return 0;

		l_mesh.Clear();
		l_self.renderer.enabled		= false;
		if( Field.m_camera != null ) {
			Field.m_camera.enabled	= true;
		} else {
			MainLoop.m_camera.enabled	= true;
		}
		TouchPad.m_camera.clearFlags	= CameraClearFlags.Depth;
		l_self.gameObject.active		= false;
	}
		
	/// <summary>
	/// Swirls the grid toward the centre while shrinking it. bReverse plays the second part
	/// backward, starting at frame 20 with a fade-in, and its end restores the scene.
	/// </summary>
	static System.Collections.IEnumerator Tabi( bool bReverse )
	{
		int		h_divX	= 16;
		// 16 columns and m_divY / 2 rows of shared vertices.
		int		h_divY	= m_divY >> 1;
		int		divX	= h_divX + 1;
		int		divY	= h_divY + 1;
		float	fy		= +1.0f;
		float	fv		= 1.0f;
		float	ax		= 2.0f / h_divX;
		float	ay		= 2.0f / h_divY;
		float	au		= 1.0f / h_divX;
		float	av		= -1.0f / h_divY;

		l_bBlurFirst	= l_bBlur = l_bCapture = true;
		yield return 0;

		int	i		= 0;

		int	vnm		= divX * divY + 4;
		Vector2[] uv	= new Vector2[ vnm ];
		int[] tri		= new int[ h_divX * h_divY * 6 ];
		Vector3[] vt	= new Vector3[ uv.Length ];
		Color32[] cl	= new Color32[ uv.Length ];
		if( bReverse ) {
			ax	= -ax;
			ay	= -ay;
		}
		for( int y = 0; y < divY; ++y ) {
			float fx	= -1.0f;
			float fu	= 0.0f;
			
			for( int x = 0; x < divX; ++x ) {
				vt[ i ].Set( fx, fy, 0.255f );
				uv[ i ].Set( fu, fv );
				cl[ i++ ]	= c_white;
				fx				+= ax;
				fu				+= au;
			}
			fy	-= ay;
			fv	+= av;
		}
		
		int	j	= i;

		vt[ i ].Set( -1.0f,  1.0f, 0.1f );
		vt[ i + 1 ].Set( -1.0f, -1.0f, 0.1f );
		vt[ i + 2 ].Set(  1.0f,  1.0f, 0.1f );
		vt[ i + 3 ].Set(  1.0f, -1.0f, 0.1f );
		uv[ i ].Set( 0.0f, 1.0f );
		uv[ i + 1 ].Set( 0.0f, 0.0f );
		uv[ i + 2 ].Set( 1.0f, 1.0f );
		uv[ i + 3 ].Set( 1.0f, 0.0f );

		i		= 0;
		for( int y = 0, u = 0, d = divX; y < h_divY; ++y, ++u, ++d ) {
			for( int x = 0; x < h_divX; ++x, ++u, ++d ) {
				tri[ i++ ]	= u;
				tri[ i++ ]	= u + 1;
				tri[ i++ ]	= d;
				tri[ i++ ]	= u + 1;
				tri[ i++ ]	= d + 1;
				tri[ i++ ]	= d;
			}
		}

		l_mesh.Clear();
		l_mesh.vertices				= vt;
		l_mesh.uv					= uv;
		l_mesh.colors32				= cl;
		l_mesh.subMeshCount			= 2;
		l_mesh.SetTriangles( tri, 0 );
		l_mesh.SetTriangles( new int[]{ j, j + 2, j + 1, j + 2, j + 3, j + 1 }, 1 );

		do {
			yield return 0;
		} while( l_bCapture );
		
		l_self.renderer.enabled				= true;
		TouchPad.m_camera.backgroundColor	= Color.black;
		TouchPad.m_camera.clearFlags		= CameraClearFlags.SolidColor;
		if( Field.m_camera != null ) {
			Field.m_camera.enabled	= false;
		} else {
			MainLoop.m_camera.enabled	= false;
		}

		int		fAlpha		= 4;
		float	bAlpha		= 0;
		// Forward: over the first 4 frames blur alpha climbs to 0.925 and capture alpha falls from
		// 0.76875 to 0.51875. Reverse: counter starts at 20, so the ramp covers frames 20 to 23.
		float	bAlphaAcc	= ( ( bReverse ) ? 0.975f : 0.925f ) / fAlpha;
		float	cAlpha		= 1.0f - bAlphaAcc;
		float	cAlphaAcc	= -0.25f / fAlpha;
		float	rotAcc		= -1.05f;
		float	time		= 0;
		float	timeAcc		= 1.0f / 60.0f;
		int		counter		= 0;
		if( bReverse ) {
			counter			= 20;
			ax				= -ax;
			ay				= -ay;
			// time starts at 1 - 20/60 ≈ 0.667 and runs back toward 0.
			time			= 1.0f - timeAcc * counter;
			timeAcc			= -timeAcc;
			cAlpha			= 0;
			cAlphaAcc		= 0.25f / fAlpha;
			fAlpha			+= counter;
			
			Fade.SetLayer( 0 );
			Fade.SetFadeIn( 30 );
		}
		while( counter <= 60 ) {
			float	fxt	= 1.0f;
			// The whole grid scales to half size at time 1.
			float	s	= 1.0f - ( 0.5f * time );
			if( counter < fAlpha ) {
				l_blurMat.color	= new Color( 1, 1, 1, bAlpha += bAlphaAcc );
				l_capMat.color	= new Color( 1, 1, 1, cAlpha += cAlphaAcc );
			}
			
			// In the forward run, from frame 30 both alphas shrink by amounts that grow with time.
			if( !bReverse && counter >= 30 ) {
				if( bAlpha > 0 ) {
					bAlpha		= bAlpha - time * 0.01f;
					if( bAlpha < 0.0f ) {
						bAlpha	= 0;
					}
				}
				if( cAlpha > 0 ) {
					cAlpha		= cAlpha - time * 0.075f;
					if( cAlpha < 0.0f ) {
						cAlpha	= 0;
					}
				}
				l_blurMat.color	= new Color( 1, 1, 1, bAlpha );
				l_capMat.color	= new Color( 1, 1, 1, cAlpha );
			}
			
			for( int iy = 0, id = 0; iy < divY; ++iy ) {
				float	fx	= -1.0f;
				float	fv2	= fxt * fxt;
				for( int ix = 0; ix < divX; ++ix ) {
					// ki is about 1.414 at the centre and 0 at the corners, so vertices near the
					// centre are pulled in and rotated harder, which gives the swirl.
					float	ki	= 1.4142f - Mathf.Sqrt( fx * fx + fv2 );
					float	kc	= ki * ki * time * 1.75f;
					float	kd	= ( ( rotAcc * time ) + ki * rotAcc * time );
					float	px	= ( fx - fx * kc ) * s;
					float	py	= ( fxt - fxt * kc ) * s;
					float	ks	= Mathf.Sin( kd );
					float	kx	= Mathf.Cos( kd );
					
					// A vertex pulled past the axis is held just on its own side; e.g. at the
					// centre with time 0.5, kc = 1.75 would flip px, so px becomes fx/10000.
					if( ( px < 0.0f && fx > 0.0f ) || ( px > 0.0f && fx < 0.0f ) ) {
						px	= fx / 10000.0f;
					}
					if( ( py < 0.0f && fxt > 0.0f ) || ( py > 0.0f && fxt < 0.0f ) ) {
						py	= fxt / 10000.0f;
					}
					vt[ id ].x		= px * kx - py * ks;
					vt[ id ].y		= px * ks + py * kx;
					fx				+= ax;
					++id;
				}
				fxt	-= ay;
			}
			time	+= timeAcc;
			
			l_mesh.vertices	= vt;
			
			yield return 0;
			
			++counter;
		}
		
		if( bReverse ) {
			l_bBlur						= false;

			yield return 0;

			l_mesh.Clear();
			l_self.renderer.enabled		= false;
			if( Field.m_camera != null ) {
				Field.m_camera.enabled	= true;
			} else {
				MainLoop.m_camera.enabled	= true;
			}
			TouchPad.m_camera.clearFlags	= CameraClearFlags.Depth;
			l_self.gameObject.active		= false;
		} else {
			l_blurMat.color			= Color.clear;
			l_capMat.color			= Color.clear;
		}
	}
		
	/// <summary>
	/// Renders the scene live into the capture every frame through the Custom/Pegasus shader on a
	/// curved grid, with blur feedback. It returns without FLAG_SCREEN_EFFECT and leaves the scene
	/// camera enabled.
	/// </summary>
	static System.Collections.IEnumerator Pegasus( bool bOut )
	{
		Camera		camera;
		
		if( Field.m_camera != null ) {
			camera	= Field.m_camera;
		} else {
			camera	= MainLoop.m_camera;
		}
		l_mesh.Clear();
		l_mesh.subMeshCount			= 2;
		int	vnm						= m_divX * m_divY;
		int	vl4						= ( vnm + 1 ) << 2;
		float	ax					= 2.0f / m_divX;
		float	ay					= 2.0f / m_divY * -1.0f;
		float	fy					= 1.0f;
		Vector3[] vtx				= new Vector3[ vl4 ];
		int	i						= 0;
		for( int y = 0; y < m_divY; ++y ) {
			float	fx				= -1.0f;
			float	ey				= fy + ay;
			for( int x = 0; x < m_divX; ++x ) {
				float	ex			= fx + ax;
				// z follows 0.5(cos x + cos y) - 0.3, so the grid bulges toward the centre.
				vtx[ i++ ].Set( fx, fy, 0.5f * ( Mathf.Cos( fx ) + Mathf.Cos( fy ) ) - 0.3f );
				vtx[ i++ ].Set( fx, ey, 0.5f * ( Mathf.Cos( fx ) + Mathf.Cos( ey ) ) - 0.3f );
				vtx[ i++ ].Set( ex, fy, 0.5f * ( Mathf.Cos( ex ) + Mathf.Cos( fy ) ) - 0.3f );
				vtx[ i++ ].Set( ex, ey, 0.5f * ( Mathf.Cos( ex ) + Mathf.Cos( ey ) ) - 0.3f );
				fx			= ex;
			}
			fy				= ey;
		}
		i	= vnm << 2 ;
		vtx[ i++ ].Set( -1.0f,  1.0f, 0.1f );
		vtx[ i++ ].Set( -1.0f, -1.0f, 0.1f );
		vtx[ i++ ].Set(  1.0f,  1.0f, 0.1f );
		vtx[ i++ ].Set(  1.0f, -1.0f, 0.1f );
		l_mesh.vertices				= vtx;
		int[] tri					= new int[ vnm * 6 ];
		i							= 0;
		int	j						= 0;
		int	v0						= 0;
		while( i < vnm ) {
			tri[ j++ ]				= v0;
			tri[ j++ ]				= v0 + 2;
			tri[ j++ ]				= v0 + 1;
			tri[ j++ ]				= v0 + 2;
			tri[ j++ ]				= v0 + 3;
			tri[ j++ ]				= v0 + 1;
			
			++i;
			v0						+= 4;
		}
		l_mesh.SetTriangles( tri, 0 );
		v0							= vnm << 2;
		l_mesh.SetTriangles( new int[]{ v0, v0 + 2, v0 + 1, v0 + 2, v0 + 3, v0 + 1 }, 1 );
		
		// It renders directly instead of through l_bCapture, because this code runs in
		// UpdateEffect's MoveNext after that method's capture step.
		camera.targetTexture		= l_capTex;
		camera.Render();
		
		camera.targetTexture		= l_blurTexs[ l_blurTexNum ];
		camera.Render();
		camera.targetTexture		= null;

		l_capMat.shader				= Shader.Find( "Custom/Pegasus" );
		l_blurMat.shader			= Shader.Find( "Custom/CaptureBlur2" );
		
		yield return 0;
		// The out variant runs 41 frames and the in variant 71.
		int cmax					= ( bOut ) ? 40 : 70;
		l_self.renderer.enabled		= true;
		TouchPad.m_camera.clearFlags	= CameraClearFlags.SolidColor;
		for( int ca = 0, cb = cmax; ca <= cmax; ++ca, --cb ) {
			float bias, blur, color;
			
			if( !bOut ) {
				bias				= ( float ) ca / ( float ) cmax * 0.18f;
				blur				= Mathf.Min( ( float ) ca / ( float ) ( cmax >> 2 ), 0.9f );
				// For the in variant, colour stays 1 until cb < 42 (ca > 28), then falls to 0 at
				// the end.
				color				= Mathf.Clamp( ( float ) cb / ( float ) ( ( cmax * 3 ) / 5 ), 0.0f, 1.0f );
				l_blurMat.color		= new Color( 1.0f, 1.0f, 1.0f, blur );
			} else {
				bias				= ( float ) cb / ( float ) cmax * 0.3f;
				blur				= Mathf.Clamp( ( float ) cb / ( float ) cmax, 0.0f, 0.9f );
				// For the out variant, colour rises to 1 over the first 10 frames while bias and
				// blur fall toward 0.
				color				= Mathf.Min( ( float ) ca / ( float ) ( cmax >> 2 ), 1.0f );
				l_blurMat.color		= new Color( color, color, color, blur );
			}
			l_capMat.color			= new Color( color, color, color, color );
			l_capMat.SetFloat( "_Bias", bias );
			
			l_blurMat.mainTexture	= l_blurTexs[ l_blurTexNum ];
			
			// The capture is refreshed every frame, so the scene keeps animating under the effect.
			camera.targetTexture	= l_capTex;
			camera.Render();
			camera.targetTexture	= null;

			l_blurTexNum			= ( l_blurTexNum + 1 ) & 1;
			TouchPad.m_camera.targetTexture	= l_blurTexs[ l_blurTexNum ];
			TouchPad.m_camera.Render();
			TouchPad.m_camera.targetTexture	= null;
			
			yield return 0;
		}

		// The blur is faded out by 0.1 per frame before the overlay camera's clear flags are
		// restored.
		while( l_blurMat.color.a > 0 ) {
			Color	c				= l_blurMat.color;
			
			if( ( c.a -= 0.1f ) < 0 ) {
				c.a	= 0;
			}
			l_blurMat.color			= c;
			
			yield return 0;
		}
		TouchPad.m_camera.clearFlags	= CameraClearFlags.Depth;
		
		l_mesh.Clear();
		l_self.renderer.enabled		= false;
		// The default shaders are restored so later effects find the materials as Start set them.
		l_capMat.shader				= Shader.Find( "Custom/Capture" );
		l_blurMat.shader			= Shader.Find( "Custom/CaptureBlur" );
		
		if( !bOut ) {
			Fade.SetLayer( 0 );
			Fade.SetFadeOutBlack( 0 );
		} else {
			Fade.SetLayer( 0 );
			Fade.SetFadeIn( 0 );
		}
		
		l_self.gameObject.active		= false;
	}
		
	/// <summary>
	/// Applies the Custom/Ido shader to a still capture on a grid with alternating diagonals, with
	/// blur feedback. The out variant starts under an instant black fade that then fades in; the in
	/// variant fades to black over its last 20 frames.
	/// </summary>
	static System.Collections.IEnumerator IDO( bool bOut )
	{
		int				divX		= m_divX;
		int				divY		= m_divY;
		int				quadNum		= divX * divY;

		Camera		camera;
		if( Field.m_camera != null ) {
			camera	= Field.m_camera;
		} else {
			camera	= MainLoop.m_camera;
		}
		// With bOut, the MoveNext inside ScreenEffect stops here; otherwise it runs on to the
		// yield after the mesh is built.
		if( bOut ) {
			Fade.SetLayer( 0 );
			Fade.SetFadeOutBlack( 0 );
			yield return 0;
		}
		l_mesh.Clear();
		l_mesh.subMeshCount			= 2;
		
		int				i			= 0;
		float	fy					= 1.0f;
		float	ax					= 2.0f / divX;
		float	ay					= 2.0f / divY * -1.0f;
		Vector3[] vtx				= new Vector3[ ( ( quadNum + 1 ) << 2 ) ];
		for( int y = 0; y < divY; ++y ) {
			float	fx				= -1.0f;
			float	ey				= fy + ay;
			for( int x = 0; x < divX; ++x ) {
				float	ex			= fx + ax;
				// Checkerboard cells swap vertex order so z 0.5 falls on alternating diagonal
				// corners.
				if( ( ( x + y ) & 1 ) == 0 ) {
					vtx[ i++ ].Set( fx, fy, 0.5f );
					vtx[ i++ ].Set( fx, ey, 0.0f );
					vtx[ i++ ].Set( ex, fy, 0.0f );
					vtx[ i++ ].Set( ex, ey, 0.5f );
				} else {
					vtx[ i++ ].Set( fx, ey, 0.0f );
					vtx[ i++ ].Set( fx, fy, 0.5f );
					vtx[ i++ ].Set( ex, ey, 0.5f );
					vtx[ i++ ].Set( ex, fy, 0.0f );
				}
				fx		= ex;
			}
			fy				= ey;
		}

		vtx[ i++ ].Set( -1.0f,  1.0f, 0.1f );
		vtx[ i++ ].Set( -1.0f, -1.0f, 0.1f );
		vtx[ i++ ].Set(  1.0f,  1.0f, 0.1f );
		vtx[ i++ ].Set(  1.0f, -1.0f, 0.1f );
		l_mesh.vertices				= vtx;
		int[] tri					= new int[ quadNum * 6 ];
		for( i = 0; i < quadNum; ) {
			int v0					= i << 2;
			tri[ i * 6 + 0 ]		= v0;
			tri[ i * 6 + 1 ]		= v0 + 2;
			tri[ i * 6 + 2 ]		= v0 + 1;
			tri[ i * 6 + 3 ]		= v0 + 2;
			tri[ i * 6 + 4 ]		= v0 + 3;
			tri[ i * 6 + 5 ]		= v0 + 1;
			++i;
		}
		l_mesh.SetTriangles( tri, 0 );
		i							= quadNum << 2;
		l_mesh.SetTriangles( new int[]{ i, i + 2, i + 1, i + 2, i + 3, i + 1 }, 1 );
		
		yield return 0;
		// The capture is taken once, so the scene stays frozen during the effect.
		camera.targetTexture		= l_capTex;
		camera.Render();
		camera.targetTexture		= l_blurTexs[ l_blurTexNum ];
		camera.Render();
		camera.targetTexture		= null;

		yield return 0;
		
		int 	cmax	= 60;
		l_capMat.shader		= Shader.Find( "Custom/Ido" );
		l_capMat.color		= Color.white;
		l_blurMat.shader	= Shader.Find( "Custom/CaptureBlur2" );
		if( !bOut ) {
			l_blurMat.color		= new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		} else {
			Fade.SetLayer( 0 );
			Fade.SetFadeIn( 20 );
			l_blurMat.color		= new Color( 1.0f, 1.0f, 1.0f, 0.6f );
		}
		TouchPad.m_camera.clearFlags	= CameraClearFlags.SolidColor;
		l_self.renderer.enabled	= true;
		for( int ca = 0, cb = cmax; ca <= cmax; ++ca, --cb ) {
			// Small oscillating offsets for the shader; e.g. ca 15 gives 0.05 * sin(1.5) / π ≈
			// 0.0159.
			float	biasA	= 0.05f * ( Mathf.Sin( ca * 0.1f ) / 3.1415927f );
			float	biasB	= 0.05f * ( Mathf.Cos( cb * 0.1f ) / 3.1415927f );
			float	blur;
			
			if( !bOut ) {
				float	t	= Mathf.Min( ( float ) ca / ( float ) ( cmax >> 2 ), 1.0f );
				
				biasA		*= t;
				biasB		*= t;
				blur		= Mathf.Min( t, 0.6f );
				// At ca 40 a 20-frame fade to black starts, finishing with the loop.
				if( ca == cmax - 20 ) {
					Fade.SetLayer( 0 );
					Fade.SetFadeOutBlack( 20 );
				}
			} else {
				// For the out variant, t stays 1 until cb < 30 and then eases to 0.
				float	t	= Mathf.Min( ( float ) cb / ( float ) ( cmax >> 1 ), 1.0f );
				
				biasA		*= t;
				biasB		*= t;
				blur		= Mathf.Min( t, 0.6f );
			}
			l_capMat.SetFloat( "_BiasA", biasA );
			l_capMat.SetFloat( "_BiasB", biasB );
			l_blurMat.color			= new Color( 1.0f, 1.0f, 1.0f, blur );
			l_blurMat.mainTexture	= l_blurTexs[ l_blurTexNum ];
			
			l_blurTexNum			= ( l_blurTexNum + 1 ) & 1;
			TouchPad.m_camera.targetTexture	= l_blurTexs[ l_blurTexNum ];
			TouchPad.m_camera.Render();
			TouchPad.m_camera.targetTexture	= null;
			
			yield return 0;
		}

		TouchPad.m_camera.clearFlags	= CameraClearFlags.Depth;
		
		l_mesh.Clear();
		l_self.renderer.enabled	= false;
		l_capMat.shader			= Shader.Find( "Custom/Capture" );
		l_blurMat.shader		= Shader.Find( "Custom/CaptureBlur" );
		l_self.gameObject.active	= false;
	}

	/// <summary>
	/// Swaps the renderer to a single mask material and builds two 8-triangle fans around vertices
	/// 4 and 10. It uses no coroutine, so the mask stays until ReleaseMaskEffect.
	/// </summary>
	void SetupMaskEffect()
	{
		Material[]		ma	= new Material[ 1 ];
		ma[ 0 ]				= new Material( Shader.Find( "Custom/ScreenMask" ) );
		ma[ 0 ].mainTexture	= Resources.Load( "etc/ccmsk" ) as Texture;
		gameObject.active	= true;
		l_mesh.Clear();
		l_mesh.subMeshCount	= 1;
		// The screen aspect is used directly as a y coordinate for the middle rows.
		float	asp	= ( float ) Screen.width / ( float ) Screen.height;
		Vector3[] vt	= new Vector3[ 15 ];
		vt[ 0 ].Set( -1, 1, 0 );
		vt[ 1 ].Set( 0, 1, 0 );
		vt[ 2 ].Set( 1, 1, 0 );
		vt[ 3 ].Set( -1, asp, 0 );
		vt[ 4 ].Set( 0, asp, 0 );
		vt[ 5 ].Set( 1, asp, 0 );
		vt[ 6 ].Set( -1, 0, 0 );
		vt[ 7 ].Set( 0, 0, 0 );
		vt[ 8 ].Set( 1, 0, 0 );
		vt[ 9 ].Set( -1, -asp, 0 );
		vt[ 10 ].Set( 0, -asp, 0 );
		vt[ 11 ].Set( 1, -asp, 0 );
		vt[ 12 ].Set( -1, -1, 0 );
		vt[ 13 ].Set( 0, -1, 0 );
		vt[ 14 ].Set( 1, -1, 0 );
		l_mesh.vertices	= vt;
		
		Vector2[] uv	= new Vector2[ 15 ];
		// u goes 0, 1, 0 across each row, so the texture is mirrored about the centre column.
		uv[ 0 ].Set( 0, 1 );
		uv[ 1 ].Set( 1, 1 );
		uv[ 2 ].Set( 0, 1 );
		uv[ 3 ].Set( 0, 1 );
		uv[ 4 ].Set( 1, 1 );
		uv[ 5 ].Set( 0, 1 );
		uv[ 6 ].Set( 0, 0 );
		uv[ 7 ].Set( 1, 0 );
		uv[ 8 ].Set( 0, 0 );
		uv[ 9 ].Set( 0, 1 );
		uv[ 10 ].Set( 1, 1 );
		uv[ 11 ].Set( 0, 1 );
		uv[ 12 ].Set( 0, 1 );
		uv[ 13 ].Set( 1, 1 );
		uv[ 14 ].Set( 0, 1 );
		l_mesh.uv		= uv;
		
		l_mesh.SetTriangles( new int[]{
		4, 0, 1, 4, 1, 2, 4, 2, 5, 4, 5, 8, 4, 8, 7, 4, 7, 6, 4, 6, 3, 4, 3, 0,
		10, 6, 7, 10, 7, 8, 10, 8, 11, 10, 11, 14, 10, 14, 13, 10, 13, 12, 10, 12, 9, 10, 9, 6
		}, 0 );
		renderer.materials	= ma;
		renderer.enabled	= true;
	}
	
	void ReleaseMaskEffect()
	{
		renderer.enabled	= false;
		// The texture is read from the material before the material is destroyed; reading it
		// afterwards would fail.
		Resources.UnloadAsset( renderer.sharedMaterial.mainTexture );
		Destroy( renderer.sharedMaterial );
		renderer.material	= null;
		l_mesh.Clear();
		// The capture and blur pair is put back so later effects' two submeshes find their
		// materials.
		renderer.materials	=  new Material[]{ l_capMat, l_blurMat };
		gameObject.active	= false;
		
	}
}
