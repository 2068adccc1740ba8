using UnityEngine;

public partial class MenuPortItemTable
{
	public delegate MenuPortItem Make_FUNC(short port, short type);

	public class NAME_BUTTON_PARAM {
		public int		m_num;
		public int		m_y;
		public int		m_dy;

		//--------------------------------------------------------------------
		public NAME_BUTTON_PARAM(int num, int y, int dy) {
			m_num	= num;
			m_y		= y;
			m_dy	= dy;
		}
	}

	//-----------------------------------------
	private const float CASINO_ENTER_X		= 57.5f;
	private const float CASINO_UD_X			= 130f;
	private const float CASINO_UD_DX		= 60f;
	private const float CASINO_UD_Y			= 100f;
	private const float CASINO_UD_DY		= 22f;

	/// <summary>
	/// The battlefield between the top status frames and the bottom menus, and the cursor shown in
	/// it (Make_BattleUpStatus).
	/// </summary>
	private class BattleField {
		public MenuParts		border;
		public BattleUpCursor	cursor;

		// A touch on the battlefield counts only while the cursor shows there.
		public bool IsHit(ref Ray ray) {
			return cursor.gameObject.active && border.defaultIsHit(ref ray);
		}

		// A non-zero code shows the cursor, 0 hides it.
		public void ShowCursor(short code) {
			cursor.gameObject.active = code != 0;
		}
	}

	/// <summary>
	/// The current bet of a slime race. It arrives as an int and shows as its number; a string is
	/// shown as it is.
	/// </summary>
	public class IBetText : MenuParts.IBase {
		public IBetText(TextMesh textMesh) {
			m_stringChanger = (text) => {
				textMesh.text = text;
			};
			m_intChanger = (value) => {
				textMesh.text = value.ToString();
			};
		}
	}

	/// <summary>
	/// Builds a decision and an abort button side by side on the bottom row under parent. Their
	/// texts are params no and no + 1 of item id.
	/// </summary>
	private static void Sub_CasinoEnter(MenuPortItem item, short id, short no, Transform parent, short decision, short abort) {
		short[] bids = { decision, abort };

		for (int i = 0; i < bids.Length; i++) {
			MenuParts parts = MenuParts.CreateButton(100, 24, bids[i], (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);
			parts.Build(eIndent.Center, eIndent.CenterBottom, (i * 2 - 1) * CASINO_ENTER_X, 4, 34f + 0.5f, parent);
			parts.AddTextMesh(new Vector3(0, 4, 0), TEXT_SIZE3, TextAlignment.Center, TextAnchor.MiddleCenter);
			item.SetTableForItemParam(id, (short)(no + i), item.AddParts(parts, false), 1);
		}
	}

	/// <summary>
	/// Builds the up/down pair of digit no of a number entry, counted from the ones place. Both
	/// buttons send place, the digit's place value, as their id. The digit is a text on the up
	/// button at m_list[anchor], param CASINO_NUMBER_LOT of item no. With bGap the digit moves gap
	/// to the right, which leaves a space between it and the higher digits.
	/// </summary>
	private static void Sub_CasinoUD(MenuPortItem item, short no, short place, MenuParts frame, int anchor, bool bGap, float gap) {
		float x = CASINO_UD_X - CASINO_UD_DX * no + (bGap ? gap : 0f);

		MenuParts up = Sub_CasinoArrow(place, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_BUTTON_UP, 3);
		up.Build(eIndent.Center, eIndent.CenterBottom, x, 4, CASINO_UD_Y + CASINO_UD_DY, frame.transform);
		up.AddTextMesh(new Vector3(0, 4, -CASINO_UD_DY), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam(no, (short)MenuPortitemDataDef.paramNo.CASINO_NUMBER_LOT, item.AddParts(up, false), anchor);

		MenuParts down = Sub_CasinoArrow(place, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_BUTTON_DOWN, 2);
		down.Build(eIndent.Center, eIndent.CenterBottom, x, 4, CASINO_UD_Y - CASINO_UD_DY, frame.transform);
		item.AddParts(down, false);
	}

	// Icons 3 and 2 of the triangle atlas point up and down, as on the slime race bet buttons.
	private static MenuParts Sub_CasinoArrow(short bid, short pad, int icon) {
		MenuParts parts = MenuParts.CreateButton(26f, 0, bid, pad);

		parts.ChangeParts(MenuParts.ICON_TRIANGLE, false, true);
		parts.AddIcon(eIndent.Center, 0, 4, 0f, icon, false, 0.3f);
		return parts;
	}

	/// <summary>
	/// Adds the page text to frame (part pNO) as param no of item id, between two page arrows that
	/// send reserved as their id.
	/// </summary>
	private static void Sub_ShopPageing(MenuPortItem item, MenuParts frame, short pNO, short id, short no, short reserved) {
		frame.AddTextMesh(new Vector3(225, 4, PAGEING_YPOS), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam(id, no, pNO, frame.m_list.Count - 1);

		Sub_Arrow(item, reserved, PAD_L, frame.transform, -194f, PAGEING_YPOS, 0.9f);
		Sub_Arrow(item, reserved, PAD_R, frame.transform, 194f, PAGEING_YPOS, 0.9f);
	}

	/// <summary>
	/// One party member's button in a shop: face icon, name, and a line below. Button id and item
	/// id are no; code no shows or hides it.
	/// </summary>
	private static void Sub_ShopCharaButton(MenuPortItem item, MenuParts parent, int no, float x, float y) {
		MenuParts parts = MenuParts.CreateButton(CHARA_BUTTON_W, CHARA_BUTTON_H, (short)no, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);

		parts.ChangeParts(MenuParts.ICON_CHAR, false, false);
		parts.AddIcon(eIndent.LeftTop, 8, 2, -4f, 0, false, 1f);
		parts.Build(eIndent.Center, eIndent.CenterBottom, x, 4, y, parent.transform);
		parts.AddTextMesh(new Vector3(20, 4, 24), TEXT_SIZE, TextAlignment.Center, TextAnchor.UpperCenter);
		parts.AddTextMesh(new Vector3(-68, 4, -24), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft);

		short pNO = item.AddParts(parts, false);

		item.SetTableForCode((short)no, pNO);
		item.SetTableForItemParam((short)no, (short)MenuPortitemDataDef.paramNo.SHOP_CHARA_ICON, pNO, (int)MenuPortitemDataDef.anchorNo.SHOP_CHARA_ICON);
		item.SetTableForItemParam((short)no, (short)MenuPortitemDataDef.paramNo.SHOP_CHARA_NAME, pNO, (int)MenuPortitemDataDef.anchorNo.SHOP_CHARA_NAME);
		item.SetTableForItemParam((short)no, (short)MenuPortitemDataDef.paramNo.SHOP_CHARA_INFO, pNO, (int)MenuPortitemDataDef.anchorNo.SHOP_CHARA_INFO);
	}
}
