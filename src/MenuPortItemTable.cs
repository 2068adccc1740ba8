/*
 * Builds each kind of menu port item from a small numeric type code. CreateMenuPortItem looks the
 * code up in makeFuncList and passes the chosen Make_ function a variant number, so one function
 * can serve several neighbouring codes. Each Make_ function creates MenuParts, registers them on
 * the MenuPortItem, and fills two tables on it. The item-param table links data slots to parts or
 * text meshes. The code table links incoming codes to part indices or handler delegates. The Sub_
 * helpers add one repeated block, such as a battle status panel or a command button, to an item
 * that already exists.
 */
using UnityEngine;

public partial class MenuPortItemTable {
	/// <summary>
	/// Pad masks are single bits that can be OR-ed together. Sub_BackButton and Make_ScopeBack use
	/// the higher values 1024 and 512 for externally toggled buttons.
	/// </summary>
	public const short PAD_NONE	= 0x00;
	public const short PAD_D	= 0x02;
	public const short PAD_U	= 0x01;
	public const short PAD_R	= 0x08;
	public const short PAD_L	= 0x04;
	public const short PAD_A	= 0x10;
	public const short PAD_B	= 0x20;
	public const short PAD_X	= 0x40;
	public const short PAD_Y	= 0x80;

	/// <summary>
	/// Text sizes step down by 0.5, from 9.5 at TEXT_SIZE to 7.5 at TEXT_SIZE5.
	/// </summary>
	public const float TEXT_SIZE = 9.5f;
	public const float TEXT_SIZE2 = 9.0f;
	public const float TEXT_SIZE3 = 8.5f;
	public const float TEXT_SIZE4 = 8.0f;
	public const float TEXT_SIZE5 = 7.5f;

	public const int MENU_SINGLE_BUTTON_W = 40;
	public const int MENU_SINGLE_BUTTON_H = 32;
	public const float MENU_SINGLE_ICON_SIZE = 1.2f;

	public const float MENU_BACK_BUTTON_SIZE = 24f;
	public const int MENU_SECOND_BOTTOM = 64;
	/// <summary>
	/// Derived sizes: 40*5+72 = 272 wide, 32*8+194 = 450 high. The root variant is 32*4+84 = 212
	/// high.
	/// </summary>
	public const int MENU_COMMAND_W = MENU_SINGLE_BUTTON_W * 5 + 72;
	public const int MENU_COMMAND_H = MENU_SINGLE_BUTTON_H * 8 + 194;
	public const int MENU_COMMAND_ROOT_H = MENU_SINGLE_BUTTON_H * 4 + 84;
	public const int PAGEING_YPOS = 99;

	//-----------------------------------------
	private const float MAGIC_INFO_H = 49.5f;

	//-----------------------------------------
	private const float BATTLE_STATUS_XS		= 0f;
	/// <summary>
	/// Horizontal stride between battle status panels. Sub_BattleUpStatus places slot n at 0 +
	/// 111*n, so slot 3 sits at x = 333.
	/// </summary>
	private const float BATTLE_STATUS_XD		= 111f;

	//-----------------------------------------
	private const int BACK_WAKU_W = 53;
	private const int BACK_WAKU_H = 53;
	private const int LEFT_LIST_W = 140;

	private const int CHARA_BUTTON_W = 120;
	private const int CHARA_BUTTON_H = 53;

	private const int NAME_BUTTON_X = -146;
	private const int NAME_BUTTON_Y = 382;

	private const int NAME_BUTTON_DY = 67;

	private const int NAME_BUTTON_W = 124;
	private const int NAME_BUTTON_H = 18;

	private const int ITEM_BUTTON_W = 170;
	private const int MAGIC_BUTTON_Y = 483;

	//-----------------------------------------
	private const float BATTLE_BUTTON_Y1	= 182f;
	private const float BATTLE_BUTTON_Y2	= 124f;

	private const float BATTLE_BUTTON_X		= 102f;

