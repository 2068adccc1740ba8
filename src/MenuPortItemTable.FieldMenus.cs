using UnityEngine;

/// <summary>
/// Field menus: the command windows in the lower right, the lists on the left and the full panels
/// (status, records, config, licence).
/// </summary>
public partial class MenuPortItemTable {
	/// <summary>
	/// Centre x of a command window in the lower right corner, its edges of 12 included:
	/// 225 - (272 + 24) / 2 = 77.
	/// </summary>
	private const float MENU_COMMAND_X = eIndent.SCREEN_HALF_WIDTH - (MENU_COMMAND_W + 24) * 0.5f;

	//-----------------------------------------
	// Screen z of row i of a command window h high. Rows are 53 apart from the top, so four fill
	// MENU_COMMAND_ROOT_H.
	private static float CalcCommandRowZ(float h, int i) {
		return MENU_SECOND_BOTTOM + h + 12f - 53f * (i + 0.5f);
	}

	// Registers the param nos from no upward of id, one for each base of part partsNo.
	private static void Sub_ItemParams(MenuPortItem item, short id, short no, short partsNo, params int[] baseNos) {
		for (int i = 0; i < baseNos.Length; i++) {
			item.SetTableForItemParam(id, (short)(no + i), partsNo, baseNos[i]);
		}
	}

	// A command window h high in the lower right, above a small window of its own in the corner
	// that holds the back button.
	private static MenuParts Sub_CommandWindow(MenuPortItem item, float h) {
		MenuParts waku = MenuParts.CreateWindow0(MENU_COMMAND_W, h);
		MenuParts back = MenuParts.CreateWindow0(BACK_WAKU_W, BACK_WAKU_H);

		waku.Build(eIndent.RightBottom, eIndent.RightBottom, 0f, 0f, MENU_SECOND_BOTTOM, null);
		item.AddParts(waku, false);
		back.Build(eIndent.RightBottom, eIndent.RightBottom, 0f, 0f, 0f, null);
		item.AddParts(back, false);
		Sub_BackButton(item, false).transform.parent = back.transform;

		return waku;
	}

