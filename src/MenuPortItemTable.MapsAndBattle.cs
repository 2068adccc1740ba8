using UnityEngine;

public partial class MenuPortItemTable {
	/// <summary>
	/// Top of the map pictures in their frame. The picture is fitted to the screen width and hangs
	/// down from here; map positions count from its top-left corner.
	/// </summary>
	private const float MAP_TOP = 520f;

	//=========================================
	// マップ

	/// <summary>
	/// One text button, id 0, in a window at the bottom-left corner; its text is param (0, 0). It
	/// mirrors the scope's back button in the bottom-right corner.
	/// </summary>
	public static MenuPortItem Make_MapButton(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts	waku = MenuParts.CreateWindow0(100f + 21.25f, 44f);
		MenuParts	button = MenuParts.CreateButton(100f, 24f, 0, PAD_A);

		waku.Build(eIndent.LeftBottom, eIndent.LeftBottom, 0, 0, 41, null);
		item.AddParts(waku, false);

		button.Build(eIndent.Center, eIndent.CenterBottom, -152.5f, 4f, 75f, waku.transform);
		button.AddTextMesh(new Vector3(0, 4, 0), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter, 1);
		item.SetTableForItemParam(0, 0, item.AddParts(button, false), 1);

		// Type 0 is the map button on the field. Type 1 goes with an open map, whose screen has no
		// input of its own, and adds the back button.
		if (type == 1) {
			Sub_BackButton(item, false);
		}

		return item;
	}

	/// <summary>
	/// The frame all maps share, with the title as param (0, 0).
	/// </summary>
	private static MenuParts Sub_MapFrame(MenuPortItem item) {
		return Sub_TitleFrame(item, 265, 0, MAP_TOP + 25f);
	}

	private static MenuParts Sub_MapPicture(MenuParts frame, string file) {
		MenuParts map = MenuParts.CreateFromTexture("Menu/map/" + file, true);

		// Indent 0 keeps the picture's top-left corner at its origin.
		map.Build(eIndent.LeftTop, new Vector3(0f, 2f, MAP_TOP), frame.transform);
		return map;
	}

	/// <summary>
	/// Code 0 picks the town: its picture is "Menu/map/" + prefix + the town number in two digits,
	/// and replaces the one shown before. The picture hangs under the frame, so it is shown, hidden
	/// and closed with it. Towns 00 to 02 have a (blank placeholder) picture under Resources/Menu/map.
	/// </summary>
	private static void Sub_MapTown(MenuPortItem item, MenuParts frame, string prefix) {
		MenuParts map = null;

		item.SetTableForCode(0, delegate(short code) {
			if (map != null) {
				GameObject.Destroy(map.gameObject);
			}
			map = Sub_MapPicture(frame, prefix + code.ToString("D2"));
		});
	}

	/// <summary>
	/// The player's place on the map. Code 1 sets its x and code 2 its y, in screen units from the
	/// picture's top-left corner; a negative x hides it.
	/// </summary>
	private static void Sub_MapMark(MenuPortItem item, MenuParts frame) {
		MenuParts mark = MenuParts.Create(MenuParts.ICON_ALLOW, false);

		mark.AddIcon(eIndent.LeftTop, 0f, 0f, 0f, 2, true, 0.5f);
		mark.Build(eIndent.Center, new Vector3(0f, 6f, MAP_TOP), frame.transform);
		item.AddParts(mark, false);

		item.SetTableForCode(1, delegate(short x) {
			mark.gameObject.SetActiveRecursively(x >= 0);
			mark.transform.localPosition = new Vector3(x, 6f, mark.transform.localPosition.z);
		});
		item.SetTableForCode(2, delegate(short y) {
			mark.transform.localPosition = new Vector3(mark.transform.localPosition.x, 6f, MAP_TOP - y);
		});
	}