	private const float BATTLE_UP_INFO_Y	= 236f;

	//-----------------------------------------
	public const float MONSTER_SCREEN_DIFF		= 26.5f;
	public const float MONSTER_NAME_W			= 142f;
	public const float MONSTER_NAME_H			= 36f;
	public const float MONSTER_Y_OFFSET			= 30f;
	public const float MONSTER_W_SIZE			= 166f;
	public const float MONSTER_H_SIZE			= 60f;
	/// <summary>
	/// Half of 166, so 83.
	/// </summary>
	public const float MONSTER_W_HALF_SIZE		= MONSTER_W_SIZE / 2f;
	public const float MONSTER_NAME_UP_SIZE		= 58f;
	public const float MONSTER_Y0_LIMIT 		= 69f;
	public const float MONSTER_Y1_LIMIT 		= 129f;
	public const float MONSTER_SIDE_LIMIT		= 142f;
	public const float MONSTER_SIZE_BIAS		= 1.85f;
	public const float MONSTER_NAME_Y_OFFSET	= 42.7f;
	public const float MONSTER_FRAME_Y_OFFSET	= -24f;
	public const float MONSTER_FRAME_HEIGHT_BIAS	= 0.6666f;	// enemy:icon zoom rate=120:80
	public const float MONSTER_MARK_Y			= -464f;
	public const float MONSTER_NAME_TAB			= 25f;

	//-----------------------------------------

	//-----------------------------------------
	private const float CASINO_BET_X_DIF		= 256f;

	//=========================================
	private const float SHOP_CHARA_X			= 104f;
	private const float SHOP_XDIF				= 145f;
	/// <summary>
	/// 145 - 49.3 = 95.7. The two Y roots below come to 110.5 and 138.5.
	/// </summary>
	private const float SHOP_XDIF2				= SHOP_XDIF - 49.3f;
	private const float SHOP_YROOT				= 100f + 10.5f;
	private const float SHOP_YCUR				= 100f + 38.5f;
	private const float SHOP_YDIF				= 32.25f;
	private const float SHOP_BTN_W				= 110f;
	private const float SHOP_BTN_H				= 24f;

	//-----------------------------------------
	private const int START_BTN_W				= 390;
	private const int START_BTN_H				= 18;
	private const float START_BTN_Y				= 272.5f;
	private const float START_BTN_DY				= 57.5f;

	/// <summary>
	/// Four colours in order: red, yellow, magenta and orange.
	/// </summary>
	private static Color[] s_attackTargetColors = {
		new Color( 1f, 0f, 0f ),	//rgba(255, 0,   0,   255)
		new Color( 1f, 1f, 0f ),
		new Color( 1f, 0f, 1f ),
		new Color( 1f, 0.5f, 0f )
	};

