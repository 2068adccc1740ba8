/*
 * Builds a character as a textured quad plus a separate ground-shadow quad, both drawing static
 * meshes, shaders and a shadow material that SystemInit must create before any instance is
 * constructed. Per-instance behavior runs through delegate fields: position and billboard handlers
 * change between the standing and lying poses, while the color and shadow-alpha handlers replace
 * themselves on their first non-default use. Callers store a position through SetPosition, then
 * SetBillboard turns it into transforms. The lying pose also reads static values prepared by
 * SetSleepNear and CalcLieBillboard. Field mode instead uses SetFieldMode and SetFieldPosition
 * with a swapped axis layout.
 */
using UnityEngine;
public class Chara : BillboardObject
{
    private const string s_shaderName = "Custom/Chara";
    private const string s_shaderNameEx = "Custom/CharaEx";
    private const float s_defScale = 1.8f;
    private const float c_lieDefNear = 0.27f;
    private const float c_lieDefOffset = 0.194f;
    private const float c_lieOffsetBaseX = -0.025f;
    private const float c_lieOffsetBaseZ = -0.125f;
    private const float c_FieldScale = 51.839996f;
    private const float s_vtxWidth = 0.32f;
    private const float s_vtxHeight = 0.64f;
    private const float s_vtxDepthU = 0.6925f;
    private const float s_vtxDepthD = 0.1875f;
    private const float s_shadowVertexY = 0.00625f;
    private const string s_shadowTextureName = "CharaTex/common";
    private const string s_shadowShaderName = "Custom/CharaShadow";
    private const float s_fieldRotX = 36f;

    public Transform m_chara;
    public Transform m_shadow;
    /// <summary>
    /// Created in the field initializer from the static shader, so SystemInit has to have run
    /// before the first Chara is built; each instance owns this material and destroys it in
    /// Release.
    /// </summary>
    public Material m_material = new Material(s_charaShader);
    public bool m_bVisibleShadow = true;
    public int m_patternYmax;
    /// <summary>
    /// When true, billboard and field-position updates leave the shadow's position alone, so it is
    /// placed only through SetShadowPosition or SetFieldShadowPosition.
    /// </summary>
    public bool m_bSeparateShadow;
    private int l_sizeType;
    /// <summary>
    /// Number of pattern rows in the texture, from bits 16-19 of the texture number; 4 selects the
    /// four-row lying mesh, any other value the eight-row one.
    /// </summary>
    private int l_patternYmax;
    /// <summary>
    /// Private copy of the shared shadow material, created only on the first shadow-alpha change.
    /// </summary>
    private Material l_shadowMat;
    private FUNC_SetColor l_setColor;
    private FUNC_SetAlpha l_setShadowAlpha;
    private FUNC_SetBillboard l_setBillboard;
    private FUNC_SetPosition l_setPosition;
    public Vector3 m_position = Vector3.zero;
    private bool l_bSleep;
    private Quaternion l_sleepRotation = Quaternion.identity;
    /// <summary>
    /// Lying direction 0-3; indexes s_lieOffset directly and s_lieTiltOffsets through its low bit.
    /// </summary>
    private int l_sleepDigitalDir;

    // メッシュ定義
    private static Mesh[] s_meshList = new Mesh[8];
    /// <summary>
    /// Per size type, the UV step between neighboring pattern cells, used by SetPattern as the unit
    /// of the texture offset.
    /// </summary>
    private static Vector2[] s_uvSizeList = new Vector2[8];
    private static Mesh s_meshLie4 = new Mesh();
    private static Mesh s_meshLie8 = new Mesh();
    private static Mesh s_shadowMesh = new Mesh();
    // シェーダー指定ログ対策
    private static Shader s_charaShader = null;
    private static Shader s_charaShaderEx = null;
    // 影共有マテリアル
    private static Material s_matCharaShadow = null;
    // 寝ている時の計算済み値
    private static float s_lieCamNear = c_lieDefNear;
    /// <summary>
    /// Extra lift for even (index 0) and odd (index 1) lying directions, filled by
    /// CalcLieBillboard.
    /// </summary>
    private static float[] s_lieTiltOffsets = new float[2];
    private static Quaternion s_lieBillboardRot = Quaternion.identity;
    // 三角形定義
    private static int[] c_triangles = { 0, 1, 3, 3, 1, 2 };
    // 寝た時の補正値
    private static Vector3[] s_lieOffset = new Vector3[] { new Vector3(0, 0, c_lieOffsetBaseZ), new Vector3(-c_lieOffsetBaseX, 0, 0), new Vector3(0, 0, -c_lieOffsetBaseZ), new Vector3(c_lieOffsetBaseX, 0, 0) };
    // フィールドのスケール
    private static Vector3 s_FieldScale = new Vector3(-c_FieldScale, c_FieldScale, c_FieldScale);
    // 影大きさ定義
    private static Vector3 s_shadowDefScale = new Vector3(0.347f, 10f, 0.206f);
    // 影の表示位置調整
    private static Vector3 s_shadowDepth = new Vector3(0f, 0f, 0.25f);
    // 影のデフォルトカラー（白）
    private static Color s_workShadowColor = Color.white;


