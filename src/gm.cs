using UnityEngine;

/// <summary>
/// Battle state that the battle menus share. The core gives the battle phase as the mode of the
/// monster name plates (code 4 of Make_MonsterName), so the plates keep it here.
/// </summary>
public static class gm
{
	public static MonsterNamePlate.Mode s_phase = MonsterNamePlate.Mode.OFF;

	public static bool IsBattlePhaseSetting()
	{
		return s_phase == MonsterNamePlate.Mode.SETTING;
	}
}