	/// <summary>
	/// Indexed directly by the menu type code, so inserting or removing an entry shifts every later
	/// code. A function listed several times in a row covers one contiguous run of codes.
	/// Make_Status, for example, fills codes 13 to 17.
	/// </summary>
	private static MenuPortItemTable.Make_FUNC[] makeFuncList = {
		(port, type) => new MenuPortItemDebug(port),
		Make_YesNo,
		Make_Money,
		Make_RootMenu,
		Make_LeftCharaList,
		Make_TargetCharaList,
		Make_Pageing,
		Make_MagicInfo,
		Make_NameButton,
		Make_ItemList,
		Make_ItemInfo,
		Make_BCInfo,
		Make_Chapter,
		Make_Status,
		Make_Status,
		Make_Status,
		Make_Status,
		Make_Status,
		Make_OperationItemList,
		Make_Senreki,
		Make_MemberShift,
		Make_MemberShiftButton,
		Make_MapButton,
		Make_MapButton,
		Make_ShopMap,
		Make_CityMap,
		Make_WorldLargeMap,
		Make_Config,
		Make_MonsterEncyclopedia,
		Make_BattleUpStatus,
		Make_BattleRoot,
		Make_MonsterName,
		Make_BattleAction,
		Make_BattleTarget,
		Make_BattleGo,
		Make_BattleIM,
		Make_BattleIM,
		Make_BattleIM,
		Make_BattleInfo,
		Make_BattleEnemyTarget,
		Make_BattlePartyTarget,
		Make_BattleChangeButton,
		Make_BattleChangeInfo,
		Make_BattleHoppingNumber,
		Make_Casino_CoinShop,
		Make_Casino_GiftList,
		Make_Casino_GiftTarget,
		Make_Casino_Slot,
		Make_Casino_Poker,
		Make_Casino_FightStadiumBet,
		Make_Casino_FightStadiumSelect,
		Make_Casino_FightStadiumCoin,
		Make_StartMenuFirst,
		Make_StartMenuSecond,
		Make_StartMenuSelect,
		Make_StartNameEntry,
		Make_SaveOverwrite,
		Make_ShopRoot,
		Make_ShopBuy,
		Make_ShopBuy,
		Make_ShopBuyInfo,
		Make_ShopBuyInfo,
		Make_ShopSellItemList,
		Make_NENE_ItemView,
		Make_BankDeposit,
		Make_BankDraw,
		Make_ChurchRoot,
		Make_ChurchWork,
		Make_MessageStatus,
		Make_MuseumMemo,
		Make_MuseumInfo,
		Make_FightStadiumAbort,
		Make_ViewVolumeDecision,
		Make_TitleTouch,
		Make_PortalButton,
		Make_NetworkRoot,
		Make_NetworkRoot,
		Make_NetworkPLST,
		Make_NetworkCODE,
		Make_NetworkITEM,
		Make_License,
		Make_MonG_Button,
		Make_MonG_Button,
		Make_MonsG_MessageUpChar,
		Make_LuidaRoot,
		Make_ChangeName_Root,
		Make_ChangeName_Select,
		Make_ScopeBack,
		Make_SlimeTouch_Root,
		Make_SlimeTouch_Score,
		Make_SlimeRace_BetA,
		Make_SlimeRace_BetB,
		Make_SlimeRace_Coin,
		Make_SlimeRace_MoneyCoin,
		Make_SlimeRace_Entry,
		Make_SlimeRace_Result,
		Make_MenuSelectA,
		Make_MenuSelectB,
		Make_Status_Detail,
		Make_Status_Detail,
		Make_Status_Detail,
		Make_DamaRoot,
		Make_DamaList,
		Make_CurlingRoot,
		Make_CurlingSelect,
		Make_CurlingScore,
		Make_CurlingScore,
		Make_BlackSmithItemList,
		Make_ContestRoot,
		Make_BattleSlime_Complete,
		Make_BattleSlime_List,
		Make_BattleSlime_Select,
		Make_ShopPicture,
		Make_TargetCharaList2,
	};

	/// <summary>
	/// Set by Make_YesNo to the port of the most recently built yes/no item.
	/// </summary>
	public static short s_yesNoPort;

	/// <summary>
	/// Codes at or past the end of the table fall back to entry 0, the debug item. The second
	/// argument is the distance from the first table entry holding the same delegate, which works
	/// because delegates to the same static method compare equal. For example, type 15 finds
	/// Make_Status first at 13 and receives variant 2, while a function listed only once receives
	/// 0.
	/// </summary>
	public static MenuPortItem CreateMenuPortItem(short port, short type) {
		if (makeFuncList.Length <= type) {
			Debug.Log("No Menu Type : " + type);
			type = 0;
		}
		return makeFuncList[type](port, (short)(type - System.Array.IndexOf(makeFuncList, makeFuncList[type])));
	}

	/// <summary>
	/// Plain holder for a bit value and an x, y, width and height rectangle. The constructor copies
	/// its five arguments unchanged.
	/// </summary>
	public class MAP_DIFF {
		public int		m_bit;
		public int		m_x;
		public int		m_y;
		public int		m_w;
		public int		m_h;

