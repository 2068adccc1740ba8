/*
 * Routes native game calls through a table of static delegates that callers invoke like methods.
 * Each field starts bound to the matching Neon method, and SetNoNeonMode rebinds all 17 to their
 * NoNeon counterparts. Because the fields are read at call time, the switch must happen before any
 * call meant for NoNeon, including DeviceInit, which hands the asset path, save path and language
 * count to whichever DevInit is bound.
 */
using UnityEngine;

public class NativeCall
{
	/// <summary>
	/// Each delegate type fixes one entry point's signature, which both the Neon and the NoNeon
	/// methods must match since the fields are assigned from both.
	/// </summary>
	public delegate bool type_DevInit(string assetsPath,string savePath,int langagesNumber );
	public delegate void type_GameInit(int[] input, int[] output,float[] output_float, System.IntPtr[] str );
	public delegate void type_GameUpdate(int pad_press, int pad_toggle );
	/// <summary>
	/// Same signature as GameInit: input, output, float output and string pointer arrays.
	/// </summary>
	public delegate void type_ResetNativePacket(int[] input, int[] output,float[] output_float, System.IntPtr[] str );
	public delegate void type_MenuPortInit(short portNum, short[]unityBuffer, short unitySize, short[] nativeBuffer, short nativeSize );
	public delegate void type_MenuPortResetNativePacket(short[] unityBuffer, short[] nativeBuffer );
	public delegate void type_UnityRenderEvent(int eventId);
	public delegate void type_DebugSetMapName(string map_name );
	/// <summary>
	/// The default of 0 lets callers invoking DebugSetValue leave out the third argument.
	/// </summary>
	public delegate void type_DebugSetValue(int type,int val, int opt=0 );
	public delegate int  type_DebugGetValue(int type,int[] opt );
	public delegate void type_DebugCollSetMesh(Vector3[] vtx,Color32[] color, int[] tri);
	public delegate void type_FieldSet(Vector2[] dst,int opt);
	/// <summary>
	/// Returns a raw pointer rather than a managed array; FreeFileMemory takes the same pointer
	/// type.
	/// </summary>
	public delegate System.IntPtr type_FileReadAllBytes( string fname );
	public delegate void type_FreeFileMemory( System.IntPtr data );
	public delegate void type_ParticleSystemInit(Vector3[] posScale, int[] indics,Vector3[] vertices, Vector2[] uvs, Color32[] colors );
	public delegate void type_ParticleSystemResetNativePacket(Vector3[] posScale, int[] indics,Vector3[] vertices, Vector2[] uvs, Color32[] colors );
	public delegate int  type_IsLoadNativeCode();

	/// <summary>
	/// Save directory with a trailing slash, set by DeviceInit and null before it runs.
	/// </summary>
	public static string m_savePath;

	public static bool DeviceInit()
	{
		string assetsPath=Application.streamingAssetsPath;
        // Drops the first 11 and last 8 characters: a 30-character path keeps the 11 characters
        // from index 11, and a path shorter than 19 makes Substring throw.
        assetsPath = assetsPath.Substring( 11,assetsPath.Length-11-8);
        m_savePath = Application.persistentDataPath + "/";
		// Calls whichever DevInit is bound at this moment and returns its result.
		return DevInit( assetsPath,m_savePath,GetLangages.m_langagesNumber );
	}
	/// <summary>
	/// Rebinds every delegate field at once; calls made before this went to Neon.
	/// </summary>
	public static void SetNoNeonMode()
	{
		DevInit = new NativeCall.type_DevInit(NoNeon.DevInit);
		GameInit = new NativeCall.type_GameInit(NoNeon.GameInit);
		GameUpdate = new NativeCall.type_GameUpdate(NoNeon.GameUpdate);
		ResetNativePacket = new NativeCall.type_ResetNativePacket(NoNeon.ResetNativePacket );
		MenuPortInit = new NativeCall.type_MenuPortInit(NoNeon.MenuPortInit);
		MenuPortResetNativePacket = new NativeCall.type_MenuPortResetNativePacket(NoNeon.MenuPortResetNativePacket);
		UnityRenderEvent = new NativeCall.type_UnityRenderEvent(NoNeon.UnityRenderEvent);
		DebugSetMapName = new NativeCall.type_DebugSetMapName(NoNeon.DebugSetMapName);
		DebugSetValue = new NativeCall.type_DebugSetValue(NoNeon.DebugSetValue);
		DebugGetValue = new NativeCall.type_DebugGetValue(NoNeon.DebugGetValue);
		DebugCollSetMesh = new NativeCall.type_DebugCollSetMesh(NoNeon.DebugCollSetMesh);
		FieldSet = new NativeCall.type_FieldSet( NoNeon.FieldSet );
		FileReadAllBytes = new NativeCall.type_FileReadAllBytes(NoNeon.FileReadAllBytes);
		FreeFileMemory = new NativeCall.type_FreeFileMemory(NoNeon.FreeFileMemory);
		ParticleSystemInit = new NativeCall.type_ParticleSystemInit(NoNeon.ParticleSystemInit);
		ParticleSystemResetNativePacket = new NativeCall.type_ParticleSystemResetNativePacket(NoNeon.ParticleSystemResetNativePacket);
		IsLoadNativeCode = new NativeCall.type_IsLoadNativeCode(NoNeon.IsLoadNativeCode);
	}

    /// <summary>
    /// Defaults assigned when the class is first initialized, so without SetNoNeonMode every call
    /// goes to Neon.
    /// </summary>
    public static type_DevInit DevInit = new type_DevInit(Neon.DevInit);
    public static type_GameInit GameInit = new type_GameInit(Neon.GameInit);
    public static type_GameUpdate GameUpdate = new type_GameUpdate(Neon.GameUpdate);
    public static type_ResetNativePacket ResetNativePacket = new type_ResetNativePacket(Neon.ResetNativePacket);
    public static type_MenuPortInit MenuPortInit = new type_MenuPortInit(Neon.MenuPortInit);
    public static type_MenuPortResetNativePacket MenuPortResetNativePacket = new type_MenuPortResetNativePacket(Neon.MenuPortResetNativePacket);
    public static type_UnityRenderEvent UnityRenderEvent = new type_UnityRenderEvent(Neon.UnityRenderEvent);
    public static type_DebugSetMapName DebugSetMapName = new type_DebugSetMapName(Neon.DebugSetMapName);
    public static type_DebugSetValue DebugSetValue = new type_DebugSetValue(Neon.DebugSetValue);
    public static type_DebugGetValue DebugGetValue = new type_DebugGetValue(Neon.DebugGetValue);
    public static type_DebugCollSetMesh DebugCollSetMesh = new type_DebugCollSetMesh(Neon.DebugCollSetMesh);
    public static type_FieldSet FieldSet = new type_FieldSet(Neon.FieldSet);
    public static type_FileReadAllBytes FileReadAllBytes = new type_FileReadAllBytes(Neon.FileReadAllBytes);
    public static type_FreeFileMemory FreeFileMemory = new type_FreeFileMemory(Neon.FreeFileMemory);
    public static type_ParticleSystemInit ParticleSystemInit = new type_ParticleSystemInit(Neon.ParticleSystemInit);
    public static type_ParticleSystemResetNativePacket ParticleSystemResetNativePacket = new type_ParticleSystemResetNativePacket(Neon.ParticleSystemResetNativePacket);
	public static type_IsLoadNativeCode IsLoadNativeCode = new type_IsLoadNativeCode( Neon.IsLoadNativeCode );

}
