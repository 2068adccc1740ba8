using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Menu type 0, also built for a type past the end of the table: the core's debug menu. The core
/// names its buttons one by one and may show a line of other text above them; a touched button
/// sends its number as any menu button does.
/// </summary>
public class MenuPortItemDebug : MenuPortItem
{
	const float BUTTON_W = 200f;
	const float BUTTON_H = 16f;
	const float TOP_Y = 320f;
	const float DY = 40f;

	MenuParts m_misc;
	Dictionary<short, MenuParts> m_buttons = new Dictionary<short, MenuParts>();

	public MenuPortItemDebug(short port) : base(port, 0)
	{
		m_misc = MenuParts.CreateBuildTextMenu(eIndent.Center, 0f, 4f, TOP_Y + DY, null, MenuPortItemTable.TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		AddParts(m_misc, false);
	}

	public override void NoticeReceive(Param prm)
	{
		switch (prm[0]) {
		case IUC_MenuDebugButtonName:
			// prm[1] is the button number, one row each from the top; its name follows as a
			// packet of its own.
			MenuParts button;
			if (!m_buttons.TryGetValue(prm[1], out button)) {
				button = MenuParts.CreateButton(BUTTON_W, BUTTON_H, prm[1], PAD_A);
				button.Build(eIndent.Center, eIndent.Center, 0f, 4f, TOP_Y - DY * prm[1], null);
				button.AddTextMesh(new Vector3(0, 4, 0), MenuPortItemTable.TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
				AddParts(button, false);
				m_buttons[prm[1]] = button;
			}
			button.m_list[1].Change(Receive().ConvertString());
			break;
		case IUC_MenuDebugMisc:
			m_misc.m_list[0].Change(Receive().ConvertString());
			break;
		default:
			base.NoticeReceive(prm);
			return;
		}
		// New parts and texts take the current visibility on the next update.
		m_bForceDrawRequest = true;
	}
}
