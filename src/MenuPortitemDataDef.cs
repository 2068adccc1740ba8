using UnityEngine;

/// <summary>
/// Numbers the shop, bank, museum, name-change and slime menus of MenuPortItemTable share with the
/// core. itemNo and paramNo make the (id, no) key of an item param, anchorNo is the m_list index
/// of the part the param drives, btnNo and offNo are button ids, eBtnFuncNo the pad codes buttons
/// send, funcNo and codeNo code numbers.
/// </summary>
public class MenuPortitemDataDef {
	/// <summary>
	/// Item ids start at 16 so they never meet the button ids (0 to 10) that the same menus use
	/// as ids. MEMO_ROOT and INFO_ROOT are also the atlas of the page arrows (ICON_MENU).
	/// </summary>
	public enum itemNo {
		MEMO_ROOT				= MenuParts.ICON_MENU,
		INFO_ROOT				= MenuParts.ICON_MENU,
		SHOP_ROOT				= 16,
		SHOP_ABORT				= 17,
		SHOP_ITEM_ROOT			= 18,
		SHOP_ITEM_VIEW_ROOT		= 19,
		BANK_DRAW_ROOT			= 20,
		MONSG_TEXT_ROOT			= 21,
		MONSG_UP_CHAR			= 22,
		LUIDA_ROOT				= 23,
		CHANGE_NAME_ROOT		= 24,
		SUGOROKU_DROP_ROOT		= 25,
		SLIME_TOUCH_SCORE_ROOT	= 26,
		SLIME_RACE_BET_ROOT		= 27,
	}

	/// <summary>
	/// Param numbers count from 0 in each menu. The casino helpers' params sit at 16 and up, away
	/// from the params of the menus that call them. MEMO_CHANGE_* and INFO_PAGE_* are the ICON_MENU
	/// tiles of the left and right arrows.
	/// </summary>
	public enum paramNo {
		SHOP_ROOT				= 0,
		SHOP_BUTTON				= 1,
		SHOP_ABORT				= 2,

		SHOP_ITEM_ROOT			= 0,
		SHOP_ITEM_GOLD			= 1,
		SHOP_ITEM_PAGE			= 2,
		SHOP_CHARA_ICON			= 3,
		SHOP_CHARA_NAME			= 4,
		SHOP_CHARA_INFO			= 5,

		SHOP_ITEM_VIEW			= 0,
		SHOP_ITEM_VIEW_EFF		= 1,
		SHOP_ITEM_VIEW_NAME		= 2,
		SHOP_ITEM_VIEW_ABI		= 3,

		BANK_DRAW_ALL			= 0,
		BANK_DRAW_MONEY			= 1,
		BANK_DRAW_GOLD			= 2,
		BANK_DRAW_MONEY2		= 3,
		BANK_DRAW_GOLD2			= 4,

		CASINO_ENTER			= 16,	// the abort button's text is CASINO_ENTER + 1
		CASINO_NUMBER_LOT		= 18,

		MEMO_PAGE				= 0,
		MEMO_LEARN				= 1,
		MEMO_ABORT				= 2,
		MEMO_BUTTON				= 3,
		MEMO_CHANGE_L			= 34,
		MEMO_CHANGE_R			= 35,

		INFO_MODE				= 0,
		INFO_STAMP				= 1,
		INFO_NAME				= 2,
		INFO_PAGE_TEXT			= 3,
		INFO_PAGE_L				= 34,
		INFO_PAGE_R				= 35,

		MONSG_TEXT_MONSTER		= 0,
		MONSG_TEXT_COMMENT		= 1,
		MONSG_TEXT_RED			= 2,
		MONSG_TEXT_BLUE			= 3,
		MONSG_UP_CHAR			= 0,

		LUIDA_ROOT				= 0,
		LUIDA_ABORT				= 2,

		CHANGE_NAME_ROOT		= 0,
		CHANGE_NAME_ABORT		= 2,
		CHANGE_NAME_NAME		= 3,
		CHANGE_NAME_LEARN0		= 4,
		CHANGE_NAME_LEARN1		= 5,
		CHANGE_NAME_PAGE		= 6,

		SUGOROKU_DROP_ROOT		= 0,

		SLIME_TOUCH_SCORE_ROOT	= 0,
		SLIME_TOUCH_SCORE_PRIZE	= 1,
		SLIME_TOUCH_SCORE_COIN	= 2,
		SLIME_TOUCH_SCORE_POINT	= 3,
		SLIME_TOUCH_SCORE_S		= 4,
		SLIME_TOUCH_SCORE_M		= 5,
		SLIME_TOUCH_SCORE_L		= 6,

		SLIME_RACE_BET_ROOT		= 0,
		SLIME_RACE_BET_NOW		= 1,
		SLIME_RACE_BET_NEXT		= 2,
		SLIME_RACE_BET_OK		= 3,
	}