    /// <summary>
    /// Each argument is divided by 4096, with 0 meaning use the default; for example an offset of
    /// 2048 gives 0.5. The offset becomes the Y part of all four lying offsets, and the near value
    /// the distance lieBillboard lifts the quad along its local up axis.
    /// </summary>
    public static void SetSleepNear(int defNear, int offset)
    {
        float vzo = (offset == 0) ? c_lieDefOffset : offset / 4096f;
        s_lieCamNear = (defNear == 0) ? c_lieDefNear : defNear / 4096f;

        for (int i = 0; i < s_lieOffset.Length; i++)
        {
            s_lieOffset[i].y = vzo;
        }
    }

    /// <summary>
    /// Inverts the camera rotation and zeroes its Y euler angle, keeping only the X and Z tilt as
    /// the shared lying rotation. It then rotates the vector (0.256, 0, 0.256) by that rotation and
    /// keeps the absolute X and Z parts as the lift for even and odd lying directions.
    /// </summary>
    public static void CalcLieBillboard(Quaternion camRot)
    {
        Vector3 vc;
        Quaternion q = Quaternion.Inverse(camRot);

        vc = q.eulerAngles;
        vc.y = 0;
        s_lieBillboardRot = Quaternion.Euler(vc);

        vc.z = vc.x = 0.256f;
        vc = s_lieBillboardRot * vc;

        s_lieTiltOffsets[0] = Mathf.Abs(vc.x);
        s_lieTiltOffsets[1] = Mathf.Abs(vc.z);
    }

    public void SetSleepPose(bool bSleep)
    {
        MeshFilter mf = m_chara.GetComponent<MeshFilter>();

        // Stores the new pose and branches on it; the delegates and mesh are swapped together so
        // later SetPosition and SetBillboard calls follow the chosen pose.
        if (l_bSleep = bSleep)
        {
            l_setPosition = lieSetPosition;
            l_setBillboard = lieBillboard;
            // Until SetSleepDir is called, the lying quad uses direction 0 and no extra yaw.
            l_sleepDigitalDir = 0;
            l_sleepRotation = Quaternion.identity;
            mf.sharedMesh = (l_patternYmax == 4) ? s_meshLie4 : s_meshLie8;
        }
        else
        {
            l_setPosition = normalSetPosition;
            l_setBillboard = normalBillboard;
            mf.sharedMesh = s_meshList[l_sizeType];
        }

        // Flags the transforms as needing an update; SetBillboard clears the flag.
        m_billboard_request = true;
    }

    public void SetSleepDir(int dir)
    {
        // Bits 14-15 give a quarter-turn index 0-3, and the low 16 bits an angle where 65536
        // covers a full turn: for dir 0x4000 the index is 1 and the yaw is -16384 / 182.04445 +
        // 180 = 90 degrees.
        l_sleepDigitalDir = (dir >> 14) & 3;
        l_sleepRotation = Quaternion.Euler(0, (dir & 0xffff) / -182.04445f + 180, 0);
        m_billboard_request = true;
    }

