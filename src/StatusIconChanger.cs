using UnityEngine;

/// <summary>
/// Param changer of the two status icons of a tactics button. The low half of the value is the
/// tile of the upper icon and the high half that of the lower one; 0 hides both, and they start
/// hidden.
/// </summary>
public class StatusIconChanger : MenuParts.IBase
{
	public StatusIconChanger(Material material, MenuParts.IBase upper, MenuParts.IBase lower)
	{
		material.color = Color.clear;
		m_intChanger = (value) => {
			material.color = (value != 0) ? Color.white : Color.clear;
			upper.Change(value & 0xFFFF);
			lower.Change(value >> 16);
		};
	}
}
