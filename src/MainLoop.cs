/*
 * Brings up a fixed list of subsystems in order, keeps itself alive across scene loads, aims the
 * scene camera at the town setup, and then drives NativeManager.Update. The update runs once per
 * frame, or once per physics step when Boot.s_useFixedUpdate adds MainLoopEx. Both loops skip the
 * native update while Global.Flag holds FLAG_PAUSE or FLAG_CLEANER. On resume from an app pause,
 * the native packets of three systems are reset. Quitting only shuts down Sound.
 */
using UnityEngine;
using System.Collections;

//========================================================================
public class MainLoop : MonoBehaviour
{
	public static Camera m_camera;
	//================================================================
	private IEnumerator Start()
	{
		// Static so other classes can read the camera, for example MenuMessage reads its aspect.
		// It is set before any SystemInit call runs.
		m_camera = camera;
		DontDestroyOnLoad(gameObject);

		NativeCall.DeviceInit();

		FldObject.SystemInit();
		BackColor.SystemInit();
		Fade.SystemInit();
		Capture.SystemInit();
		BillboardObject.SystemInit();
		Chara.SystemInit();
		Riseup.SystemInit();
		MeshChara.SystemInit();
		ParticleSystem.SystemInit();
		SceneCamera.SystemInit();
		TouchPad.AdjustCameraOrtho();
		MenuParts.SystemInit();
		MenuPortSystem.SystemInit();
		Sound.SystemInit();
		NativeManager.Init();

		Vector3 pos;
		pos.x = 0.0f;
		pos.y = 0.0f;
		pos.z = 0.0f;

		Global.InitCamera(Global.INIT_CAMERA_TOWN);
		SceneCamera.SetAngleDeg(Global.CameraInitParams[Global.INIT_CAMERA_TOWN].GetAngleVector());
		SceneCamera.SetTarget(pos);
		SceneCamera.Update();

		// Waits one frame after all setup before choosing how the native update is driven.
		yield return 0;

		if (Boot.s_useFixedUpdate) {
			// MainLoopEx destroys the MainLoop component in its own Start, so FixedUpdate takes
			// over driving the native update.
			gameObject.AddComponent<MainLoopEx>();
		}
		else {
			// Without a fixed-update component, FLAG_PAUSE is cleared straight away so Update
			// stops skipping the native update.
			Global.Flag &= ~Global.FLAG_PAUSE;
		}
	}
	//================================================================
	private void Update()
	{
		// While FLAG_PAUSE or FLAG_CLEANER of Global.Flag is set, the native update is skipped.
		if ((Global.Flag & (Global.FLAG_PAUSE | Global.FLAG_CLEANER)) != 0) {
			return;
		}

		NativeManager.Update();
	}
	//================================================================
	public void OnApplicationPause( bool pause )
	{
		Sound.SystemPause( pause );
		// The native packets are reset only on resume, after Sound has been told the new state.
		if ( !pause ) {
			NativeManager.ResetNativePacket();
			MenuPortSystem.ResetNativePacket();
			ParticleSystem.ResetNativePacket();
		}
	}
	//================================================================
	public void OnApplicationQuit()
	{
		Sound.SystemQuit();
	}
	//================================================================
}

//========================================================================
public class MainLoopEx : MainLoop
{
	//================================================================
	private new IEnumerator Start()
	{
		// Removes the frame-rate MainLoop component so NativeManager.Update is not also driven
		// from Update.
		Destroy(gameObject.GetComponent<MainLoop>() );

		// FLAG_PAUSE stays set for half a second, so FixedUpdate skips the native update for that
		// time.
		yield return new WaitForSeconds(0.5f);

		Global.Flag &= ~Global.FLAG_PAUSE;
	}
	//================================================================
	private new void Update()
	{
	}
	//================================================================
	private new void FixedUpdate()
	{
		// FixedUpdate runs at the physics step rate, so the native update is tied to that rate and
		// not to the frame rate.
		if ((Global.Flag & (Global.FLAG_PAUSE | Global.FLAG_CLEANER)) != 0) {
			return;
		}

		NativeManager.Update();
	}
	//================================================================
}
