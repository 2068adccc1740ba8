using UnityEngine;

/// <summary>
/// The arrow shown on the battlefield while a touch there is awaited. It bobs 8 units up and back
/// on a 16-frame cycle, and each cycle ends where it started.
/// </summary>
public class BattleUpCursor : MenuParts
{
	int m_count = 0;

	//======================================
	void Update()
	{
		transform.Translate(0.0f, 0.0f, (m_count & 8) == 0 ? 1.0f : -1.0f);
		m_count = (m_count + 1) & 15;
	}
}