		//--------------------------------------------------------------------
		public MAP_DIFF(int bit, int x, int y, int w, int h) {
			m_bit	= bit;
			m_x	= x;
			m_y	= y;
			m_w	= w;
			m_h	= h;
		}
	}

	/// <summary>
	/// Entries pair a bit value with a map rectangle.
	/// </summary>
	private static MAP_DIFF[] c_mapDiff = {
		new MAP_DIFF( 0x300000,  288, 128,  32,  32 ),
		new MAP_DIFF( 0x300C00,  608, 320,  64,  32 ),
		new MAP_DIFF( 0x302400,  864, 384,  64,  64 ),
		new MAP_DIFF( 0x305400,  160, 160,  96,  64 ),
		new MAP_DIFF( 0x309C00,   96, 448,  64,  64 ),
		new MAP_DIFF( 0x30CC00,  352, 768,  64,  64 ),
		new MAP_DIFF( 0x30FC00,  768, 736,  64,  64 ),
		new MAP_DIFF( 0x312C00,  512, 576,  32,  64 )
	};

	/// <summary>
	/// In several entries the last two values match NAME_BUTTON_Y (382) and NAME_BUTTON_DY (67).
	/// </summary>
	private static NAME_BUTTON_PARAM[] name_button_param = {
		new NAME_BUTTON_PARAM(  4, 382, 67 ),
		new NAME_BUTTON_PARAM(  5, 382, 67 ),
		new NAME_BUTTON_PARAM(  5, 434, 67 ),
		new NAME_BUTTON_PARAM(  6, 434, 67 ),
		new NAME_BUTTON_PARAM(  5, 412, 67 ),
	};

	/// <summary>
	/// Shows a chapter heading over the background texture hyodai1. Language 1 gets a second,
	/// smaller text line. The text parts are added before the background, and item params 0 and 1
	/// point at literal part indices 0 and 1. Code 0 shows the background for any nonzero value and
	/// hides it for zero.
	/// </summary>
	public static MenuPortItem Make_Chapter(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts menuBack = MenuParts.CreateFromTexture("Menu/map/hyodai1", true, 1);
		MenuParts menuText = MenuParts.CreateBuildTextMenu(eIndent.Center, 0, 1, 10, null, 10, TextAlignment.Center, TextAnchor.UpperCenter, 2);

		menuBack.Build(eIndent.Center, Vector3.zero, null);
		item.AddParts(menuText, false);

		if (GetLangages.m_langagesNumber == 1) {
			menuText = MenuParts.CreateBuildTextMenu(eIndent.Center, 0, 1, -2.5f, null, 10, TextAlignment.Center, TextAnchor.MiddleCenter, 1.25f);
			item.AddParts(menuText, false);
		}

		item.AddParts(menuBack, false);

		item.SetTableForItemParam(0, 0, 0, 0);

		if (GetLangages.m_langagesNumber == 1) {
			item.SetTableForItemParam(0, 1, 1, 0);
		}

		item.SetTableForCode(0, delegate(short code) {
			menuBack.gameObject.active = code != 0;
		});

		return item;
	}

