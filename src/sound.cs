/*
 * Wraps a native sound library for background music and sound effects. Two BGM controls allow a
 * layer: s_bgm2 plays over a paused s_bgm1, and SystemUpdate, called each frame, finishes delayed
 * work tracked by s_bgmState, either resuming s_bgm1 after a layer ends or playing a queued track
 * after a fade-out. Sound effects share four controls kept in s_seList and picked by GetSEControl.
 * SystemInit must run before any SE call, because it creates those controls and loads the
 * per-sound volume table.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class Sound
{
	public const string impmode = "sdlib_android";

	private static SoundControl s_bgm1 = new SoundControl();

	private static SoundControl s_bgm2 = new SoundControl();

	private static SoundControl s_bgm = s_bgm1;

	private static SoundControl[] s_se = new SoundControl[4];

	public static LinkList s_seList = new LinkList();
	public static float s_seVolume = 0.6f;
	public static float s_bgmVolume = 0.6f;

	private static bool m_isInitialized = false;
	public const int BGM_STATE_NONE = 0;
	public const int BGM_STATE_RESTART = 1;
	public const int BGM_STATE_CHANGE = 2;
	public static int s_bgmState = BGM_STATE_NONE;
	public static int s_bgmLayer = 0;
	public static int s_bgmParam = 0;

	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_Initialize(string strConfig);
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_Create(string config);
	[DllImport("sdlib_android")]
	public static extern void SdSoundSystem_Release();
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_Suspend();
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_Resume();
	[DllImport("sdlib_android")]
	public static extern void SdSoundSystem_StartTimerMSEC(int intervalTimeMSec, int priority);
	[DllImport("sdlib_android")]
	public static extern void SdSoundSystem_StartTimerVSYNC(int intervalTimeMSec, int priority);
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_AddData(IntPtr scdBin);
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_RemoveData(int bankID);
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_CreateSound(int bankID, int soundIndex);
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_SoundCtrl_Start(int soundID, int transTimeMSec);
	[DllImport("sdlib_android")]
	public static extern void SdSoundSystem_SoundCtrl_Stop(int soundID, int transTimeMSec);
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_SoundCtrl_IsExist(int soundID);
	[DllImport("sdlib_android")]
	public static extern void SdSoundSystem_SoundCtrl_SetPause(int soundID, int pauseOn, int transTimeMSec);
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_SoundCtrl_IsPaused(int soundID);
	[DllImport("sdlib_android")]
	public static extern void SdSoundSystem_SoundCtrl_SetVolume(int soundID, float volume, int transTimeMSec);
	[DllImport("sdlib_android")]
	public static extern float SdSoundSystem_SoundCtrl_GetVolume(int soundID);
	[DllImport("sdlib_android")]
	public static extern void SdSoundSystem_SoundCtrl_SetPitch(int soundID, float pitch, int transTimeMSec);
	[DllImport("sdlib_android")]
	public static extern void SdSoundSystem_SoundCtrl_SetPanning(int soundID, float panning, int transTimeMSec);
	[DllImport("sdlib_android")]
	public static extern int SdSoundSystem_BankCtrl_IsLoop(int bankID, int soundID);
	[DllImport("sdlib_android")]
	private static extern int SdSoundSystem_AddStreamDataFromPath(string akbFilePath);

	/// <summary>
	/// Scans from the list top for a control that is idle or whose sound has ended; if every one is
	/// still playing, it reuses the top control.
	/// </summary>
	private static SoundControl GetSEControl()
	{
		SoundControl top = s_seList.GetTop() as SoundControl;
		SoundControl node = top;
		while (node != null)
		{
			if (node.m_soundID == 0 || SdSoundSystem_SoundCtrl_IsExist(node.m_soundID) == 0)
			{
				return node;
			}
			node = node.m_after as SoundControl;
		}
		return top;
	}

	private static bool InitializePlugin()
	{
		// Idempotent; a failed Create leaves the flag false, so the next call tries again.
		if (m_isInitialized)
		{
			return true;
		}
		int result = SdSoundSystem_Create(string.Empty);
		if (result < 0)
		{
			return false;
		}
		int intervalTimeMSec = 16;
		int priority = -1;
		SdSoundSystem_StartTimerMSEC(intervalTimeMSec, priority);
		SdSoundSystem_StartTimerVSYNC(intervalTimeMSec, priority);
		m_isInitialized = true;
		return true;
	}

	public static void StopAll()
	{
		s_bgm1.Stop();
		s_bgm2.Stop();
		foreach (SoundControl soundControl in s_se)
		{
			soundControl.Stop();
		}
	}

	public static void SystemPause(bool pause)
	{
		if (pause)
		{
			SdSoundSystem_Suspend();
		}
		else
		{
			SdSoundSystem_Resume();
		}
	}

	public static void SystemQuit()
	{
		StopAll();
		if (m_isInitialized)
		{
			SdSoundSystem_Release();
		}
	}

	public static void SetVolumeBGM(int vol)
	{
		// Maps vol to (vol + 1) × 0.2; for example, 4 gives 1.0. Only s_bgm1 is updated.
		s_bgmVolume = (float)(vol + 1) * 0.2f;
		s_bgm1.SetVolume(s_bgmVolume);
	}

	public static void SetVolumeSE(int vol)
	{
		s_seVolume = (float)(vol + 1) * 0.2f;
		foreach (SoundControl soundControl in s_se)
		{
			soundControl.SetVolume(s_seVolume);
		}
	}

	public static void SystemInit()
	{
		InitializePlugin();
		for (int i = 0; i < s_se.Length; i++)
		{
			s_se[i] = new SoundControl();
			s_seList.SetTail(s_se[i]);
		}
		string path = Application.streamingAssetsPath;
		// Drops the first 11 and last 8 characters of the path.
		path = path.Substring(11, path.Length - 11 - 8);
		SoundControl.s_streamPath = path + "/sound/";
		IntPtr volData = NativeCall.FileReadAllBytes("sound/snd_vol.dat");
		// Copies s_volume.Length floats, one scale per sound number.
		Marshal.Copy(volData, SoundControl.s_volume, 0, SoundControl.s_volume.Length);
		NativeCall.FreeFileMemory(volData);
	}

	public static void PlayBGM(int no)
	{
		// Bit 8192 starts a layer on s_bgm2 and pauses s_bgm1 once. Bit 4096 also sets RESTART, so
		// SystemUpdate resumes s_bgm1 when the layer ends.
		if ((no & 8192) != 0)
		{
			if (s_bgmLayer == 0)
			{
				s_bgmLayer = 1;
				s_bgm1.Pause(1);
				s_bgm = s_bgm2;
			}
			if ((no & 4096) != 0)
			{
				s_bgmState = BGM_STATE_RESTART;
			}
		}
		else
		{
			// Bits 0xF00 request a fade-out of (bits >> 8) × 100 ms before switching; for example,
			// 0x305 fades over 300 ms, and SystemUpdate then plays track 5. If a change is already
			// pending, only the queued number is replaced.
			if ((no & 3840) != 0)
			{
				if (s_bgmParam != 0)
				{
					s_bgmParam = no;
				}
				else
				{
					SdSoundSystem_SoundCtrl_Stop(s_bgm.m_soundID, (no >> 8 & 0xF) * 100);
					s_bgmState = BGM_STATE_CHANGE;
					s_bgmParam = no;
				}
				return;
			}
			s_bgm = s_bgm1;
			if (s_bgmLayer != 0)
			{
				s_bgmLayer = 0;
				s_bgm2.Stop();
				// Returning from a layer to the track s_bgm1 already holds resumes it instead of
				// reloading it.
				if (s_bgm.m_no == no)
				{
					s_bgm.Pause(0);
					return;
				}
			}
		}
		no &= 0xFF;
		s_bgm.Play("BGM" + no.ToString("D2"), no, s_bgmVolume);
	}

	public static void StopBGM(int fade)
	{
		if ((fade & 4096) != 0)
		{
			float vol = s_bgmVolume;
			// With bit 4096 set, values up to 4222 scale the volume by the low byte over 127 (4160
			// gives about half); larger values restore full volume.
			if (fade < 4223)
			{
				vol = s_bgmVolume * (fade & 0xFF) / 127f;
			}
			s_bgm.SetVolume(vol);
		}
		else
		{
			if ((fade & 8192) != 0)
			{
				s_bgm2.Stop();
				s_bgmLayer = 0;
				s_bgm = s_bgm1;
			}
			s_bgm.Stop();
		}
	}

	public static void PlaySE(int no)
	{
		SoundControl seControl = GetSEControl();
		// The chosen control goes to the tail with SetTail; StopSE puts stopped ones back at the
		// top, so they are picked first.
		s_seList.SetTail(seControl);
		seControl.Play("SE" + no.ToString("D4"), no, s_seVolume);
	}

	public static void StopSE(int no)
	{
		foreach (SoundControl soundControl in s_se)
		{
			if (soundControl.m_no == no && SdSoundSystem_SoundCtrl_IsExist(soundControl.m_soundID) != 0)
			{
				soundControl.Stop();
				s_seList.SetTop(soundControl);
			}
		}
	}

	public static void SystemUpdate()
	{
		switch (s_bgmState)
		{
		case BGM_STATE_RESTART:
			// Waits until the layer's sound has ended, then drops back to s_bgm1 and unpauses it.
			if (SdSoundSystem_SoundCtrl_IsExist(s_bgm2.m_soundID) == 0)
			{
				s_bgm = s_bgm1;
				s_bgm2.Stop();
				s_bgm.Pause(0);
				s_bgmState = BGM_STATE_NONE;
				s_bgmLayer = 0;
				Global.Flag &= ~Global.FLAG_BGM_PLAY;
			}
			break;
		case BGM_STATE_CHANGE:
			if (SdSoundSystem_SoundCtrl_IsExist(s_bgm.m_soundID) == 0)
			{
				// Runs once the fade-out stop has finished, playing the queued track with its flag
				// bits masked off.
				PlayBGM(s_bgmParam & 0xFF);
				s_bgmState = BGM_STATE_NONE;
				s_bgmParam = 0;
			}
			break;
		default:
			if (SdSoundSystem_SoundCtrl_IsExist(s_bgm.m_soundID) == 0)
			{
				Global.Flag &= ~Global.FLAG_BGM_PLAY;
			}
			break;
		}
	}

	public class SoundControl : LinkList.Node
	{
		public static string s_streamPath;

		public static IntPtr s_seData;

		public IntPtr m_addr;

		public int m_bankID;

		public int m_soundID;

		public int m_no;

		/// <summary>
		/// Indexed by sound number, so every number passed to Play must be below 1214.
		/// </summary>
		public static float[] s_volume = new float[1214];

		public SoundControl()
		{
			m_bankID = 0;
			m_soundID = 0;
			m_addr = IntPtr.Zero;
			m_no = -1;
		}

		/// <summary>
		/// Stops the sound, removes the bank, and only then frees the file buffer the bank was
		/// added from, before clearing every field.
		/// </summary>
		public void Stop()
		{
			if (m_soundID != 0)
			{
				SdSoundSystem_SoundCtrl_Stop(m_soundID, 0);
			}
			if (m_bankID != 0)
			{
				SdSoundSystem_RemoveData(m_bankID);
			}
			if (m_addr != IntPtr.Zero)
			{
				NativeCall.FreeFileMemory(m_addr);
			}
			m_bankID = 0;
			m_soundID = 0;
			m_addr = IntPtr.Zero;
			m_no = -1;
		}

		public void Play(string fname, int no, float vol)
		{
			// Reloads the file only for a new number; for the same number, the loaded bank is kept
			// and only the running sound is stopped.
			if (m_no != no)
			{
				Stop();
				IntPtr addr = NativeCall.FileReadAllBytes("sound/" + fname + ".akb");
				// A missing file leaves the control stopped and idle.
				if (addr == IntPtr.Zero)
				{
					return;
				}
				m_bankID = SdSoundSystem_AddData(addr);
				m_addr = addr;
			}
			else if (m_soundID != 0)
			{
				SdSoundSystem_SoundCtrl_Stop(m_soundID, 0);
			}
			int soundID = SdSoundSystem_CreateSound(m_bankID, no);
			if (soundID != 0)
			{
				SdSoundSystem_SoundCtrl_Start(soundID, 0);
				// The requested volume is multiplied by the per-sound scale from s_volume.
				SdSoundSystem_SoundCtrl_SetVolume(soundID, vol * s_volume[no], 0);
				m_soundID = soundID;
				m_no = no;
			}
		}

		public void StreamPlay(string fname, int no, float vol)
		{
			Stop();
			// Streams from the path, so m_addr stays zero and Stop frees no buffer for it.
			m_bankID = SdSoundSystem_AddStreamDataFromPath(s_streamPath + fname + ".akb");
			int soundID = SdSoundSystem_CreateSound(m_bankID, no);
			if (soundID != 0)
			{
				SdSoundSystem_SoundCtrl_Start(soundID, 0);
				SdSoundSystem_SoundCtrl_SetVolume(soundID, vol * s_volume[no], 0);
				m_soundID = soundID;
				m_no = no;
			}
		}

		public void SetVolume(float vol)
		{
			if (m_soundID != 0)
			{
				SdSoundSystem_SoundCtrl_SetVolume(m_soundID, vol * s_volume[m_no], 0);
			}
		}

		public void Pause(int pauseOn)
		{
			if (m_soundID == 0)
			{
				return;
			}
			if (pauseOn != 0)
			{
				// Silences the sound before pausing; on resume, the volume fades back over 120 ms
				// to the BGM level times the sound's scale.
				SdSoundSystem_SoundCtrl_SetVolume(m_soundID, 0f, 0);
			}
			SdSoundSystem_SoundCtrl_SetPause(m_soundID, pauseOn, 0);
			if (pauseOn == 0)
			{
				float vol = Sound.s_bgmVolume * s_volume[m_no];
				SdSoundSystem_SoundCtrl_SetVolume(m_soundID, vol, 120);
			}
		}
	}
}