    /// <summary>
    /// Needs SystemInit first for the shaders, the shared shadow mesh and the shadow material. The
    /// character starts in the standing pose with the default color and shadow-alpha handlers.
    /// </summary>
    public Chara(int no)
    {
        l_setPosition = normalSetPosition;
        l_setBillboard = normalBillboard;
        l_setColor = SetColorDefault;
        l_setShadowAlpha = SetShadowAlphaDefault;

        // キャラ作成
        m_chara = new GameObject().transform;
        m_chara.localScale = Vector3.one * s_defScale;
        m_chara.gameObject.AddComponent<MeshFilter>();
        // Must come after the MeshFilter is added, since SetTexture assigns its mesh.
        SetTexture(no);
        m_chara.gameObject.AddComponent<MeshRenderer>().material = m_material;
        // 影作成
        m_shadow = new GameObject().transform;
        m_shadow.localScale = s_shadowDefScale;
        m_shadow.gameObject.AddComponent<MeshFilter>().sharedMesh = s_shadowMesh;
        // All shadows share this one material until a shadow alpha is set.
        m_shadow.gameObject.AddComponent<MeshRenderer>().sharedMaterial = s_matCharaShadow;
    }

    /// <summary>
    /// Destroys both game objects, the instance material and the private shadow material; the
    /// shared meshes and shared shadow material stay for other characters.
    /// </summary>
    public override void Release()
    {
        UnityEngine.Object.Destroy(m_chara.GetComponent<MeshFilter>());
        UnityEngine.Object.Destroy(m_material);
        UnityEngine.Object.Destroy(m_chara.gameObject);
        UnityEngine.Object.Destroy(m_shadow.GetComponent<MeshFilter>());
        UnityEngine.Object.Destroy(l_shadowMat);
        UnityEngine.Object.Destroy(m_shadow.gameObject);
        // 参照クリア
        m_chara = null;
        m_material = null;
        m_shadow = null;
    }

    /// <summary>
    /// The texture number packs several fields: the low 12 bits pick the texture file, bits 16-19
    /// the pattern row count, bits 20-22 the size type 0-7 indexing the eight shared meshes, and
    /// bit 23 chooses the Ex shader. For example 0x140007 loads CharaTex/h007 with 4 rows and size
    /// type 1.
    /// </summary>
    public override void SetTexture(int no)
    {
        MeshFilter mf = m_chara.GetComponent<MeshFilter>();
        Texture2D tex = Resources.Load("CharaTex/h" + (no & 0xfff).ToString("D3"), typeof(Texture2D)) as Texture2D;

        m_material.shader = ((no & 0x800000) == 0) ? s_charaShader : s_charaShaderEx;
        m_material.mainTexture = tex;
        l_patternYmax = (no >> 16) & 0xf;
        l_sizeType = (no >> 20) & 0x7;
        // Keeps the current pose: a lying character gets the lying mesh matching its new row
        // count.
        if (l_bSleep)
        {
            mf.sharedMesh = (l_patternYmax == 4) ? s_meshLie4 : s_meshLie8;
        }
        else
        {
            mf.sharedMesh = s_meshList[l_sizeType];
        }
    }

    public void SetPattern(int x, int y)
    {
        // UVスクロールによりパターンを変更（x:横分割 y:縦分割）
        Vector2 offset = s_uvSizeList[l_sizeType];

        offset.x *= x;
        // UV rows count from the bottom, so row y from the top becomes row ymax - y - 1. With size
        // type 1 (step 0.25, 0.125), 8 rows, x = 2 and y = 0, the offset is (0.5, 0.875).
        offset.y *= l_patternYmax - y - 1;
        m_material.SetTextureOffset("_MainTex", offset);
    }

    public void SetSeparateShadow(bool bSeparate)
    {
        // 影を個別操作に切り替える
        m_bSeparateShadow = bSeparate;
    }

    public override void SetVisible(bool bVisible)
    {
        m_chara.renderer.enabled = bVisible;
        // Unless the shadow is handled separately, it shows only when both the character and the
        // shadow flag are visible.
        if (!m_bSeparateShadow)
        {
            m_shadow.renderer.enabled = m_bVisibleShadow & bVisible;
        }
    }

    public void SetShadowVisible(bool bVisible)
    {
        // Records the flag so later SetVisible calls respect it.
        m_shadow.renderer.enabled = m_bVisibleShadow = bVisible;
    }

