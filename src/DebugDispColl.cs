/*
 * Toggles a debug view of the terrain collision mesh: the first call copies vertices, colors and
 * indices from native code into a new mesh and hides the field root, the next call releases it and
 * shows the field again. The static m_coll holds the single shown mesh and also serves as the
 * visibility flag. Each MeshColl adds a DebugDispColl component to its own object, whose Update
 * releases the mesh while the cleaner flag is set.
 */
using UnityEngine;

/// <summary>
/// 地形コリジョンメッシュ表示（切替）
/// </summary>
public class DebugDispColl : MonoBehaviour
{
    static MeshColl m_coll = null;

    public static bool GetVisible()
    {
        return m_coll != null;
    }

    public static void DispOnOff()
    {
        if (m_coll == null)
        {
            // A count of zero or less leaves the view off and m_coll null.
            int vertex_num = NativeCall.DebugGetValue(0, null);
            if (vertex_num > 0)
            {
                Vector3[] vertices = new Vector3[vertex_num];
                Color32[] colors = new Color32[vertex_num];
                // The index array has one entry per vertex; the native call fills all three
                // arrays.
                int[] triangles = new int[vertex_num];          // インデックス

                NativeCall.DebugCollSetMesh(vertices, colors, triangles);
                 
                MeshColl coll = new MeshColl();

                // メッシュ設定
                Mesh mesh = coll.m_meshFilter.mesh;

                mesh.Clear();
                mesh.vertices = vertices;
                mesh.colors32 = colors;
                mesh.triangles = triangles;

                m_coll = coll;
                m_coll.SetVisible(true);
                NativeManager.m_fld.SetRootVisible(false);
            }
        }
        else
        {
            Release();
            NativeManager.m_fld.SetRootVisible(true);
        }
    }

    void Update()
    {
        // Drops the debug mesh while the Cleaner is running.
        if ((Global.Flag & Global.FLAG_CLEANER) != 0)
        {
            Release();
        }
    }

    public static void Release()
    {
        if (m_coll != null)
        {
            m_coll.Release();
            m_coll = null;
        }
    }

    public class MeshColl
    {
        public Transform m_root;
        public MeshFilter m_meshFilter;
        public MeshRenderer m_renderer;
        public Mesh m_mesh2;
        public Material m_material;

        public MeshColl()
        {
            GameObject vg = new GameObject();

            m_meshFilter = vg.AddComponent<MeshFilter>();
            m_renderer = vg.AddComponent<MeshRenderer>();
            m_mesh2 = new Mesh();
            m_material = new Material(Shader.Find("Custom/DebugColl"));
            m_material.color = new Color(1f, 1f, 1f, 1f);
            m_renderer.material = m_material;

            m_root = vg.transform;

            vg.AddComponent<DebugDispColl>();
        }

        public void Release()
        {
            // Destroys the material, meshes, components and object, then clears the references.
            Destroy(m_material);
            Destroy(m_mesh2);
            Destroy(m_renderer);
            Destroy(m_meshFilter.mesh);
            Destroy(m_meshFilter);
            Destroy(m_root.gameObject);

            m_root = null;
            m_meshFilter.mesh = null;
            m_meshFilter = null;
            m_renderer = null;
            m_mesh2 = null;
            m_material = null;
        }

        public void SetVisible(bool sw)
        {
            m_renderer.enabled = sw;
        }
    }
}
