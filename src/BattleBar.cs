using UnityEngine;

/// <summary>
/// HP bar of a battle status frame. A value (percent) moves the bar at once; the red part behind
/// it stays at the old value, showing the HP just lost, until RedApply brings it down.
/// </summary>
public class BattleBar : MenuParts.IBase
{
	MenuParts.IBar m_bar;
	int m_value = 0;
	int m_red = -1;

	public BattleBar(MenuParts.IBar bar)
	{
		m_bar = bar;
		m_intChanger = (value) => {
			m_bar.Change(m_value = value);
			// A rise loses nothing, so the red part follows it at once.
			if (m_red < value) {
				RedApply();
			}
		};
	}

	public void RedApply()
	{
		m_red = m_value;
		// A negative value moves the back quad, the red one, to -(value + 1) percent.
		m_bar.Change(-(m_red + 1));
	}
}
