using UnityEngine;

/// <summary>
/// "Tap to start" of the title screen: frame TAP_FRAME, fading out and in. Any touch on the screen
/// counts as a press of it (button 0, PAD_A).
/// </summary>
public class TapToStart : MenuParts
{
	const int TAP_FRAME = 215;
	const int BLINK_HALF = 32;		// frames from shown to gone

	Material m_material;
	int m_count = 0;

	//======================================
	public static TapToStart Create()
	{
		TapToStart tap = CreateBuildFrameParts<TapToStart>(TAP_FRAME, eIndent.LeftBottom, 0f, 0f, -2f);

		// Its own material, so the fade leaves the other frames alone.
		tap.m_material = s_info[PARTS_WINDOW0].GetMaterial(true);
		tap.renderer.sharedMaterial = tap.m_material;
		tap.m_uol.Add(tap.m_material);

		tap.m_button = new IButton();
		tap.SetTouchScreenButton(0, MenuPortItem.PAD_A);
		return tap;
	}

	//======================================
	public void CountReset()
	{
		m_count = 0;
	}

	//======================================
	void Update()
	{
		float a = Mathf.Abs(BLINK_HALF - m_count) / (float)BLINK_HALF;

		m_material.color = new Color(1.0f, 1.0f, 1.0f, a);
		m_count = (m_count + 1) % (BLINK_HALF * 2);
	}
}
