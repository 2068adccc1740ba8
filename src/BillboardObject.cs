/*
 * Abstract base for camera-facing sprites. Subclasses supply positioning, visibility, texture,
 * color and release. SystemInit takes the shared target from MainLoop.m_camera, so it needs the
 * camera to exist first.
 */
using UnityEngine;

public abstract class BillboardObject {
	public abstract void SetBillboard();
	public bool m_billboard_request = true;

	protected static Transform s_billboardTarget;
	protected static Quaternion s_shadowRot = Quaternion.identity;
	public abstract void SetPosition( Vector3 pos );
	public abstract void SetVisible( bool bVisible );
	public abstract void SetTexture( int no );
	public abstract void SetColor( Color color );
	public abstract void Release();
	public abstract void SetFieldMode();
	public abstract void SetFieldPosition(Vector3 pos);

	public static void SystemInit(){
		s_billboardTarget = MainLoop.m_camera.transform;
	}
}
