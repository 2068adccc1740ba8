/*
 * Keeps the main camera's settings in static fields: setters store values and raise
 * l_bCalcProjection, and Update, called per frame, rebuilds the projection only when that flag is
 * set, then places the camera either by looking at s_target or by fixed Euler angles. SystemInit
 * must run first, because it binds l_camera and creates the orthographic overlay camera. InitParam
 * packs a full preset, and its Apply pushes that preset through the setters, optionally adding a
 * black mesh that covers the screen above and below the camera's viewport rect.
 */
using UnityEngine;

public static class SceneCamera
{
	/// <summary>
	/// Camera preset; the short constructor gives a full-screen view, no Y offset and no clear
	/// bands.
	/// </summary>
	public struct InitParam
	{
		public float fov, angleX, angleY, angleZ, distance, near, far, scaleW;

		public bool targetCamera;

		public Rect view;

		public float yOffset;

		public bool bBGClear;

		public InitParam(float fov, float angleX, float angleY, float angleZ, float distance, float near, float far, float scaleW, bool targetCamera)
		{
			this.fov = fov;
			this.angleX = angleX;
			this.angleY = angleY;
			this.angleZ = angleZ;
			this.distance = distance;
			this.near = near;
			this.far = far;
			this.scaleW = scaleW;
			this.targetCamera = targetCamera;

			view = new Rect(0, 0, 1, 1);
			yOffset = 0;
			bBGClear = false;
		}

		public InitParam(float fov, float angleX, float angleY, float angleZ, float distance, float near, float far, float scaleW, bool targetCamera, float viewY, float viewH, float yOffset, bool bBGClear)
		{
			this.fov = fov;
			this.angleX = angleX;
			this.angleY = angleY;
			this.angleZ = angleZ;
			this.distance = distance;
			this.near = near;
			this.far = far;
			this.scaleW = scaleW;
			this.targetCamera = targetCamera;
			// Only the vertical band is configurable; x stays 0 and width stays 1.
			view = new Rect(0, viewY, 1f, viewH);
			this.yOffset = yOffset;
			this.bBGClear = bBGClear;
		}

		public Vector3 GetAngleVector()
		{
			return new Vector3(angleX, angleY, angleZ);
		}