	/// <summary>
	/// Lays one rectangle of the diff picture over the same rectangle of the map picture. The
	/// rectangle is in pixels from the top-left corner; scale turns pixels into screen units. The
	/// patch starts clear; its material's colour shows it, so showing the menu again does not bring
	/// back a hidden patch.
	/// </summary>
	private static Material Sub_MapDiff(MenuParts map, Texture2D diff, MAP_DIFF rect, float scale) {
		MenuParts	patch = new GameObject().AddComponent<MenuParts>();
		Material	material = new Material(MenuParts.l_pictureShader);

		material.mainTexture = diff;
		material.color = Color.clear;
		patch.m_uol.Adds(patch.gameObject, material);
		patch.m_maker = new MeshMaker(material);
		patch.m_maker.SetVertex(Vector3.zero, rect.m_w * scale, rect.m_h * scale);
		// V runs upward, so the rectangle's bottom edge gives its start.
		patch.m_maker.SetUV((float)rect.m_x / diff.width, 1f - (float)(rect.m_y + rect.m_h) / diff.height, (float)rect.m_w / diff.width, (float)rect.m_h / diff.height);
		patch.m_maker.Apply(true);
		patch.Build(eIndent.LeftTop, new Vector3(rect.m_x * scale, 0.5f, -rect.m_y * scale), map.transform);

		return material;
	}

	public static MenuPortItem Make_ShopMap(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);

		Sub_MapTown(item, Sub_MapFrame(item), "shop");

