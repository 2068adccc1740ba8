/*
 * Turns raw touches into a virtual gamepad bitmask, using an on-screen move pad, a rotation bar
 * along the bottom and a set of menu buttons. Awake sets the static singleton l_self and the
 * camera. Start waits for the pause flag to clear, builds the bar and buttons, places them with
 * SetPadPos and only then installs factUpdate as the Update or FixedUpdate body. Each frame
 * factUpdate refreshes m_pad and casts the touch as m_pressRay. A per-touch state machine
 * (ePadState), fixed by what the first frame hit, then writes the shared statics m_press (held
 * bits) and m_toggle (bits new this frame). RawPad keeps one touch's data and derives press and
 * toggle edges from its phase.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0660

/// <summary>
/// タッチ画面用の仮想コントローラ.
/// 
/// パッドは固定座標かつアナログ操作風。
/// タッチ入力からパッド・ボタンの入力状態を生成する。
/// </summary>
public class TouchPad : MonoBehaviour
{
	public Collider		m_siColDebug;		// カメラよりの矩形パッド部分
	public Collider		m_siColMove;
	/// <summary>
	/// MoveCheck moves this knob to the pad position plus the clamped touch offset; releases and
	/// re-enabling reset it to local forward * c_MoveThreshold.
	/// </summary>
	public Transform    m_siMovePad;		// xz平面のパッド座標
	public Renderer		m_siMoveCurNormal;  // 通常の十字マーカ
	public Transform	m_siMoveCurBS;		// ブラシストローク風の大きくすると透明になる十字
	public Renderer m_siMoveCurLight;		// 通常の十字マーカーの前に表示する
	/// <summary>
	/// MoveCheck rotates this about z to face the current octant. SetPadBlink tests its renderer to
	/// decide whether the cursor markers are showing.
	/// </summary>
	public Transform	m_siMoveDirs;		// xz平面に対する向き
	public Renderer		m_siMoveDirLight;	// 正八角形の各方向(明)
	public Renderer		m_siMoveDirNormal;	// 正八角形の各方向(暗)

	/// <summary>
	/// Width of the rotation bar built in Start, and twice l_orthoImm.
	/// </summary>
	public const float	SCREEN_WIDTH_SIZE = 450f;

	/// <summary>
	/// Each constant is one distinct bit, so inputs combine with OR and are tested with AND in
	/// m_press and m_toggle.
	/// </summary>
	public const int PAD_NONE	= 0x0000;
	public const int PAD_U		= 0x0001;
	public const int PAD_D		= 0x0002;
	public const int PAD_L		= 0x0004;
	public const int PAD_R		= 0x0008;
	public const int PAD_BL		= 0x0010;
	public const int PAD_BR		= 0x0020;
	public const int PAD_FL		= 0x0040;
	public const int PAD_FR		= 0x0080;
	public const int PAD_ANY	= 0x0100;
	public const int PAD_A		= 0x0200;
	public const int PAD_B		= 0x0400;
	public const int PAD_X		= 0x0800;
	public const int PAD_Y		= 0x1000;
	public const int PAD_START	= 0x2000;
	public const int PAD_SELECT = 0x4000;
	public const int PAD_DEBUG	= 0x8000;

	/// <summary>
	/// The parts share no bits, so + acts like OR: PAD_UDLR is 0x000F, PAD_BLR is 0x0030 and
	/// PAD_ALL is 0x003F.
	/// </summary>
	public const int PAD_UDLR	= PAD_U + PAD_D + PAD_L + PAD_R;
	public const int PAD_BLR	= PAD_BL + PAD_BR;
	public const int PAD_ALL	= PAD_UDLR + PAD_BLR;

	/// <summary>
	/// The PPOS release steps through these with (pos + 1) &amp; 3, so the order is LEFT,
	/// CENTER_LEFT, RIGHT, CENTER_RIGHT, then LEFT again. SetPadPos pushes only the even values
	/// sideways by the size spacing.
	/// </summary>
	public const int PAD_POS_LEFT   = 0;
	public const int PAD_POS_CENTER_LEFT = 1;
	public const int PAD_POS_RIGHT  = 2;
	public const int PAD_POS_CENTER_RIGHT = 3;

	public static Camera	m_camera;

	/// <summary>
	/// Bits held this frame. They are rebuilt from zero on every processed frame, and a release
	/// sets them for one frame only.
	/// </summary>
	public static int m_press;
	/// <summary>
	/// Bits set in m_press this frame but not last frame, plus any m_externalToggle bits.
	/// </summary>
	public static int m_toggle;

	public static int m_externalToggle;	// @SendKey利用の外部入力。フレームの最後でm_toggleへ反映後、リセットされる.
	/// <summary>
	/// Ray of the current touch from m_camera. It keeps its last value after release, and
	/// GetPressRay and GetToggleRay copy it.
	/// </summary>
	public static Ray m_pressRay = new Ray( Vector3.zero, Vector3.up );

	public static bool m_bVisible = true;
	public static bool m_bPressESC;
	public static bool m_bToggleESC;
	public static RawPads m_pad = new RawPads();

	/// <summary>
	/// AdjustCameraOrtho sets orthographicSize to this over the aspect. Half the visible width is
	/// size * aspect = 225, so the screen is always 450 units wide. For example, aspect 16/9 gives
	/// size 126.5625.
	/// </summary>
	public const float l_orthoImm = 225f;
	private ePadState l_state = ePadState.NONE;
	/// <summary>
	/// Set in Awake. Every static method here dereferences it, so none may run before Awake.
	/// </summary>
	private static TouchPad l_self=null;
	/// <summary>
	/// Last mode given to SetInputMode. factUpdate re-applies it when a system lock ends.
	/// </summary>
	private static int l_inputMode=0;

	private const float c_MoveRingLimit = 56f;		// 画面左下から進行方向への方向ベクトル基準値
	private const float c_MoveReversLimit = 8f;		// 方向ベクトルの引き戻し基準
	private const float c_MoveBeginLimit = 16f;		// 下記二つとの論理和が入力開始点からの引き戻し基準
	private const float c_MoveThreshold = 10f;

	private const float	c_AnyThreshold = 8f;
	private const float c_padColRad = 95f;
	private const float c_PadBaseScaleXY = 0.63f;	// デフォルトサイズのパッド画像のスケール
	private const float c_moveNakaLimit = 36.5f;

	/// <summary>
	/// Indexed by pad size 0 to 3. Size 3 is nearly zero, which shrinks the pad collider radius to
	/// 0.0095.
	/// </summary>
	private static float[] c_PadScaleTBL={1.225f,1f,0.775f,0.0001f};

	private const float c_RotThreshold = 8f;	// ローリング最小値
	private const float ROT_ICONSIZE = 0.85f;
	/// <summary>
	/// Rotation bar hits with x below -160 or above 160 count as the end arrows (icons at ±198).
	/// Anything between counts as the middle.
	/// </summary>
	private const float ROT_PRESS_HIT_X = 160f;	// ローリング右端判定値
	/// <summary>
	/// Reused by state. In MOVE_BEGIN it holds the start distance from the pad centre, in MOVE2 the
	/// drag length, and in ROT_OR_FLICK the start x. After a flick it is set to 60, which exceeds
	/// c_rotResetWidth.
	/// </summary>
	private static float l_rotStart=0f;
	/// <summary>
	/// World xz of where the touch began. In MOVE2 it is the centre of the floating pad.
	/// </summary>
	private static Vector2 l_prsStart = Vector2.zero;

	private MenuParts l_RotBar;

	/// <summary>
	/// True while the touch has not yet moved far enough to count as a drag. If it is still true on
	/// release in the ANY or move states, the touch reports PAD_ANY as a tap.
	/// </summary>
	private static bool l_NoMove = false;

	/// <summary>
	/// Both start as no-ops. Start swaps exactly one for factUpdate, so input runs in Update or in
	/// FixedUpdate but never both, and never before the buttons exist.
	/// </summary>
	private UpdateMethod l_updateMethod = new UpdateMethod( noworkMethod );
	private UpdateMethod l_fixedupdateMethod = new UpdateMethod( noworkMethod );

	private MenuParts l_btPadPos;
	private MenuParts l_btCommand;
	private MenuParts l_btMap;
	private MenuParts l_btTalk;
	private MenuParts l_btExtra;

	/// <summary>
	/// The button hit at touch start, and whether the touch is still over it. A KEY or PPOS release
	/// only acts when l_bHit is true.
	/// </summary>
	private MenuParts l_hitButton;
	private bool	l_bHit;

	private bool	l_bSystemLock;	// システムメッセージ表示時、パッドを見かけ上非表示にする
	/// <summary>
	/// SetInputMode stores the opposite of IsTouchDir here. That makes the next factUpdate see a
	/// change and run its enable branch, which re-applies visibility and button enables.
	/// </summary>
	private bool	l_bEnablePad;	// システムメッセージ表示時以外で操作不可になる

	private delegate void UpdateMethod();
	private static void noworkMethod()
	{
	}

	private void Update()
	{
		l_updateMethod();
	}
	private void FixedUpdate()
	{
		l_fixedupdateMethod();
	}

	/// <summary>
	/// These are static, so the chosen layout persists. The defaults are CENTER_LEFT and size index
	/// 1, which is scale 1.
	/// </summary>
	private static int l_padPos=TouchPad.PAD_POS_CENTER_LEFT;
	private static int l_padSize=1;

	/// <summary>
	/// These are in the same order as the rows of s_InputModeTable.
	/// </summary>
	private const int MODE_NORMAL	  = 0;
	private const int MODE_HYOUTAN	  = 1;
	private const int MODE_BED		  = 2;
	private const int MODE_SUBMARINE  = 3;
	private const int MODE_PEGASUS	  = 4;
	private const int MODE_PEGASUS_EX = 5;

	/// <summary>
	/// Acts only on a real change and restarts the blink cycle. The cursor renderers are swapped
	/// only while the direction octagon renderer is enabled; otherwise SetVisibleColMove applies
	/// l_padBlink when the pad is next shown.
	/// </summary>
	public static void SetPadBlink( bool bBlink )
	{
		if( l_padBlink != bBlink )
		{
			l_padBlink = bBlink;
			l_padBlinkTime = 0f;
			l_padBlinkFlip = false;
			if( l_self.m_siMoveDirs.renderer.enabled )
			{
				l_self.m_siMoveCurNormal.enabled = (m_bVisible & (!l_padBlink));
				l_self.m_siMoveCurBS.renderer.enabled = (m_bVisible & (l_padBlink));
				l_self.m_siMoveCurLight.enabled = (m_bVisible & (l_padBlink));
			}
		}

	}
	/// <summary>
	/// Acts only on a change. Clearing m_press and m_toggle stops a held input from surviving the
	/// switch.
	/// </summary>
	public static void SetActivity( bool bEnable )
	{
		if( l_self.gameObject.active != bEnable )
		{
			l_self.gameObject.SetActiveRecursively( bEnable );
			m_press = m_toggle = 0;
		}
	}

	/// <summary>
	/// Ray is a struct, so the caller gets a copy. When nothing is pressed, ray is left untouched.
	/// </summary>
	public static bool GetPressRay( ref Ray ray )
	{
		if( m_pad.bIsPress )
		{
			ray = m_pressRay;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Same as GetPressRay, but only on the update where m_pad reports a toggle.
	/// </summary>
	public static bool GetToggleRay( ref Ray ray )
	{
		if( m_pad.bIsToggle )
		{
			ray = m_pressRay;
			return true;
		}
		return false;
	}

	public static bool IsTouchPress()
	{
		return m_pad.bIsPress;
	}

	/// <summary>
	/// [1,1] is read before the size changes. For a standard orthographic projection it is 1/old
	/// size, so fH becomes new size / old size, and the debug collider's local y is scaled by that
	/// ratio.
	/// </summary>
	public static void AdjustCameraOrtho()
	{
		Camera c = l_self.camera;

		float fH = c.projectionMatrix[1,1];
		c.orthographicSize = l_orthoImm * (1f/c.aspect);

		fH *=c.orthographicSize;

		Vector3 v = l_self.m_siColDebug.transform.localPosition;
		v.y *= fH;
		l_self.m_siColDebug.transform.localPosition = v;
	}
	///////////////////////////////////////////////////////
	/// <summary>
	/// メニューボタンを生成して自身の子にする
	/// pivotIndent, posIndent は画面上の基準位置
	/// </summary>
	public static MenuParts CreateMenuButton( short key, int no, int pivotIndent, int posIndent
		, float x, float y, float z
		, float size, string name, float iconSize = 0f )
	{
		// Base size is 40 x 32 scaled by size. An iconSize of 0 selects the default 1.2. Parenting
		// to l_self ties the button to this object, which survives scene loads.
		MenuParts p = MenuParts.CreateButton( 40f * size, 32f * size, -1, key );

		if( iconSize == 0f )
		{
			iconSize = 1.2f;
		}
		p.ChangeParts( 3 );
		p.AddIcon( eIndent.Center, 0f, 4f, 0f, no, false, iconSize );
		p.Build( pivotIndent, eIndent.CalcScreenPosition( posIndent, x, y, z ), null );
		p.transform.parent = l_self.transform;
		return p;
	}

	private const int   c_btnUpspc = -12;

	private const float c_btnTalkScale = 0.775f;
	private const float c_btnSwapScale = 0.55f;

	private const float c_btnExtraY = 368f;
	private const float c_btnCMD_Y = 278f;
	private const float c_btnTalkY = 188f;
	private const float c_btnSwapY = 104.5f;

	private const float c_btnCMD_X = 44f;
	private const float c_btnTalkX = 39.5f;
	private const float c_btnSwapX = 35f;
	private const int c_btnDepth = -32;

	private const float c_padPosX=120f;
	private const float c_padPosY=134.5f;

	/// <summary>
	/// Waits one frame at a time while FLAG_PAUSE is set. factUpdate is installed last because it
	/// and SetPadPos use the rotation bar and buttons created here.
	/// </summary>
	private IEnumerator Start()
	{
		while( (Global.Flag & Global.FLAG_PAUSE) != 0 )
		{
			yield return 0;
		}

		// A full-width bar 12 units tall, with arrow icons at ±198, outside the ±160 end-hit limit
		// used by factUpdate.
		l_RotBar = MenuParts.CreateButton( SCREEN_WIDTH_SIZE, 12f, -1, 0 );
		l_RotBar.ChangeParts( 3, true );
		l_RotBar.AddContiguousIcon( eIndent.Center, 0f, 4f, 1f, 42, 3, 1, false, ROT_ICONSIZE);
		l_RotBar.AddIcon( eIndent.Center, -198f, 4f, 1f, 0, false, ROT_ICONSIZE );
		l_RotBar.AddIcon( eIndent.Center, 198f, 4f, 1f, 1, false, ROT_ICONSIZE );
		l_RotBar.Build( eIndent.CenterBottom, eIndent.CalcScreenPosition( eIndent.CenterBottom, 0f, c_btnDepth, -4f ), null );
		l_RotBar.transform.parent = transform;

		l_btExtra   = CreateMenuButton( PAD_START, 52, eIndent.Center, eIndent.RightBottom, c_btnCMD_X, c_btnDepth, c_btnExtraY, 1f, "Extra Button" );
		l_btMap     = CreateMenuButton( PAD_Y, 3, eIndent.CenterTop, eIndent.RightTop, c_btnCMD_X, c_btnDepth, c_btnUpspc, 1f, "Map Button" );
		l_btCommand = CreateMenuButton( PAD_X, 4, eIndent.Center, eIndent.RightBottom, c_btnCMD_X, c_btnDepth, c_btnCMD_Y, 1f, "Command Button" );
		l_btTalk    = CreateMenuButton( PAD_B,15, eIndent.Center, eIndent.RightBottom ,c_btnTalkX, c_btnDepth, c_btnTalkY, c_btnTalkScale,"Talk Button", 1f );
		l_btPadPos  = CreateMenuButton( PAD_NONE,17, eIndent.Center, eIndent.RightBottom ,c_btnSwapX, c_btnDepth, c_btnSwapY, c_btnSwapScale,"PadPos Button", 1f );

		// Places the new buttons and pad for the stored position and size.
		SetPadPos( l_padPos, l_padSize );

		if(Boot.s_useFixedUpdate)
		{
			l_fixedupdateMethod = new UpdateMethod( factUpdate );
		}else{
			l_updateMethod = new UpdateMethod( factUpdate );
		}
	}
	/// <summary>
	/// Example: LEFT with size 2 (scale 0.775) gives rX -1, spc 18, padX -120 - 18 = -138 and padY
	/// 134.5 - 18 = 116.5. The collider radius becomes 73.625 and s_MoveRingLimit becomes 43.4.
	/// </summary>
	public void SetPadPos( int pos, int size )
	{
		float padX = pos == TouchPad.PAD_POS_LEFT ? -c_padPosX : pos == PAD_POS_RIGHT ? c_padPosX : 0f;
		float padY = c_padPosY;
		float rX;
		float scl = c_PadScaleTBL[size];
		float spc;
		int topIndent,bottomIndent;

		// Right-side pad positions anchor the buttons to the left indents, and left or centre-left
		// positions anchor them to the right. rX flips the sign of every x offset.
		if( pos == PAD_POS_RIGHT || pos == PAD_POS_CENTER_RIGHT )
		{
			rX = 1f;
			topIndent = eIndent.LeftTop;
			bottomIndent = eIndent.LeftBottom;
		}
		else
		{
			rX = -1f;
			topIndent = eIndent.RightTop;
			bottomIndent = eIndent.RightBottom;
		}

		// spc is 0 at scale 1, 18 at 0.775 and -18 at 1.225. Larger pads therefore move up and, at
		// edge positions, inward.
		spc = 80f - 80f * scl;

		if( (pos & 1) == 0 )
		{
			padX += spc * rX;
		}
		padY -= spc;

		((SphereCollider)(m_siColMove.collider)).radius = scl * c_padColRad;

		// At size 3 the thresholds keep their base values rather than shrinking toward zero,
		// because MoveCheck still uses them for the floating pad entered from ANY.
		if( size == 3 )
		{
			s_MoveRingLimit = c_MoveRingLimit;
			s_MoveReversLimit = c_MoveReversLimit;
			s_MoveBeginLimit = c_MoveBeginLimit;
			s_MoveThreshold = c_MoveThreshold;
			s_AnyThreshold = c_AnyThreshold;
			s_moveNakaLimit = c_moveNakaLimit;
			scl *= c_PadBaseScaleXY;
			m_siColMove.transform.localScale = new Vector3( scl, scl, scl );
		}
		else
		{
			s_MoveRingLimit =  scl * c_MoveRingLimit;
			s_MoveReversLimit = scl * c_MoveReversLimit;
			s_MoveBeginLimit = scl * c_MoveBeginLimit;
			s_MoveThreshold = scl * c_MoveThreshold;
			s_AnyThreshold = scl * c_AnyThreshold;
			s_moveNakaLimit = scl * c_moveNakaLimit;
			scl *= c_PadBaseScaleXY;
			// The z scale is the inverse of the table value, for example 1/0.775 ≈ 1.29 at size 2.
			m_siColMove.transform.localScale = new Vector3( scl, scl, 1f/c_PadScaleTBL[size] );
		}

		m_siColMove.transform.position = eIndent.CalcScreenPosition( eIndent.CenterBottom, padX, 0f,    padY );
		l_btExtra.transform.position   = eIndent.CalcScreenPosition( bottomIndent,  c_btnCMD_X * rX, c_btnDepth, c_btnExtraY );
		l_btMap.transform.position     = eIndent.CalcScreenPosition( topIndent,  c_btnCMD_X * rX, c_btnDepth, c_btnUpspc );
      	l_btCommand.transform.position = eIndent.CalcScreenPosition( bottomIndent,  c_btnCMD_X * rX, c_btnDepth, c_btnCMD_Y );
		l_btTalk.transform.position    = eIndent.CalcScreenPosition( bottomIndent,  c_btnTalkX * rX, c_btnDepth, c_btnTalkY );
		l_btPadPos.transform.position  = eIndent.CalcScreenPosition( bottomIndent,  c_btnSwapX * rX, c_btnDepth, c_btnSwapY );
	}

	public static void SetPosPadSize( int pos, int size )
	{
		// Stores pos and size before applying them, so PPOS cycling and later calls start from
		// this layout.
		l_self.SetPadPos( l_padPos = pos, l_padSize = size );
	}

	///////////////////////////////////////////////////////
	/// <summary>
	/// 方向ごとのパッドビット 1:上 2:下 4:左 8:右
	/// </summary>
	private static int[] c_padDirTable=
	{
		  4, 6, 2,
		 10, 8, 9,
		  1, 5	
	};

	/// <summary>
	/// On release in ROT_OR_FLICK, a tap counts only if the touch began within 20 units of x = 0
	/// and no flick replaced l_rotStart.
	/// </summary>
	private const float c_rotResetWidth = 20f;
	/// <summary>
	/// 拡張モード変更時
	/// </summary>
	public static void SetInputMode( int mode )
	{
		// mode must be 0 to 5, a row index of s_InputModeTable. Column 0 controls the extra
		// button, column 1 the command button and column 2 the talk button.
		bool	bExtra = (TouchPad.s_InputModeTable[mode,0] != 0);

		l_self.l_btExtra.gameObject.SetActiveRecursively( bExtra );

		l_self.l_btMap.gameObject.SetActiveRecursively( ( Global.Flag & Global.FLAG_TOUCH_MAP ) != 0 );

		l_self.l_btCommand.gameObject.SetActiveRecursively( s_InputModeTable[mode,1] != 0 && ( Global.Flag & Global.FLAG_MENU_OFF ) == 0 );

		l_self.l_btTalk.gameObject.SetActiveRecursively( s_InputModeTable[mode,2] != 0 );

		l_self.l_btPadPos.gameObject.SetActiveRecursively( true );

		l_self.l_RotBar.gameObject.SetActiveRecursively( ( Global.Flag & Global.FLAG_TOUCH_ROT ) != 0 );

		l_self.l_bEnablePad = !IsTouchDir();

		if( bExtra )
		{
			// Extra button icon is 51 + table value, so values 1 to 3 give icons 52 to 54; Start
			// builds the button with 52.
			l_self.l_btExtra.m_list[1].m_intChanger( ( 51 + s_InputModeTable[mode,0] ) );
		}

		// Modes 4 and 5 give the command button key 0, so its KEY release reports no bits.
		l_self.l_btCommand.m_gamepad = (short)(mode>=4 ? 0 : PAD_X);
		l_inputMode = mode;
	}
	private void IconVisible(bool bShow)
	{
		l_btExtra.renderer.enabled   = bShow;
		l_btMap.renderer.enabled     = bShow;
		l_btCommand.renderer.enabled = bShow;
		l_btTalk.renderer.enabled    = bShow;
		l_btPadPos.renderer.enabled  = bShow;
	}

	/// <summary>
	/// True only when, among the bits of flags, FLAG_PLAYER_LOCK, FLAG_GUI_LOCK and FLAG_SYSTEM_GUI_LOCK,
	/// Global.Flag has exactly the bits in flags set.
	/// </summary>
	private static bool IsEnable( int flags=0 )
	{ return (( Global.Flag & ( flags | Global.FLAG_PLAYER_LOCK|Global.FLAG_GUI_LOCK|Global.FLAG_SYSTEM_GUI_LOCK ) ) == flags ); }
	/// <summary>
	/// True only when FLAG_TOUCH_DIR is set and none of the three lock flags are.
	/// </summary>
	private static bool IsTouchDir()
	{ return IsEnable( Global.FLAG_TOUCH_DIR ); }

	/// <summary>
	/// Runtime copies of the thresholds, rewritten by SetPadPos for the current pad size.
	/// </summary>
	private static  float s_MoveRingLimit = c_MoveRingLimit;
	private static  float s_MoveReversLimit = c_MoveReversLimit;
	private static  float s_MoveBeginLimit = c_MoveBeginLimit;
	private static  float s_MoveThreshold = c_MoveThreshold;
	private static  float s_AnyThreshold = c_AnyThreshold;

	/// <summary>
	/// Runs before Start, so l_self, m_camera and eIndent are ready for CreateMenuButton and
	/// SetPadPos. The pad stays hidden until factUpdate's enable branch shows it.
	/// </summary>
	private void Awake()
	{
		l_self = this;
		m_camera = this.camera;
		SetVisibleColMove( false );

		eIndent.Init();

		DontDestroyOnLoad( gameObject );
	}

	private static float s_moveNakaLimit = c_moveNakaLimit;

	/// <summary>
	/// Indexed [mode, column]. Non-zero means the button is shown; in column 0 the value also
	/// selects the icon.
	/// </summary>
	private static int[,] s_InputModeTable=
	{
	//   ex cmd  talk
		{0	,1  ,1},	// 移動モード        
		{1	,1  ,1},	// ひょうたんモード
		{0	,0  ,0},	// ベッドモード
		{2  ,1  ,1},	// 潜水艦モード
		{0	,0	,1},	// ペガサスモード
		{3	,0	,1},	// ペガサス特殊               

	};
	private void SetVisibleColMove(bool bShow)
	{
		// The lit octagon shows when any direction bit is held, the dark one otherwise. l_padBlink
		// swaps the normal cursor for the brush-stroke and light cursors.
		bool bP = ((m_press & PAD_UDLR) != 0);

		m_siColMove.enabled = bShow;
		m_siColMove.renderer.enabled = bShow;

		m_siMoveCurNormal.enabled = (bShow & (!l_padBlink));
		m_siMoveCurBS.renderer.enabled = (bShow & (l_padBlink));
		m_siMoveCurLight.enabled = (bShow & (l_padBlink));

		m_siMoveDirs.renderer.enabled = bShow;
		m_siMoveDirLight.enabled = (bShow & (bP));
		m_siMoveDirNormal.enabled = (bShow & (!bP));
	}
	private static bool l_padBlink = false;
	private static bool l_padBlinkFlip = false;
	private static float l_padBlinkTime = 0f;
	private const float MOVE_WAIT_TIME = 0.5f;
	private const float MOVE_WAIT_PARAM = 2f;
	private const float MOVE_LIMIT_ALPHA = 0.4f;

	/// <summary>
	/// centerPos is the pad position, or the touch start point for the floating pad. Only the xz
	/// distance L matters.
	/// </summary>
	private void MoveCheck( bool begin, ref int prs, Vector3 centerPos )
	{
		Vector3 v = m_pressRay.origin - centerPos;
		Vector2 vd = new Vector2( v.x, v.z );
		float L = vd.magnitude;

		if( begin )
		{
			float rs = L - l_rotStart;

			vd = new Vector2( m_pressRay.origin.x, m_pressRay.origin.z ) - l_prsStart;
			float P = vd.magnitude;

			// && binds tighter than ||. A drag starts when L exceeds the ring limit, or when the
			// touch moved more than s_MoveReversLimit and also moved radially, is within the dead
			// zone or moved past s_MoveBeginLimit. At size 1, start 20 from centre and moving 9
			// outward gives P = 9 and rs = 9, so the drag starts; moving sideways at constant L
			// needs P > 16.
			if( L > s_MoveRingLimit || ( P > s_MoveReversLimit )
			&& ( rs > s_MoveReversLimit || L<s_MoveThreshold || P > s_MoveBeginLimit ) )
			{
				l_NoMove = false;
				l_RotBar.renderer.enabled = false;
				l_state = ePadState.MOVE;
				IconVisible( false );
				// Recursion with begin false registers the direction in the same frame the drag
				// starts.
				MoveCheck( false, ref prs, centerPos );
			}
		}
		else
		{
			v.y = 0f;
			// The knob is limited to s_moveNakaLimit from the pad, while direction uses the
			// unclamped offset.
			v = Vector3.ClampMagnitude( v, s_moveNakaLimit );
			v.y = c_MoveThreshold;

			m_siMovePad.position = m_siColMove.transform.position + v;

			// Inside s_MoveThreshold (10 at size 1) no direction bits are produced.
			if( L > s_MoveThreshold || L > s_MoveRingLimit )
			{
				vd = vd.normalized;
				// Angle + 180 maps to 0..360 and /22.5 gives sixteenths. (o + 1 & 15) >> 1 pairs
				// them into eight 45° sectors centred on the axes. For example +x gives 8, then 4,
				// then table value 8 = PAD_R; +z gives 12, then 6, then 1 = PAD_U; exactly -x
				// gives 16, which wraps to 0, then 4 = PAD_L.
				int octant = (int)(( Mathf.Atan2(vd.y,vd.x)*Mathf.Rad2Deg + 180f)/22.5f );
				octant = (octant + 1 & 15) >> 1;

				prs |= c_padDirTable[octant];

				// Turns the octagon highlight to match the octant. Each octant step is 45 degrees,
				// and the 270 offset lines octant 0 up with the graphic.
				m_siMoveDirs.localEulerAngles = new Vector3( 0f, 0f, 270f - 45*octant );
				m_siMoveDirLight.enabled = m_bVisible;
				m_siMoveDirNormal.enabled = false;
			}
			else
			{
				m_siMoveDirLight.enabled = false;
				m_siMoveDirNormal.enabled = m_bVisible;
			}
		}
	}
	/// <summary>
	/// NONE picks a state from what the first press frame hits; every release returns to NONE.
	/// MOVE_BEGIN and MOVE use the fixed pad, MOVE_BEGIN2 and MOVE2 a floating pad, ROT_* the
	/// rotation bar, KEY and PPOS the buttons, and ANY a touch that hit nothing.
	/// </summary>
	public enum ePadState
	{
		NONE
		, MOVE_BEGIN
		, MOVE
		, MOVE_BEGIN2
		, MOVE2
		, ROT_OR_FLICK
		, KEY
		, ROT_L
		, ROT_R
		, PRESS_WAIT
		, PPOS
		, ANY
	}


	/// <summary>
	/// タッチ入力からパッドの入力状態を更新する.
	/// </summary>
	private void factUpdate()
	{
		// Any of these flags counts as a system lock. While locked, l_state is kept, so a touch
		// already in progress resumes afterwards.
		bool	bSysMsg = ( ( Global.Flag & ( Global.FLAG_FADE | Global.FLAG_SCREEN_EFFECT | Global.FLAG_PAUSE | Global.FLAG_CLEANER ) ) != 0 )
		;

		m_pad.Update();

		if( l_bSystemLock != bSysMsg )
		{
			if( l_bSystemLock =  bSysMsg )
			{
				m_toggle = m_press = 0;
				l_self.l_btExtra.gameObject.SetActiveRecursively( false );
				l_self.l_btMap.gameObject.SetActiveRecursively( false );
				l_self.l_btCommand.gameObject.SetActiveRecursively( false );
				l_self.l_btTalk.gameObject.SetActiveRecursively( false );
				l_self.l_btPadPos.gameObject.SetActiveRecursively( false );
				l_self.l_RotBar.gameObject.SetActiveRecursively( false );
				SetVisibleColMove( false );
			}
			else
			{
				// SetInputMode stores the opposite enable value, so the branch below re-shows the
				// pad and buttons.
				SetInputMode( l_inputMode );
			}
		}

		if( bSysMsg )
		{
			return;
		}

		// In steady state l_bEnablePad equals IsTouchDir(). A mismatch means the state changed,
		// and this block applies it once.
		if( l_bEnablePad != IsTouchDir() )
		{
			bool bShowRotBar = false;
			l_bEnablePad = !l_bEnablePad;

			if( l_bEnablePad )
			{
				m_siMovePad.localPosition = Vector3.forward * c_MoveThreshold;
				// Icons and the bar stay hidden while a drag is in progress; the release restores
				// them.
				if( l_state != ePadState.MOVE && l_state != ePadState.MOVE2 )
				{
					IconVisible(m_bVisible);
					bShowRotBar = m_bVisible;
				}
			}
			else
			{
				IconVisible(false);
			}

			SetVisibleColMove( l_bEnablePad && m_bVisible );

			l_btExtra.m_button.m_bEnable   = l_bEnablePad;
			l_btMap.m_button.m_bEnable     = l_bEnablePad;
			l_btCommand.m_button.m_bEnable = l_bEnablePad;
			l_btTalk.m_button.m_bEnable    = l_bEnablePad;
			l_btPadPos.m_button.m_bEnable  = l_bEnablePad;

			l_RotBar.renderer.enabled = bShowRotBar;
			l_RotBar.collider.enabled = bShowRotBar;
		}

		// l_padBlinkTime rises to 0.5 and then reflects: 0.52 becomes 0.48 and it falls; below 0
		// it is negated and rises again. So the brush-stroke scale swings between about 1 and 1.5.
		if( l_bEnablePad & l_padBlink & m_bVisible )
		{
			if( l_padBlinkFlip )
			{
				l_padBlinkTime -= Time.deltaTime;
				if( l_padBlinkTime < 0f )
				{
					l_padBlinkTime = -l_padBlinkTime;
					l_padBlinkFlip = false;
				}
			}
			else
			{
				l_padBlinkTime += Time.deltaTime;
				if( l_padBlinkTime > MOVE_WAIT_TIME )
				{
					l_padBlinkFlip = true;
					l_padBlinkTime = 1f - l_padBlinkTime;
				}
			}

			float sc = 1f + l_padBlinkTime;
			m_siMoveCurBS.localScale = new Vector3( sc, sc, 1f );
		}

		if( m_pad.bIsPress )
		{
			// Starts empty each frame. KEY and PPOS never add bits while held, so buttons fire on
			// release.
			int prs=0;
			m_pressRay = m_pad.Ray( m_camera );

			switch( l_state )
			{
			case ePadState.NONE:
			{
				RaycastHit rh;
				// Checked in this order, so the pad-position button has priority, then extra,
				// command, map and talk, then the rotation bar, then the move pad. A touch that
				// hits none of them becomes ANY.
				if( l_btPadPos.m_isHit( ref m_pressRay ) )
				{
					Sound.PlaySE( 300 );
					l_hitButton = l_btPadPos;
					l_bHit = true;
					l_state = ePadState.PPOS;
				}
				else if( l_btExtra.m_isHit( ref m_pressRay ) )
				{
					Sound.PlaySE( 300 );
					l_hitButton = l_btExtra;
					l_bHit = true;
					l_state = ePadState.KEY;
				}
				else if( l_btCommand.m_isHit (ref m_pressRay ) )
				{
					Sound.PlaySE( 300 );
					l_hitButton = l_btCommand;
					l_bHit = true;
					l_state = ePadState.KEY;
				}
				else if( l_btMap.m_isHit( ref m_pressRay ) )
				{
					Sound.PlaySE( 300 );
					l_hitButton = l_btMap;
					l_bHit = true;
					l_state = ePadState.KEY;
				}
				else if( l_btTalk.m_isHit( ref m_pressRay ) )
				{
					Sound.PlaySE( 300 );
					l_hitButton = l_btTalk;
					l_bHit = true;
					l_state = ePadState.KEY;
				}
				else
				{
					if( l_RotBar.collider.Raycast( m_pressRay, out rh, float.MaxValue ) )
					{
						if( rh.point.x < -ROT_PRESS_HIT_X )
						{
							l_state = ePadState.ROT_L;
							l_NoMove = false;
							SetVisibleColMove( false );
							IconVisible(false);
						}
						else if( rh.point.x > ROT_PRESS_HIT_X )
						{
							l_state = ePadState.ROT_R;
							l_NoMove = false;
							SetVisibleColMove( false );
							IconVisible(false);
						}
						else
						{
							// A middle hit can end as a flick or, on release, as a tap that gives
							// BL+BR.
							l_rotStart = m_pressRay.origin.x;
							l_state = ePadState.ROT_OR_FLICK;
							l_NoMove = true;
						}
					}
					else if( m_siColMove.Raycast( m_pressRay, out rh, float.MaxValue ) )
					{
						Vector3 v = m_pressRay.origin - m_siColMove.transform.position;
						l_NoMove = true;
						l_state = ePadState.MOVE_BEGIN;
						l_prsStart.Set( m_pressRay.origin.x, m_pressRay.origin.z );
						// Starting beyond s_MoveRingLimit (56 at size 1) makes MoveCheck enter
						// MOVE on this same frame.
						l_rotStart = new Vector2(v.x,v.z).magnitude;

						MoveCheck( true, ref prs, m_siColMove.transform.position );
					}
					else
					{
						l_NoMove = true;
						l_state = ePadState.ANY;
						l_prsStart.Set( m_pressRay.origin.x, m_pressRay.origin.z );
					}
				}
			}
				break;

			case ePadState.PRESS_WAIT:
				break;

			case ePadState.ANY:
				if( l_NoMove )
				{
					Vector2 v = new Vector2( m_pressRay.origin.x, m_pressRay.origin.z ) - l_prsStart;
					// Past s_AnyThreshold the touch is no longer a tap. It becomes a floating pad
					// only if the pad is enabled; otherwise it stays ANY and its release gives
					// nothing.
					if( v.magnitude > s_AnyThreshold )
					{
						l_NoMove = false;
						if( l_bEnablePad )
						{
							l_state = ePadState.MOVE_BEGIN2;
						}
					}
				}
				break;

			case ePadState.KEY:
			case ePadState.PPOS:
				if( l_hitButton != null )
				{
					// Tracks whether the touch is still over the button, so sliding off and
					// releasing cancels it.
					l_hitButton.SetPush( l_bHit = l_hitButton.m_isHit(ref m_pressRay) );
				}
				break;

			case ePadState.MOVE_BEGIN:
				if( l_bEnablePad )
				{
					MoveCheck( true, ref prs, m_siColMove.transform.position );
				}
				break;

			case ePadState.MOVE:
				if( l_bEnablePad )
				{
					MoveCheck( false, ref prs, m_siColMove.transform.position );
				}
				break;

			case ePadState.MOVE_BEGIN2:
				if( l_bEnablePad )
				{
					Vector2 v = new Vector2( m_pressRay.origin.x, m_pressRay.origin.z ) - l_prsStart;

					l_RotBar.renderer.enabled = false;
					IconVisible( false );
					l_rotStart = v.magnitude;
					// The floating pad is centred on the touch start, but the knob is still drawn
					// relative to the fixed pad.
					MoveCheck( false, ref prs, new Vector3( l_prsStart.x, 0f, l_prsStart.y ) );
					l_state = ePadState.MOVE2;
				}
				break;

			case ePadState.MOVE2:
				if( l_bEnablePad )
				{
					MoveCheck( false, ref prs, new Vector3( l_prsStart.x, 0f, l_prsStart.y ) );
				}
				break;

			case ePadState.ROT_L:
			{
				RaycastHit rh;
				if( l_RotBar.collider.Raycast( m_pressRay, out rh, float.MaxValue ) )
				{
					// The bit is held only while the touch stays over the left end; the state is
					// kept after sliding off.
					if( rh.point.x < -ROT_PRESS_HIT_X )
					{
						prs |= (PAD_BL);
					}
				}
			}
				break;

			case ePadState.ROT_R:
			{
				RaycastHit rh;
				if( l_RotBar.collider.Raycast( m_pressRay, out rh, float.MaxValue ) )
				{
					if( rh.point.x > ROT_PRESS_HIT_X )
					{
						prs |= (PAD_BR);
					}
				}
			}
				break;

			case ePadState.ROT_OR_FLICK:
				// m_press still holds last frame's bits here.
				if( (m_press & (PAD_BL | PAD_BR)) == 0 )
				{
					float x = m_pressRay.origin.x - l_rotStart;
					if( x < -c_RotThreshold )
					{
						// A horizontal move past 8 units fires one frame of BL|BR plus FR when
						// moving left or FL when moving right, for example start x 10, now -1
						// gives 0xB0. PRESS_WAIT then ignores the rest of the touch.
						prs |= (PAD_BLR+PAD_FR);
						l_NoMove = false;
						l_rotStart = 60f;
						l_state = ePadState.PRESS_WAIT;
					}
					else if( x > c_RotThreshold )
					{
						prs |= (PAD_BLR+PAD_FL);
						l_NoMove = false;
						l_rotStart = 60f;
						l_state = ePadState.PRESS_WAIT;
					}
				}
				break;

			}

			// Rising edges: previous U (1), now U|R (9) gives (1 ^ 9) & 9 = 8, so R toggles.
			m_toggle = ( (m_press ^ prs) & prs );
			m_press = prs;

			// External bits are added after the edge calculation, so they appear in m_toggle for
			// exactly one frame and never in m_press.
			m_toggle |= m_externalToggle;
			m_externalToggle = 0;

		}
		else	// !IsPress
		{
			// Escape is sampled only on frames with no touch. The toggle is true when this reading
			// is true and the previous one was false.
			bool	bESC = Input.GetKeyDown( KeyCode.Escape );
			m_bToggleESC = !m_bPressESC & bESC;
			m_bPressESC = bESC;

			// Most states yield nothing on release. The cases below that set bits do so for this
			// one frame; the next frame clears them again.
			m_toggle = m_press = 0;

			switch( l_state )
			{
			case ePadState.PRESS_WAIT:
				break;

			case ePadState.ANY:
				if( l_NoMove )
				{
					m_toggle = m_press = TouchPad.PAD_ANY;
				}
				break;

			case ePadState.MOVE_BEGIN:
			case ePadState.MOVE:
			case ePadState.MOVE_BEGIN2:
			case ePadState.MOVE2:
				if( l_NoMove )
				{
					m_toggle = m_press = TouchPad.PAD_ANY;
				}

				l_RotBar.renderer.enabled = (l_bEnablePad & m_bVisible);
				l_RotBar.collider.enabled = (l_bEnablePad & m_bVisible);

				m_siMovePad.localPosition = Vector3.forward * c_MoveThreshold;
				m_siMoveDirLight.enabled = false;
				m_siMoveDirNormal.enabled = (l_bEnablePad & m_bVisible);
				m_siMoveDirs.localEulerAngles = Vector3.zero;
				IconVisible( (l_bEnablePad & m_bVisible) );
				break;

			case ePadState.ROT_L:	// ←
			case ePadState.ROT_R:	// →
				SetVisibleColMove( (m_bVisible) );
				IconVisible(m_bVisible);
				break;

			case ePadState.ROT_OR_FLICK:
				if( l_NoMove && Mathf.Abs(l_rotStart) < c_rotResetWidth  )
				{
					m_toggle = m_press = (PAD_BL+PAD_BR);
				}
				IconVisible(m_bVisible);
				break;

			case ePadState.PPOS:
				if( l_bHit )
				{
					l_hitButton.SetPush( l_bHit = false );
					l_hitButton = null;
					// Cycles the position, for example CENTER_RIGHT (3) becomes LEFT (0), and
					// reports it through MenuPortSystem.
					SetPadPos( l_padPos = l_padPos+1 & 3 , l_padSize );
				MenuPortSystem.Send( MenuPortItemTable.s_yesNoPort, new short[]{3,(short)l_padPos} );
				}
				break;


			case ePadState.KEY:
				if( l_bHit )
				{
					short k = l_hitButton.m_gamepad;

					// The button's m_gamepad bits become both pressed and toggled on the release
					// frame.
					m_toggle = k;
					m_press = k;
					l_hitButton.SetPush( l_bHit=false );
					l_hitButton = null;
				}
				break;
			}

			m_toggle |= m_externalToggle;
			m_externalToggle = 0;

			l_state = ePadState.NONE;
		}
	}
}

#pragma warning restore

/// <summary>
/// Holds one touch's values plus edge flags. bPress holds for the whole touch, bToggle is true only
/// on the update that started it, and beginPosition is where it began.
/// </summary>
public class RawPad
{
	public int			fingerId;
	public Vector2		position;
	public Vector2		deltaPosition;
	public float		deltaTime;
	public int			tapCount;
	/// <summary>
	/// Defaults to Ended, so a new instance reads as not pressed.
	/// </summary>
	public TouchPhase	phase=TouchPhase.Ended;
	public bool			bPress;
	public bool			bToggle;
	public Vector2		beginPosition;


	public RawPad(){}

	public RawPad( Touch t )
	{
		touch = t;
	}

	public Touch	touch
	{
		set
		{
			fingerId		= value.fingerId;
			position		= value.position;
			deltaPosition	= value.deltaPosition;
			deltaTime		= value.deltaTime;
			tapCount		= value.tapCount;
			phase			= value.phase;

			// Cleared on every assignment, so a toggle lasts one update.
			bToggle = false;

			// Ended or Canceled ends the press. Any other phase on an unpressed pad starts one and
			// records beginPosition.
			if( phase == TouchPhase.Ended || phase == TouchPhase.Canceled )
			{
				bPress = false;
			}
			else
			{
				if( !bPress )
				{
					beginPosition = position;
					bPress = bToggle = true;
				}
			}
		}
	}

	public void Set( int id, Vector2 pos, Vector2 dpos, float dtime, int tc, TouchPhase s )
	{
		fingerId		= id;
		position		= pos;
		deltaPosition	= dpos;
		deltaTime		= dtime;
		tapCount		= tc;
		phase			= s;

		// Same edge logic as the touch setter, except that here only TouchPhase.Ended ends a
		// press.
		bToggle = false;

		if( !bPress )
		{
			if( phase != TouchPhase.Ended )
			{
				beginPosition = position;
				bPress = bToggle = true;
			}
		}
		else
		{
			if( phase == TouchPhase.Ended )
			{
				bPress = false;
			}
		}
	}

	public override string ToString()
	{
		return "finger=" + fingerId + " tapCount=" + tapCount + " " + phase;
	}
}
