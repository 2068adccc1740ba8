/*
 * Draws a textured character as a standalone GameObject with its own mesh renderer and material,
 * and implements the BillboardObject operations for visibility, color, texture, position and
 * orientation. SystemInit must run before any constructor, because it fills the shared shader
 * table that materials are built from. MeshChara523 fixes texture 523 and shader entry 1, and
 * keeps its rotation when billboarding.
 */
using UnityEngine;

public class MeshChara : BillboardObject {
    const float s_defScale = 1f;
    static string[] s_shaderList =
    {
        "Custom/DssaChara", "Custom/DssaMonster0", "Custom/DssaMonster1",
        "Custom/DssaCharaTransparent", "Custom/DssaNormal",
        "Custom/BssaCharaTransparent", "Custom/BssaEffectTransparent"
    };
    static Shader[] s_shaders = new Shader[s_shaderList.Length];
    public Transform m_chara;
    public MeshFilter m_meshFilter;
    public MeshRenderer m_renderer;
    public Mesh m_mesh2;
    public Material m_material;
    const string s_path = "DssaTex/m";
    public MeshChara(int no, int shader0 = 0) {
        GameObject gameObject = new GameObject();
        m_meshFilter = gameObject.AddComponent<MeshFilter>();
        m_renderer = gameObject.AddComponent<MeshRenderer>();
        m_mesh2 = new Mesh();
        // shader0 indexes s_shaderList. The texture scale (1, -1) with offset (0, 1) flips the
        // texture vertically.
        m_material = new Material(s_shaders[shader0]);
        m_material.SetTextureScale("_MainTex", new Vector2(1f, -1f));
        m_material.SetTextureOffset("_MainTex", new Vector2(0f, 1f));
        m_renderer.material = m_material;
        m_chara = gameObject.transform;
        SetTexture(no);
    }

    public override void Release() {
        Object.Destroy(m_material);
        Object.Destroy(m_mesh2);
        Object.Destroy(m_renderer);
        Object.Destroy(m_meshFilter.mesh);
        Object.Destroy(m_meshFilter);
        Object.Destroy(m_chara.gameObject);
        m_chara = null;
        m_meshFilter.mesh = null;
        m_meshFilter = null;
        m_renderer = null;
        m_mesh2 = null;
        m_material = null;
    }

    public override void SetTexture(int no) {
        // Loads from Resources by zero-padded number, so 5 loads DssaTex/m005. A missing asset
        // leaves the texture null.
        m_material.mainTexture = (Resources.Load(s_path + no.ToString("D3")) as Texture);
    }
    public void SetTextureOffset(float u, float v) {
        m_material.SetTextureOffset("_MainTex", new Vector2(u, v));
    }

    public override void SetVisible(bool bVisible) {
        m_renderer.enabled = bVisible;
    }

    public override void SetColor(Color color) {
        m_material.color = color;
    }

    public void SetShader(int shaderNo) {
        // Values below 100 select a shader table entry. Values of 100 or more are taken as a
        // render queue value, such as 3000, and keep the current shader.
        if (shaderNo < 100) {
            m_material.shader = s_shaders[shaderNo];
        } else {
            m_material.renderQueue = shaderNo;
        }
    }

    public override void SetPosition(Vector3 pos) {
        m_chara.position = pos;
    }

    public override void SetBillboard() {
        m_chara.rotation = SceneCamera.s_billboardRot;
        m_billboard_request = false;
    }

    public override void SetFieldMode() {
        m_chara.gameObject.layer = Field.c_layer;
        m_chara.localScale = Vector3.one * Field.c_objScale;
        m_chara.localRotation = Field.m_objRot;
    }

    public override void SetFieldPosition(Vector3 pos) {
        // Swaps axes for the field, so (1, 2, 3) becomes (1, 3, -2).
        m_chara.position = new Vector3(pos.x, pos.z, -pos.y);
    }

    public static void SystemInit() {
        for (int i = 0; i < s_shaderList.Length; i++) {
            // DontDestroyOnLoad keeps the found shaders across scene loads.
            Object.DontDestroyOnLoad(s_shaders[i] = Shader.Find(s_shaderList[i]));
        }
    }
}
public class MeshChara523 : MeshChara {
    public MeshChara523() : base(523, 1) {
    }
    /// <summary>
    /// Clears the request without applying the camera rotation.
    /// </summary>
    public override void SetBillboard() {
        m_billboard_request = false;
    }
}