		return item;
	}

	public static MenuPortItem Make_CityMap(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_MapFrame(item);

		Sub_MapTown(item, frame, "city");
		Sub_MapMark(item, frame);

		return item;
	}

	public static MenuPortItem Make_WorldLargeMap(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_MapFrame(item);
		MenuParts map = Sub_MapPicture(frame, "world");
		Texture2D diff = Resources.Load("Menu/map/world_diff") as Texture2D;
		Material[] patches = new Material[c_mapDiff.Length];
		MenuParts.IBase flags = new MenuParts.IBase();

		// The diff picture has the size of the world picture, so one scale serves both.
		for (int i = 0; i < c_mapDiff.Length; i++) {
			patches[i] = Sub_MapDiff(map, diff, c_mapDiff[i], 450f / diff.width);
		}

		// Param (0, 1) takes the world flags. A patch shows when every bit of its m_bit is set.
		flags.m_intChanger = (flag) => {
			for (int i = 0; i < c_mapDiff.Length; i++) {
				patches[i].color = ((flag & c_mapDiff[i].m_bit) == c_mapDiff[i].m_bit) ? Color.white : Color.clear;
			}
		};
		item.SetTableForItemParam(0, 1, flags);

		Sub_MapMark(item, frame);

		return item;
	}

	//=========================================
	// モンスター図鑑

	public static MenuPortItem Make_MonsterEncyclopedia(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts	frame = MenuParts.CreateBuildFrameParts(266, eIndent.LeftBottom, 0, 0, -2.0f, false, false);
		MenuParts	parts;
		short		pNo = item.AddParts(frame, false);

		// Number and name at the top, the description under the picture, the page counter at the
		// bottom between the arrows.
		frame.AddTextMesh(new Vector3(11.5f, 4, 447.5f), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
		frame.AddTextMesh(new Vector3(24, 4, 250), TEXT_SIZE, TextAlignment.Left, TextAnchor.UpperLeft, 1.25f);
		frame.AddTextMesh(new Vector3(225, 4, 93.5f), TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam(0, 0, pNo, 1);
		item.SetTableForItemParam(0, 1, pNo, 2);
		item.SetTableForItemParam(0, 2, pNo, 3);

		// Param (0, 3) picks the monster's picture by number.
		parts = MenuParts.CreateIconTexture(eIndent.LeftTop, 0f, 0f, 0f, 128f);
		parts.Build(eIndent.Center, new Vector3(225f, 2f, 340f), frame.transform);
		item.SetTableForItemParam(0, 3, item.AddParts(parts, false), 0);

		// Codes 0 and 1 show the left and right arrows; a code of 0 hides one at an end of the book.
		item.SetTableForCode(0, Sub_Arrow(item, -1, PAD_L, frame.transform, -194f, 92f));
		item.SetTableForCode(1, Sub_Arrow(item, -1, PAD_R, frame.transform, 194f, 92f));

		Sub_BackButton(item, false).transform.parent = frame.transform;

		return item;
	}

	//=========================================
	// バトル

	/// <summary>
	/// One line of the go panel: a mark for the target and the text of the member's command as
	/// param (no, 0). A negative code hides the line; any other code is the target group and gives
	/// the mark its colour.
	/// </summary>
	public static void Sub_BattleGoLine(MenuPortItem item, short no, Transform parent, float z) {
		MenuParts	line = MenuParts.Create(MenuParts.ICON_ALLOW, true);
		Material	material = line.m_maker.GetNowMaterial();

		line.AddIcon(eIndent.LeftTop, 0f, 0f, 0f, 2, true, 0.5f);
		line.Build(eIndent.Center, eIndent.LeftBottom, 24f, 4f, z, parent);
		line.AddTextMesh(new Vector3(16f, 4f, 0f), TEXT_SIZE, TextAlignment.Left, TextAnchor.MiddleLeft);
		item.SetTableForItemParam(no, 0, item.AddParts(line, false), 1);

		item.SetTableForCode(no, delegate(short code) {
			line.gameObject.SetActiveRecursively(code >= 0);
			if (code >= 0) {
				material.color = s_attackTargetColors[code];
			}
		});
	}

	/// <summary>
	/// The commands of the four members with their targets, and the button that starts the turn
	/// (id 4). The title is param (5, 0).
	/// </summary>
	public static MenuPortItem Make_BattleGo(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts	mesh = MenuParts.CreateBuildFrameParts(260, eIndent.LeftBottom, 0f, 0f, -2f);

		if (GetLangages.m_langagesNumber != 0) {
			MenuParts.APPLY_HERO = 1;
		}
		mesh.AddTextMesh(new Vector3(48f, 4f, BATTLE_UP_INFO_Y), 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.SetTableForItemParam(5, 0, item.AddParts(mesh, false), 1);

		Sub_BackButton(item, false).transform.parent = mesh.transform;

		for (short i = 0; i < 4; i++) {
			Sub_BattleGoLine(item, i, mesh.transform, 208f - 28f * i);
		}

		Sub_BattleAction(item, 4, 10, mesh.transform, 0f, 4f, 76f, 341);

		return item;
	}

	/// <summary>
	/// The panel above the change buttons: a title and the two choices side by side, params (4, 0)
	/// to (4, 2). The buttons take the input.
	/// </summary>
	public static MenuPortItem Make_BattleChangeInfo(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts	mesh = MenuParts.CreateBuildFrameParts(261, eIndent.LeftBottom, 0f, 0f, -2f);
		short		idx;

		if (GetLangages.m_langagesNumber != 0) {
			MenuParts.APPLY_HERO = 1;
		}
		mesh.AddTextMesh(new Vector3(48f, 4f, BATTLE_UP_INFO_Y), 9f, TextAlignment.Center, TextAnchor.MiddleCenter);
		mesh.AddTextMesh(new Vector3(11f, 4f, 208f), 9f, TextAlignment.Left, TextAnchor.UpperLeft, 1.26f);
		mesh.AddTextMesh(new Vector3(236f, 4f, 208f), 9f, TextAlignment.Left, TextAnchor.UpperLeft, 1.26f);

		idx = item.AddParts(mesh, false);
		item.SetTableForItemParam(4, 0, idx, 1);
		item.SetTableForItemParam(4, 1, idx, 2);
		item.SetTableForItemParam(4, 2, idx, 3);

		return item;
	}

	public static MenuPortItem Make_BattleHoppingNumber(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);

		// Code 0 gives the count of numbers. The next packet holds four 32-bit values for each: the
		// world position x, y, z (z negated, as for the view volume) and the number, which hops
		// where that position shows on the screen.
		item.SetTableForCode(0, delegate(short num) {
			MenuPort.Param	param = item.Receive();
			Vector3			w;

			for (int i = 0, idx = 0; i < num; i++, idx += 4) {
				w = MainLoop.m_camera.WorldToViewportPoint(new Vector3(param.GetFloat(idx), param.GetFloat(idx + 1), -param.GetFloat(idx + 2)));
				HoppingNumber.Create(new Vector3((w.x - 0.5f) * eIndent.SCREEN_WIDTH, 8f, (w.y - 0.5f) * eIndent.SCREEN_HEIGHT), param.GetInt(idx + 3));
			}
		});

		return item;
	}

	//=========================================
	// スライムバトル

	/// <summary>
	/// The frame of the slime battle panels, part 0, with the title as param (4, 0) and, with
	/// bMessage, a message under it as param (4, 1).
	/// </summary>
	private static MenuParts Sub_BattleSlimeFrame(MenuPortItem item, int frameNo, bool bMessage) {
		MenuParts frame = Sub_TitleFrame(item, frameNo, 4, 240f);

		if (bMessage) {
			frame.AddTextMesh(new Vector3(11.5f, 4, 215), 9f, TextAlignment.Left, TextAnchor.UpperLeft, 1.25f);
			item.SetTableForItemParam(4, 1, 0, 2);
		}
		return frame;
	}

	/// <summary>
	/// The end of the slime battle: a message and one button, id 0.
	/// </summary>
	public static MenuPortItem Make_BattleSlime_Complete(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_BattleSlimeFrame(item, 262, true);

		Sub_SlimeTButton(item, frame, 0, 0, 106.25f);

		return item;
	}

	/// <summary>
	/// A page of four slimes in a 2x2 grid, ids 0 to 3, with page arrows and the back button. Codes
	/// 0 to 3 hide the buttons a page leaves empty.
	/// </summary>
	public static MenuPortItem Make_BattleSlime_List(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_BattleSlimeFrame(item, 263, false);

		for (short i = 0; i < 4; i++) {
			Sub_SlimeTButton(item, frame, i, (i & 1) == 0 ? -SHOP_XDIF2 : SHOP_XDIF2, i < 2 ? 170.75f : 106.25f);
			item.SetTableForCode(i, (short)(item.m_partsList.Count - 1));
		}

		Sub_Arrow(item, -1, PAD_L, frame.transform, -198f, 138.5f);
		Sub_Arrow(item, -1, PAD_R, frame.transform, 198f, 138.5f);

		Sub_BackButton(item, false).transform.parent = frame.transform;

		return item;
	}

	/// <summary>
	/// The chosen slime: its name as the title, its description as the message, and two buttons,
	/// ids 0 and 1, to take it or not.
	/// </summary>
	public static MenuPortItem Make_BattleSlime_Select(short port, short type) {
		MenuPortItem item = new MenuPortItem(port, type);
		MenuParts frame = Sub_BattleSlimeFrame(item, 264, true);

		Sub_SlimeTButton(item, frame, 0, -SHOP_XDIF2, 106.25f);
		Sub_SlimeTButton(item, frame, 1, SHOP_XDIF2, 106.25f);

		return item;
	}

	//=========================================
	// 格闘場

	/// <summary>
	/// The scope's back button on pad 1024 instead of 512, the pad the back key gives too, so the
	/// back key aborts the fight.
	/// </summary>
	public static MenuPortItem Make_FightStadiumAbort(short port, short type) {
		MenuPortItem item = Make_ScopeBack(port, type);

		item.m_buttonList[0].m_gamepad = 1024;
		return item;
	}
}
