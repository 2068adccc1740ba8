using UnityEngine;

/// <summary>
/// Builders of the casino, the slime race, curling, Dama and the contest.
/// </summary>
public partial class MenuPortItemTable
{
	/// <summary>
	/// Item id of the frame texts of the mini games and the network menus: that of the shop frames.
	/// </summary>
	private const short MINI_ROOT = (short)MenuPortitemDataDef.itemNo.SHOP_ROOT;
	/// <summary>
	/// Digit selectors of a coin lot, the ones place first, so a lot runs up to 99999.
	/// </summary>
	private const short CASINO_LOT_NUM = 5;

	//-----------------------------------------
	// Frame at the bottom left with its title at height z. It is added first, so it is part 0, and
	// the title is param (id, 0).
	private static MenuParts Sub_TitleFrame(MenuPortItem item, int frameNo, short id, float z)
	{
		MenuParts frame = MenuParts.CreateBuildFrameParts(frameNo, eIndent.LeftBottom, 0, 0, -2.0f, false, false);

		frame.AddTextMesh(new Vector3(11.5f, 4f, z), 9f, TextAlignment.Left, TextAnchor.MiddleLeft);
		item.SetTableForItemParam(id, 0, item.AddParts(frame, false), 1);
		return frame;
	}

	// One more text on the frame (part 0), as param (id, no).
	private static void Sub_MiniText(MenuPortItem item, MenuParts frame, short no, float x, float z, TextAlignment alignment, TextAnchor anchor, float lineSpace = 1.0f, short id = MINI_ROOT)
	{
		frame.AddTextMesh(new Vector3(x, 4f, z), 9f, alignment, anchor, lineSpace);
		item.SetTableForItemParam(id, no, 0, frame.m_list.Count - 1);
	}

	// Button with one centred text: param (bid, 0) is the text, code bid hides it (0) or shows it.
	private static void Sub_MiniButton(MenuPortItem item, MenuParts frame, short bid, float x, float z, float w)
	{
		MenuParts parts = MenuParts.CreateButton(w, SHOP_BTN_H, bid, PAD_A);
		short pNo;

		parts.Build(eIndent.Center, eIndent.CenterBottom, x, 4f, z, frame.transform);
		parts.AddTextMesh(new Vector3(0, 4, 0), TEXT_SIZE3, TextAlignment.Center, TextAnchor.MiddleCenter);
		pNo = item.AddParts(parts, false);
		item.SetTableForItemParam(bid, 0, pNo, 1);
		item.SetTableForCode(bid, pNo);
	}

	// List row: a name on the left (param (bid, 0)) and a value on the right (param (bid, 1)), with an
	// item icon before the name (param (bid, 2)) when bIcon is set. Code bid hides (0) or shows the row.
	private static void Sub_MiniRow(MenuPortItem item, MenuParts frame, short bid, float z, bool bIcon)
	{
		MenuParts parts = MenuParts.CreateButton(360f, SHOP_BTN_H, bid, PAD_A);
		short no, pNo;

		if (bIcon) {
			parts.ChangeParts(MenuParts.ICON_ITEM, false, false);
			parts.AddIcon(eIndent.LeftCenter, 8, 4, 0, 0, false, 0.8f);
		}
		parts.Build(eIndent.Center, eIndent.CenterBottom, 0, 4f, z, frame.transform);
		no = (short)parts.m_list.Count;
		parts.AddTextMesh(new Vector3(bIcon ? -140f : -170f, 4f, 0), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
		parts.AddTextMesh(new Vector3(170f, 4f, 0), TEXT_SIZE, TextAlignment.Right, TextAnchor.MiddleRight);

		pNo = item.AddParts(parts, false);
		item.SetTableForCode(bid, pNo);
		item.SetTableForItemParam(bid, 0, pNo, no);
		item.SetTableForItemParam(bid, 1, pNo, no + 1);
		if (bIcon) {
			item.SetTableForItemParam(bid, 2, pNo, 1);
		}
	}

	// List of num rows (ids 0 to num - 1) stepping down SHOP_YDIF, the title above them with a second
	// text at its right end (param (MINI_ROOT, 1)), and the back button. With bPage the shop pager
	// comes under the rows: the page text is param (MINI_ROOT, 2) and its arrows send id num.
	private static MenuPortItem Sub_MiniList(short port, short type, int frameNo, short num, bool bIcon, bool bPage)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		float z = (bPage ? PAGEING_YPOS + 36f : 70f) + SHOP_YDIF * (num - 1);
		MenuParts frame = Sub_TitleFrame(item, frameNo, MINI_ROOT, z + 40f);

		Sub_MiniText(item, frame, 1, 438.5f, z + 40f, TextAlignment.Right, TextAnchor.MiddleRight);
		for (short i = 0; i < num; i++) {
			Sub_MiniRow(item, frame, i, z - SHOP_YDIF * i, bIcon);
		}
		if (bPage) {
			Sub_ShopPageing(item, frame, 0, MINI_ROOT, 2, num);
		}
		Sub_BackButton(item, false).transform.parent = frame.transform;
		return item;
	}

