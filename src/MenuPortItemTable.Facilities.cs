/*
 * Builds the menu screens for several facilities: bank draw, church, museum memo and info, name
 * change, the slime touch and slime race screens, and a few small text panels. Each public Make_
 * method is a static factory. It creates a MenuPortItem from port and type, usually builds a frame
 * MenuParts with text meshes, and adds parts with AddParts, which returns a part number.
 * SetTableForItemParam then binds an item number and a param number to a part number and an anchor
 * number. SetTableForCode registers either a number or a handler delegate under a code slot. The
 * private Sub_ helpers build one button or an arrow pair and register it the same way.
 */
using UnityEngine;

public partial class MenuPortItemTable
{
	/// <summary>
	/// Builds the bank draw screen: frame 281 with five text meshes, five params, a casino entry
	/// control, one up/down control per digit and a back button. All five params sit under item
	/// BANK_DRAW_ROOT and differ only in their param and anchor numbers.
	/// </summary>
	public static MenuPortItem Make_BankDraw (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts frame;

		frame = MenuParts.CreateBuildFrameParts (281, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		frame.AddTextMesh (new Vector3 (11.5f, 4f, 240f), 9f, TextAlignment.Left, TextAnchor.MiddleLeft, 1.1f);
		frame.AddTextMesh (new Vector3 (260, 4f, 240f), 9f, TextAlignment.Right, TextAnchor.MiddleRight);
		frame.AddTextMesh (new Vector3 (443f, 4f, 240f), 9f, TextAlignment.Left, TextAnchor.MiddleRight);//闇ガメ金貨
		frame.AddTextMesh (new Vector3 (345.5f, 4f, 150f), 9f, TextAlignment.Right, TextAnchor.UpperRight);
		frame.AddTextMesh (new Vector3 (433.5f, 4f, 150f), 9f, TextAlignment.Right, TextAnchor.UpperRight);
		item.AddParts (frame, false);

		// Part number 0 is passed as a literal rather than the value AddParts returned. The frame
		// is the first part added to this item.
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.BANK_DRAW_ROOT, (short)MenuPortitemDataDef.paramNo.BANK_DRAW_ALL, 0, (int)MenuPortitemDataDef.anchorNo.BANK_DRAW_ALL);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.BANK_DRAW_ROOT, (short)MenuPortitemDataDef.paramNo.BANK_DRAW_GOLD, 0, (int)MenuPortitemDataDef.anchorNo.BANK_DRAW_GOLD);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.BANK_DRAW_ROOT, (short)MenuPortitemDataDef.paramNo.BANK_DRAW_MONEY, 0, (int)MenuPortitemDataDef.anchorNo.BANK_DRAW_MONEY);
		
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.BANK_DRAW_ROOT, (short)MenuPortitemDataDef.paramNo.BANK_DRAW_MONEY2, 0, (int)MenuPortitemDataDef.anchorNo.BANK_DRAW_MONEY2);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.BANK_DRAW_ROOT, (short)MenuPortitemDataDef.paramNo.BANK_DRAW_GOLD2, 0, (int)MenuPortitemDataDef.anchorNo.BANK_DRAW_GOLD2);
		
		
		//カジノ用BtnUD作成
		Sub_CasinoEnter (item, (short)MenuPortitemDataDef.itemNo.BANK_DRAW_ROOT, (short)MenuPortitemDataDef.paramNo.CASINO_ENTER, frame.transform,
		                 (short)MenuPortitemDataDef.btnNo.BANK_DRAW_DECISION, (short)MenuPortitemDataDef.btnNo.BANK_DRAW_ABORT);
		
		short place;

		place = 1;
		// The digit index i also serves as the number handed to Sub_CasinoUD, so each digit gets
		// its own control.
		for (short i=0; i<(short)MenuPortitemDataDef.btnNo.BANK_DRAW_LOT_AM; i++) {
			// Digits whose index is below BANK_DRAW_LOT_GO pass true and 22.0f to Sub_CasinoUD.
			// Every later digit up to BANK_DRAW_LOT_AM passes false and 0f.
			if( i < (short)MenuPortitemDataDef.btnNo.BANK_DRAW_LOT_GO ){
				Sub_CasinoUD (item, i, place, frame, 
				              (int)MenuPortitemDataDef.anchorNo.CASINO_NUMBER_LOT, true, 22.0f);
			} else {
				Sub_CasinoUD (item, i, place, frame, 
				              (int)MenuPortitemDataDef.anchorNo.CASINO_NUMBER_LOT, false, 0f);
			}

			// place is the place value handed to the next digit: 1, 10, 100 and so on. It is a short,
			// so it can only hold place values up to 10000.
			place *= 10;
		}

		// Assigning frame.transform as the parent makes the back button follow the frame's
		// transform. In Unity it is also destroyed along with the frame.
		MenuParts btn = Sub_BackButton (item, false);
		btn.transform.parent = frame.transform;

		return item;
	}

	/// <summary>
	/// Builds one shop button w wide (110 by default) and 24 high, placed at x and y inside parent,
	/// with one centred text mesh. The button number bid is used both as the button id and as the
	/// item number in SetTableForItemParam. Each button's text is therefore reached through its own
	/// bid with the shared SHOP_BUTTON param and anchor.
	/// </summary>
	private static Transform Sub_ShopButton (MenuPortItem item, MenuParts parent, float fontSize, short bid, float x, float y, float w = 110.0f)
	{
		MenuParts parts = MenuParts.CreateButton (w, 24, bid, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);
		parts.Build (eIndent.Center, eIndent.CenterBottom, x, 4.0f, y, parent.transform);
		parts.AddTextMesh (new Vector3 (0, 4, 0), fontSize, TextAlignment.Left, TextAnchor.MiddleCenter);
		// AddParts runs while the arguments are evaluated, before SetTableForItemParam is called,
		// so the part number it returns is the one that gets bound.
		item.SetTableForItemParam (bid, (short)MenuPortitemDataDef.paramNo.SHOP_BUTTON, item.AddParts (parts, false),(int)MenuPortitemDataDef.anchorNo.SHOP_BUTTON);

		// Returns the button's transform for a caller that needs to parent or move it.
		return parts.transform;
	}

	/// <summary>
	/// Builds a shop frame's abort button, 100 by 24 at x 152.5 and y 34.5, sending PAD_B rather
	/// than MENU_M_ITEM. Its button id is 0, and it is bound under item SHOP_ABORT rather than
	/// under a button number.
	/// </summary>
	private static void Sub_ShopAbort (MenuPortItem item, MenuParts parent, float textSize)
	{
		MenuParts parts = MenuParts.CreateButton (100, 24, (short)0, PAD_B);
		parts.Build (eIndent.Center, eIndent.CenterBottom, 152f + 0.5f, 4, 34f + 0.5f, parent.transform);
		parts.AddTextMesh (new Vector3 (0, 4, 0), textSize, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ABORT, (short)MenuPortitemDataDef.paramNo.SHOP_ABORT, item.AddParts (parts, false),(int)MenuPortitemDataDef.anchorNo.SHOP_ABORT);
	}


	/// <summary>
	/// Builds the church root screen. The frame and title depend on the language setting. The mode
	/// buttons are built later by the CHURCH_MODE_SELECT handler, while the abort button is built
	/// immediately.
	/// </summary>
	public static MenuPortItem Make_ChurchRoot (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts frame;

		// Language number 2 uses frame 283 with the title at z 238 and an extra 1.1 argument.
		// Every other language uses frame 282 with the title at z 240.
		if(GetLangages.m_langagesNumber==2)
		{
			frame = MenuParts.CreateBuildFrameParts (283, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
			frame.AddTextMesh (new Vector3 (11.5f, 4, 238f), 9f, TextAlignment.Left, TextAnchor.MiddleLeft, 1.1f);
		}else{
			frame = MenuParts.CreateBuildFrameParts (282, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
			frame.AddTextMesh (new Vector3 (11.5f, 4, 240f), 9f, TextAlignment.Left, TextAnchor.MiddleLeft);
		}
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ROOT, item.AddParts (frame, false),(int)MenuPortitemDataDef.anchorNo.SHOP_ROOT);

		// The mode buttons are created inside this handler, not when the item is built, so their
		// number and layout depend on the code it receives. Code 0 gives four buttons, ids 0 to 3,
		// in a 2 by 2 grid at x ±108.5 and y 170.75 and 106.25. Any other code gives three: id 0
		// centred on the upper row, and ids 1 and 2 on the lower row. The handler captures item
		// and frame.
		item.SetTableForCode ((short)MenuPortitemDataDef.funcNo.CHURCH_MODE_SELECT, (code) => {
			if (code == 0) {
				//加護を得る
				Sub_ShopButton (item, frame, TEXT_SIZE3, 
				                0,  -108.5f, 170.75f, 177.1f);
				Sub_ShopButton (item, frame, TEXT_SIZE3, 
				                1,   108.5f, 170.75f, 177.1f);
				Sub_ShopButton (item, frame, TEXT_SIZE3, 
				                2,  -108.5f, 106.25f, 177.1f);
				Sub_ShopButton (item, frame, TEXT_SIZE3, 
				                3,   108.5f, 106.25f, 177.1f);
			} else {
				//加護を失わずにおく
				Sub_ShopButton (item, frame, TEXT_SIZE3, 
				                0,   0,      170.75f, 177.1f);
				Sub_ShopButton (item, frame, TEXT_SIZE3, 
				                1,  -108.5f, 106.25f, 177.1f);
				Sub_ShopButton (item, frame, TEXT_SIZE3, 
				                2,   108.5f, 106.25f, 177.1f);
			}
		});

		// The abort button is built here, outside the handler, so it does not depend on which mode
		// code arrives.
		Sub_ShopAbort (item, frame, TEXT_SIZE3);

		return item;
	}


	/// <summary>
	/// Builds the church purchase screen. The frame 284 carries a left title and a right-aligned
	/// text, with root and gold params on the frame's part. Paging controls, four character buttons
	/// in a 2 by 2 grid and a back button complete the screen.
	/// </summary>
	public static MenuPortItem Make_ChurchWork (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts frame;

		//加護の書購入用
		frame = MenuParts.CreateBuildFrameParts (284, eIndent.LeftBottom, 0, 0, -2, false, false);
		frame.AddTextMesh (new Vector3 (12f, 4, 398.5f) , 9f, TextAlignment.Left  , TextAnchor.MiddleLeft);
		frame.AddTextMesh (new Vector3 (442.5f, 4, 398.5f), TEXT_SIZE, TextAlignment.Right, TextAnchor.MiddleRight);

		// pNO is the frame's part number. Both params and the paging helper below refer to it.
		short pNO = item.AddParts (frame, false);

		//変数初期化
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ITEM_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_ROOT, pNO, 
		                           (int)MenuPortitemDataDef.anchorNo.SHOP_ITEM_ROOT);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ITEM_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_GOLD, pNO, 
		                           (int)MenuPortitemDataDef.anchorNo.SHOP_ITEM_GOLD);
		
		// PAGE_RESERVED_0 is the offset this screen passes to Sub_ShopPageing.
		// Make_ChangeName_Select passes PAGE_RESERVED_2 to the same helper.
		Sub_ShopPageing (item, frame, pNO, (short)MenuPortitemDataDef.itemNo.SHOP_ITEM_ROOT,
		                 (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_PAGE, (short)MenuPortitemDataDef.offNo.PAGE_RESERVED_0);

		// The left column is at x -104 and the right column at SHOP_CHARA_X, with rows at y 295
		// and 169. Offsets ITEM_0 to ITEM_3 run left to right, top row first.
		Sub_ShopCharaButton (item, frame, (int)MenuPortitemDataDef.offNo.ITEM_0, -104.0f, 295f);
		Sub_ShopCharaButton (item, frame, (int)MenuPortitemDataDef.offNo.ITEM_1, SHOP_CHARA_X, 295f);
		Sub_ShopCharaButton (item, frame, (int)MenuPortitemDataDef.offNo.ITEM_2, -104.0f, 169f);
		Sub_ShopCharaButton (item, frame, (int)MenuPortitemDataDef.offNo.ITEM_3, SHOP_CHARA_X, 169f);

		MenuParts btn = Sub_BackButton (item, false);
		btn.transform.parent = frame.transform;
		return item;
	}

	/// <summary>
	/// Builds a view panel with three text meshes and four params, all bound to part 0, the frame.
	/// It passes -1 as the frame number and true as the last flag of CreateBuildFrameParts, where
	/// the other frames in this file pass a positive number and false. It adds no back or abort
	/// button.
	/// </summary>
	public static MenuPortItem Make_NENE_ItemView (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts frame;

		frame = MenuParts.CreateBuildFrameParts (-1, eIndent.LeftBottom, 0, 0, -2.0f, false, true);
		frame.AddTextMesh (new Vector3 (45, 4, 114), 9f, TextAlignment.Left, TextAnchor.MiddleLeft);
		frame.AddTextMesh (new Vector3 (269, 4, 471.5f), 9f, TextAlignment.Left, TextAnchor.MiddleLeft, 1.25f);
		frame.AddTextMesh (new Vector3 (11.5f, 4, 58.5f), 9f, TextAlignment.Left, TextAnchor.UpperLeft, 1.25f);
		item.AddParts (frame, false);
		
		//変数初期化
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ITEM_VIEW_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_VIEW, 
		                           0, (int)MenuPortitemDataDef.anchorNo.SHOP_ITEM_VIEW);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ITEM_VIEW_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_VIEW_EFF, 
		                           0, (int)MenuPortitemDataDef.anchorNo.SHOP_ITEM_VIEW_EFF);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ITEM_VIEW_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_VIEW_NAME, 
		                           0, (int)MenuPortitemDataDef.anchorNo.SHOP_ITEM_VIEW_NAME);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ITEM_VIEW_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ITEM_VIEW_ABI, 
		                           0, (int)MenuPortitemDataDef.anchorNo.SHOP_ITEM_VIEW_ABI);

		return item;
	}

	/// <summary>
	/// Builds the museum memo screen. The frame carries page and learn texts, plus left and right
	/// page arrows and an abort button. A grid of memo buttons fills each page row across its group
	/// slots. Each memo button is bound twice: as a MEMO_BUTTON param under its own index, and as a
	/// code slot with that index pointing at its part number.
	/// </summary>
	public static MenuPortItem Make_MuseumMemo (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts parts;
		MenuParts frame;

		float xpos = -112.5f;
		short index;
		short pNo = 0;

		frame = MenuParts.CreateBuildFrameParts (316, eIndent.LeftBottom, 0, 0, -2.0f, false, false);

		// pNo holds the frame's part number for the two text params. The button loop below then
		// reuses the variable for each memo button.
		pNo = item.AddParts (frame, false);

		//ページ
		frame.AddTextMesh (new Vector3 (8.5f, 4, 447.5f), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.MEMO_ROOT, (short)MenuPortitemDataDef.paramNo.MEMO_PAGE, 
		                           pNo, (int)MenuPortitemDataDef.anchorNo.MEMO_PAGE);
		//知見度
		frame.AddTextMesh (new Vector3 (225, 4 + 0, 93.5f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.MEMO_ROOT, (short)MenuPortitemDataDef.paramNo.MEMO_LEARN, 
		                           pNo, (int)MenuPortitemDataDef.anchorNo.MEMO_LEARN);
		//左右ボタン
		parts = MenuParts.CreateButtonIcon ((short)MenuPortitemDataDef.itemNo.MEMO_ROOT, (short)MenuPortitemDataDef.paramNo.MEMO_CHANGE_L, 0.9f, 0, PAD_L);
		parts.Build (eIndent.Center, eIndent.CenterBottom, -194f, 4, 92f, frame.transform);
		item.AddParts (parts, false);
		
		// The left and right arrows send PAD_L and PAD_R. Both sit at y 92 and mirror each other
		// at x ±194.
		parts = MenuParts.CreateButtonIcon ((short)MenuPortitemDataDef.itemNo.MEMO_ROOT, (short)MenuPortitemDataDef.paramNo.MEMO_CHANGE_R, 0.9f, 0, PAD_R);
		parts.Build (eIndent.Center, eIndent.CenterBottom, 194f, 4, 92f, frame.transform);
		item.AddParts (parts, false);
		
		
		
		//表示/消去
		parts = MenuParts.CreateButton (90.5f, 24, (short)0, PAD_B);
		// x works out to 152 + 0.5 + 7.25 = 159.75 and y is 34, for a button 90.5 wide.
		parts.Build (eIndent.Center, eIndent.CenterBottom, 152f + 0.5f + 7.25f, 4, 34f, frame.transform);
		parts.AddTextMesh (new Vector3 (0, 4, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.MEMO_ROOT, (short)MenuPortitemDataDef.paramNo.MEMO_ABORT, 
		                           item.AddParts (parts, false),(int)MenuPortitemDataDef.anchorNo.MEMO_ABORT);
		
		
		
		
		index = 0;

		for (int i=0; i<(int)MenuPortitemDataDef.sizeNo.MUSEUM_MEMO_PAGE; ++i) {
			for (int j=0; j<(int)MenuPortitemDataDef.sizeNo.MUSEUM_MEMO_GROUP; ++j) {
				// index numbers the buttons row by row, two per row. For example, i = 1 and j = 0
				// give 2, and i = 1 and j = 1 give 3.
				index = (short)(i * 2 + j);
				
				parts = MenuParts.CreateButton (168f, 14, index, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);
				// For x, -((j << 1) - 1) is +1 when j = 0 and -1 when j = 1. With xpos at -112.5,
				// the left column sits at -112.5 and the right column at 112.5. For y, 393 - 62 *
				// i puts row 0 at 393, row 1 at 331 and row 2 at 269.
				parts.Build (eIndent.Center, eIndent.CenterBottom, xpos * -((j << 1) - 1), 4, 393 - (62f * i), frame.transform);
				parts.AddTextMesh (new Vector3 (0, 4, 0), 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
				
				pNo = item.AddParts (parts, false);
				item.SetTableForItemParam (index, (short)MenuPortitemDataDef.paramNo.MEMO_BUTTON, 
				                           pNo, (int)MenuPortitemDataDef.anchorNo.MEMO_BUTTON);
				// Registers a code slot with the same index as the param, pointing at this
				// button's part number.
				item.SetTableForCode (index, pNo);
			}
		}

		// Code slot MEMO_ROOT receives the code number MEMO_TITLE, not a part number, through the
		// same two-short overload the buttons use.
		item.SetTableForCode ((short)MenuPortitemDataDef.itemNo.MEMO_ROOT, (short)MenuPortitemDataDef.codeNo.MEMO_TITLE);
		return item;
	}

	/// <summary>
	/// Builds the museum info screen. It has a mode icon part, stamp, name and page texts on the
	/// frame, left and right page arrows and a back button. The page text and both arrows are
	/// collected in page so that the handler in code slot 1 can switch them together.
	/// </summary>
	public static MenuPortItem Make_MuseumInfo (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts parts;
		MenuParts frame;
		// Three slots, filled below in order: the page counter text, then the left arrow, then the
		// right arrow.
		GameObject[] page = new GameObject[3];
		
		frame = MenuParts.CreateBuildFrameParts (317, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		short pNoRoot = item.AddParts (frame, false);

		// An item icon part holding two icons at the LeftTop anchor, the second offset 4 in its
		// second coordinate. It is built at -59, 368.255 under the frame and bound as INFO_MODE.
		parts = MenuParts.Create (MenuParts.ICON_ITEM, false);
		parts.AddIcon (eIndent.LeftTop, 0f, 0f, 0.0f, 603, true, 1.25f);
		parts.AddIcon (eIndent.LeftTop, 0f, 4f, 0.0f, 0, true, 1.25f);
		parts.Build (eIndent.Center, eIndent.RightBottom, -59f, 4, 368.255f, frame.transform);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.INFO_ROOT, (short)MenuPortitemDataDef.paramNo.INFO_MODE, 
		                           item.AddParts (parts, false), (int)MenuPortitemDataDef.anchorNo.INFO_MODE);
		
		//知見度
		frame.AddTextMesh (new Vector3 (225, 4 + 0, 419), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.INFO_ROOT, (short)MenuPortitemDataDef.paramNo.INFO_STAMP, 
		                           pNoRoot, (int)MenuPortitemDataDef.anchorNo.INFO_STAMP);
		
		//名前
		frame.AddTextMesh (new Vector3 (24, 4 + 0, 366), TEXT_SIZE, TextAlignment.Left, TextAnchor.UpperLeft, 1.55f);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.INFO_ROOT, (short)MenuPortitemDataDef.paramNo.INFO_NAME, 
		                           pNoRoot, (int)MenuPortitemDataDef.anchorNo.INFO_NAME);
		
		//カウンタ
		page [0] = frame.AddTextMesh (new Vector3 (225, 4 + 0, 93.5f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.INFO_ROOT, (short)MenuPortitemDataDef.paramNo.INFO_PAGE_TEXT, pNoRoot, (int)MenuPortitemDataDef.anchorNo.INFO_PAGE_TEXT);
		
		parts = MenuParts.CreateButtonIcon ((short)MenuPortitemDataDef.itemNo.INFO_ROOT, (short)MenuPortitemDataDef.paramNo.INFO_PAGE_L, 0.9f, 0, PAD_L);
		parts.Build (eIndent.Center, eIndent.CenterBottom, -194f, 4, 92f, frame.transform);
		item.AddParts (parts, false);
		page [1] = parts.gameObject;
		
		parts = MenuParts.CreateButtonIcon ((short)MenuPortitemDataDef.itemNo.INFO_ROOT, (short)MenuPortitemDataDef.paramNo.INFO_PAGE_R, 0.9f, 0, PAD_R);
		parts.Build (eIndent.Center, eIndent.CenterBottom, 194f, 4, 92f, frame.transform);
		item.AddParts (parts, false);
		page [2] = parts.gameObject;
		
		//戻る
		MenuParts btn = Sub_BackButton (item, false);
		btn.transform.parent = frame.transform;
		
		//説明表示
		item.SetTableForCode (0, (short)MenuPortitemDataDef.codeNo.INFO_TITLE);
		// When the handler receives INFO_TITLE, it deactivates the counter and both arrows. Any
		// other code activates all three again.
		item.SetTableForCode (1, (code) => {
			foreach(GameObject obj in page)
				obj.SetActive(!(code == (int)MenuPortitemDataDef.codeNo.INFO_TITLE));
		});
		
		return item;
	}

	/// <summary>
	/// Builds a text panel whose layout depends on type, with a comment text and a small button
	/// parented under it. Type 0 centres the main text at x -144.2, y 521. Any other type
	/// left-aligns it at x -212.2, y 461. Code slots 0 and 1 hold the part numbers of the comment
	/// text and of the button.
	/// </summary>
	public static MenuPortItem Make_MonG_Button (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts parts;

		if (type == 0) {
			parts = MenuParts.CreateBuildTextMenu (eIndent.CenterBottom, -144.2f, 
			                                       4.0f, 521f, null, 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		} else {
			parts = MenuParts.CreateBuildTextMenu (eIndent.CenterBottom, -212.2f, 
			                                       4.0f, 461f, null, 9f, TextAlignment.Left, TextAnchor.MiddleLeft);
		}
		// The main text is bound with anchor 0 to the part number that AddParts returns for it.
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.MONSG_TEXT_ROOT, (short)MenuPortitemDataDef.paramNo.MONSG_TEXT_MONSTER, 
		                           item.AddParts (parts, false), 0);

		MenuParts child = MenuParts.CreateBuildTextMenu (eIndent.CenterBottom, -8.5f, 
		                                                 4.0f, 34f, null, 9.5f, TextAlignment.Center, TextAnchor.MiddleCenter);
		short pNo = item.AddParts(child, false);
		item.SetTableForCode (0, pNo);

		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.MONSG_TEXT_ROOT, 
		                           (short)MenuPortitemDataDef.paramNo.MONSG_TEXT_COMMENT, pNo, 0);
		// Parenting the comment text to the main text part makes it follow that part's transform.
		child.transform.parent = parts.transform;

		child = MenuParts.CreateButton (64, 18, (short)0, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);
		// The button is built with no parent and then reparented under the main text part.
		// Assigning transform.parent in Unity keeps the world position that was set at build time.
		child.Build (eIndent.Center, eIndent.CenterBottom, 99, 4, 34f, null);
		child.AddTextMesh (new Vector3 (0, 4, -0.15f), 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		child.SetEnableButtonTextColorChange ();
		child.transform.parent = parts.transform;
		
		pNo = item.AddParts (child, false);
		item.SetTableForCode (1, pNo);

		// RED and BLUE are bound to the same button part with different anchors, so both refer to
		// entries of this one button.
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.MONSG_TEXT_ROOT, 
		                           (short)MenuPortitemDataDef.paramNo.MONSG_TEXT_RED, pNo, (int)MenuPortitemDataDef.anchorNo.MONSG_TEXT_RED);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.MONSG_TEXT_ROOT, 
		                           (short)MenuPortitemDataDef.paramNo.MONSG_TEXT_BLUE, pNo, (int)MenuPortitemDataDef.anchorNo.MONSG_TEXT_BLUE);

		return item;
	}

	/// <summary>
	/// Builds a shop root screen with a title text and three mode buttons in one row at x
	/// -SHOP_XDIF, 0 and SHOP_XDIF on SHOP_YROOT. An abort button is also added, and its button
	/// number LUIDA_ABORT doubles as its item number.
	/// </summary>
	public static MenuPortItem Make_LuidaRoot (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts parts;
		MenuParts frame;

		//ロビーのルイーダお店
		frame = MenuParts.CreateBuildFrameParts (243, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		frame.AddTextMesh (new Vector3 (11.5f, 4, 186), 9f, TextAlignment.Left, TextAnchor.MiddleLeft);
		short pNo = item.AddParts (frame, false);
		
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.LUIDA_ROOT, (short)MenuPortitemDataDef.paramNo.LUIDA_ROOT, 
		                           pNo,(int)MenuPortitemDataDef.anchorNo.LUIDA_ROOT);

		Sub_ShopButton (item, frame, TEXT_SIZE3,
		                (short)MenuPortitemDataDef.btnNo.LUIDA_MODE_SELECT_0, -SHOP_XDIF,   SHOP_YROOT, SHOP_BTN_W);
		Sub_ShopButton (item, frame, TEXT_SIZE3,
		                (short)MenuPortitemDataDef.btnNo.LUIDA_MODE_SELECT_1, 0,            SHOP_YROOT, SHOP_BTN_W);
		Sub_ShopButton (item, frame, TEXT_SIZE3,
		                (short)MenuPortitemDataDef.btnNo.LUIDA_MODE_SELECT_2, SHOP_XDIF,    SHOP_YROOT, SHOP_BTN_W);

		//アバウトボタン
		parts = MenuParts.CreateButton (100, 24, (short)MenuPortitemDataDef.btnNo.LUIDA_ABORT, PAD_B);
		// The abort button sits at y 33.5, one unit lower than the 34.5 used by Sub_ShopAbort.
		parts.Build (eIndent.Center, eIndent.CenterBottom, 152f + 0.5f, 4, 33f + 0.5f, frame.transform);
		parts.AddTextMesh (new Vector3 (0, 4, 0), TEXT_SIZE3, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.btnNo.LUIDA_ABORT, (short)MenuPortitemDataDef.paramNo.LUIDA_ABORT, item.AddParts (parts, false),(int)MenuPortitemDataDef.anchorNo.LUIDA_ABORT);
		return item;
	}

	/// <summary>
	/// Builds a character icon over a 56 by 32 square, positioned from the LeftTop corner of
	/// MenuMessage.m_window with offsets -2, 0 and 54. MenuMessage.m_window must already be
	/// assigned when this runs, because its gameObject is read here. The part has no parent and is
	/// bound with part number 0 and anchor 1.
	/// </summary>
	public static MenuPortItem Make_MonsG_MessageUpChar (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts parts;

		parts = MenuParts.Create (MenuParts.PARTS_WINDOW0, false);
		parts.AddSquare (Vector3.zero, 0, true, 56f, 32f);
		// ChangeParts switches this same MenuParts object to ICON_CHAR after the square is added,
		// so the square and the icon end up on one part.
		parts.ChangeParts (MenuParts.ICON_CHAR, false, false);
		parts.AddIcon (eIndent.Center, 0, 2, 0f, 0, false, 0.95f);
		parts.Build (eIndent.LeftTop, eIndent.CalcPosition (MenuMessage.m_window.gameObject, eIndent.LeftTop, -2.0f, 0f, 54f), null);
		item.AddParts (parts, false);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.MONSG_UP_CHAR, (short)MenuPortitemDataDef.paramNo.MONSG_UP_CHAR, 0, 1);

		return item;
	}

	/// <summary>
	/// Builds the name change shop root: a title text, two mode buttons at x ±SHOP_XDIF2 on row
	/// SHOP_YROOT, and an abort button bound under its button number CHANGE_NAME_ABORT. Apart from
	/// the button count and spacing, the layout matches Make_LuidaRoot.
	/// </summary>
	public static MenuPortItem Make_ChangeName_Root (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts parts;
		MenuParts frame;

		//名前変更お店
		frame = MenuParts.CreateBuildFrameParts (243, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		frame.AddTextMesh (new Vector3 (11.5f, 4, 186), 9f, TextAlignment.Left, TextAnchor.MiddleLeft);
		
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.CHANGE_NAME_ROOT, (short)MenuPortitemDataDef.paramNo.CHANGE_NAME_ROOT, 
		                           item.AddParts (frame, false),(int)MenuPortitemDataDef.anchorNo.CHANGE_NAME_ROOT);
		
		Sub_ShopButton (item, frame, TEXT_SIZE3,
		                (short)MenuPortitemDataDef.btnNo.CHANGE_NAME_MODE_0, -SHOP_XDIF2,   SHOP_YROOT, SHOP_BTN_W);
		Sub_ShopButton (item, frame, TEXT_SIZE3,
		                (short)MenuPortitemDataDef.btnNo.CHANGE_NAME_MODE_1, SHOP_XDIF2,     SHOP_YROOT, SHOP_BTN_W);
		
		//アバウトボタン
		parts = MenuParts.CreateButton (100, 24,
		                                (short)MenuPortitemDataDef.btnNo.CHANGE_NAME_ABORT, PAD_B);
		parts.Build (eIndent.Center, eIndent.CenterBottom, 152f + 0.5f, 4, 33f + 0.5f, frame.transform);
		parts.AddTextMesh (new Vector3 (0, 4, 0), TEXT_SIZE3, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.btnNo.CHANGE_NAME_ABORT, 
		                           (short)MenuPortitemDataDef.paramNo.CHANGE_NAME_ABORT, 
		                           item.AddParts (parts, false),(int)MenuPortitemDataDef.anchorNo.CHANGE_NAME_ABORT);
		return item;
	}

	/// <summary>
	/// Builds the character selection page for name change. It has a centred title, four character
	/// buttons in a 2 by 2 grid at x ±106 and y 238 and 158, paging controls on the frame and a
	/// back button.
	/// </summary>
	public static MenuPortItem Make_ChangeName_Select (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts frame;
		
		frame = MenuParts.CreateBuildFrameParts (378, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		frame.AddTextMesh (new Vector3 (225, 4, 317f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		
		short pNO = item.AddParts (frame, false);
		
		// Binds the same CHANGE_NAME_ROOT item and param numbers as Make_ChangeName_Root, here to
		// this screen's frame part.
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.CHANGE_NAME_ROOT, (short)MenuPortitemDataDef.paramNo.CHANGE_NAME_ROOT, pNO,
		                           (int)MenuPortitemDataDef.anchorNo.CHANGE_NAME_ROOT);
		
		Sub_ChangeNameButton (item, frame, (short)MenuPortitemDataDef.btnNo.CHANGE_NAME_SELECT_0, -106f, 238f);
		Sub_ChangeNameButton (item, frame, (short)MenuPortitemDataDef.btnNo.CHANGE_NAME_SELECT_1, 106f, 238f);
		Sub_ChangeNameButton (item, frame, (short)MenuPortitemDataDef.btnNo.CHANGE_NAME_SELECT_2, -106f, 158f);
		Sub_ChangeNameButton (item, frame, (short)MenuPortitemDataDef.btnNo.CHANGE_NAME_SELECT_3, 106f, 158f);

		Sub_ShopPageing (item, frame, pNO, (short)MenuPortitemDataDef.itemNo.CHANGE_NAME_ROOT, 
		                 (short)MenuPortitemDataDef.paramNo.CHANGE_NAME_PAGE, (short)MenuPortitemDataDef.offNo.PAGE_RESERVED_2);

		MenuParts btn = Sub_BackButton (item, false);
		btn.transform.parent = frame.transform;

		return item;
	}
	//表記変更キャラボタン
	private static void Sub_ChangeNameButton (MenuPortItem item, MenuParts parent, short no, float x, float y)
	{
		MenuParts
				parts = MenuParts.CreateButton(160, 27,
		                                       no, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);
		parts.ChangeParts (MenuParts.ICON_CHAR, false, false);
		parts.AddIcon (eIndent.LeftTop, 8, 2, -4f, 0, false, 1f);
		parts.Build (eIndent.Center, eIndent.CenterBottom, x, 4, y, parent.transform);
		//頭変数
		if (GetLangages.m_langagesNumber != 0) {
			// APPLY_HERO is static state on MenuParts, not on this button. It is set to 1 for any
			// language number other than 0 before the three AddTextMesh calls below, and nothing
			// in this file resets it.
			MenuParts.APPLY_HERO = 1;
		}
		parts.AddTextMesh (new Vector3 (20, 4, 12), TEXT_SIZE, TextAlignment.Center, TextAnchor.UpperCenter);
		parts.AddTextMesh (new Vector3 (-90, 4, 24), TEXT_SIZE, TextAlignment.Left, TextAnchor.UpperLeft);
		parts.AddTextMesh (new Vector3 (-88, 4, -34), TEXT_SIZE, TextAlignment.Left, TextAnchor.UpperLeft);

		short pNO = item.AddParts (parts, false);

		item.SetTableForCode (no, pNO);
		item.SetTableForItemParam (no, (short)MenuPortitemDataDef.paramNo.CHANGE_NAME_NAME, pNO, (int)MenuPortitemDataDef.anchorNo.CHANGE_NAME_NAME);
		item.SetTableForItemParam (no, (short)MenuPortitemDataDef.paramNo.CHANGE_NAME_LEARN0, pNO, (int)MenuPortitemDataDef.anchorNo.CHANGE_NAME_LEARN0);
		item.SetTableForItemParam (no, (short)MenuPortitemDataDef.paramNo.CHANGE_NAME_LEARN1, pNO, (int)MenuPortitemDataDef.anchorNo.CHANGE_NAME_LEARN1);
		// Replaces the LEARN1 entry's int changer. A positive value is written as its decimal
		// text, while zero or a negative value passes null to the string changer: 7 writes "7",
		// and 0 passes null. The anchor constant is used directly as the index into m_list, and
		// the entry is looked up again on each call.
		parts.m_list [(int)MenuPortitemDataDef.anchorNo.CHANGE_NAME_LEARN1].m_intChanger = (value) => {
			parts.m_list [(int)MenuPortitemDataDef.anchorNo.CHANGE_NAME_LEARN1].m_stringChanger (0 < value ? value.ToString () : null);
		};
	}
	//スゴロクドロップ
	public static MenuPortItem Make_SugorokuDrop (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts frame = MenuParts.CreateBuildTextMenu (eIndent.CenterBottom, -58f, 4, 474f, null, TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
		item.AddParts (frame, false);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SUGOROKU_DROP_ROOT, (short)MenuPortitemDataDef.paramNo.SUGOROKU_DROP_ROOT, 0, 0);
		
		return item;
	}
	//スライムのボタン(全部共通)
	private static Transform Sub_SlimeTButton (MenuPortItem item, MenuParts parent, short bid, float x, float y){
		MenuParts parts;
		
		parts = MenuParts.CreateButton (130, 24,
		                                          bid, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);
		parts.Build (eIndent.Center, eIndent.CenterBottom, x, 4.0f, y, parent.transform);
		parts.AddTextMesh (new Vector3 (0, 4, -1.5f), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleCenter, 1.2f);
		item.SetTableForItemParam (bid, (short)MenuPortitemDataDef.paramNo.SHOP_BUTTON, item.AddParts (parts, false),(int)MenuPortitemDataDef.anchorNo.SLIME_TOUCH_SHOP_BUTTON);
		
		return parts.transform;
	}
	/// <summary>
	/// Builds the slime touch root: frame 282 with a title and three buttons, two on the upper row
	/// at ±SHOP_XDIF2 and one at the lower left. An abort button completes the screen.
	/// </summary>
	public static MenuPortItem Make_SlimeTouch_Root (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts parts;
		MenuParts frame;

		frame = MenuParts.CreateBuildFrameParts (282, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		frame.AddTextMesh (new Vector3 (11.5f, 4, 240), 9f, TextAlignment.Left, TextAnchor.MiddleLeft);
		
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SHOP_ROOT, (short)MenuPortitemDataDef.paramNo.SHOP_ROOT, 
		                           item.AddParts (frame, false),(int)MenuPortitemDataDef.anchorNo.SHOP_ROOT);
		
		Sub_SlimeTButton (item, frame,
		                (short)MenuPortitemDataDef.btnNo.SLIME_TOUCH_SHOP_0,   -SHOP_XDIF2,   170.75f);
		Sub_SlimeTButton (item, frame,
		                (short)MenuPortitemDataDef.btnNo.SLIME_TOUCH_SHOP_1,   SHOP_XDIF2, 170.75f);
		Sub_SlimeTButton (item, frame,
		                (short)MenuPortitemDataDef.btnNo.SLIME_TOUCH_SHOP_2,   -SHOP_XDIF2,   106.25f);
		//アバウトボタン
		parts = MenuParts.CreateButton (100, 24, (short)MenuPortitemDataDef.btnNo.SLIME_TOUCH_SHOP_ABORT, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);
		// This abort button sends MENU_M_ITEM, whereas the other abort buttons in this file send
		// PAD_B. It still shares the SHOP_ABORT param and anchor with Sub_ShopAbort, bound under
		// its own button number.
		parts.Build (eIndent.Center, eIndent.CenterBottom, 152f + 0.5f, 4.0f, 33.0f + 0.5f, frame.transform);
		parts.AddTextMesh (new Vector3 (0, 4, 0), TEXT_SIZE3, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.btnNo.SLIME_TOUCH_SHOP_ABORT, (short)MenuPortitemDataDef.paramNo.SHOP_ABORT, item.AddParts (parts, false),(int)MenuPortitemDataDef.anchorNo.SHOP_ABORT);
		
		return item;
		
	}
	//カウント+エントリー
	public static MenuPortItem Make_SlimeTouch_Score (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts frame;
		short pNo;
		frame = MenuParts.CreateBuildFrameParts (379, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		pNo = item.AddParts (frame, false);
		// These calls use the AddTextMesh overload that takes an eIndent and separate x, y and z
		// values instead of a Vector3.
		frame.AddTextMesh (eIndent.CenterBottom, 0, 4, 380f, 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		frame.AddTextMesh (eIndent.CenterBottom, -160, 4, 347, 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		frame.AddTextMesh (eIndent.CenterBottom, 0, 4, 347, 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		frame.AddTextMesh (eIndent.CenterBottom, 145, 4, 347, 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		frame.AddTextMesh (eIndent.CenterBottom, -147, 4, 320, 9f, TextAlignment.Right, TextAnchor.UpperRight, 1.325f);
		frame.AddTextMesh (eIndent.CenterBottom, 0, 4, 320, 9f, TextAlignment.Center, TextAnchor.UpperCenter, 1.325f);
		frame.AddTextMesh (eIndent.CenterBottom, 209.5f, 4, 320f, 9f, TextAlignment.Right, TextAnchor.UpperRight, 1.325f);
		
		// All seven params share item SLIME_TOUCH_SCORE_ROOT and the frame's part number, and
		// differ only in param and anchor.
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_TOUCH_SCORE_ROOT, (short)MenuPortitemDataDef.paramNo.SLIME_TOUCH_SCORE_ROOT, pNo,(int)MenuPortitemDataDef.anchorNo.SLIME_TOUCH_SCORE_ROOT);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_TOUCH_SCORE_ROOT, (short)MenuPortitemDataDef.paramNo.SLIME_TOUCH_SCORE_PRIZE, pNo,(int)MenuPortitemDataDef.anchorNo.SLIME_TOUCH_SCORE_PRIZE);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_TOUCH_SCORE_ROOT, (short)MenuPortitemDataDef.paramNo.SLIME_TOUCH_SCORE_COIN, pNo,(int)MenuPortitemDataDef.anchorNo.SLIME_TOUCH_SCORE_COIN);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_TOUCH_SCORE_ROOT, (short)MenuPortitemDataDef.paramNo.SLIME_TOUCH_SCORE_POINT, pNo,(int)MenuPortitemDataDef.anchorNo.SLIME_TOUCH_SCORE_POINT);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_TOUCH_SCORE_ROOT, (short)MenuPortitemDataDef.paramNo.SLIME_TOUCH_SCORE_S, pNo,(int)MenuPortitemDataDef.anchorNo.SLIME_TOUCH_SCORE_S);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_TOUCH_SCORE_ROOT, (short)MenuPortitemDataDef.paramNo.SLIME_TOUCH_SCORE_M, pNo,(int)MenuPortitemDataDef.anchorNo.SLIME_TOUCH_SCORE_M);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_TOUCH_SCORE_ROOT, (short)MenuPortitemDataDef.paramNo.SLIME_TOUCH_SCORE_L, pNo,(int)MenuPortitemDataDef.anchorNo.SLIME_TOUCH_SCORE_L);
		MenuParts btn = Sub_BackButton (item, false);
		btn.transform.parent = frame.transform;
		
		return item;
	}
	//菌スラBetボタン
	private static MenuParts Sub_SlimeRace_Bet (MenuPortItem item, MenuParts frame,short bid)
	{
		MenuParts parts,up;
		// Rows step down 37.9 per button number from 442: bid 1 gives 442, bid 2 gives 404.1 and
		// bid 3 gives 366.2.
		float ypos=442f-(bid-1)*37.9f;
		
		up = MenuParts.CreateButton (26f, 0,
		                                          bid, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_BUTTON_UP);
		up.ChangeParts (MenuParts.ICON_TRIANGLE, false, true);
		up.AddIcon (eIndent.Center, 0, 4, 0f, 3, false, 0.3f);
		up.Build (eIndent.Center, eIndent.CenterBottom, 171.5f, 4.0f, ypos, frame.transform);
		
		item.AddParts (up, false);
		
		parts = MenuParts.CreateButton (26f, 0,
		                                          bid, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_BUTTON_DOWN);


		parts.ChangeParts (MenuParts.ICON_TRIANGLE, false, true);
		parts.AddIcon (eIndent.Center, 0, 4, 0f, 2, false, 0.3f);
		// The down arrow is built under up.transform at x 36.5 with the same ypos, so it moves
		// with the up arrow.
		parts.Build (eIndent.Center, eIndent.CenterBottom, 36.5f, 4.0f, ypos, up.transform);
		item.AddParts (parts, false);

		return up;
	}
	/// <summary>
	/// Builds the betting screen: a title, a current-bet text wrapped in IBetText, a second text,
	/// an OK button, one up/down arrow pair per bet digit and a back button.
	/// </summary>
	public static MenuPortItem Make_SlimeRace_BetA (short port, short type)
	{
		MenuPortItem item = new MenuPortItem (port, type);
		MenuParts parts;
		MenuParts frame;
		
		frame = MenuParts.CreateBuildFrameParts (380, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		item.AddParts (frame, false);
		frame.AddTextMesh (eIndent.CenterBottom, 0, 4, 518, 9f, TextAlignment.Left, TextAnchor.UpperCenter,1.2f);
		
		// AddTextMesh returns the text's GameObject, and its TextMesh component is wrapped in
		// IBetText. The wrapper is bound below through the SetTableForItemParam overload that
		// takes this object instead of a part and an anchor.
		MenuPortItemTable.IBetText betNow = new IBetText (frame.AddTextMesh (eIndent.LeftBottom,21, 4, 452, TEXT_SIZE, TextAlignment.Left, TextAnchor.UpperLeft,1.9f).GetComponent<TextMesh>());
		frame.AddTextMesh (eIndent.LeftBottom, 310, 4, 452, TEXT_SIZE, TextAlignment.Left, TextAnchor.UpperLeft, 1.9f);
		
		
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_RACE_BET_ROOT, 
		                           (short)MenuPortitemDataDef.paramNo.SLIME_RACE_BET_ROOT, 0, (int)MenuPortitemDataDef.anchorNo.SLIME_RACE_BET_ROOT);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_RACE_BET_ROOT, 
		                           (short)MenuPortitemDataDef.paramNo.SLIME_RACE_BET_NOW, betNow);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_RACE_BET_ROOT, 
		                           (short)MenuPortitemDataDef.paramNo.SLIME_RACE_BET_NEXT, 0, (int)MenuPortitemDataDef.anchorNo.SLIME_RACE_BET_NEXT);
		
		// The OK button's text is placed at 8 in its second coordinate, where other button texts
		// in this file use 4.
		parts = MenuParts.CreateButton (68.5f, 23.5f, (short)0, (short)MenuPortitemDataDef.eBtnFuncNo.MENU_M_ITEM);
		parts.Build (eIndent.Center, eIndent.CenterBottom, 98.5f, 4, 34f, frame.transform);
		
		parts.AddTextMesh (new Vector3 (0, 8, 0), 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam ((short)MenuPortitemDataDef.itemNo.SLIME_RACE_BET_ROOT, (short)MenuPortitemDataDef.paramNo.SLIME_RACE_BET_OK, 
		                           item.AddParts(parts, false), (int)MenuPortitemDataDef.anchorNo.SLIME_RACE_BET_OK);
		
		// The loop runs inclusively from SLIME_RACE_BET_NUMBER_0 to SLIME_RACE_BET_NUMBER_9.
		// Sub_SlimeRace_Bet derives each row position from the button number, so the arrow rows
		// follow the numeric order of these constants.
		for(short i = (short)MenuPortitemDataDef.btnNo.SLIME_RACE_BET_NUMBER_0; i <= (short)MenuPortitemDataDef.btnNo.SLIME_RACE_BET_NUMBER_9; i++){
			Sub_SlimeRace_Bet(item,frame,i);
		}
		//アバウトボタン
		MenuParts btn = Sub_BackButton (item, false);
		btn.transform.parent = frame.transform;
		
		return item;
	}
	
}