	// A full panel: the frame, a centred title as param (id, 0) and the back button. The frame is
	// the first part, so callers register its further text as part 0.
	private static MenuParts Sub_Panel(MenuPortItem item, int frameNo, short id) {
		MenuParts frame = MenuParts.CreateBuildFrameParts(frameNo, eIndent.LeftBottom, 0f, 0f, -2f);

		// The title of a status page is a member's name.
		if (GetLangages.m_langagesNumber != 0) {
			MenuParts.APPLY_HERO = 1;
		}
		frame.AddTextMesh(new Vector3(225f, 4f, 540f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam(id, 0, item.AddParts(frame, false), 1);
		Sub_BackButton(item, false).transform.parent = frame.transform;

		return frame;
	}

	// A page arrow: menu icon 34 sending PAD_L, or 35 sending PAD_R. Returns its part index.
	private static short Sub_Arrow(MenuPortItem item, short buttonId, short pad, Transform parent, float x, float z, float size = MENU_SINGLE_ICON_SIZE) {
		MenuParts arrow = MenuParts.CreateButtonIcon(MenuParts.ICON_MENU, pad == PAD_L ? 34 : 35, size, buttonId, pad);

		arrow.Build(eIndent.Center, eIndent.CenterBottom, x, 4f, z, parent);
		return item.AddParts(arrow, false);
	}

	// A member button: face icon, name, and a two-line status under the name. Params (id, 0) icon,
	// (id, 1) name, (id, 2) status, (id, 3) button state; code id shows or hides it.
	private static void Sub_CharaButton(MenuPortItem item, short buttonId, Transform parent, float x, float z) {
		MenuParts chara = MenuParts.CreateButton(CHARA_BUTTON_W, CHARA_BUTTON_H, buttonId, PAD_A);

		chara.ChangeParts(MenuParts.ICON_CHAR, false, false);
		chara.AddIcon(eIndent.LeftCenter, 8, 2, 0, 0, false, 1f);
		chara.Build(eIndent.Center, eIndent.CenterBottom, x, 4f, z, parent);
		if (GetLangages.m_langagesNumber != 0) {
			MenuParts.APPLY_HERO = 1;
		}
		chara.AddTextMesh(new Vector3(-16f, 4f, 30f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft);
		chara.AddTextMesh(new Vector3(-16f, 4f, 8f), TEXT_SIZE4, TextAlignment.Left, TextAnchor.UpperLeft, 1.1f);

		short idx = item.AddParts(chara, false);
		item.SetTableForCode(buttonId, idx);
		Sub_ItemParams(item, buttonId, 0, idx, 1, 2, 3, 0);
	}

	// An item button: item icon, name and, right-aligned, the count. Params (id, 0) icon, (id, 1)
	// name, (id, 2) count, (id, 3) button state; code id shows or hides it.
	private static void Sub_ItemButton(MenuPortItem item, short buttonId, Transform parent, float x, float z) {
		MenuParts button = MenuParts.CreateButton(ITEM_BUTTON_W, 16f, buttonId, PAD_A);

		button.ChangeParts(MenuParts.ICON_ITEM, false, false);
		button.AddIcon(eIndent.LeftCenter, 8, 4, 0, 0, false, 0.8f);
		button.Build(eIndent.Center, eIndent.CenterBottom, x, 4f, z, parent);
		button.AddTextMesh(new Vector3(-50f, 4f, 0f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.MiddleLeft);
		button.AddTextMesh(new Vector3(ITEM_BUTTON_W * 0.5f + 8f, 4f, 0f), TEXT_SIZE3, TextAlignment.Right, TextAnchor.MiddleRight);

		short idx = item.AddParts(button, false);
		item.SetTableForCode(buttonId, idx);
		Sub_ItemParams(item, buttonId, 0, idx, 1, 2, 3, 0);
	}

	// num party target buttons in rows of two under a title (param (num, 0)), and the back button.
	private static void Sub_TargetCharaList(MenuPortItem item, int frameNo, short num) {
		MenuParts frame = MenuParts.CreateBuildFrameParts(frameNo, eIndent.LeftBottom, 0f, 0f, -2f);
		float dy = BATTLE_BUTTON_Y1 - BATTLE_BUTTON_Y2;
		// Each row past the second raises the top row by one row step.
		float top = BATTLE_BUTTON_Y2 + dy * (num / 2 - 1);

		frame.AddTextMesh(new Vector3(225f, 4f, top + 54f), 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam(num, 0, item.AddParts(frame), 1);
		Sub_BackButton(item, false).transform.parent = frame.transform;

		for (short i = 0; i < num; i++) {
			Sub_BattlePartyTarget(item, i, frame.transform, (i % 2 == 0 ? -1 : 1) * (MONSTER_W_HALF_SIZE + 24), 4f, top - dy * (i / 2));
		}
	}

	// num text buttons, ids 0 up from the top, in a command window h high.
	private static void Sub_MenuSelect(MenuPortItem item, float h, short num) {
		MenuParts waku = Sub_CommandWindow(item, h);

		for (short i = 0; i < num; i++) {
			Sub_BattleInfo(item, i, waku.transform).position = eIndent.CalcScreenPosition(eIndent.CenterBottom, MENU_COMMAND_X, 4f, CalcCommandRowZ(h, i));
		}
	}

	//=========================================
	public static MenuPortItem Make_RootMenu(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = Sub_CommandWindow(item, MENU_COMMAND_ROOT_H);

		// The icon of each command is set through param (i, 0).
		for (short i = 0; i < 4; i++) {
			Sub_BattleAction(item, i, 0, waku.transform, MENU_COMMAND_X, 4f, CalcCommandRowZ(MENU_COMMAND_ROOT_H, i), MENU_COMMAND_W - 72);
		}

		return item;
	}

	public static MenuPortItem Make_LeftCharaList(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);

		// The four members down the left column, the first level with the first item row.
		for (short i = 0; i < 4; i++) {
			Sub_CharaButton(item, i, null, LEFT_LIST_W * 0.5f - eIndent.SCREEN_HALF_WIDTH, MAGIC_BUTTON_Y - (CHARA_BUTTON_H + 32) * i);
		}

		return item;
	}

	public static MenuPortItem Make_TargetCharaList(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_TargetCharaList(item, 196, 4);
		return item;
	}

	public static MenuPortItem Make_TargetCharaList2(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);

		// Six targets, for a party with more than four members.
		Sub_TargetCharaList(item, 197, 6);
		return item;
	}

	public static MenuPortItem Make_Pageing(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts page = MenuParts.CreateBuildTextMenu(eIndent.CenterBottom, MENU_COMMAND_X, 4f, PAGEING_YPOS, null, TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);

		item.SetTableForItemParam(0, 0, item.AddParts(page, false), 0);
		// Codes 0 and 1 show or hide the left and the right arrow.
		item.SetTableForCode(0, Sub_Arrow(item, -1, PAD_L, page.transform, MENU_COMMAND_X - 107f, PAGEING_YPOS));
		item.SetTableForCode(1, Sub_Arrow(item, -1, PAD_R, page.transform, MENU_COMMAND_X + 107f, PAGEING_YPOS));

		return item;
	}

	public static MenuPortItem Make_MagicInfo(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = MenuParts.CreateWindow0(MENU_COMMAND_W, MAGIC_INFO_H);

		// On top of a full command window: the spell on the left, the caster's MP on the right.
		waku.Build(eIndent.RightBottom, eIndent.RightBottom, 0f, 0f, MENU_SECOND_BOTTOM + MENU_COMMAND_H + 24, null);
		waku.AddTextMesh(new Vector3(-284f, 4f, 61.5f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft, 1.1f);
		waku.AddTextMesh(new Vector3(-12f, 4f, 61.5f), TEXT_SIZE3, TextAlignment.Right, TextAnchor.UpperRight, 1.1f);
		Sub_ItemParams(item, 0, 0, item.AddParts(waku, false), 1, 2);

		return item;
	}

	public static MenuPortItem Make_NameButton(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts[] buttons = new MenuParts[6];

		for (short i = 0; i < buttons.Length; i++) {
			MenuParts button = buttons[i] = MenuParts.CreateButton(NAME_BUTTON_W, NAME_BUTTON_H, i, PAD_A);
			button.Build(eIndent.Center, eIndent.CenterBottom, NAME_BUTTON_X, 4f, NAME_BUTTON_Y - NAME_BUTTON_DY * i, null);
			if (GetLangages.m_langagesNumber != 0) {
				MenuParts.APPLY_HERO = 1;
			}
			button.AddTextMesh(new Vector3(0, 4f, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
			Sub_ItemParams(item, i, 0, item.AddParts(button, false), 1, 0);
		}
		// Code 0 picks a row of name_button_param: how many buttons show, the y of the first and
		// the step down to the next.
		item.SetTableForCode(0, delegate(short code) {
			NAME_BUTTON_PARAM prm = name_button_param[code];
			for (int i = 0; i < buttons.Length; i++) {
				buttons[i].transform.position = eIndent.CalcScreenPosition(eIndent.CenterBottom, NAME_BUTTON_X, 4f, prm.m_y - prm.m_dy * i);
				buttons[i].gameObject.SetActiveRecursively(i < prm.m_num);
			}
		});

		return item;
	}

	public static MenuPortItem Make_ItemList(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = Sub_CommandWindow(item, MENU_COMMAND_H);

		// Eight rows from MAGIC_BUTTON_Y down, 48 apart; the row below them is the page line of
		// Make_Pageing.
		for (short i = 0; i < 8; i++) {
			Sub_ItemButton(item, i, waku.transform, MENU_COMMAND_X, MAGIC_BUTTON_Y - (MAGIC_BUTTON_Y - PAGEING_YPOS) / 8 * i);
		}

		return item;
	}

	public static MenuPortItem Make_ItemInfo(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		// Across the top of the screen, clear of the lists: the name over the description.
		MenuParts frame = MenuParts.CreateBuildFrameParts(198, eIndent.LeftTop, 0f, 0f, 0f);

		frame.AddTextMesh(new Vector3(11.5f, 4f, -24f), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
		frame.AddTextMesh(new Vector3(11.5f, 4f, -44f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft, 1.25f);
		Sub_ItemParams(item, 0, 0, item.AddParts(frame, false), 1, 2);

		return item;
	}

	public static MenuPortItem Make_BCInfo(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = MenuParts.CreateWindow0(LEFT_LIST_W, 100f);

		// Under the left list: the names of the values, and each value before and after the change.
		waku.Build(eIndent.LeftBottom, eIndent.LeftBottom, 0f, 0f, MENU_SECOND_BOTTOM, null);
		waku.AddTextMesh(new Vector3(12f, 4f, 112f), TEXT_SIZE4, TextAlignment.Left, TextAnchor.UpperLeft, 1.2f);
		waku.AddTextMesh(new Vector3(LEFT_LIST_W + 12f, 4f, 112f), TEXT_SIZE4, TextAlignment.Right, TextAnchor.UpperRight, 1.2f);
		Sub_ItemParams(item, 0, 0, item.AddParts(waku, false), 1, 2);

		return item;
	}

	public static MenuPortItem Make_Status(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		// The five pages share one layout, each on its own frame, 200 to 204.
		MenuParts frame = Sub_Panel(item, 200 + type, 0);
		MenuParts face = MenuParts.CreateIconTexture(eIndent.LeftTop, 0f, 0f, 0f, 48f);

		frame.AddTextMesh(new Vector3(225f, 4f, 512f), TEXT_SIZE3, TextAlignment.Center, TextAnchor.MiddleCenter);
		frame.AddTextMesh(new Vector3(24f, 4f, 480f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft, 1.3f);
		frame.AddTextMesh(new Vector3(237f, 4f, 480f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft, 1.3f);
		Sub_ItemParams(item, 0, 1, 0, 2, 3, 4);

		face.Build(eIndent.Center, eIndent.LeftBottom, 48f, 4f, 526f, frame.transform);
		item.SetTableForItemParam(0, 4, item.AddParts(face, false), 0);

		return item;
	}

	public static MenuPortItem Make_Status_Detail(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		// Frames 205 to 207 for the three variants.
		MenuParts frame = Sub_Panel(item, 205 + type, 0);

		frame.AddTextMesh(new Vector3(24f, 4f, 500f), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
		frame.AddTextMesh(new Vector3(24f, 4f, 470f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft, 1.25f);
		Sub_ItemParams(item, 0, 1, 0, 2, 3);

		return item;
	}

	public static MenuPortItem Make_OperationItemList(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = Sub_CommandWindow(item, MENU_COMMAND_ROOT_H);

		// One row per member: the name on the left, the tactic on the right.
		for (short i = 0; i < 4; i++) {
			MenuParts button = MenuParts.CreateButton(MENU_COMMAND_W - 72, 20f, i, PAD_A);
			button.Build(eIndent.Center, eIndent.CenterBottom, MENU_COMMAND_X, 4f, CalcCommandRowZ(MENU_COMMAND_ROOT_H, i), waku.transform);
			if (GetLangages.m_langagesNumber != 0) {
				MenuParts.APPLY_HERO = 1;
			}
			button.AddTextMesh(new Vector3(-108f, 4f, 0f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.MiddleLeft);
			button.AddTextMesh(new Vector3(108f, 4f, 0f), TEXT_SIZE3, TextAlignment.Right, TextAnchor.MiddleRight);

			short idx = item.AddParts(button, false);
			item.SetTableForCode(i, idx);
			Sub_ItemParams(item, i, 0, idx, 1, 2);
		}

		return item;
	}

	public static MenuPortItem Make_Senreki(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_Panel(item, 199, 0);

		// The names of the records on the left, their counts on the right.
		frame.AddTextMesh(new Vector3(24f, 4f, 500f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.UpperLeft, 1.3f);
		frame.AddTextMesh(new Vector3(426f, 4f, 500f), TEXT_SIZE3, TextAlignment.Right, TextAnchor.UpperRight, 1.3f);
		Sub_ItemParams(item, 0, 1, 0, 2, 3);

		return item;
	}

	public static MenuPortItem Make_MemberShift(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_Panel(item, 208, 6);

		// Six members in two columns; a touch sends the member's place as the button id.
		for (short i = 0; i < 6; i++) {
			Sub_CharaButton(item, i, frame.transform, i % 2 == 0 ? -106f : 106f, 460f - (CHARA_BUTTON_H + 32) * (i / 2));
		}

		return item;
	}

	public static MenuPortItem Make_MemberShiftButton(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);

		// Two buttons on the bottom row, left of the back button.
		Sub_BattleInfo(item, 0, null).position = eIndent.CalcScreenPosition(eIndent.CenterBottom, -126f, 4f, 34f);
		Sub_BattleInfo(item, 1, null).position = eIndent.CalcScreenPosition(eIndent.CenterBottom, 57f, 4f, 34f);

		return item;
	}

	public static MenuPortItem Make_MessageStatus(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = MenuParts.CreateWindow0(eIndent.SCREEN_WIDTH - 48f, CHARA_BUTTON_H);

		// On top of the message window, one column per member: the name over the status.
		waku.Build(eIndent.CenterBottom, eIndent.CalcPosition(MenuMessage.m_window.gameObject, eIndent.CenterTop, 0, 0, 0), null);
		short idx = item.AddParts(waku, false);
		for (short i = 0; i < 4; i++) {
			if (GetLangages.m_langagesNumber != 0) {
				MenuParts.APPLY_HERO = 1;
			}
			waku.AddTextMesh(new Vector3((i - 1.5f) * 106.5f, 4f, 65f), TEXT_SIZE4, TextAlignment.Center, TextAnchor.UpperCenter);
			waku.AddTextMesh(new Vector3((i - 1.5f) * 106.5f, 4f, 45f), TEXT_SIZE4, TextAlignment.Center, TextAnchor.UpperCenter, 1.1f);
			Sub_ItemParams(item, i, 0, idx, 1 + i * 2, 2 + i * 2);
		}
		// The message window may have moved since build time, so code 0 places the window again.
		item.SetTableForCode(0, delegate(short code) {
			waku.transform.position = eIndent.CalcPosition(MenuMessage.m_window.gameObject, eIndent.CenterTop, 0, 0, 0);
		});

		return item;
	}

	public static MenuPortItem Make_Config(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_Panel(item, 209, 4);
		MenuParts bars = MenuParts.Create(MenuParts.ICON_BTL_BAR, false);

		// One row per setting: its name, and its value between two arrows over a bar. An arrow
		// sends the row as the button id, with PAD_L or PAD_R.
		for (short i = 0; i < 4; i++) {
			float z = 470f - 110f * i;
			frame.AddTextMesh(new Vector3(24f, 4f, z + 32f), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
			frame.AddTextMesh(new Vector3(225f, 4f, z), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
			Sub_ItemParams(item, i, 0, 0, 2 + i * 2, 3 + i * 2);
			Sub_Arrow(item, i, PAD_L, frame.transform, -120f, z);
			Sub_Arrow(item, i, PAD_R, frame.transform, 120f, z);
			bars.AddBar(0, 6, -1, 0f, 0f, -110f * i, 160f, 2f);
		}
		// Built around its centre, so the first bar comes 24 under the first value.
		bars.Build(eIndent.Center, eIndent.CenterBottom, 0f, 4f, 281f, frame.transform);
		short idx = item.AddParts(bars, false);
		for (short i = 0; i < 4; i++) {
			item.SetTableForItemParam(i, 2, idx, i);
		}

		return item;
	}

	public static MenuPortItem Make_License(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_Panel(item, 210, 0);

		frame.AddTextMesh(new Vector3(12f, 4f, 515f), TEXT_SIZE5, TextAlignment.Left, TextAnchor.UpperLeft, 1.1f);
		item.SetTableForItemParam(0, 1, 0, 2);

		return item;
	}

	public static MenuPortItem Make_MenuSelectA(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_MenuSelect(item, MENU_COMMAND_ROOT_H, 4);
		return item;
	}

	public static MenuPortItem Make_MenuSelectB(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_MenuSelect(item, MENU_COMMAND_H, 8);
		return item;
	}
}
