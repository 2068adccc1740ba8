/*
 * Binds the same set of native entry points twice: Neon to dq6core and NoNeon to dq6core_n. The
 * calls cover startup, per-frame updates with pad state, shared buffer setup and reset, menu
 * ports, render events, debug hooks, file reads paired with a free, and particle buffers. Where a
 * call takes Unity struct arrays, a private extern overload accepts pointers, and a public
 * overload of the same name pins the arrays with fixed and forwards to it.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Entry points into the dq6core native library; NoNeon declares the same signatures against
/// dq6core_n, so the two must be kept in step when either changes. The entry points that take
/// arrays of structs pass them through pointers to the arrays themselves, since the marshaller would
/// hand the core a copy and the core keeps and fills these arrays.
/// </summary>
public static class Neon
{
    /// <summary>
    /// impmode matches the library literal in each DllImport attribute, but the attributes do not
    /// read it. Renaming the library means editing every attribute as well as this constant.
    /// </summary>
    public const string impmode = "dq6core";

    [DllImport("dq6core")]
    public static extern bool DevInit(string assetsPath, string savePath, int langagesNumber);

    /// <summary>
    /// GameInit and ResetNativePacket take the same four buffers: integer input, integer output,
    /// float output and string pointers.
    /// </summary>
    [DllImport("dq6core")]
    public static extern void GameInit(int[] input, int[] output, float[] output_float, IntPtr[] str);

    [DllImport("dq6core")]
    public static extern void GameUpdate(int pad_press, int pad_toggle);

    [DllImport("dq6core")]
    public static extern void ResetNativePacket(int[] input, int[] output, float[] output_float, IntPtr[] str);

    /// <summary>
    /// The buffer sizes are passed as short, so a length above 32767 cannot be passed here.
    /// </summary>
    [DllImport("dq6core")]
    public static extern void MenuPortInit(short portNum, short[] unityBuffer, short unitySize, short[] nativeBuffer, short nativeSize);

    [DllImport("dq6core")]
    public static extern void MenuPortResetNativePacket(short[] unityBuffer, short[] nativeBuffer);

    [DllImport("dq6core")]
    public static extern void UnityRenderEvent(int eventId);

    [DllImport("dq6core")]
    public static extern void DebugSetMapName(string map_name);

    /// <summary>
    /// The default opt of 0 is filled in at each C# call site; the native function always receives
    /// three arguments.
    /// </summary>
    [DllImport("dq6core")]
    public static extern void DebugSetValue(int type, int val, int opt = 0);

    [DllImport("dq6core")]
    public static extern int DebugGetValue(int type, int[] opt);

    /// <summary>
    /// This extern is private and takes raw pointers; callers use the array overload below, which
    /// has the same name.
    /// </summary>
    [DllImport("dq6core")]
    static extern unsafe void DebugCollSetMesh(Vector3* vtx, Color32* color, int[] tri);
    public static unsafe void DebugCollSetMesh(Vector3[] vtx, Color32[] color, int[] tri)
    {
        // fixed pins both arrays only for the length of this call. A null or empty array becomes a
        // null pointer instead of throwing.
        fixed (Vector3* v = vtx) fixed (Color32* c = color) DebugCollSetMesh(v, c, tri);
    }

    [DllImport("dq6core")]
    static extern unsafe void FieldSet(Vector2* dst, int opt);
    public static unsafe void FieldSet(Vector2[] dst, int opt)
    {
        fixed (Vector2* d = dst) FieldSet(d, opt);
    }

    /// <summary>
    /// The returned pointer is native memory with no length attached. Release it with
    /// FreeFileMemory from the same library, not with a managed free.
    /// </summary>
    [DllImport("dq6core")]
    public static extern IntPtr FileReadAllBytes(string fname);

    [DllImport("dq6core")]
    public static extern void FreeFileMemory(IntPtr data);

    [DllImport("dq6core")]
    static extern unsafe void ParticleSystemInit(Vector3* posScale, int[] indics, Vector3* vertices, Vector2* uvs, Color32* colors);
    public static unsafe void ParticleSystemInit(Vector3[] posScale, int[] indics, Vector3[] vertices, Vector2[] uvs, Color32[] colors)
    {
        // The four struct arrays are pinned together for this one call, while indics, an int[], is
        // handled by the default marshaller.
        fixed (Vector3* p = posScale) fixed (Vector3* v = vertices) fixed (Vector2* u = uvs) fixed (Color32* c = colors) ParticleSystemInit(p, indics, v, u, c);
    }

    [DllImport("dq6core")]
    static extern unsafe void ParticleSystemResetNativePacket(Vector3* posScale, int[] indics, Vector3* vertices, Vector2* uvs, Color32* colors);
    public static unsafe void ParticleSystemResetNativePacket(Vector3[] posScale, int[] indics, Vector3[] vertices, Vector2[] uvs, Color32[] colors)
    {
        fixed (Vector3* p = posScale) fixed (Vector3* v = vertices) fixed (Vector2* u = uvs) fixed (Color32* c = colors) ParticleSystemResetNativePacket(p, indics, v, u, c);
    }

    /// <summary>
    /// IsLoadNativeCode returns an int rather than a bool, so callers compare the number
    /// themselves.
    /// </summary>
    [DllImport("dq6core")]
    public static extern int IsLoadNativeCode();
}

/// <summary>
/// NoNeon mirrors Neon member for member and differs only in binding to dq6core_n.
/// </summary>
public static class NoNeon
{
    /// <summary>
    /// As in Neon, impmode has to match the literal in each attribute of this class.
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
    static extern unsafe void DebugCollSetMesh(Vector3* vtx, Color32* color, int[] tri);
    public static unsafe void DebugCollSetMesh(Vector3[] vtx, Color32[] color, int[] tri)
    {
        fixed (Vector3* v = vtx) fixed (Color32* c = color) DebugCollSetMesh(v, c, tri);
    }

    [DllImport("dq6core_n")]
    static extern unsafe void FieldSet(Vector2* dst, int opt);
    public static unsafe void FieldSet(Vector2[] dst, int opt)
    {
        // As in Neon.FieldSet, dst stays pinned only while the native call runs, and a null or
        // empty array is passed as a null pointer.
        fixed (Vector2* d = dst) FieldSet(d, opt);
    }

    [DllImport("dq6core_n")]
    public static extern IntPtr FileReadAllBytes(string fname);

    /// <summary>
    /// Free only pointers returned by this class's FileReadAllBytes; a pointer from Neon's library
    /// belongs to dq6core.
    /// </summary>
    [DllImport("dq6core_n")]
    public static extern void FreeFileMemory(IntPtr data);

    [DllImport("dq6core_n")]
    static extern unsafe void ParticleSystemInit(Vector3* posScale, int[] indics, Vector3* vertices, Vector2* uvs, Color32* colors);
    public static unsafe void ParticleSystemInit(Vector3[] posScale, int[] indics, Vector3[] vertices, Vector2[] uvs, Color32[] colors)
    {
        fixed (Vector3* p = posScale) fixed (Vector3* v = vertices) fixed (Vector2* u = uvs) fixed (Color32* c = colors) ParticleSystemInit(p, indics, v, u, c);
    }

    [DllImport("dq6core_n")]
    static extern unsafe void ParticleSystemResetNativePacket(Vector3* posScale, int[] indics, Vector3* vertices, Vector2* uvs, Color32* colors);
    public static unsafe void ParticleSystemResetNativePacket(Vector3[] posScale, int[] indics, Vector3[] vertices, Vector2[] uvs, Color32[] colors)
    {
        // The pinning here matches Neon's ParticleSystemResetNativePacket, so both classes pass
        // the same pointers and array in the same order.
        fixed (Vector3* p = posScale) fixed (Vector3* v = vertices) fixed (Vector2* u = uvs) fixed (Color32* c = colors) ParticleSystemResetNativePacket(p, indics, v, u, c);
    }

    [DllImport("dq6core_n")]
    public static extern int IsLoadNativeCode();
}
