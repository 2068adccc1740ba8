using UnityEngine;

/// <summary>
/// A battle status frame that shakes when its member takes damage. Setting m_shake to 8 runs one
/// shake through MenuMessage's shake table, which ends where it started, and then calls
/// m_shakeEndCallback.
/// </summary>
public class ShakeFrame : MenuParts
{
	public delegate void DAMAGE_APPLY_FUNC();

	public int m_shake = 0;
	public DAMAGE_APPLY_FUNC m_shakeEndCallback;

	//======================================
	void Update()
	{
		internalUpdate();
	}
	//======================================
	protected void internalUpdate()
	{
		if (m_shake > 0) {
			m_shake -= 1;
			transform.Translate((float)MenuMessage.s_shakeTable[m_shake, 0], 0.0f, (float)MenuMessage.s_shakeTable[m_shake, 1]);
			if (m_shake == 0) {
				m_shakeEndCallback();
			}
		}
	}
}