	/// <summary>
	/// Two side-by-side buttons with ids 0 and 1, both on PAD_A. The frame holds two squares: the
	/// second is placed at the right-top bounds of the first, and the buttons sit at x = -67.5 and
	/// x = +67.5 inside it. The frame hangs just below the message window. Code 0 recomputes that
	/// anchor, so the buttons follow the window if it has moved since construction.
	/// </summary>
	public static MenuPortItem Make_YesNo(short port, short type) {
		MenuPortItem item = new MenuPortItem(s_yesNoPort = port, type);
		MenuParts	waku = MenuParts.Create(MenuParts.PARTS_WINDOW0, false);

		waku.AddSquare(Vector3.zero, 0, true, SHOP_BTN_W, SHOP_BTN_H);
		waku.AddSquare(waku.CalcBoundsPosition(eIndent.RightTop, 1f, 0, 0), 0, true, SHOP_BTN_W, SHOP_BTN_H);
		waku.Build(eIndent.CenterTop, eIndent.CalcPosition(MenuMessage.m_window.gameObject, eIndent.CenterBottom, 0, 0, 1), null);
		
		item.AddParts(waku, false);

		MenuParts text1 = MenuParts.CreateButton(SHOP_BTN_W - 20f, SHOP_BTN_H - 20f, 0, PAD_A);
		text1.Build(eIndent.Center, new Vector3(-67.5f, 4f, -24.5f), waku.transform);
		text1.AddTextMesh(new Vector3(0, 6f, 1f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter, 1);
		item.AddParts(text1, false);

		MenuParts text2 = MenuParts.CreateButton(SHOP_BTN_W - 20f, SHOP_BTN_H - 20f, 1, PAD_A);
		text2.Build(eIndent.Center, new Vector3(67.5f, 4f, -24.5f), waku.transform);
		text2.AddTextMesh(new Vector3(0, 6f, 1f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter, 1);
		item.AddParts(text2, false);

		item.SetTableForItemParam(0, 0, 1, 1);
		item.SetTableForItemParam(1, 0, 2, 1);
		item.SetTableForCode(0, delegate(short code) {
			waku.transform.position = eIndent.CalcPosition(MenuMessage.m_window.gameObject, eIndent.CenterBottom, 0, 0, 1);
		});

		return item;
	}
	

	/// <summary>
	/// A money window in the top-right corner, with right-aligned text bound to item param 0. Code
	/// 1 repositions it. Value 1 moves it to the right-bottom anchor with x offset 574.5, value 2
	/// uses the right-top anchor with offset -242.5, and 0 or any other value restores the
	/// right-top anchor with offset 2.
	/// </summary>
	public static MenuPortItem Make_Money(short port, short type) {
		MenuPortItem	item = new MenuPortItem(port, type);
		MenuParts		waku = MenuParts.CreateWindow0(148f, 35f);

		waku.Build(eIndent.RightTop, eIndent.RightTop, 2f, 0, 2f, null);
		waku.AddTextMesh(new Vector3(-12f, 4f, -20f), TEXT_SIZE, TextAlignment.Right, TextAnchor.UpperRight);

		item.SetTableForItemParam(0, 0, item.AddParts(waku, false), 1);
		item.SetTableForCode(1, delegate(short code) {
			int indent;
			float diff_x;
			switch (code) {
			case 0:
			default:
				indent	= eIndent.RightTop;
				diff_x	= 2f;
				break;

			case 1:
				indent	= eIndent.RightBottom;
				diff_x	= 574.5f;
				break;

			case 2:
				indent	= eIndent.RightTop;
				diff_x	= -242.5f;
				break;
			}
			waku.transform.position = eIndent.CalcScreenPosition(indent, 2f, 0f, diff_x);
		});

		return item;
	}

	/// <summary>
	/// Adds a 32 x 23.5 back button with button id -1 at a fixed left-bottom offset and returns it
	/// to the caller. It responds to PAD_B normally, or to mask 1024 when bExternalToggle is set.
	/// </summary>
	public static MenuParts Sub_BackButton(MenuPortItem item, bool bExternalToggle = false) {
		MenuParts	back = MenuParts.CreateButton(32f, 23.5f, -1, bExternalToggle ? (short)1024 : PAD_B);

		back.m_externalToggle	= bExternalToggle;
		back.ChangeParts(MenuParts.ICON_MENU, false, false);
		back.AddIcon(eIndent.Center, 0, 4, 0, 11, false, 1.3f);
		back.Build(eIndent.Center, eIndent.LeftBottom, 412.5f, 4f, 34, null);

		item.AddParts(back, false);
		return back;
	}

	//ビュー音量調整
	public static MenuPortItem Make_ViewVolumeDecision(short port, short type) {
		// Code handler whose argument num is a point count. It reads num triples from
		// item.Receive(), negating z, and projects each through MainLoop.m_camera. Bit i is set
		// when point i falls strictly inside the viewport, with x and y both between 0 and 1
		// exclusive. It replies with {2, low 16 bits, high 16 bits}. For example, if only points 0
		// and 2 are visible, bit = 5 and it sends {2, 5, 0}.
		MenuPortItem item = new MenuPortItem(port, type);

		item.SetTableForCode(0, delegate(short num) {
			Camera		camera	= MainLoop.m_camera;
			Vector3		w		= Vector3.zero;
			MenuPort.Param	param	= item.Receive();
			int i, idx = 0;
			uint		bit = 0;

			for (i = 0; i < num; i++) {
				w.Set(param.GetFloat(idx++), param.GetFloat(idx++), -param.GetFloat(idx++));
				w = camera.WorldToViewportPoint(w);
				if (0 < w.x && w.x < 1f && 0 < w.y && w.y < 1f ) {
					bit |= 1u << i;
				}
			} 

			item.Send(new short[] { 2, (short)(bit & 0xFFFF), (short)(bit >> 16) });
		});

		return item;
	}

	//タイトル用タッチ
	public static MenuPortItem Make_TitleTouch(short port, short type) {
		// Wraps a TapToStart part. Code 0 resets its tap counter.
		MenuPortItem	item = new MenuPortItem(port, type);
		TapToStart tap = TapToStart.Create();

		item.AddParts(tap, false);

		item.SetTableForCode(0, delegate(short code) {
			tap.CountReset();
		});

		return item;
	}

	/// <summary>
	/// A 121.25 x 44 frame in the bottom-right corner holding one 100 x 24 button, with id 0 and
	/// mask 512, marked for external toggle. The button's text mesh is bound to item param 0.
	/// </summary>
	public static MenuPortItem Make_ScopeBack(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts	waku = MenuParts.CreateWindow0(100f + 21.25f, 44f);
		MenuParts	back = MenuParts.CreateButton(100f, 24f, 0, (short)512);

		back.m_externalToggle = true;

		waku.Build(eIndent.RightBottom, eIndent.RightBottom, 0, 0, 41, null);
		item.AddParts(waku, false);

		back.Build(eIndent.Center, eIndent.CenterBottom, 152.5f, 4f, 75f, waku.transform);
		back.AddTextMesh(new Vector3(0, 4, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter, 1);

		item.SetTableForItemParam(0, 0, item.AddParts(back, false), 1);

		return item;
	}

	//=========================================
	public static void Sub_BattleUpStatus(MenuPortItem item, short no, Transform parent) {
		float x = BATTLE_STATUS_XS + BATTLE_STATUS_XD * no;

		ShakeFrame frame;

		if (Boot.s_useFixedUpdate == true ) {
			frame = MenuParts.CreateBuildFrameParts<ShakeFrameEx>(216, eIndent.LeftTop, x, 0f, 0f);
		} else {
			frame = MenuParts.CreateBuildFrameParts<ShakeFrame>(216, eIndent.LeftTop, x, 0f, 0f);
		}

		MenuParts	bars = MenuParts.Create(MenuParts.ICON_BTL_BAR, false);
		
		{
			// APPLY_HERO is set again before the last text mesh, presumably because it does not
			// persist between AddTextMesh calls; it is only set for languages other than 0.
			if ( GetLangages.m_langagesNumber != 0 ) {
			    MenuParts.APPLY_HERO = 1;
			}

			frame.AddTextMesh(new Vector3(MONSTER_NAME_UP_SIZE, 4f, -34.5f), TEXT_SIZE3, TextAlignment.Center, TextAnchor.UpperCenter);
			frame.AddTextMesh(new Vector3(53 - 36f, 4f, -61f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft, 1.57f);
			// Language 1 right-aligns this third text at x = 98.5; other languages left-align it
			// at x = 43.5.
			if (GetLangages.m_langagesNumber == 1) {
				frame.AddTextMesh(new Vector3(98.5f, 4f, -61f), TEXT_SIZE3, TextAlignment.Right, TextAnchor.UpperRight, 1.57f);
			} else {
				frame.AddTextMesh(new Vector3(43.5f, 4f, -61f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft, 1.55f);
			}

		    if ( GetLangages.m_langagesNumber != 0 ) {
			    MenuParts.APPLY_HERO = 1;
		    }

			frame.AddTextMesh(new Vector3(57.5f, 4f, -145f), TEXT_SIZE4, TextAlignment.Center, TextAnchor.UpperCenter, 1.09f);
		}

		int idx = item.AddParts(frame, false);

		item.SetTableForItemParam(no, 1, idx, 1);
		item.SetTableForItemParam(no, 2, idx, 2);
		item.SetTableForItemParam(no, 3, idx, 3);
		item.SetTableForItemParam(no, 4, idx, 4);

		MenuParts icon = MenuParts.CreateIconTexture(eIndent.LeftTop, 0f, 0f, 0f, 28.8f);
		icon.Build(eIndent.Center, eIndent.LeftTop, 57f + x, 0, -58f + 42.5f, frame.transform);
		item.SetTableForItemParam(no, 0, item.AddParts(icon, false), 0);

		// The first bar is the HP bar wrapped in BattleBar, and the second is drawn without one.
		// RedApply runs when the frame's shake ends, so the HP bar change follows the damage
		// shake.
		BattleBar bar_hp = new BattleBar(bars.AddBar(0, 4, 8, 0, 0, 28f, 66f, 2f));
		bars.AddBar(0, 6, -1, 0, 0, 0, 66f, 2f);

		frame.m_shakeEndCallback = new ShakeFrame.DAMAGE_APPLY_FUNC(bar_hp.RedApply);
		bars.Build(eIndent.Center, eIndent.LeftBottom, 0f, 0f, 0f, null);
		bars.transform.parent	= frame.transform;
		bars.transform.localPosition	= new Vector3(MONSTER_NAME_UP_SIZE, 4f, -111.915f);
		idx = item.AddParts(bars, false);

		item.SetTableForItemParam(no, 5, bar_hp);
		item.SetTableForItemParam(no, 6, idx, 1);

		frame.transform.parent	= parent;

		// Code 8 only starts an 8-step shake and leaves visibility and colour alone. Negative
		// codes hide the whole panel. Any other code shows the panel and passes the code to
		// SetTextColor.
		item.SetTableForCode(no, delegate(short code) {
			if (code == 8) {
				frame.m_shake = 8;
			} else if (code < 0) {
				frame.gameObject.SetActiveRecursively(false);
			} else {
				frame.gameObject.SetActiveRecursively(true);
				frame.SetTextColor(code);
			}
		});
	}

	public static MenuPortItem Make_BattleUpStatus(short port, short type) {
		BattleField field = new BattleField();

		MenuPortItem item = new MenuPortItem(port, type);
		field.border = MenuParts.CreateBuildDummy(eIndent.CenterTop);
		field.cursor = MenuParts.Create<BattleUpCursor>(MenuParts.ICON_ALLOW, true);

		// The hit area height depends on the screen aspect ratio. At aspect 0.5625, h = 150, and
		// at aspect 0.5, (1 - 1.125) * 800 / 2 = -50, so h = 200. The collider's centre at -240 -
		// h and depth 2h keep its edge fixed at z = -240, while taller screens extend it further.
		float h = 150f - ((1f - 0.5625f / TouchPad.m_camera.aspect) * 800f) / 2f;
		field.border.SetButton(-1, 1);
		field.border.gameObject.AddComponent<BoxCollider>();
		((BoxCollider)field.border.collider).center = new Vector3(0f, 0f, -240f - h);
		((BoxCollider)field.border.collider).size = new Vector3(450f, 1f, h * 2f);
		field.border.m_isHit = field.IsHit;

		// Code 4 maps to the border part. Four status panels, 0 to 3, are then parented to the
		// border, followed by the cursor. Code 5 is handled by field.ShowCursor.
		item.SetTableForCode(4, item.AddParts(field.border, false));
		Sub_BattleUpStatus(item, 0, field.border.transform);
		Sub_BattleUpStatus(item, 1, field.border.transform);
		Sub_BattleUpStatus(item, 2, field.border.transform);
		Sub_BattleUpStatus(item, 3, field.border.transform);
		field.cursor.AddIcon(eIndent.LeftTop, 0f, 0f, 0f, 2, true, 0.5f);
		field.cursor.Build(eIndent.Center, eIndent.Center, 0f, 0f, 0f, field.border.transform);
		item.AddParts(field.cursor, false);
		item.SetTableForCode(5, field.ShowCursor);
		return item;
	}

	//--------------------------------------------
	public static void Sub_BattleAction(MenuPortItem item, short buttonId, int icon, Transform parent, float x, float y, float z, int W = 136, float H = 20, int ix = 0) {
		MenuParts	action = MenuParts.CreateButton(W, H, buttonId, PAD_A);
		short idx;

		action.ChangeParts(MenuParts.ICON_MENU, false, false);
		action.AddIcon(eIndent.Center, -49 + ix, 4, 0, icon, false, 0.8f);
		action.Build(eIndent.Center, eIndent.CenterBottom, x, y, z, parent);
		action.AddTextMesh(eIndent.CalcLocalPosition(action.gameObject, eIndent.CenterBottom, 24 - ix, 4f, 16f), TEXT_SIZE, TextAlignment.Center, TextAnchor.LowerCenter);
		idx = item.AddParts(action, false);
		item.SetTableForCode(buttonId, idx);
		item.SetTableForItemParam(buttonId, 0, idx, 1);
		item.SetTableForItemParam(buttonId, 1, idx, 2);
	}

	//--------------------------------------------
	public static MenuPortItem Make_BattleRoot(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts	root = MenuParts.CreateBuildFrameParts(217, eIndent.LeftBottom, 0f, 0f, -2, false, false);
		item.AddParts(root, false);

		// Button 0 uses width 341 and sits alone on the upper row at z = 182. Buttons 1 and 2 sit
		// at ±102 on row z = 124. Button 3 is smaller, at 109 x 23.5 with ix 6, and sits at x =
		// 149, z = 34.
		Sub_BattleAction(item, 0, 10, root.transform,	0f,				4f, BATTLE_BUTTON_Y1, 341);
		Sub_BattleAction(item, 1,  7, root.transform,	BATTLE_BUTTON_X, 4f, BATTLE_BUTTON_Y2);
		Sub_BattleAction(item, 2, 16, root.transform, -BATTLE_BUTTON_X, 4f, BATTLE_BUTTON_Y2);
		Sub_BattleAction(item, 3, 14, root.transform,	149f, 4f, 34, 109, 23.5f, 6);

		return item;
	}

	//--------------------------------------------
	public static Transform Sub_BattleInfo(MenuPortItem item, short buttonId, Transform parent) {
		MenuParts	info = MenuParts.CreateButton(136, 20f, buttonId, PAD_A);
		info.ChangeParts(MenuParts.ICON_MENU, false, false);
		info.Build(eIndent.Center, eIndent.CenterBottom, 0f, 0f, 0f, parent);
		info.AddTextMesh(new Vector3(0, 4, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);

		short idx = item.AddParts(info, false);
		item.SetTableForCode(buttonId, idx);
		item.SetTableForItemParam(buttonId, 0, idx, 1);

		return info.transform;
	}
}