	// Board of three columns at height z under the title (params (MINI_ROOT, 1 to 3)): a left column,
	// a second left-aligned one and a right-aligned one. With bEnd it ends in a centred line (param
	// (MINI_ROOT, 4)) over the OK button (0).
	private static MenuParts Sub_MiniBoard(MenuPortItem item, int frameNo, float z, bool bEnd)
	{
		MenuParts frame = Sub_TitleFrame(item, frameNo, MINI_ROOT, z + 20f);

		Sub_MiniText(item, frame, 1, 11.5f, z, TextAlignment.Left, TextAnchor.UpperLeft, 1.325f);
		Sub_MiniText(item, frame, 2, 150f, z, TextAlignment.Left, TextAnchor.UpperLeft, 1.325f);
		Sub_MiniText(item, frame, 3, 438.5f, z, TextAlignment.Right, TextAnchor.UpperRight, 1.325f);
		if (bEnd) {
			Sub_MiniText(item, frame, 4, 225f, 90f, TextAlignment.Center, TextAnchor.MiddleCenter);
			Sub_MiniButton(item, frame, 0, 152.5f, 34.5f, 100f);
		}
		return frame;
	}

	// Root of a mini game, laid out as Make_SlimeTouch_Root on its frame 282: num buttons two to a
	// row (params (id, SHOP_BUTTON)) and the abort button of the shops.
	private static MenuPortItem Sub_MiniRoot(short port, short type, short num)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_TitleFrame(item, 282, MINI_ROOT, 240f);

