using UnityEngine;

/// <summary>
/// The marks on the ground line of the battlefield (MONSTER_MARK_Y from the top), one under the
/// monster of each name plate. A plate shows its mark while its monster can be picked as a target.
/// </summary>
public class MonsterMarkList
{
	MenuParts[] m_marks = new MenuParts[4];

	public MonsterMarkList(MenuPortItem item)
	{
		for (int i = 0; i < m_marks.Length; i++) {
			MenuParts mark = MenuParts.Create(MenuParts.ICON_ALLOW, false);

			mark.AddIcon(eIndent.LeftTop, 0f, 0f, 0f, 2, true, 0.5f);
			mark.Build(eIndent.Center, eIndent.CenterTop, 0f, 0f, MenuPortItemTable.MONSTER_MARK_Y, null);
			mark.gameObject.SetActiveRecursively(false);
			item.AddParts(mark, false);
			m_marks[i] = mark;
		}
	}

	public void SetMark(int no, float x, bool bShow)
	{
		m_marks[no].transform.position = eIndent.CalcScreenPosition(eIndent.CenterTop, x, 0f, MenuPortItemTable.MONSTER_MARK_Y);
		m_marks[no].gameObject.SetActiveRecursively(bShow);
	}
}
