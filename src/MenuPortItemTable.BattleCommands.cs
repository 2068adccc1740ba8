/*
 * Builds the battle-screen command menus as MenuPortItem tables. Each Make_ method creates a table
 * and a frame part (CreateBuildFrameParts with a layout number), adds header text meshes, a back
 * button and usually a 2×2 grid of buttons made by a Sub_ helper. SetTableForItemParam maps item
 * parameter slots to entries of a registered part, and SetTableForCode binds a slot either to a
 * part code or to a delegate that reacts to a short code at run time. The static flag
 * MenuParts.APPLY_HERO is set just before text meshes are added whenever
 * GetLangages.m_langagesNumber is not 0, so each text mesh is added right after that assignment.
 */
using UnityEngine;

/// <summary>
/// MenuPortItemのテーブルメイクを行うクラス
/// </summary>
public partial class MenuPortItemTable
{
	static public MenuPortItem Make_BattleInfo(short port, short type)
	{
		// Five header text meshes and two toggleable buttons; the layout changes at run time
		// through slots 2 and 3.
		MenuPortItem table = new MenuPortItem(port, type);
		
		MenuParts mesh = MenuParts.CreateBuildFrameParts(220, eIndent.LeftBottom, 0.0f, 0.0f, -2.0f);
		Transform[] buttons = new Transform[2];
		
		// Only allocated for language 1. The slot 3 delegate that reads it is also registered only
		// for language 1, so the null array is never indexed.
		TextMesh[] entext = null;
		if (GetLangages.m_langagesNumber == 1)
			entext = new TextMesh[2];
		
		// The part code returned here is not kept; the item params below pass 0, and mesh is the
		// only part added to this new table so far.
		table.AddParts(mesh);
		
		if (GetLangages.m_langagesNumber != 0)
			MenuParts.APPLY_HERO = 1;
		
		mesh.AddTextMesh(new Vector3(48.0f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
		mesh.AddTextMesh(new Vector3(138.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);

		mesh.AddTextMesh(new Vector3(191.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Left, TextAnchor.MiddleLeft);
		
		if (GetLangages.m_langagesNumber == 1)
		{
			// Only this branch keeps the TextMesh components, because the slot 3 delegate resizes
			// them later.
			entext[0] = mesh.AddTextMesh(new Vector3(11.0f, 4, 208f+ 1), 9.0f, TextAlignment.Left, TextAnchor.UpperLeft, 1.26f).GetComponent<TextMesh>();
			entext[1] = mesh.AddTextMesh(new Vector3(300, 4, 185), TEXT_SIZE3, TextAlignment.Left, TextAnchor.MiddleLeft).GetComponent<TextMesh>();
		}
		else
		{
			mesh.AddTextMesh(new Vector3(11, 4, 208 + 1), 9.0f, TextAlignment.Left, TextAnchor.UpperLeft, 1.26f);
			mesh.AddTextMesh(new Vector3(300, 4, 185.5f), 7.3f, TextAlignment.Left, TextAnchor.MiddleLeft);
		}
		
		// Item params 0–4 use entries 1–5, one for each of the five text meshes added above, in
		// the order they were added.
		table.SetTableForItemParam(2, 0, 0, 1);
		table.SetTableForItemParam(2, 1, 0, 2);
		table.SetTableForItemParam(2, 2, 0, 3);
		table.SetTableForItemParam(2, 3, 0, 4);
		table.SetTableForItemParam(2, 4, 0, 5);
		
		// Button 1 gets a fixed position. Button 0 is placed by the slot 2 delegate, depending on
		// how many buttons are shown.
		buttons[0] = Sub_BattleInfo(table, 0, mesh.transform);
		buttons[1] = Sub_BattleInfo(table, 1, mesh.transform);
		buttons[1].localPosition = new Vector3(326.5f, 4, 108);
		// Code 0 shows only button 0 at x 225. Any other code shows both buttons, with button 0 at
		// 123.5 and button 1 at 326.5; the midpoint (123.5 + 326.5) / 2 = 225 keeps the pair
		// centred where the single button sits.
		table.SetTableForCode(2, delegate(short code)
		                      {
			if (code == 0)
			{
				buttons[0].localPosition = new Vector3(225.0f, 4, 108);
				buttons[0].gameObject.SetActiveRecursively(true);
				buttons[1].gameObject.SetActiveRecursively(false);
			}
			else
			{
				buttons[0].localPosition = new Vector3(123.5f, 4, 108);
				buttons[0].gameObject.SetActiveRecursively(true);
				buttons[1].gameObject.SetActiveRecursively(true);
			}
		});
		if (GetLangages.m_langagesNumber == 1)
		{
			// Code 0 restores the two English text sizes scaled by MenuParts.BIAS_FONT_SIZE. Any
			// other code sets them to fixed smaller sizes.
			table.SetTableForCode(3, delegate(short code)
			                      {
				if (code == 0)
				{
					entext[0].characterSize = 9.0f * MenuParts.BIAS_FONT_SIZE;
					entext[1].characterSize = TEXT_SIZE3 * MenuParts.BIAS_FONT_SIZE;
				}
				else
				{
					entext[0].characterSize = 8.099999f;
					entext[1].characterSize = 7.6499996f;
				}
			});
		}
		
		// Parented to the frame so the back button moves and hides together with it.
		Sub_BackButton(table, false).transform.parent = mesh.transform;
		return table;
	}
	
	static public MenuPortItem Make_BattleAction(short port, short type)
	{
		// One header text mesh, a back button and four action buttons laid out as a 2×2 grid of
		// ±BATTLE_BUTTON_X by BATTLE_BUTTON_Y1/Y2.
		MenuPortItem table = new MenuPortItem(port, type);
		
		MenuParts mesh = MenuParts.CreateBuildFrameParts(218, eIndent.LeftBottom, 0.0f, 0.0f, -2.0f);
		
		if (GetLangages.m_langagesNumber != 0)
			MenuParts.APPLY_HERO = 1;
		mesh.AddTextMesh(new Vector3(48.0f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
		
		// AddParts runs inside the call, so the frame is registered and its code is used directly
		// for slot 4, parameter 0, entry 1.
		table.SetTableForItemParam(4, 0, table.AddParts(mesh), 1);
		
		Sub_BackButton(table, false).transform.parent = mesh.transform;
		
		Sub_BattleAction(table, 0, 10, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
		Sub_BattleAction(table, 1, 12, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
		Sub_BattleAction(table, 2, 9, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
		Sub_BattleAction(table, 3, 8, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
		
		return table;
	}
	
	//ab_new# monsterName plate
	static public MenuPortItem Make_MonsterName(short port, short type)
	{
		// Four name plates share one MonsterMarkList built on the same table. They are updated
		// together through slots 4 and 5.
		MenuPortItem table = new MenuPortItem(port, type);
		
		MonsterNamePlate[] list = new MonsterNamePlate[4];
		MonsterMarkList mlist = new MonsterMarkList(table);
		for (int i = 0; i < 4; i++)
			list[i] = new MonsterNamePlate(table, mlist, i);
		
		// The short code is cast straight to MonsterNamePlate.Mode and applied to all four plates.
		table.SetTableForCode(4, delegate(short code)
		                      {
			for (int i = 0; i < 4; i++)
				list[i].SetPlateMode((MonsterNamePlate.Mode)code);
		});
		// Status codes are applied only while gm.IsBattlePhaseSetting() returns true; at other
		// times the code is ignored and the plates keep their status.
		table.SetTableForCode(5, (code)=>
		                      {
			if (gm.IsBattlePhaseSetting())
				for (int i = 0; i < 4; i++)
					list[i].SetPlateStatus((MonsterNamePlate.Status)code);
		});
		return table;
	}
	
	//------------------------------------------------------------
	//コマンド選択メニュー
	
	static public void Sub_BattleTarget(MenuPortItem item, short buttonId, Transform parent, float x, float y, float z)
	{
		// A 142×20 button confirmed with PAD_A, with an ICON_FONT icon whose index is 5 +
		// buttonId, so buttons 0–3 show icons 5–8.
		MenuParts mesh = MenuParts.CreateButton(142.0f, 20.0f, buttonId, PAD_A);
		mesh.ChangeParts(MenuParts.ICON_FONT, true);
		mesh.AddIcon(eIndent.LeftCenter, -26.0f, 0.0f, 0.0f, 5 + buttonId, false, 0.5f);
		// Build runs before AddTextMesh, so the text is attached to the finished button under
		// parent.
		mesh.Build(eIndent.Center, eIndent.CenterBottom, x, y, z, parent);
		
		if (GetLangages.m_langagesNumber != 0) {
			MenuParts.APPLY_HERO = 1;
			// When the language is not 0, the name text also gets MONSTER_NAME_TAB as its tab
			// size.
			mesh.AddTextMesh(new Vector3(-80.0f + 4.0f, 4f, 5.0f), 9.0f, TextAlignment.Left, TextAnchor.MiddleLeft, 0.55f).GetComponent<TextMesh>().tabSize = MONSTER_NAME_TAB;
		} else {
			mesh.AddTextMesh(new Vector3(-80.0f + 4.0f, 4f, 5.0f), 9.0f, TextAlignment.Left, TextAnchor.MiddleLeft, 0.55f);
		}
		
		// The same part code drives both the button's code slot and its item parameter 0, which
		// maps to entry 2.
		var code = item.AddParts(mesh);
		item.SetTableForCode(buttonId, code);
		item.SetTableForItemParam(buttonId, 0, code, 2);
	}

	static public MenuPortItem Make_BattleTarget(short port, short type)
	{
		// A target-selection frame (layout 219) with two header texts mapped to slot 4, parameters
		// 0 and 1, then the four target buttons.
		MenuPortItem table = new MenuPortItem(port, type);
		
		MenuParts mesh = MenuParts.CreateBuildFrameParts(219,eIndent.LeftBottom, 0.0f, 0.0f, -2.0f);
		if (GetLangages.m_langagesNumber != 0) {
			MenuParts.APPLY_HERO = 1;
		}
		mesh.AddTextMesh(new Vector3(48.0f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
		mesh.AddTextMesh(new Vector3(138.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);

		var code = table.AddParts(mesh);
		table.SetTableForItemParam(4, 0, code, 1);
		table.SetTableForItemParam(4, 1, code, 2);

		Sub_BackButton(table, false).transform.parent = mesh.transform;
		
		Sub_BattleTarget(table, 0, mesh.transform, -BATTLE_BUTTON_X, 4f, BATTLE_BUTTON_Y1);
		Sub_BattleTarget(table, 1, mesh.transform, BATTLE_BUTTON_X, 4f, BATTLE_BUTTON_Y1);
		Sub_BattleTarget(table, 2, mesh.transform, -BATTLE_BUTTON_X, 4f, BATTLE_BUTTON_Y2);
		Sub_BattleTarget(table, 3, mesh.transform, BATTLE_BUTTON_X, 4f, BATTLE_BUTTON_Y2);
		
		return table;
	}
	
	static public MenuPortItem Make_BattleEnemyTarget(short port, short type)
	{
		// Same as Make_BattleTarget, but with frame layout 221 and a third, left-aligned header
		// text mapped to slot 4, parameter 2.
		MenuPortItem table = new MenuPortItem(port, type);
		
		MenuParts mesh = MenuParts.CreateBuildFrameParts(221, eIndent.LeftBottom, 0.0f, 0.0f, -2.0f);
		if (GetLangages.m_langagesNumber != 0)
			MenuParts.APPLY_HERO = 1;
		mesh.AddTextMesh(new Vector3(48.0f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
		
		mesh.AddTextMesh(new Vector3(138.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
		
		mesh.AddTextMesh(new Vector3(191.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Left, TextAnchor.MiddleLeft);
		
		var code = table.AddParts(mesh);
		table.SetTableForItemParam(4, 0, code, 1);
		table.SetTableForItemParam(4, 1, code, 2);
		table.SetTableForItemParam(4, 2, code, 3);
		
		Sub_BackButton(table, false).transform.parent = mesh.transform;
		
		Sub_BattleTarget(table, 0, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
		Sub_BattleTarget(table, 1, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
		Sub_BattleTarget(table, 2, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
		Sub_BattleTarget(table, 3, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
		
		return table;
	}
	
	
	static public void Sub_BattlePartyTarget(MenuPortItem item, short buttonId, Transform parent, float x, float y, float z)
	{
		// A 166-wide button with no icon, built before its text is added.
		MenuParts mesh = MenuParts.CreateButton(166.0f, 20.0f, buttonId, PAD_A);
		mesh.ChangeParts(MenuParts.ICON_MENU, false);
		mesh.Build(eIndent.Center, eIndent.CenterBottom, x, y, z, parent);
		
		if (GetLangages.m_langagesNumber != 0) {
			// Buttons use APPLY_HERO value 2, where the frames here use 1. Language 1 keeps text
			// size 9 and other non-zero languages use 7.05.
			MenuParts.APPLY_HERO = 2;
			if (GetLangages.m_langagesNumber == 1) {
				mesh.AddTextMesh(new Vector3(0.0f, 4.0f, -0.5f), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter, 1.1f);
			} else {
				mesh.AddTextMesh(new Vector3(0.0f, 4.0f, -0.5f), 7.05f, TextAlignment.Center, TextAnchor.MiddleCenter, 1.1f);
			}

		} else {
			// Language 0 uses left alignment with a middle-centre anchor, unlike the centred text
			// of the other languages.
			mesh.AddTextMesh(new Vector3(0.0f, 4.0f, -0.5f), 9.0f, TextAlignment.Left, TextAnchor.MiddleCenter, 1.1f);
		}
		
		var code = item.AddParts(mesh);
		item.SetTableForCode(buttonId, code);
		item.SetTableForItemParam(buttonId, 0, code, 1);
		// Parameter 1 is a text colour changer bound to the whole button, separate from the text
		// mapping of parameter 0.
		item.SetTableForItemParamTextColorChanger(buttonId, 1, mesh);
	}
	
	
	static public MenuPortItem Make_BattlePartyTarget(short port, short type)
	{
		// Matches the enemy-target frame (layout 221, three headers), but fills it with party
		// buttons placed MONSTER_W_HALF_SIZE + 24 either side of centre.
		MenuPortItem table = new MenuPortItem(port, type);
		
		MenuParts mesh = MenuParts.CreateBuildFrameParts(221, eIndent.LeftBottom, 0.0f, 0.0f, -2.0f);
		if (GetLangages.m_langagesNumber != 0)
			MenuParts.APPLY_HERO = 1;
		mesh.AddTextMesh(new Vector3(48.0f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
		
		mesh.AddTextMesh(new Vector3(138.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
		
		mesh.AddTextMesh(new Vector3(191.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Left, TextAnchor.MiddleLeft);
		
		var code = table.AddParts(mesh);
		table.SetTableForItemParam(4, 0, code, 1);
		table.SetTableForItemParam(4, 1, code, 2);
		table.SetTableForItemParam(4, 2, code, 3);
		
		Sub_BackButton(table, false).transform.parent = mesh.transform;
		
		Sub_BattlePartyTarget(table, 0, mesh.transform, -MONSTER_W_HALF_SIZE - 24, 4.0f, BATTLE_BUTTON_Y1);
		Sub_BattlePartyTarget(table, 1, mesh.transform, MONSTER_W_HALF_SIZE + 24, 4.0f, BATTLE_BUTTON_Y1);
		Sub_BattlePartyTarget(table, 2, mesh.transform, -MONSTER_W_HALF_SIZE - 24, 4.0f, BATTLE_BUTTON_Y2);
		Sub_BattlePartyTarget(table, 3, mesh.transform, MONSTER_W_HALF_SIZE + 24, 4.0f, BATTLE_BUTTON_Y2);
		
		return table;
	}

	//------------------------------------------------------------
	//対象選択後のコマンド1st 2nd
	
	static public void Sub_BattleItem(MenuPortItem item, short buttonId, Transform parent, float x, float y, float z)
	{
		MenuParts mesh;
		// Language 1 gets a 156-wide button and every other language 136, to fit longer item
		// names.
		if (GetLangages.m_langagesNumber == 1) {
			mesh = MenuParts.CreateButton(156.0f, 20.0f, buttonId, PAD_A);
		} else {
			mesh = MenuParts.CreateButton(136.0f, 20.0f, buttonId, PAD_A);
		}
		// ChangeParts switches the icon source before each AddIcon, so the first icon comes from
		// ICON_ITEM and the second from ICON_FONT.
		mesh.ChangeParts(MenuParts.ICON_ITEM, false);
		mesh.AddIcon(eIndent.LeftCenter, 8, 4, 0, 0, false, 0.8f);
		mesh.ChangeParts(MenuParts.ICON_FONT, false);
		mesh.AddIcon(eIndent.LeftBottom, 0, 6, 0, 0, false, 0.6f);
		mesh.Build(eIndent.Center, eIndent.CenterBottom, x, y, z, parent);
		
		mesh.AddTextMesh(new Vector3(-36, 4, 0), TEXT_SIZE3, TextAlignment.Left, TextAnchor.MiddleLeft, 1.05f);
		
		var code = item.AddParts(mesh);
		item.SetTableForCode(buttonId, code);
		// Item params 0–2 map to entries 1–3 of this button.
		item.SetTableForItemParam(buttonId, 0, code, 1);
		item.SetTableForItemParam(buttonId, 1, code, 2);
		item.SetTableForItemParam(buttonId, 2, code, 3);
	}
	
	static public void Sub_BattleTactics(MenuPortItem item, short buttonId, Transform parent, float x, float y, float z)
	{
		// A tactic button with a swappable icon texture, a character icon and two text lines. Its
		// slot delegate switches between the states listed below.
		MenuParts mesh = MenuParts.CreateButton(136.0f, 20.0f, buttonId, PAD_A);
		mesh.AddChangeIconTexture(eIndent.LeftCenter, 41, 4, 15.5f, 26.400002f, false);
		
		mesh.ChangeParts(MenuParts.ICON_CHAR, false, true);
		mesh.AddIcon(eIndent.Center, -42, 4, 4, 24, false, 1.0f);
		
		mesh.Build(eIndent.Center, eIndent.CenterBottom, x, y, z, parent);
		
		if (GetLangages.m_langagesNumber != 0)
			MenuParts.APPLY_HERO = 1;
		// Kept in contents so the delegate can move this text between the two-line position (3, 4,
		// 9) and the single-line position (-6, 4, 0).
		var contents = mesh.AddTextMesh(new Vector3(3.0f, 4.0f, 9.0f), TEXT_SIZE3, TextAlignment.Left, TextAnchor.MiddleLeft, 1.0f);
	
		mesh.AddTextMesh(new Vector3(-78f, 4.0f, -13f), TEXT_SIZE5, TextAlignment.Left, TextAnchor.MiddleLeft);
		
		var code = item.AddParts(mesh);
		// The parameter is named code_ because the enclosing method already has a local named
		// code.
		item.SetTableForCode(buttonId, delegate(short code_)
		                     {
			bool changeCode = false;
			
			switch (code_)
			{
			// Code 0 hides the button and returns early, so the button's int changer is left as it
			// was.
			case 0: // non
				mesh.gameObject.SetActiveRecursively(false);
				return;
			// Codes 1 and 4 show the upper text layout and reset entry 2's changer to 0. Code 4
			// also sets changeCode, so the button changer gets 4 instead of 0.
			case 1: //opened, skill exist
				contents.transform.localPosition = new Vector3(3.0f, 4.0f, 9.0f);
				mesh.gameObject.SetActiveRecursively(true);
				mesh.m_list[2].m_intChanger(0);
				break;
			// Codes 2 and 3 move the text to the single-line position, set entry 1's changer to 0,
			// and set entry 2's changer to 92 or 94.
			case 2: //opened, skill cant
				mesh.gameObject.SetActiveRecursively(true);
				contents.transform.localPosition = new Vector3(-6f, 4.0f, 0.0f);
				mesh.m_list[1].m_intChanger(0);
				mesh.m_list[2].m_intChanger(92);
				break;
			case 3: // monster is dead
				mesh.gameObject.SetActiveRecursively(true);
				contents.transform.localPosition = new Vector3(-6f, 4.0f, 0.0f);
				mesh.m_list[1].m_intChanger(0);
				mesh.m_list[2].m_intChanger(94);
				break;
			case 4: //opened, skill exist, dead
				contents.transform.localPosition = new Vector3(3.0f, 4.0f, 9.0f);
				mesh.gameObject.SetActiveRecursively(true);
				mesh.m_list[2].m_intChanger(0);
				changeCode = true;
				break;
			// Any other code leaves visibility and layout as they are; the button changer below
			// still resets to 0.
			default:
				break;
			}
			mesh.m_button.m_intChanger(changeCode ? 4 : 0);
		});
		
		// Two status icons sit 16 units apart in z, on a separate part built under the button at
		// (-53, 4, 8).
		MenuParts status = MenuParts.Create(MenuParts.ICON_STATUS, true);
		
		// The material is read before the icons are added and passed to StatusIconChanger together
		// with the two icon entries, as item parameter 4.
		var material = status.m_maker.GetNowMaterial();
		status.AddIcon(eIndent.LeftTop, 0, 4, 0, 0, true, 0.95f);
		status.AddIcon(eIndent.LeftTop, 0, 4, -16, 0, true, 0.95f);
		
		status.Build(eIndent.Center, new Vector3(-53, 4, 8), mesh.transform);
		
		item.AddParts(status);
		item.SetTableForItemParam(buttonId, 4, new StatusIconChanger(material, status.m_list[0], status.m_list[1]));
		// Params 0, 1 and 2 map to entries 1, 3 and 4 of the button part, and param 3 is its text
		// colour changer.
		item.SetTableForItemParam(buttonId, 0, code, 1);
		item.SetTableForItemParam(buttonId, 1, code, 3);
		item.SetTableForItemParam(buttonId, 2, code, 4);
		item.SetTableForItemParamTextColorChanger(buttonId, 3, mesh);
	}
	
	static public void Sub_BattleMagic(MenuPortItem item, short buttonId, Transform parent, float x, float y, float z, int w = 136)
	{
		// Width w defaults to 136. Make_BattleIM passes 161 for language 1 and 136 for other
		// non-zero languages, so only language 1 gets a wider button.
		MenuParts mesh = MenuParts.CreateButton(w, 20.0f, buttonId, PAD_A);
		mesh.Build(eIndent.Center, eIndent.CenterBottom, x, y, z, parent);
		
		var mainText = mesh.AddTextMesh(eIndent.CalcLocalPosition(mesh.gameObject, eIndent.Center, 0, 4, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		if (GetLangages.m_langagesNumber == 1)
		{
			// Language 1 puts the secondary text left-aligned at x 12 with tab size 8; the others
			// right-align it at x 80. Both use text colour 6.
			var display = mesh.AddTextMesh(new Vector3(12f, 4.0f, -15.0f), 6.0f, TextAlignment.Left, TextAnchor.MiddleLeft, 1.05f);
			display.GetComponent<TextMesh>().tabSize = 8.0f;
			MenuParts.SetTextColor(display.GetComponent<Renderer>(), 6);
		}
		else
		{
			var display = mesh.AddTextMesh(new Vector3(80f, 4.0f, -15.0f), 6.0f, TextAlignment.Right, TextAnchor.MiddleRight, 1.05f);
			MenuParts.SetTextColor(display.GetComponent<Renderer>(), 6);
		}
		var code = item.AddParts(mesh);
		// Code 1 centres the main text, and code 2 raises it to z 10 (language 1) or 8 to make
		// room for the secondary line. Code 0 hides the button, any non-zero code shows it, and
		// codes other than 1 and 2 leave the text where it is.
		item.SetTableForCode(buttonId, delegate(short code_)
		                     {
			if (1 == code_)
				mainText.transform.localPosition = new Vector3(0f, 4f, 0f);
			else if (2 == code_)
				mainText.transform.localPosition = new Vector3(0f, 4f, GetLangages.m_langagesNumber == 1 ? 10f : 8f);
			mesh.gameObject.SetActiveRecursively(!(0 == code_));
		});
		item.SetTableForItemParam(buttonId, 0, code, 1);
		item.SetTableForItemParam(buttonId, 1, code, 2);
	}
	
	
	static public MenuPortItem Make_BattleIM(short port, short type)
	{
		MenuPortItem table = new MenuPortItem(port, type);
		
		// Type 2 (tactics) uses frame layout 218 and the magic and item types use 219. The sbar
		// text menu is created separately and parented under the frame.
		MenuParts mesh = MenuParts.CreateBuildFrameParts(type == 2 ? 218 : 219, eIndent.LeftBottom, 0.0f, 0.0f, -2.0f, false, true);
		
		MenuParts sbar = MenuParts.CreateBuildTextMenu(eIndent.CenterBottom, 0, 4, 83f, null, 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
		sbar.transform.parent = mesh.transform;
		
		if (GetLangages.m_langagesNumber != 0)
		{
			MenuParts.APPLY_HERO = 1;
			mesh.AddTextMesh(new Vector3(48.0f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);

			// APPLY_HERO is set again before each text mesh. The assignment after the second one
			// is in effect for the third header added below in both branches.
			MenuParts.APPLY_HERO = 1;
			mesh.AddTextMesh(new Vector3(138.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
			
			
			MenuParts.APPLY_HERO = 1;
		}
		else
		{
			mesh.AddTextMesh(new Vector3(48.0f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
			mesh.AddTextMesh(new Vector3(138.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Center, TextAnchor.MiddleCenter);
			
		}
		
		mesh.AddTextMesh(new Vector3(191.5f, 4.0f, BATTLE_UP_INFO_Y), 9.0f, TextAlignment.Left, TextAnchor.MiddleLeft);
		
		var code = table.AddParts(mesh);
		// Item param 3 maps to entry 0 of the frame, and params 0–2 map to entries 1–3.
		table.SetTableForItemParam(4, 3, code, 0);
		table.SetTableForItemParam(4, 0, code, 1);
		table.SetTableForItemParam(4, 1, code, 2);
		table.SetTableForItemParam(4, 2, code, 3);
		
		// code is reused for the sbar part, which is bound to slot 5 as both its code and its
		// parameter 0.
		code = table.AddParts(sbar);
		table.SetTableForItemParam(5, 0, code, 0);
		table.SetTableForCode(5, code);
		
		// Mem to MemoList
		MenuParts changeMemListLeftBtn = MenuParts.CreateButtonIcon(MenuParts.ICON_MENU, 34, MENU_SINGLE_ICON_SIZE, -1, PAD_L);
		// The arrow buttons are built under sbar at x ±198, mapped to PAD_L and PAD_R, and both
		// are registered under slot 1.
		changeMemListLeftBtn.Build(eIndent.Center, eIndent.CenterBottom, -198, 4, 87, sbar.transform);
		table.SetTableForCode(1, table.AddParts(changeMemListLeftBtn));
		
		// MemoList to Mem
		MenuParts changeMemListRightBtn = MenuParts.CreateButtonIcon(MenuParts.ICON_MENU, 35, MENU_SINGLE_ICON_SIZE, -1, PAD_R);
		changeMemListRightBtn.Build(eIndent.Center, eIndent.CenterBottom, 198, 4, 87, sbar.transform);
		table.SetTableForCode(1, table.AddParts(changeMemListRightBtn));
		
		Sub_BackButton(table, false).transform.parent = mesh.transform;
		
		// FrameのButton
		if (type == 0) // Magic
		{
			if (GetLangages.m_langagesNumber != 0)
			{
				int length = GetLangages.m_langagesNumber == 1 ? 161 : 136;
				Sub_BattleMagic(table, 0, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1, length);
				Sub_BattleMagic(table, 1, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1, length);
				Sub_BattleMagic(table, 2, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2, length);
				Sub_BattleMagic(table, 3, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2, length);
			}
			else
			{
				Sub_BattleMagic(table, 0, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
				Sub_BattleMagic(table, 1, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
				Sub_BattleMagic(table, 2, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
				Sub_BattleMagic(table, 3, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
			}
		}
		else if (type == 1)
		{
			Sub_BattleItem(table, 0, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
			Sub_BattleItem(table, 1, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
			Sub_BattleItem(table, 2, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
			Sub_BattleItem(table, 3, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
		}
		else if (type == 2)
		{
			Sub_BattleTactics(table, 0, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
			Sub_BattleTactics(table, 1, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y1);
			Sub_BattleTactics(table, 2, mesh.transform, -BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
			Sub_BattleTactics(table, 3, mesh.transform, BATTLE_BUTTON_X, 4.0f, BATTLE_BUTTON_Y2);
		}
		
		return table;
	}

	/// <summary>
	/// バトルで選択肢変更ボタン
	/// </summary>
	/// <param name="port"></param>
	/// <param name="type"></param>
	/// <returns></returns>
	static public MenuPortItem Make_BattleChangeButton(short port, short type)
	{
		MenuPortItem table = new MenuPortItem(port, type);

		// 左側
		MenuParts leftSide = MenuParts.CreateButton(120f, 20f, 0, PAD_A);
		// Both buttons are built with no parent at fixed positions; the left one is attached to
		// the right one only after both are registered.
		leftSide.Build(eIndent.Center, eIndent.CenterBottom, -126f, 4f, 34, null);
		leftSide.AddTextMesh(eIndent.CalcLocalPosition(leftSide.gameObject, eIndent.Center, 0, 4, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		var code = table.AddParts(leftSide);
		table.SetTableForCode(0, code);
		table.SetTableForItemParam(0, 0, code, 1);

		// 右側
		MenuParts rightSide = MenuParts.CreateButton(120f, 20f, 1, PAD_A);
		rightSide.Build(eIndent.Center, eIndent.CenterBottom, 57f, 4f, 34, null);
		rightSide.AddTextMesh(eIndent.CalcLocalPosition(leftSide.gameObject, eIndent.Center, 0, 4, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		code = table.AddParts(rightSide);
		table.SetTableForCode(1, code);
		table.SetTableForItemParam(1, 0, code, 1);

		// Setting transform.parent keeps the world position, so the left button stays where it was
		// built and afterwards moves with the right button.
		leftSide.transform.parent = rightSide.transform;

		return table;
	}
}
