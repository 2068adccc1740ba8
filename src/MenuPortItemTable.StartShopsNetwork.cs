using UnityEngine;

/// <summary>
/// Builders of the start menus, the shops and the network menus.
/// </summary>
public partial class MenuPortItemTable
{
	/// <summary>
	/// Distance between the keys of the entry screens, across and down.
	/// </summary>
	private const float ENTRY_KEY_DX = 42f;
	/// <summary>
	/// Item id of the entry screens' title and entered text, past every key id (0 to 52).
	/// </summary>
	private const short ENTRY_ROOT = 64;
	/// <summary>
	/// The letters of a present code, one key each, in key id order.
	/// </summary>
	private const string NET_CODE_CHARS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	private const int NET_CODE_LENGTH = 16;

	//=========================================
	// スタートメニュー

	// Texts of a start menu row, registered as params (id, 0) and, for a save slot, (id, 1): a slot
	// shows one text at each end, any other row one centred label. Returns the part index.
	private static short Sub_StartText(MenuPortItem item, MenuParts parts, short id, bool bSlot)
	{
		short idx;

		if (bSlot) {
			parts.AddTextMesh(new Vector3(-195f, 4f, 0), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
			parts.AddTextMesh(new Vector3(195f, 4f, 0), TEXT_SIZE, TextAlignment.Right, TextAnchor.MiddleRight);
			idx = item.AddParts(parts, false);
			item.SetTableForItemParam(id, 1, idx, 2);
		} else {
			parts.AddTextMesh(new Vector3(0, 4f, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
			idx = item.AddParts(parts, false);
		}
		item.SetTableForItemParam(id, 0, idx, 1);
		return idx;
	}

	// num full-width buttons, ids 0 up, from START_BTN_Y down START_BTN_DY apart. Code id hides
	// (0) or shows a row.
	private static void Sub_StartButtons(MenuPortItem item, short num, bool bSlot)
	{
		for (short i = 0; i < num; i++) {
			MenuParts parts = MenuParts.CreateButton(START_BTN_W, START_BTN_H, i, PAD_A);
			parts.Build(eIndent.Center, eIndent.CenterBottom, 0f, 4f, START_BTN_Y - START_BTN_DY * i, null);
			item.SetTableForCode(i, Sub_StartText(item, parts, i, bSlot));
		}
	}

	public static MenuPortItem Make_StartMenuFirst(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_StartButtons(item, 3, false);
		return item;
	}

	public static MenuPortItem Make_StartMenuSecond(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);

		// Five rows fill the screen down to the bottom edge.
		Sub_StartButtons(item, 5, false);
		return item;
	}

	// The three save slots and the back button.
	public static MenuPortItem Make_StartMenuSelect(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_StartButtons(item, 3, true);
		Sub_BackButton(item, false);
		return item;
	}

	// The slot about to be overwritten, in a window where the first slot button would be; the
	// answer is asked by the yes/no menu.
	public static MenuPortItem Make_SaveOverwrite(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = MenuParts.CreateWindow0(START_BTN_W, START_BTN_H);

		waku.Build(eIndent.Center, eIndent.CenterBottom, 0f, 4f, START_BTN_Y, null);
		Sub_StartText(item, waku, 0, true);
		return item;
	}

	//-----------------------------------------
	// A key of the entry screens: button bid under frame with its label as param (bid, 0).
	private static MenuParts Sub_EntryKey(MenuPortItem item, MenuParts frame, short bid, float x, float z, float w)
	{
		MenuParts key = MenuParts.CreateButton(w, 8f, bid, PAD_A);

		key.Build(eIndent.Center, eIndent.CenterBottom, x, 4f, z, frame.transform);
		key.AddTextMesh(new Vector3(0, 4f, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam(bid, 0, item.AddParts(key, false), 1);
		return key;
	}

	// The entry frame, part 0, with the title and the text entered so far (params (ENTRY_ROOT, 0)
	// and (ENTRY_ROOT, 1)), num keys ten to a row from y 380 down, and the back button.
	private static MenuParts Sub_EntryFrame(MenuPortItem item, short num)
	{
		MenuParts frame = Sub_TitleFrame(item, 290, ENTRY_ROOT, 470f);

		Sub_MiniText(item, frame, 1, 225f, 430f, TextAlignment.Center, TextAnchor.MiddleCenter, 1.0f, ENTRY_ROOT);
		for (short i = 0; i < num; i++) {
			Sub_EntryKey(item, frame, i, ENTRY_KEY_DX * (i % 10 - 4.5f), 380f - ENTRY_KEY_DX * (i / 10), 8f);
		}
		Sub_BackButton(item, false).transform.parent = frame.transform;
		return frame;
	}

	// Fifty keys and the page (50), delete (51) and decide (52) buttons. The core sets every
	// label and the name, and builds the name from the key ids it gets.
	public static MenuPortItem Make_StartNameEntry(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_EntryFrame(item, 50);

		Sub_EntryKey(item, frame, 50, -SHOP_XDIF, 150f, 90f);
		Sub_EntryKey(item, frame, 51, 0, 150f, 90f);
		Sub_EntryKey(item, frame, 52, SHOP_XDIF, 150f, 90f);
		return item;
	}

	//=========================================
	// お店

	// Frame 243 with the title and one row of shop buttons, ids 0 up at the given x, and the abort
	// button of the shops.
	private static void Sub_ShopRow(MenuPortItem item, params float[] x)
	{
		MenuParts frame = Sub_TitleFrame(item, 243, MINI_ROOT, 186f);

		for (short i = 0; i < x.Length; i++) {
			Sub_ShopButton(item, frame, TEXT_SIZE3, i, x[i], SHOP_YROOT, SHOP_BTN_W);
		}
		Sub_ShopAbort(item, frame, TEXT_SIZE3);
	}

	// Buy (0) and sell (1).
	public static MenuPortItem Make_ShopRoot(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_ShopRow(item, -SHOP_XDIF2, SHOP_XDIF2);
		return item;
	}

	// The goods, four a page, on frame 285 laid out as Make_ChurchWork: the title, the gold and the
	// pager, rows of icon, name and price (Sub_MiniRow, ids ITEM_0 to ITEM_3) and the back button.
	// Both variants, the core's two kinds of shop, share the list.
	public static MenuPortItem Make_ShopBuy(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = MenuParts.CreateBuildFrameParts(285, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		short pNO;

		frame.AddTextMesh(new Vector3(12f, 4, 398.5f), 9f, TextAlignment.Left, TextAnchor.MiddleLeft);
		frame.AddTextMesh(new Vector3(442.5f, 4, 398.5f), TEXT_SIZE, TextAlignment.Right, TextAnchor.MiddleRight);
		pNO = item.AddParts(frame, false);
		item.SetTableForItemParam((short)MenuPortitemDataDef.itemNo.SHOP_ITEM_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_ROOT, pNO,
		                          (int)MenuPortitemDataDef.anchorNo.SHOP_ITEM_ROOT);
		item.SetTableForItemParam((short)MenuPortitemDataDef.itemNo.SHOP_ITEM_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_GOLD, pNO,
		                          (int)MenuPortitemDataDef.anchorNo.SHOP_ITEM_GOLD);
		Sub_ShopPageing(item, frame, pNO, (short)MenuPortitemDataDef.itemNo.SHOP_ITEM_ROOT,
		                (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_PAGE, (short)MenuPortitemDataDef.offNo.PAGE_RESERVED_0);

		for (short i = (short)MenuPortitemDataDef.offNo.ITEM_0; i <= (short)MenuPortitemDataDef.offNo.ITEM_3; i++) {
			Sub_MiniRow(item, frame, i, 350f - SHOP_YDIF * 2 * i, true);
		}
		Sub_BackButton(item, false).transform.parent = frame.transform;
		return item;
	}

	// The item view of Make_NENE_ItemView. Type 1, equipment, adds the members' buttons of
	// Make_ChurchWork, ids ITEM_0 to ITEM_3: who can equip it and how it changes them.
	public static MenuPortItem Make_ShopBuyInfo(short port, short type)
	{
		MenuPortItem item = Make_NENE_ItemView(port, type);

		if (type == 1) {
			MenuParts frame = item.m_partsList[0];
			Sub_ShopCharaButton(item, frame, (int)MenuPortitemDataDef.offNo.ITEM_0, -104.0f, 295f);
			Sub_ShopCharaButton(item, frame, (int)MenuPortitemDataDef.offNo.ITEM_1, SHOP_CHARA_X, 295f);
			Sub_ShopCharaButton(item, frame, (int)MenuPortitemDataDef.offNo.ITEM_2, -104.0f, 169f);
			Sub_ShopCharaButton(item, frame, (int)MenuPortitemDataDef.offNo.ITEM_3, SHOP_CHARA_X, 169f);
		}
		return item;
	}

	// The party's goods, on the list of the goods for sale.
	public static MenuPortItem Make_ShopSellItemList(short port, short type)
	{
		return Make_ShopBuy(port, type);
	}

	// The members with the piece to forge on each one's line, paged, on the list of
	// Make_ChurchWork.
	public static MenuPortItem Make_BlackSmithItemList(short port, short type)
	{
		return Make_ChurchWork(port, type);
	}

	// A picture in a window at the top, picked by param (0, 0): "Menu/face/f" and its number.
	public static MenuPortItem Make_ShopPicture(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = MenuParts.CreateWindow0(96f, 96f);
		MenuParts picture = MenuParts.CreateIconTexture(eIndent.LeftTop, 0f, 0f, 0f, 96f);

		waku.Build(eIndent.Center, eIndent.CenterTop, 0f, 0f, -130f, null);
		item.AddParts(waku, false);
		picture.Build(eIndent.Center, eIndent.CenterTop, 0f, 4f, -130f, waku.transform);
		item.SetTableForItemParam(0, 0, item.AddParts(picture, false), 0);
		return item;
	}

	// A deposit takes the same panel as a withdrawal: the core fills the same texts and digits.
	public static MenuPortItem Make_BankDeposit(short port, short type)
	{
		return Make_BankDraw(port, type);
	}

	//=========================================
	// ネットワーク

	// The portal site button at the top right: button 0, its label param (0, 0).
	public static MenuPortItem Make_PortalButton(short port, short type)
	{
		MenuPortItem item = new PortalButton(port, type);
		MenuParts button = MenuParts.CreateButton(100f, 24f, 0, PAD_A);

		button.Build(eIndent.Center, eIndent.RightTop, -80f, 4f, -50f, null);
		button.AddTextMesh(new Vector3(0, 4f, 0), TEXT_SIZE3, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam(0, 0, item.AddParts(button, false), 1);
		return item;
	}

	// Laid out as the shop root. Type 0, the campaigns: present codes, code entry and the campaign
	// site. Type 1, the cloud save: two buttons.
	public static MenuPortItem Make_NetworkRoot(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);

		if (type == 0) {
			Sub_ShopRow(item, -SHOP_XDIF, 0f, SHOP_XDIF);
		} else {
			Sub_ShopRow(item, -SHOP_XDIF2, SHOP_XDIF2);
		}
		return item;
	}

	// The present codes of NetConnection.s_presentcodeList, one a page: the campaign, its message
	// and its code, with the page number between the arrows (button 0, PAD_L or PAD_R).
	public static MenuPortItem Make_NetworkPLST(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_TitleFrame(item, 291, MINI_ROOT, 447.5f);
		int page = 0;

		frame.AddTextMesh(new Vector3(11.5f, 4f, 410f), TEXT_SIZE2, TextAlignment.Left, TextAnchor.UpperLeft, 1.25f);
		frame.AddTextMesh(new Vector3(225f, 4f, 200f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		frame.AddTextMesh(new Vector3(225f, 4f, 93.5f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);

		Sub_Arrow(item, 0, PAD_L, frame.transform, -194f, 92f);
		Sub_Arrow(item, 0, PAD_R, frame.transform, 194f, 92f);

		Sub_BackButton(item, false).transform.parent = frame.transform;

		// Code 0 turns the page by its value and wraps at either end, so the core answers the
		// arrows with -1 and 1. The first page is shown at once.
		item.SetTableForCode(0, delegate(short code) {
			NetConnection.PRESENT_CODE[] list = NetConnection.s_presentcodeList;

			page = (page + code + list.Length) % list.Length;
			frame.m_list[1].Change(list[page].m_title);
			frame.m_list[2].Change(list[page].m_msg);
			frame.m_list[3].Change(list[page].m_code);
			frame.m_list[4].Change((page + 1) + "/" + list.Length);
		});
		item.SetItemCode(0, 0);
		return item;
	}

	// Present code entry into NetConnection.s_inputCode: a key for each letter of NET_CODE_CHARS
	// (ids 0 to 35), delete (36) and decide (37).
	public static MenuPortItem Make_NetworkCODE(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_EntryFrame(item, (short)NET_CODE_CHARS.Length);
		MenuParts decide;

		for (short i = 0; i < NET_CODE_CHARS.Length; i++) {
			item.SetItemParam(i, 0, NET_CODE_CHARS.Substring(i, 1));
		}
		Sub_EntryKey(item, frame, 36, -SHOP_XDIF2, 150f, 90f);
		decide = Sub_EntryKey(item, frame, 37, SHOP_XDIF2, 150f, 90f);
		decide.m_button.Change(MenuParts.BUTTON_STATE_GRAY);
		NetConnection.s_inputCode = string.Empty;

		// The core answers a key with its id as code 0, and delete with -1. The code is kept
		// without the dash shown after every fourth letter, and decide stays grey until it is
		// NET_CODE_LENGTH letters long.
		item.SetTableForCode(0, delegate(short code) {
			string str = NetConnection.s_inputCode;
			string disp = string.Empty;

			if (code < 0) {
				if (str.Length > 0) {
					str = str.Substring(0, str.Length - 1);
				}
			} else if (str.Length < NET_CODE_LENGTH) {
				str += NET_CODE_CHARS[code];
			}
			for (int i = 0; i < str.Length; i++) {
				if (i > 0 && (i & 3) == 0) {
					disp += '-';
				}
				disp += str[i];
			}
			NetConnection.s_inputCode = str;
			frame.m_list[2].Change(disp);
			decide.m_button.Change(str.Length == NET_CODE_LENGTH ? MenuParts.BUTTON_STATE_NORMAL : MenuParts.BUTTON_STATE_GRAY);
		});
		return item;
	}

	// What a present code gave: the title and the list, one line an item (params (MINI_ROOT, 0)
	// and (MINI_ROOT, 1)), over the abort button of the shops to close it.
	public static MenuPortItem Make_NetworkITEM(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_TitleFrame(item, 282, MINI_ROOT, 240f);

		Sub_MiniText(item, frame, 1, 24f, 205f, TextAlignment.Left, TextAnchor.UpperLeft, 1.25f);
		Sub_ShopAbort(item, frame, TEXT_SIZE3);
		return item;
	}
}