		/// <summary>
		/// Setup runs first because it resets the target to the origin and the up vector to
		/// Vector3.up. SetViewAndCenterY must come before the clear-plane block, which reads
		/// l_camera.rect.
		/// </summary>
		public void Apply()
		{
			SceneCamera.Setup();
			SceneCamera.SetFOV2(this.fov);
			SceneCamera.SetAngleDeg(GetAngleVector());
			SceneCamera.SetDistance(this.distance);
			SceneCamera.SetNear(this.near);
			SceneCamera.SetFar(this.far);
			SceneCamera.SetScaleW(this.scaleW);
			SceneCamera.SetTargetCamera(this.targetCamera);

			SceneCamera.SetViewAndCenterY(this.view, this.yOffset);

			if (bBGClear)
			{
				// The bands are built only while s_clearPlane is null, so a later preset with a
				// different view reuses the old band heights.
				if (SceneCamera.s_clearPlane == null)
				{
					Mesh mesh = (SceneCamera.s_clearPlane = new GameObject()).AddComponent<MeshFilter>().mesh;
					MeshRenderer meshRenderer = SceneCamera.s_clearPlane.AddComponent<MeshRenderer>();
					Vector3[] vertices = new Vector3[8];
					Color32[] colors = new Color32[8];
					float fScreenOne = 1f / (float)Screen.height;
					// Maps the rect edges from 0..1 to -1..1 and insets each by 1/Screen.height;
					// for example, rect y 0.25 and height 0.5 give fTop 0.5 and fBtm -0.5 before
					// the inset.
					float fTop = ((SceneCamera.l_camera.rect.y + SceneCamera.l_camera.rect.height) * 2.0f) - 1f - fScreenOne;
					float fBtm = (SceneCamera.l_camera.rect.y * 2.0f) - 1f + fScreenOne;
					Material cMaterial = new Material(Shader.Find("BackColor"));
					// Vertices 0-3 form the top band from fTop up to 1.05, and 4-7 form the bottom
					// band from -1.05 up to fBtm, overshooting ±1 so the edges are covered.
					vertices[0].Set(-1.05f, 1.05f, 0.0f);
					vertices[1].Set(1.05f, 1.05f, 0.0f);
					vertices[2].Set(1.05f, fTop, 0.0f);
					vertices[3].Set(-1.05f, fTop, 0.0f);
					vertices[4].Set(-1.05f, fBtm, 0.0f);
					vertices[5].Set(1.05f, fBtm, 0.0f);
					vertices[6].Set(1.05f, -1.05f, 0.0f);
					vertices[7].Set(-1.05f, -1.05f, 0.0f);
					for (int i = 0; i < colors.Length; ++i)
					{
						colors[i] = Color.black;
					}
					mesh.vertices = vertices;
					mesh.colors32 = colors;
					mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4 };
					meshRenderer.material = cMaterial;
					SceneCamera.s_clearPlane.layer = CONST.LAYER_MENU;
				}
			}
			else if (SceneCamera.s_clearPlane != null)
			{
				Object.Destroy(SceneCamera.s_clearPlane.GetComponent<MeshFilter>().sharedMesh);
				Object.Destroy(SceneCamera.s_clearPlane.renderer.sharedMaterial);
				Object.Destroy(SceneCamera.s_clearPlane);
			}
		}
	}

	private const float DS_ASPECT = 1.3333334f;

	public const float DEFAULT_DISTANCE = 16f;

	public static Vector3 s_angle;

	public static Vector3 s_target;

	public static Vector3 s_position;

	public static Vector3 s_direction;

	public static Vector3 s_camUp;

	public static float s_distance;

	public static Shader s_clearShader;

	public static Quaternion s_yReverse;

	/// <summary>
	/// Bound from MainLoop.m_camera in SystemInit; every method that touches the camera
	/// dereferences it.
	/// </summary>
	private static Camera l_camera;

	public static Camera s_DSSAOrthoCamera;

	public static float s_fov = 15f;

	public static float s_nearClip = 0.25f;

	public static float s_farClip = 200f;

	public static float s_scaleW = 0.0625f;

	public const float ASPECT_DEF = 0.5625f;

	public static bool s_targetCamera = true;

	public static float s_yOffset = 0f;

	public static GameObject s_clearPlane = null;

	public static Vector3 s_camera_pos;

	public static float s_lookDownAdjust = 0.2f;

	public static float s_distanceAdjust = 4.0f;

	public static Quaternion s_billboardRot = Quaternion.identity;

	/// <summary>
	/// Dirty flag for the projection; Update consumes it and clears it.
	/// </summary>
	private static bool l_bCalcProjection = false;

	public static void SystemInit()
	{
		l_camera = MainLoop.m_camera;
		s_yReverse = Quaternion.Euler(new Vector3(0, 180, 0));
		l_bCalcProjection = true;
		s_clearShader = Shader.Find("Custom/BGClear");

		s_DSSAOrthoCamera = new GameObject()
		{
			transform =
			{
				position = new Vector3(0, 0, 100)
			}
		}.AddComponent<Camera>();
		s_DSSAOrthoCamera.orthographic = true;
		// orthographicSize is half the height, so dividing by aspect fixes the visible width at 2
		// × 128.53125 ≈ 257 units for the aspect read here.
		s_DSSAOrthoCamera.orthographicSize = 128.53125f / s_DSSAOrthoCamera.aspect;
		// Near -1024 and far 1024 take in objects on both sides of the camera's z of 100.
		s_DSSAOrthoCamera.nearClipPlane = -1024f;
		s_DSSAOrthoCamera.farClipPlane = 1024f;
		s_DSSAOrthoCamera.depth = 0.5f;
		// Renders after any camera with lower depth and clears only depth, so it draws just the
		// LAYER_DSSA_ORTHO layer on top of the existing image.
		s_DSSAOrthoCamera.clearFlags = CameraClearFlags.Depth;
		s_DSSAOrthoCamera.cullingMask = 1 << CONST.LAYER_DSSA_ORTHO;
	}

	public static void SetProjectionFitScreenByWidth()
	{
		l_bCalcProjection = true;
	}

	public static void Setup()
	{
		SetTarget(Vector3.zero);

		s_camUp = Vector3.up;
		l_bCalcProjection = true;
	}

	public static void SetTargetCamera(bool bTarget)
	{
		s_targetCamera = bTarget;
	}

	public static void UpdateProjection()
	{
		//変換行列の計算
		Matrix4x4 unitySenseProj;
		float tmp;
		// Matrix4x4.Perspective treats its angle as vertical and divides the x scale by the
		// aspect. Passing 1/aspect and then swapping [0,0] and [1,1] makes imageH the horizontal
		// angle instead, so the vertical angle narrows on wider screens. Example: s_fov 15 gives
		// imageH 20 degrees across the width.
		float imageH = s_fov * DS_ASPECT;
		float imageW = 1f / l_camera.aspect;
		Matrix4x4 PSSenseYOffsetMat = Matrix4x4.identity;

		//画角
		l_camera.fieldOfView = imageH;

		//near and far
		l_camera.nearClipPlane = s_nearClip;
		l_camera.farClipPlane = s_farClip;

		//投影行列作成
		unitySenseProj = Matrix4x4.Perspective(imageH, imageW, s_nearClip, s_farClip);

		//PSSenseの変換行列に合わせる
		tmp = unitySenseProj[0, 0];
		unitySenseProj[0, 0] = unitySenseProj[1, 1];
		unitySenseProj[1, 1] = tmp;

		//Yオフセット
		PSSenseYOffsetMat[1, 3] = s_yOffset;

		// Left-multiplying by a matrix with s_yOffset at [1,3] adds s_yOffset·w to clip y, which
		// shifts the image by s_yOffset in normalized device units; 0.1 moves it up by 5% of the
		// view height. Assigning projectionMatrix makes this matrix, not fieldOfView, drive
		// rendering.
		l_camera.projectionMatrix = PSSenseYOffsetMat * unitySenseProj;
	}

	public static void Update()
	{
		// The projection is rebuilt at most once per Update, however many setters ran since the
		// last one.
		if (l_bCalcProjection)
		{
			UpdateProjection();
			l_bCalcProjection = false;
		}

		if (s_targetCamera)
		{
			l_camera.transform.position = SceneCamera.s_position;
			l_camera.transform.LookAt(s_target, s_camUp);

			// After LookAt, the pitch (Euler x) is reduced by s_lookDownAdjust degrees, and the
			// camera then moves s_distanceAdjust units along its new forward; the defaults are 0.2
			// degrees and 4 units.
			Vector3 lookDownDir;
			lookDownDir = l_camera.transform.eulerAngles;
			lookDownDir.x -= s_lookDownAdjust;
			l_camera.transform.eulerAngles = lookDownDir;

			l_camera.transform.position += l_camera.transform.rotation * Vector3.forward * s_distanceAdjust;
		}
		else
		{
			Vector3 angle;

			angle = s_angle;
			// s_angle keeps x and y in the opposite sense to Unity's Euler angles, so both are
			// negated; z is used as is.
			angle.x = -angle.x;
			angle.y = -angle.y;

			l_camera.transform.position = s_position;
			l_camera.transform.eulerAngles = angle;
		}

		s_camera_pos = l_camera.transform.position;

		// Turning the camera rotation 180 degrees about Y gives a rotation whose forward points
		// back toward the camera.
		s_billboardRot = l_camera.transform.rotation * s_yReverse;
		Chara.CalcLieBillboard(l_camera.transform.rotation);

	}

	public static void SetPosition(Vector3 pos)
	{
		s_position = pos;
	}

	public static void SetTarget(Vector3 target)
	{
		s_target = target;
	}

	public static void SetAngleDeg(Vector3 angleDeg)
	{
		s_angle = angleDeg;
	}

	public static void SetAngleYDeg(float y)
	{
		s_angle.y = y;
	}

	public static void SetDistance(float distance)
	{
		s_distance = distance;
	}

	public static void AddDistance(float distance)
	{
		s_distance += distance;
	}

	public static void SubDistance(float distance)
	{
		s_distance -= distance;
	}

	public static void SetFOV(float sin, float cos)
	{
		// s_fov becomes (360/π)·sin/cos; for example, sin 0.1 and cos 1 give about 11.46.
		s_fov = (float)(360f * sin / (cos * 3.141592653589793));

		l_bCalcProjection = true;
	}

	public static void SetFOV2(float fov)
	{
		// Clamped to 0..78, so the horizontal angle in UpdateProjection is at most 104 degrees.
		s_fov = Utility.Clamp(fov, 0f, 78f);

		l_bCalcProjection = true;
	}

	public static void SetScaleW(float w)
	{
		s_scaleW = w;
		l_bCalcProjection = true;
	}

	public static void SetNear(float near)
	{
		s_nearClip = near;

		l_bCalcProjection = true;
	}

	public static void SetFar(float far)
	{
		s_farClip = far;

		l_bCalcProjection = true;
	}

	public static void SetViewAndCenterY(Rect view, float yOffset)
	{
		// A full-height view passes through unchanged. A partial band is rescaled from the 0.5625
		// reference aspect to the screen's aspect, anchored at the top edge.
		if (view.height != 1f)
		{
			float aspect = (float)Screen.width / (float)Screen.height;
			// Example: on a 3:4 screen (aspect 0.75), a band with y 0.5 and height 0.5 becomes y
			// 0.333 and height 0.667, with its top edge still at 1.
			view.y = 1f - (1f - view.y) * aspect / ASPECT_DEF;
			view.height = view.height * aspect / ASPECT_DEF;
		}

		l_camera.rect = view;

		s_yOffset = yOffset;

		l_bCalcProjection = true;
	}

	public static void SetYOffset(float yOffset)
	{
		s_yOffset = yOffset;

		l_bCalcProjection = true;
	}

	public static void SetLookDownAdjust(float angle)
	{
		s_lookDownAdjust = angle;
		l_bCalcProjection = true;
	}
}
