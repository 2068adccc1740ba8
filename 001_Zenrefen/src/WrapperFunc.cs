using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Entry points into the dq6core native library; NoNeon declares the same signatures against
/// dq6core_n, so the two must be kept in step when either changes.
/// </summary>
public static class Neon
{
    /// <summary>
    /// Equals the library name in each DllImport; changing one without the others binds to a
    /// different library.
    /// </summary>
    public const string impmode = "dq6core";

    [DllImport("dq6core")]
    public static extern bool DevInit(string assetsPath, string savePath, int langagesNumber);

    /// <summary>
    /// The managed arrays are marshalled on every call, so the native side must not keep pointers
    /// to them after the call returns.
    /// </summary>
    [DllImport("dq6core")]
    public static extern void GameInit(int[] input, int[] output, float[] output_float, IntPtr[] str);

    [DllImport("dq6core")]
    public static extern void GameUpdate(int pad_press, int pad_toggle);

    [DllImport("dq6core")]
    public static extern void ResetNativePacket(int[] input, int[] output, float[] output_float, IntPtr[] str);

    /// <summary>
    /// The size arguments are shorts, so buffer lengths above 32767 cannot be passed.
    /// </summary>
    [DllImport("dq6core")]
    public static extern void MenuPortInit(short portNum, short[] unityBuffer, short unitySize, short[] nativeBuffer, short nativeSize);

    [DllImport("dq6core")]
    public static extern void MenuPortResetNativePacket(short[] unityBuffer, short[] nativeBuffer);

    [DllImport("dq6core")]
    public static extern void UnityRenderEvent(int eventId);

    [DllImport("dq6core")]
    public static extern void DebugSetMapName(string map_name);

    [DllImport("dq6core")]
    public static extern void DebugSetValue(int type, int val, int opt = 0);

    [DllImport("dq6core")]
    public static extern int DebugGetValue(int type, int[] opt);

    [DllImport("dq6core")]
    public static extern void DebugCollSetMesh(Vector3[] vtx, Color32[] color, int[] tri);

    [DllImport("dq6core")]
    public static extern void FieldSet(Vector2[] dst, int opt);

    /// <summary>
    /// Memory returned here belongs to the native library and is released through FreeFileMemory,
    /// not by managed code.
    /// </summary>
    [DllImport("dq6core")]
    public static extern IntPtr FileReadAllBytes(string fname);

    [DllImport("dq6core")]
    public static extern void FreeFileMemory(IntPtr data);

    [DllImport("dq6core")]
    public static extern void ParticleSystemInit(Vector3[] posScale, int[] indics, Vector3[] vertices, Vector2[] uvs, Color32[] colors);

    [DllImport("dq6core")]
    public static extern void ParticleSystemResetNativePacket(Vector3[] posScale, int[] indics, Vector3[] vertices, Vector2[] uvs, Color32[] colors);

    [DllImport("dq6core")]
    public static extern int IsLoadNativeCode();
}

public static class NoNeon
{
    /// <summary>
    /// Must match every DllImport in this class so all calls bind to dq6core_n.
    /// </summary>
    public const string impmode = "dq6core_n";

    [DllImport("dq6core_n")]
    public static extern bool DevInit(string assetsPath, string savePath, int langagesNumber);

    [DllImport("dq6core_n")]
    public static extern void GameInit(int[] input, int[] output, float[] output_float, IntPtr[] str);

    [DllImport("dq6core_n")]
    public static extern void GameUpdate(int pad_press, int pad_toggle);

    [DllImport("dq6core_n")]
    public static extern void ResetNativePacket(int[] input, int[] output, float[] output_float, IntPtr[] str);

    [DllImport("dq6core_n")]
    public static extern void MenuPortInit(short portNum, short[] unityBuffer, short unitySize, short[] nativeBuffer, short nativeSize);

    [DllImport("dq6core_n")]
    public static extern void MenuPortResetNativePacket(short[] unityBuffer, short[] nativeBuffer);

    [DllImport("dq6core_n")]
    public static extern void UnityRenderEvent(int eventId);

    [DllImport("dq6core_n")]
    public static extern void DebugSetMapName(string map_name);

    [DllImport("dq6core_n")]
    public static extern void DebugSetValue(int type, int val, int opt = 0);

    [DllImport("dq6core_n")]
    public static extern int DebugGetValue(int type, int[] opt);

    [DllImport("dq6core_n")]
    public static extern void DebugCollSetMesh(Vector3[] vtx, Color32[] color, int[] tri);

    [DllImport("dq6core_n")]
    public static extern void FieldSet(Vector2[] dst, int opt);

    /// <summary>
    /// As in Neon, pass the returned pointer to this class's FreeFileMemory, not to the other
    /// library's.
    /// </summary>
    [DllImport("dq6core_n")]
    public static extern IntPtr FileReadAllBytes(string fname);

    [DllImport("dq6core_n")]
    public static extern void FreeFileMemory(IntPtr data);

    [DllImport("dq6core_n")]
    public static extern void ParticleSystemInit(Vector3[] posScale, int[] indics, Vector3[] vertices, Vector2[] uvs, Color32[] colors);

    [DllImport("dq6core_n")]
    public static extern void ParticleSystemResetNativePacket(Vector3[] posScale, int[] indics, Vector3[] vertices, Vector2[] uvs, Color32[] colors);

    [DllImport("dq6core_n")]
    public static extern int IsLoadNativeCode();
}
