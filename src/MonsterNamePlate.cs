using UnityEngine;

/// <summary>
/// Name plate over one monster group of a battle (number no, 0 to 3), a MONSTER_W_SIZE by
/// MONSTER_H_SIZE window around a MONSTER_NAME_W by MONSTER_NAME_H name. Params of item no:
/// 0 the name (an empty name hides the plate), 1 the monster's x from the screen centre, 2 its
/// height above the ground line. The plate stays within MONSTER_SIDE_LIMIT of the centre, so on
/// screen, and sits MONSTER_NAME_Y_OFFSET above the monster's height, between MONSTER_Y0_LIMIT
/// and MONSTER_Y1_LIMIT above the ground line. While it can be picked as a target, a touch on it
/// sends no with PAD_A.
/// </summary>
public class MonsterNamePlate
{
	/// <summary>
	/// The battle phase as the plates show it: OFF hides them, NAME shows the names, SETTING (the
	/// players choose their commands) also takes the Status codes.
	/// </summary>
	public enum Mode {
		OFF		= 0,
		NAME	= 1,
		SETTING	= 2,
	}

	public enum Status {
		NORMAL	= 0,
		SELECT	= 1,	// the monsters are being picked as targets
	}

	MenuParts m_plate;
	MonsterMarkList m_marks;
	int m_no;
	int m_x = 0;
	int m_height = 0;
	bool m_bName = false;
	Mode m_mode = Mode.OFF;
	Status m_status = Status.NORMAL;

	public MonsterNamePlate(MenuPortItem item, MonsterMarkList marks, int no)
	{
		m_marks = marks;
		m_no = no;

		m_plate = MenuParts.CreateWindow0(MenuPortItemTable.MONSTER_NAME_W, MenuPortItemTable.MONSTER_NAME_H);
		m_plate.SetButton((short)no, MenuPortItem.PAD_A);
		m_plate.Build(eIndent.Center, eIndent.CenterTop, 0f, 0f, MenuPortItemTable.MONSTER_MARK_Y + MenuPortItemTable.MONSTER_Y0_LIMIT, null);
		m_plate.AddTextMesh(new Vector3(0, 4, 0), MenuPortItemTable.TEXT_SIZE, TextAlignment.Center, TextAnchor.MiddleCenter);
		item.AddParts(m_plate, false);

		// The window's square and button come first in m_list, so the name text is m_list[2].
		MenuParts.IBase text = m_plate.m_list[2];
		MenuParts.IBase name = new MenuParts.IBase();
		name.m_stringChanger = (str) => {
			text.Change(str);
			m_bName = str.Length != 0;
			Apply();
		};
		MenuParts.IBase x = new MenuParts.IBase();
		x.m_intChanger = (value) => {
			m_x = value;
			Move();
		};
		MenuParts.IBase height = new MenuParts.IBase();
		height.m_intChanger = (value) => {
			m_height = value;
			Move();
		};
		item.SetTableForItemParam((short)no, 0, name);
		item.SetTableForItemParam((short)no, 1, x);
		item.SetTableForItemParam((short)no, 2, height);

		Apply();
	}

	public void SetPlateMode(Mode mode)
	{
		gm.s_phase = m_mode = mode;
		if (mode != Mode.SETTING) {
			m_status = Status.NORMAL;
		}
		Apply();
	}

	public void SetPlateStatus(Status status)
	{
		m_status = status;
		Apply();
	}

	void Move()
	{
		float x = Mathf.Clamp(m_x, -MenuPortItemTable.MONSTER_SIDE_LIMIT, MenuPortItemTable.MONSTER_SIDE_LIMIT);
		float z = Mathf.Clamp(m_height + MenuPortItemTable.MONSTER_NAME_Y_OFFSET, MenuPortItemTable.MONSTER_Y0_LIMIT, MenuPortItemTable.MONSTER_Y1_LIMIT);

		m_plate.transform.position = eIndent.CalcScreenPosition(eIndent.CenterTop, x, 0f, MenuPortItemTable.MONSTER_MARK_Y + z);
		Apply();
	}

	void Apply()
	{
		bool bShow = m_bName && m_mode != Mode.OFF;
		bool bSelect = bShow && m_status == Status.SELECT;

		m_plate.gameObject.SetActiveRecursively(bShow);
		m_plate.m_button.m_bEnable = bSelect;
		m_marks.SetMark(m_no, m_x, bSelect);
	}
}
