using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Temporary object that waits a few frames, frees unused assets and memory, then removes itself;
/// FLAG_CLEANER is set while it runs.
/// </summary>
public class Cleaner : MonoBehaviour
{
    int m_lateFrame = 3;

    public static void Cleaning()
    {
        Global.Flag |= Global.FLAG_CLEANER;

        GameObject obj = new GameObject();
        obj.AddComponent<Cleaner>();
    }

    void Start()
    {
        StartCoroutine(Clean());
    }
    IEnumerator Clean()
    {
        // Update counts down, so the cleanup starts only after about three frames.
        while (m_lateFrame > 0)
        {
            yield return 0;
        }

        yield return Resources.UnloadUnusedAssets();
        GC.Collect(2);
        // Yields between collection steps to spread the work over frames.
        yield return 0;
        GC.WaitForPendingFinalizers();
        yield return 0;

        NativeManager.ResetNativePacket();
        MenuPortSystem.ResetNativePacket();
        ParticleSystem.ResetNativePacket();

        yield return 0;

        // Cleared only after every step, so the flag covers the whole cleanup.
        Global.Flag &= ~Global.FLAG_CLEANER;
        Destroy(this.gameObject);
    }

    void Update()
    {
        m_lateFrame--;
    }
}
