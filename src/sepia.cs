/*
 * Applies a sepia full-screen effect to the main camera while switched on. Setup attaches a Sepia
 * component and a material from the "Custom/Sepia" shader, saves the camera's clear flags and
 * forces SolidColor. OnRenderImage then blits every frame through that material, and Release
 * undoes all of this. The static flag makes repeated Setup or Release calls do nothing.
 */
using UnityEngine;

public class Sepia : MonoBehaviour
{
	static private Material m_SepiaMaterial;

	private static CameraClearFlags m_CFlags = CameraClearFlags.Nothing;
	private static bool m_IsSepia = false;
	private static Sepia m_Self = null;

	void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
		if (m_IsSepia)
		{
			// The source is bound as mainTexture only for the blit and unbound afterwards, so the
			// material holds no reference to the frame's render texture.
			m_SepiaMaterial.mainTexture = src;
			Graphics.Blit(src, dst, m_SepiaMaterial);
			m_SepiaMaterial.mainTexture = null;
		}
	}

	static public void Setup()
	{
		if (!m_IsSepia)
		{
			m_Self = Camera.mainCamera.gameObject.AddComponent<Sepia>();

			m_SepiaMaterial = new Material(Shader.Find("Custom/Sepia"));

			m_IsSepia = true;

			m_CFlags = Camera.main.clearFlags;

			Camera.main.clearFlags = CameraClearFlags.SolidColor;
		}
	}

	static public void Release()
	{
		if (m_IsSepia)
		{
			// Unloads the shader before the material that uses it is destroyed, then restores the
			// clear flags saved in Setup.
			Resources.UnloadAsset(m_SepiaMaterial.shader);
			Object.DestroyImmediate(m_SepiaMaterial);
			Object.DestroyImmediate(m_Self);

			Camera.main.clearFlags = m_CFlags;

			m_SepiaMaterial = null;
			m_Self = null;
			m_IsSepia = false;
		}
	}

	/// <summary>
	/// Builds a quad spanning -1..1 in x and y, with UVs 0..1 at the matching corners and no
	/// shadows; no material is assigned.
	/// </summary>
	static private GameObject MakeNormalizedPlane()
	{
		GameObject go = new GameObject();

		// mesh
		Mesh mesh = go.AddComponent<MeshFilter>().mesh;

		// 頂点位置、UV座標
		mesh.vertices = new Vector3[] { new Vector3(1, 1), new Vector3(-1, 1), new Vector3(-1, -1), new Vector3(1, -1) };
		mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		mesh.uv = new Vector2[] { new Vector2(1, 1), new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 0) };

		// meshrender
		MeshRenderer mr = go.AddComponent<MeshRenderer>();
		mr.castShadows = false;
		mr.receiveShadows = false;

		return go;
	}

	/// <summary>
	/// Destroys children through DestroyObject2 and removes each MeshFilter before its GameObject.
	/// Only the top object is detached from its parent first.
	/// </summary>
	static private void DestroyObject(GameObject go)
	{
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			DestroyObject2(go.transform.GetChild(i).gameObject);
		}

		MeshFilter mesh;
		if (null != (mesh = go.GetComponent<MeshFilter>()))
		{
			Object.DestroyImmediate(mesh);
		}

		go.transform.parent = null;
		Object.DestroyImmediate(go);
	}

	static private void DestroyObject2(GameObject go)
	{
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			DestroyObject2(go.transform.GetChild(i).gameObject);
		}

		MeshFilter mesh;
		if (null != (mesh = go.GetComponent<MeshFilter>()))
		{
			Object.DestroyImmediate(mesh);
		}

		Object.DestroyImmediate(go);
	}
}