    public override void SetColor(Color color)
    {
        l_setColor(color);
    }

    private void SetColorWithShadow(Color color)
    {
        m_material.color = color;
        l_setShadowAlpha(color.a);
    }

    /// <summary>
    /// While alpha stays 1 only the character color changes; the first translucent color switches
    /// permanently to SetColorWithShadow, which from then on also passes alpha to the shadow.
    /// </summary>
    private void SetColorDefault(Color color)
    {
        if (color.a != 1f)
        {
            l_setColor = SetColorWithShadow;
            l_setColor(color);
        }
        else
        {
            m_material.color = color;
        }
    }


    public void SetShadowAlpha(float alpha)
    {
        l_setShadowAlpha(alpha);
    }

    private void SetShadowAlphaDefault(float alpha)
    {
        // Clones the shared shadow material on the first call so this shadow's alpha does not
        // change every other character's shadow, then hands later calls to
        // SetShadowAlphaThereafter.
        m_shadow.renderer.material = l_shadowMat = new Material(s_matCharaShadow);
        l_setShadowAlpha = SetShadowAlphaThereafter;
        l_setShadowAlpha(alpha);
    }

    private void SetShadowAlphaThereafter(float alpha)
    {
        // Reuses one static white color as scratch; only its alpha changes before it is copied
        // into the material.
        s_workShadowColor.a = alpha;
        l_shadowMat.color = s_workShadowColor;
    }

    private void normalSetPosition(Vector3 pos)
    {
        m_position = pos;
    }

    private void lieSetPosition(Vector3 pos)
    {
        m_position = pos;
        // The lying transforms depend on the position, so a move in that pose requests a billboard
        // update; the standing handler only stores the position.
        m_billboard_request = true;
    }

    public override void SetPosition(Vector3 pos)
    {
        l_setPosition(pos);
    }

    public void SetScale(float scale)
    {
        scale *= s_defScale;
        // Only X and Y are scaled; Z stays 1.
        m_chara.localScale = new Vector3(scale, scale, 1.0f);
    }

    public void SetShadowPosition(Vector3 pos)
    {
        // 影専用座標
        m_shadow.position = pos + m_chara.rotation * s_shadowDepth;
    }

    /// <summary>
    /// Switches only from the plain standing handler to the distance-corrected one; a lying handler
    /// is left in place.
    /// </summary>
    public void ChangeBillboardCalc()
    {
        // ビルボード計算方法正規
        if (l_setBillboard == normalBillboard)
        {
            l_setBillboard = normalBillboard2;
        }
    }

    private void normalBillboard2()
    {
        Vector3 vc;
        float vz;

        // カメラとの距離を測りキャラサイズ補正
        vc = Camera.main.transform.position - m_position;
        // vz is the character size scaled by the ratio of camera distance to
        // SceneCamera.s_distance, and the quad is pushed along the billboard's local Z. At the
        // reference distance vz = 1.8 and the push is 0.5 * 1 + 1.8 - 1.8 = 0.5; at half that
        // distance vz = 0.9 gives -0.65, clamped to 0.375.
        vz = s_defScale * vc.magnitude / SceneCamera.s_distance;

        // 半径制限
        vc.Set(0f, 0f, Mathf.Max(0.5f * (vz / s_defScale) + vz - s_defScale, 0.375f));

        // 計算済みの回転を利用
        m_chara.position = m_position + SceneCamera.s_billboardRot * vc;
        m_chara.rotation = SceneCamera.s_billboardRot;
        if (!m_bSeparateShadow)
        {
            m_shadow.position = m_position + m_chara.rotation * s_shadowDepth;
        }
        // The shadow takes the shared yaw-only rotation stored by UpdateBillboardShadows rather
        // than the character's rotation.
        m_shadow.rotation = BillboardObject.s_shadowRot;
    }

    /// <summary>
    /// Places the quad exactly at the stored position, turned by the camera's billboard rotation.
    /// </summary>
    private void normalBillboard()
    {
        // カメラの回転のみ利用
        m_chara.position = m_position;
        m_chara.rotation = SceneCamera.s_billboardRot;
        if (!m_bSeparateShadow)
        {
            m_shadow.position = m_position + m_chara.rotation * s_shadowDepth;
        }
        m_shadow.rotation = BillboardObject.s_shadowRot;
    }

