/*
 * Menu port that shows one end-credits page. The constructor saves and adjusts the main and
 * orthographic cameras, and it creates the page component, using the FixedUpdate variant when Boot
 * requests it. The page stays hidden until a notice with code 0 places it at its start height and
 * reveals it. Close restores the saved camera settings and destroys the page object.
 */
using UnityEngine;
using System.Collections;

public class EndrollPort : MenuPort {
	const int NATIVE_RECEIVE_START = 0x00;

	public Endroll m_drawInstance;

	public EndrollPort(short port, int type) : base (port){

		SetupCamera();

		if(Boot.s_useFixedUpdate){
			m_drawInstance = new GameObject().AddComponent<EndrollEx>();
		} else {
			m_drawInstance = new GameObject().AddComponent<Endroll>();
		}


		m_drawInstance.Setup(this, type);
	
		m_drawInstance.SetExclude(true);
	}

	/// <summary>
	/// Saved settings keyed by camera; Hashtable.Add throws on an existing key, so each PushCamera
	/// must be matched by a PopCamera before that camera is pushed again.
	/// </summary>
	static Hashtable s_cameraConf = new Hashtable(2);

	struct CameraConf{
		public float depth;
		public bool enabled;
		public int cullingMask;
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
	}

	public override void Close(){
		RestoreCamera();

		Object.Destroy(m_drawInstance.gameObject);

		m_drawInstance = null;
	}

	public override void NoticeReceive (MenuPort.Param prm){
		// Only code 0 is handled: it resets the position so scrolling starts from POSITIVE_H and
		// clears the exclude bit.
		switch(prm[NATIVE_RECEIVE_START + 0]){
			case 0:
				m_drawInstance.transform.position = new Vector3(0, Endroll.POSITIVE_H);
				m_drawInstance.SetExclude(false);
				break;
		}
	}

	/// <summary>
	/// Settings are saved before being changed so RestoreCamera can undo them.
	/// </summary>
	void SetupCamera(){
		PushCamera(MainLoop.m_camera);

		Camera mainCamera = MainLoop.m_camera;

		mainCamera.enabled = false;

		PushCamera(SceneCamera.s_DSSAOrthoCamera);

		Camera camera = SceneCamera.s_DSSAOrthoCamera;

		camera.backgroundColor = Color.black;
		camera.clearFlags = CameraClearFlags.SolidColor;
	}

	void RestoreCamera(){
		PopCamera(MainLoop.m_camera);
		PopCamera(SceneCamera.s_DSSAOrthoCamera);
	}

	void PushCamera(Camera camera){
		
		CameraConf conf;

		conf.depth = camera.depth;
		conf.enabled = camera.enabled;
		conf.cullingMask = camera.cullingMask;
		conf.backgroundColor = camera.backgroundColor;
		conf.clearFlags = camera.clearFlags;

		s_cameraConf.Add(camera, conf);
	}

	void PopCamera(Camera camera){
		
		// Cameras without a saved entry are left unchanged.
		if(s_cameraConf.Contains(camera)){
			CameraConf conf = (CameraConf)s_cameraConf[camera];

			camera.depth = conf.depth;
			camera.enabled = conf.enabled;
			camera.cullingMask = conf.cullingMask;
			camera.backgroundColor = conf.backgroundColor;
			camera.clearFlags = conf.clearFlags;


			s_cameraConf.Remove(camera);
		}
	}
}
