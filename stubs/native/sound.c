// Stand-in for the sound library: keeps banks and sounds with their state, plays nothing, and logs each call.
#include <stdarg.h>
#include <stdio.h>
#include <string.h>

#define MAX 64

// A bank is in use while its id is non-zero; ids are slot + 1.
static int s_bank[MAX];

// A sound exists from Start until it is stopped or its bank removed.
static struct { int id, bank, playing, paused; float volume; } s_sound[MAX];
static int s_last_id;

static void log_line(const char *fmt, ...)
{
	va_list ap;
	va_start(ap, fmt);
	printf("sound: ");
	vprintf(fmt, ap);
	printf("\n");
	fflush(stdout);
	va_end(ap);
}

static int find(int soundID)
{
	int i;
	for (i = 0; i < MAX && soundID != 0; i++)
		if (s_sound[i].id == soundID)
			return i;
	return -1;
}

static int add_bank(void)
{
	int i;
	for (i = 0; i < MAX && s_bank[i] != 0; i++)
		;
	if (i == MAX)
		return -1;
	return s_bank[i] = i + 1;
}

int SdSoundSystem_Initialize(const char *strConfig)
{
	log_line("Initialize \"%s\"", strConfig);
	return 0;
}

int SdSoundSystem_Create(const char *config)
{
	log_line("Create \"%s\"", config);
	return 0;
}

void SdSoundSystem_Release(void)
{
	memset(s_bank, 0, sizeof s_bank);
	memset(s_sound, 0, sizeof s_sound);
	log_line("Release");
}

int SdSoundSystem_Suspend(void)
{
	log_line("Suspend");
	return 0;
}

int SdSoundSystem_Resume(void)
{
	log_line("Resume");
	return 0;
}

void SdSoundSystem_StartTimerMSEC(int intervalTimeMSec, int priority)
{
	log_line("StartTimerMSEC %d %d", intervalTimeMSec, priority);
}

void SdSoundSystem_StartTimerVSYNC(int intervalTimeMSec, int priority)
{
	log_line("StartTimerVSYNC %d %d", intervalTimeMSec, priority);
}

int SdSoundSystem_AddData(void *scdBin)
{
	int id = add_bank();
	log_line("AddData -> %d", id);
	return id;
}

int SdSoundSystem_AddStreamDataFromPath(const char *akbFilePath)
{
	int id = add_bank();
	log_line("AddStreamDataFromPath %s -> %d", akbFilePath, id);
	return id;
}

int SdSoundSystem_RemoveData(int bankID)
{
	int i;
	if (bankID < 1 || bankID > MAX || s_bank[bankID - 1] == 0) {
		log_line("RemoveData %d -> -1", bankID);
		return -1;
	}
	s_bank[bankID - 1] = 0;
	for (i = 0; i < MAX; i++)
		if (s_sound[i].bank == bankID)
			s_sound[i].id = 0;
	log_line("RemoveData %d -> 0", bankID);
	return 0;
}

int SdSoundSystem_CreateSound(int bankID, int soundIndex)
{
	int i;
	for (i = 0; i < MAX && s_sound[i].id != 0; i++)
		;
	if (bankID < 1 || bankID > MAX || s_bank[bankID - 1] == 0 || i == MAX) {
		log_line("CreateSound %d %d -> 0", bankID, soundIndex);
		return 0;
	}
	memset(&s_sound[i], 0, sizeof s_sound[i]);
	s_sound[i].id = ++s_last_id;
	s_sound[i].bank = bankID;
	s_sound[i].volume = 1;
	log_line("CreateSound %d %d -> %d", bankID, soundIndex, s_sound[i].id);
	return s_sound[i].id;
}

int SdSoundSystem_SoundCtrl_Start(int soundID, int transTimeMSec)
{
	int i = find(soundID);
	log_line("Start %d %d -> %d", soundID, transTimeMSec, i >= 0 ? 0 : -1);
	if (i < 0)
		return -1;
	s_sound[i].playing = 1;
	s_sound[i].paused = 0;
	return 0;
}

void SdSoundSystem_SoundCtrl_Stop(int soundID, int transTimeMSec)
{
	int i = find(soundID);
	if (i >= 0)
		s_sound[i].id = 0;
	log_line("Stop %d %d", soundID, transTimeMSec);
}

int SdSoundSystem_SoundCtrl_IsExist(int soundID)
{
	int i = find(soundID);
	int exist = i >= 0 && s_sound[i].playing;
	log_line("IsExist %d -> %d", soundID, exist);
	return exist;
}

void SdSoundSystem_SoundCtrl_SetPause(int soundID, int pauseOn, int transTimeMSec)
{
	int i = find(soundID);
	if (i >= 0)
		s_sound[i].paused = pauseOn != 0;
	log_line("SetPause %d %d %d", soundID, pauseOn, transTimeMSec);
}

int SdSoundSystem_SoundCtrl_IsPaused(int soundID)
{
	int i = find(soundID);
	int paused = i >= 0 && s_sound[i].paused;
	log_line("IsPaused %d -> %d", soundID, paused);
	return paused;
}

void SdSoundSystem_SoundCtrl_SetVolume(int soundID, float volume, int transTimeMSec)
{
	int i = find(soundID);
	if (i >= 0)
		s_sound[i].volume = volume;
	log_line("SetVolume %d %g %d", soundID, volume, transTimeMSec);
}

float SdSoundSystem_SoundCtrl_GetVolume(int soundID)
{
	int i = find(soundID);
	float volume = i >= 0 ? s_sound[i].volume : 0;
	log_line("GetVolume %d -> %g", soundID, volume);
	return volume;
}

void SdSoundSystem_SoundCtrl_SetPitch(int soundID, float pitch, int transTimeMSec)
{
	log_line("SetPitch %d %g %d", soundID, pitch, transTimeMSec);
}

void SdSoundSystem_SoundCtrl_SetPanning(int soundID, float panning, int transTimeMSec)
{
	log_line("SetPanning %d %g %d", soundID, panning, transTimeMSec);
}

int SdSoundSystem_BankCtrl_IsLoop(int bankID, int soundID)
{
	log_line("BankCtrl_IsLoop %d %d -> 0", bankID, soundID);
	return 0;
}