    private void lieBillboard()
    {
        // Odd directions use the second lift value, even ones the first.
        float fd = s_lieTiltOffsets[l_sleepDigitalDir & 1];

        m_chara.position = m_position + s_lieOffset[l_sleepDigitalDir];
        m_chara.rotation = s_lieBillboardRot * l_sleepRotation;
        // Translate works in local space here, so the quad rises along its own up axis by the near
        // distance plus the tilt lift.
        m_chara.Translate(0, s_lieCamNear + fd, 0);

        if (!m_bSeparateShadow)
        {
            // In the lying pose the shadow is put 64 units below the character.
            m_shadow.position = m_chara.position - new Vector3(0, 64f, 0);
        }
    }

    public override void SetBillboard()
    {
        l_setBillboard();
        // Clears the request flag set by pose, direction and lying-position changes.
        m_billboard_request = false;
    }

    public override void SetFieldMode()
    {
        m_chara.gameObject.layer = Field.c_layer;
        m_shadow.gameObject.layer = Field.c_layer;
        // Field mode uses a fixed shared rotation and a scale whose negative X mirrors the quad
        // horizontally.
        m_chara.localRotation = Field.m_objRot;
        m_shadow.localRotation = Quaternion.Euler(s_fieldRotX, 0f, 0f);
        m_chara.localScale = s_FieldScale;
        m_shadow.localScale = s_shadowDefScale * Field.c_objScale;
    }

    public override void SetFieldPosition(Vector3 pos)
    {
        // Field coordinates map as (x, z, -y); the shadow keeps X and Z but sits at Y = -1.
        Vector3 vc = new Vector3(pos.x, pos.z, -pos.y);
        m_chara.position = vc;
        if (!m_bSeparateShadow)
        {
            vc.y = -1f;
            m_shadow.position = vc;
        }
    }

    public void SetFieldShadowPosition(Vector3 pos)
    {
        // Same mapping as SetFieldPosition: field Y becomes negative Z and the height is fixed at
        // -1.
        m_shadow.position = new Vector3(pos.x, -1f, -pos.y);
    }

    public void SetupHue(bool bType, float value)
    {
        // 色相指定（初期化）
        m_material.shader = Shader.Find((bType == false) ? "Custom/CharaHueGray" : "Custom/CharaHueIce");
        m_material.SetFloat("_Hue", value);
        m_material.SetFloat("_UnHue", 1f - value);
    }

    public void SetHue(float value)
    {
        // 色相指定（更新）
        m_material.SetFloat("_Hue", value);
        // _UnHue is kept as the complement, so the two values always sum to 1.
        m_material.SetFloat("_UnHue", 1f - value);
    }

    /// <summary>
    /// Static and shared by all characters; both standing billboard handlers read the rotation
    /// stored here.
    /// </summary>
    public static void UpdateBillboardShadows()
    {
        // 影用共有Y回転値を計算：カメラの追尾が綺麗になる
        BillboardObject.s_shadowRot = Quaternion.Euler(0f, BillboardObject.s_billboardTarget.eulerAngles.y, 0f);
    }