		for (short i = 0; i < num; i++) {
			// Even ids on the left, odd ids on the right; rows at 170.75, 106.25, ...
			Sub_SlimeTButton(item, frame, i, (i & 1) == 0 ? -SHOP_XDIF2 : SHOP_XDIF2, 170.75f - 64.5f * (i >> 1));
		}
		Sub_ShopAbort(item, frame, TEXT_SIZE3);
		return item;
	}

	//=========================================
	// Coin lot of the coin shop and the fight stadium bet, laid out as Make_BankDraw: the title, the
	// held coins, the held money (or the odds) and the lot's price, CASINO_LOT_NUM digit selectors
	// (their digits params (digit, CASINO_NUMBER_LOT)), the decision (0) and abort (1) buttons
	// (texts params (MINI_ROOT, CASINO_ENTER) and the next) and the back button.
	private static MenuPortItem Sub_CasinoLot(short port, short type, int frameNo)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_TitleFrame(item, frameNo, MINI_ROOT, 240f);
		short place = 1;

		Sub_MiniText(item, frame, 1, 433.5f, 240f, TextAlignment.Right, TextAnchor.MiddleRight);
		Sub_MiniText(item, frame, 2, 345.5f, 150f, TextAlignment.Right, TextAnchor.UpperRight);
		Sub_MiniText(item, frame, 3, 433.5f, 150f, TextAlignment.Right, TextAnchor.UpperRight);

		Sub_CasinoEnter(item, MINI_ROOT, (short)MenuPortitemDataDef.paramNo.CASINO_ENTER, frame.transform, 0, 1);
		for (short i = 0; i < CASINO_LOT_NUM; i++) {
			Sub_CasinoUD(item, i, place, frame, (int)MenuPortitemDataDef.anchorNo.CASINO_NUMBER_LOT, false, 0f);
			place *= 10;
		}
		Sub_BackButton(item, false).transform.parent = frame.transform;
		return item;
	}

	// Table of the slot and the poker: a message line, the held coins and the bet CASINO_BET_X_DIF
	// apart (params (MINI_ROOT, 0 to 2)), the bet (0) and start (1) buttons, and the back button.
	private static MenuParts Sub_CasinoTable(MenuPortItem item, int frameNo)
	{
		MenuParts frame = Sub_TitleFrame(item, frameNo, MINI_ROOT, 240f);

		Sub_MiniText(item, frame, 1, 11.5f, 210f, TextAlignment.Left, TextAnchor.MiddleLeft);
		Sub_MiniText(item, frame, 2, 11.5f + CASINO_BET_X_DIF, 210f, TextAlignment.Left, TextAnchor.MiddleLeft);
		Sub_MiniButton(item, frame, 0, -SHOP_XDIF2, 106.25f, SHOP_BTN_W);
		Sub_MiniButton(item, frame, 1, SHOP_XDIF2, 106.25f, SHOP_BTN_W);
		Sub_BackButton(item, false).transform.parent = frame.transform;
		return frame;
	}

	public static MenuPortItem Make_Casino_CoinShop(short port, short type)
	{
		return Sub_CasinoLot(port, type, 222);
	}

	// Prizes: icon, name and price in coins a row, the held coins at the title's right, and pages.
	public static MenuPortItem Make_Casino_GiftList(short port, short type)
	{
		return Sub_MiniList(port, type, 223, 5, true, true);
	}

	// Who receives the prize: the four party target buttons (ids 0 to 3) under the title, param
	// (4, 0).
	public static MenuPortItem Make_Casino_GiftTarget(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_TargetCharaList(item, 224, 4);
		return item;
	}

	public static MenuPortItem Make_Casino_Slot(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_CasinoTable(item, 225);
		return item;
	}

	// The table with a hold button (ids 2 to 6) under each of the five cards.
	public static MenuPortItem Make_Casino_Poker(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_CasinoTable(item, 226);

		for (short i = 0; i < 5; i++) {
			Sub_MiniButton(item, frame, (short)(2 + i), -180f + 90f * i, 170.75f, 80f);
		}
		return item;
	}

	public static MenuPortItem Make_Casino_FightStadiumBet(short port, short type)
	{
		return Sub_CasinoLot(port, type, 227);
	}

	// The fighters: a name and the odds a row.
	public static MenuPortItem Make_Casino_FightStadiumSelect(short port, short type)
	{
		return Sub_MiniList(port, type, 228, 4, false, false);
	}

	// The held coins, in the money window.
	public static MenuPortItem Make_Casino_FightStadiumCoin(short port, short type)
	{
		return Make_Money(port, type);
	}

	//=========================================
	// The bets placed, one a line, and their total, with the OK button (0) and the back button.
	public static MenuPortItem Make_SlimeRace_BetB(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_TitleFrame(item, 381, MINI_ROOT, 300f);

		// Wrapped in IBetText as the current bets of Make_SlimeRace_BetA are.
		item.SetTableForItemParam(MINI_ROOT, 1, new IBetText(frame.AddTextMesh(new Vector3(21f, 4f, 270f), TEXT_SIZE, TextAlignment.Left, TextAnchor.UpperLeft, 1.9f).GetComponent<TextMesh>()));
		Sub_MiniText(item, frame, 2, 433.5f, 80f, TextAlignment.Right, TextAnchor.MiddleRight);
		Sub_MiniButton(item, frame, 0, 98.5f, 34f, 68.5f);
		Sub_BackButton(item, false).transform.parent = frame.transform;
		return item;
	}

	public static MenuPortItem Make_SlimeRace_Coin(short port, short type)
	{
		return Make_Money(port, type);
	}

	// The money window with a second line: money (param (0, 0)) over coins (param (0, 1)).
	public static MenuPortItem Make_SlimeRace_MoneyCoin(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts waku = MenuParts.CreateWindow0(148f, 35f * 2f);
		short pNo;

		waku.Build(eIndent.RightTop, eIndent.RightTop, 2f, 0, 2f, null);
		waku.AddTextMesh(new Vector3(-12f, 4f, -20f), TEXT_SIZE, TextAlignment.Right, TextAnchor.UpperRight);
		waku.AddTextMesh(new Vector3(-12f, 4f, -55f), TEXT_SIZE, TextAlignment.Right, TextAnchor.UpperRight);
		pNo = item.AddParts(waku, false);
		item.SetTableForItemParam(0, 0, pNo, 1);
		item.SetTableForItemParam(0, 1, pNo, 2);
		return item;
	}

	// The slimes to enter: a name and a value a row.
	public static MenuPortItem Make_SlimeRace_Entry(short port, short type)
	{
		return Sub_MiniList(port, type, 382, 5, false, false);
	}

	// The finishing order (place and name, record, odds) and the coins paid out, with the OK button.
	public static MenuPortItem Make_SlimeRace_Result(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_MiniBoard(item, 383, 390f, true);
		return item;
	}

	//=========================================
	public static MenuPortItem Make_CurlingRoot(short port, short type)
	{
		return Sub_MiniRoot(port, type, 3);
	}

	// The rivals: a name and a value a row.
	public static MenuPortItem Make_CurlingSelect(short port, short type)
	{
		return Sub_MiniList(port, type, 385, 4, false, false);
	}

	// Two lines each, the player's and the rival's: names, the score of every end and the totals.
	// Type 0 is the board at the top of the screen during play; type 1 the final board at the bottom
	// with the prize line and the OK button.
	public static MenuPortItem Make_CurlingScore(short port, short type)
	{
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_MiniBoard(item, 386 + type, 50f + 100f * type, type != 0);

		if (type == 0) {
			frame.transform.position = eIndent.CalcScreenPosition(eIndent.LeftTop, 0, 0, -80f);
		}
		return item;
	}

	//=========================================
	public static MenuPortItem Make_DamaRoot(short port, short type)
	{
		return Sub_MiniRoot(port, type, 2);
	}

	// A name and a value a row, and pages.
	public static MenuPortItem Make_DamaList(short port, short type)
	{
		return Sub_MiniList(port, type, 384, 5, false, true);
	}

	public static MenuPortItem Make_ContestRoot(short port, short type)
	{
		return Sub_MiniRoot(port, type, 2);
	}
}