	/// <summary>
	/// m_list indices. A frame has its IFrame at 0 and its texts from 1 in the order added; a
	/// button has its IButton at 0, then its icons and texts in the order added.
	/// </summary>
	public enum anchorNo {
		SHOP_ROOT				= 1,
		SHOP_BUTTON				= 1,
		SHOP_ABORT				= 1,
		SHOP_ITEM_ROOT			= 1,
		SHOP_ITEM_GOLD			= 2,
		SHOP_CHARA_ICON			= 1,
		SHOP_CHARA_NAME			= 2,
		SHOP_CHARA_INFO			= 3,
		SHOP_ITEM_VIEW			= 0,	// the IFrame: the core picks the layout
		SHOP_ITEM_VIEW_EFF		= 1,
		SHOP_ITEM_VIEW_NAME		= 2,
		SHOP_ITEM_VIEW_ABI		= 3,

		BANK_DRAW_ALL			= 1,
		BANK_DRAW_MONEY			= 2,
		BANK_DRAW_GOLD			= 3,
		BANK_DRAW_MONEY2		= 4,
		BANK_DRAW_GOLD2			= 5,
		CASINO_NUMBER_LOT		= 2,	// the digit on Sub_CasinoUD's up button

		MEMO_PAGE				= 1,
		MEMO_LEARN				= 2,
		MEMO_ABORT				= 1,
		MEMO_BUTTON				= 1,

		INFO_MODE				= 1,	// the second icon
		INFO_STAMP				= 1,
		INFO_NAME				= 2,
		INFO_PAGE_TEXT			= 3,

		MONSG_TEXT_RED			= 1,	// the button's text
		MONSG_TEXT_BLUE			= 0,	// the button's state, which colours the text

		LUIDA_ROOT				= 1,
		LUIDA_ABORT				= 1,

		CHANGE_NAME_ROOT		= 1,
		CHANGE_NAME_ABORT		= 1,
		CHANGE_NAME_NAME		= 2,
		CHANGE_NAME_LEARN0		= 3,
		CHANGE_NAME_LEARN1		= 4,

		SLIME_TOUCH_SHOP_BUTTON	= 1,
		SLIME_TOUCH_SCORE_ROOT	= 1,
		SLIME_TOUCH_SCORE_PRIZE	= 2,
		SLIME_TOUCH_SCORE_COIN	= 3,
		SLIME_TOUCH_SCORE_POINT	= 4,
		SLIME_TOUCH_SCORE_S		= 5,
		SLIME_TOUCH_SCORE_M		= 6,
		SLIME_TOUCH_SCORE_L		= 7,

		SLIME_RACE_BET_ROOT		= 1,
		SLIME_RACE_BET_NEXT		= 3,	// text 2 is the IBetText
		SLIME_RACE_BET_OK		= 1,
	}

	/// <summary>
	/// Button ids, each unique among the buttons of its menu that send the same pad code.
	/// BANK_DRAW_LOT_AM is the number of digits of the bank amount, BANK_DRAW_LOT_GO the number of
	/// low digits set apart from the rest. SLIME_RACE_BET_NUMBER_* start at 1, as Sub_SlimeRace_Bet
	/// needs.
	/// </summary>
	public enum btnNo {
		BANK_DRAW_DECISION		= 0,
		BANK_DRAW_ABORT			= 1,
		BANK_DRAW_LOT_GO		= 3,
		BANK_DRAW_LOT_AM		= 5,

		LUIDA_MODE_SELECT_0		= 0,
		LUIDA_MODE_SELECT_1		= 1,
		LUIDA_MODE_SELECT_2		= 2,
		LUIDA_ABORT				= 3,

		CHANGE_NAME_MODE_0		= 0,
		CHANGE_NAME_MODE_1		= 1,
		CHANGE_NAME_ABORT		= 2,
		CHANGE_NAME_SELECT_0	= 0,
		CHANGE_NAME_SELECT_1	= 1,
		CHANGE_NAME_SELECT_2	= 2,
		CHANGE_NAME_SELECT_3	= 3,

		SLIME_TOUCH_SHOP_0		= 0,
		SLIME_TOUCH_SHOP_1		= 1,
		SLIME_TOUCH_SHOP_2		= 2,
		SLIME_TOUCH_SHOP_ABORT	= 3,

		SLIME_RACE_BET_NUMBER_0	= 1,
		SLIME_RACE_BET_NUMBER_9	= 10,
	}

	public enum eBtnFuncNo {
		MENU_M_ITEM				= MenuPortItem.PAD_A,
		MENU_BUTTON_UP			= MenuPortItem.PAD_U,
		MENU_BUTTON_DOWN		= MenuPortItem.PAD_D,
	}

	public enum funcNo {
		CHURCH_MODE_SELECT		= 0,
	}

	/// <summary>
	/// Button ids past a page's item buttons: ITEM_* are the item buttons, PAGE_RESERVED_* the
	/// page arrows of one pager each.
	/// </summary>
	public enum offNo {
		ITEM_0					= 0,
		ITEM_1					= 1,
		ITEM_2					= 2,
		ITEM_3					= 3,
		PAGE_RESERVED_0			= 4,
		PAGE_RESERVED_2			= 6,
	}

	public enum sizeNo {
		MUSEUM_MEMO_PAGE		= 5,	// rows of note buttons, 393 down to 145
		MUSEUM_MEMO_GROUP		= 2,
	}

	/// <summary>
	/// The first view of a museum page. As a code value it is the title view; as a part number it
	/// is the page's frame.
	/// </summary>
	public enum codeNo {
		MEMO_TITLE				= 0,
		INFO_TITLE				= 0,
	}
}