    public static void SystemInit()
    {
        // 確実に利用するシェーダーを取得する：リリースでシェーダー指定ログ対策
        s_charaShader = Shader.Find(s_shaderName);
        s_charaShaderEx = Shader.Find(s_shaderNameEx);

        // 影作成
        s_matCharaShadow = new Material(Shader.Find(s_shadowShaderName));
        s_matCharaShadow.mainTexture = Resources.Load(s_shadowTextureName, typeof(Texture2D)) as Texture;
        s_matCharaShadow.color = Color.white;

        // キャラメッシュを8パターン作成
        SetSharedMesh(0, s_vtxWidth, s_vtxHeight, 1f / 4f, 1f / 4f, 1f / 4f, 1f / 4f, 0.002f);
        SetSharedMesh(1, s_vtxWidth, s_vtxHeight, 1f / 4f, 1f / 8f, 1f / 4f, 1f / 8f, 0.001f);
        SetSharedMesh(2, 0.4f, s_vtxHeight, 5f / 8f, 1f / 8f, 0f, 1f / 8f, 0.000f);
        SetSharedMesh(3, s_vtxWidth, 0.48f, 1f / 8f, 3f / 32f, 1f / 8f, 1f / 8f, 0.000f);
        SetSharedMesh(4, s_vtxHeight, s_vtxHeight, 1f / 4f, 1f / 8f, 1f / 4f, 1f / 8f, 0.000f);
        SetSharedMesh(5, 0.4f, 0.96f, 5f / 32f, s_vtxDepthD, 1f / 4f, 1f / 4f, 0.000f);
        SetSharedMesh(6, s_vtxHeight, 1.28f, 1f / 1f, 1f / 1f, 1f / 1f, 1f / 1f, 0.000f);
        SetSharedMesh(7, s_vtxHeight, 1.28f, 1f / 4f, 1f / 1f, 1f / 4f, 1f / 1f, 0.000f);

        // 寝た時メッシュを作成（上向き）
        s_meshLie4.vertices = new Vector3[] { new Vector3(-0.32f, 0, s_vtxWidth), new Vector3(s_vtxWidth, 0, s_vtxWidth), new Vector3(s_vtxWidth, 0, -0.32f), new Vector3(-0.32f, 0, -0.32f) };
        // Reuses the UVs of size type 0 (four rows) and type 1 (eight rows), matching the
        // row-count choice in SetSleepPose and SetTexture.
        s_meshLie4.uv = s_meshList[0].uv;
        s_meshLie4.subMeshCount = 1;
        s_meshLie4.triangles = c_triangles;

        s_meshLie8.vertices = s_meshLie4.vertices;
        s_meshLie8.uv = s_meshList[1].uv;
        s_meshLie8.subMeshCount = 1;
        s_meshLie8.triangles = c_triangles;

        // 影メッシュを作成
        s_shadowMesh.vertices = new Vector3[] { new Vector3(-1f, s_shadowVertexY, +1f), new Vector3(+1f, s_shadowVertexY, +1f), new Vector3(+1f, s_shadowVertexY, -1f), new Vector3(-1f, s_shadowVertexY, -1f) };
        s_shadowMesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        s_shadowMesh.subMeshCount = 1;
        s_shadowMesh.triangles = c_triangles;

        // メッシュを全部残す
        GameObject.DontDestroyOnLoad(s_charaShader);
        GameObject.DontDestroyOnLoad(s_charaShaderEx);
        GameObject.DontDestroyOnLoad(s_matCharaShadow);
        GameObject.DontDestroyOnLoad(s_shadowMesh);
        GameObject.DontDestroyOnLoad(s_meshLie4);
        GameObject.DontDestroyOnLoad(s_meshLie8);
    }

    /// <summary>
    /// Builds a quad rising from depth 0.1875 at the bottom edge to 0.6925 at the top, so it leans
    /// in local Z. U runs from u at the left vertex to 0 at the right, mirroring the image, and V
    /// spans 0 to v minus the trim. pu and pv are stored separately as the per-cell step for
    /// SetPattern.
    /// </summary>
    private static void SetSharedMesh(int index, float w_vtx, float h_vtx, float u, float v, float pu, float pv, float v_adjust = 0)
    {
        Mesh mesh = new Mesh();

        mesh.vertices = new Vector3[] { new Vector3(-w_vtx, 0, s_vtxDepthD), new Vector3(w_vtx, 0, s_vtxDepthD), new Vector3(w_vtx, h_vtx, s_vtxDepthU), new Vector3(-w_vtx, h_vtx, s_vtxDepthU) };
        v -= v_adjust;
        mesh.uv = new Vector2[] { new Vector2(u, 0), new Vector2(0, 0), new Vector2(0, v), new Vector2(u, v) };
        mesh.subMeshCount = 1;
        mesh.triangles = c_triangles;
        // 共有メッシュを作成
        GameObject.DontDestroyOnLoad(s_meshList[index] = mesh);
        s_uvSizeList[index] = new Vector2(pu, pv);
    }

    private delegate void FUNC_SetAlpha(float alpha);
    private delegate void FUNC_SetBillboard();
    private delegate void FUNC_SetColor(Color color);
    private delegate void FUNC_SetPosition(Vector3 pos);
}
