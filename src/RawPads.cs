/*
 * Copies the first touch from Unity's Input into a pad record and projects its screen positions
 * through a camera into a ray or world-space offsets. Update must run every frame: it stores touch
 * 0, or clears the press and toggle flags when no finger is down.
 */
using UnityEngine;

// ネイティブのタッチパネルの入力情報を取得
// Instanse.m_pad.bPress で Begin状態かを取得
public class RawPads
{
	RawPad m_pad;
	public RawPads()
	{

		m_pad = new RawPad();
	}

	public bool bIsPress{get	{return m_pad.bPress;}}
	public bool bIsToggle{get	{return m_pad.bToggle;}}
	
	//Unityのレイを作成
	public Ray Ray(Camera cam){
		Vector3 	pos = m_pad.position;
					pos.z = cam.transform.position.z;
		return cam.ScreenPointToRay(pos);
	}

	//3D空間上での、移動距離
	public Vector3 WorldDelta(Camera cam){
		
		Vector3		prev, pos;

		pos = m_pad.position;
		// The previous point is the current position minus deltaPosition; both are projected at
		// the camera's z, so the result is the world-space move since the last frame.
		prev = m_pad.deltaPosition;
		
		prev = pos - prev;
		Vector3 camPos = cam.transform.position;
		pos.z = prev.z = camPos.z;
		
		pos = cam.ScreenPointToRay(pos).origin;
		prev = cam.ScreenPointToRay(prev).origin;
		return pos - prev;
	}
	//３D空間上でのタッチ開始地点と移動地点の移動距離を算出
	public Vector3 BeginWorldDelta(Camera cam){

		Vector3 begin, pos;
		begin = m_pad.beginPosition;
		pos = m_pad.position;
		Vector3 camPos = cam.transform.position;

		pos.z = begin.z = camPos.z;
		pos = cam.ScreenPointToRay(pos).origin;
		begin = cam.ScreenPointToRay(begin).origin;

		return begin - pos;
	}

	public void Update()
	{
		//指が画面に触れているか
		if(Input.touchCount > 0){
			m_pad.touch = Input.touches[0];
		}else{
			m_pad.bPress = false;
			m_pad.bToggle = false;
		}
	}
}
