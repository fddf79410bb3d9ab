/* Stand-in for winmm.dll (Windows multimedia: waveOut, waveIn, MCI) as 037's Dalretro.Audio calls it
   (WinApi.WaveControl.cs). It behaves as a machine with no sound device: there are no players and no
   recorders, opening one fails, every call on a handle finds none, and the error texts explain the
   codes, so playing and recording end in the code's own WaveOutException / WaveInException.
   Built into libwinmm.so by 037's project (gcc); Mono finds it for DllImport("winmm.dll"). */
#include <string.h>
#include <stdio.h>

#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_NODRIVER 6
#define MMSYSERR_BADERRNUM 9
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_CANNOT_LOAD_DRIVER 266

static const char *wave_text(int err)
{
	switch (err) {
	case 0: return "The command completed successfully.";
	case MMSYSERR_BADDEVICEID: return "The device ID is out of range: no sound device is installed.";
	case MMSYSERR_INVALHANDLE: return "The device handle is invalid.";
	case MMSYSERR_NODRIVER: return "No sound device driver is installed.";
	}
	return NULL;
}

static int copy_text(const char *text, char *buf, int cch)
{
	if (buf && cch > 0) {
		strncpy(buf, text ? text : "", cch - 1);
		buf[cch - 1] = 0;
	}
	return text ? 0 : MMSYSERR_BADERRNUM;
}

int waveOutGetNumDevs(void) { return 0; }
int waveInGetNumDevs(void) { return 0; }
int waveOutGetDevCaps(int id, void *caps, int size) { return MMSYSERR_BADDEVICEID; }
int waveInGetDevCaps(int id, void *caps, int size) { return MMSYSERR_BADDEVICEID; }

/* WAVE_MAPPER (-1) finds no driver to map to; any other id is out of range. */
int waveOutOpen(int *phwo, unsigned id, void *fmt, void *callback, void *instance, int flags)
{
	return id == 0xFFFFFFFFu ? MMSYSERR_NODRIVER : MMSYSERR_BADDEVICEID;
}

int waveInOpen(int *phwi, unsigned id, void *fmt, void *callback, void *instance, int flags)
{
	return id == 0xFFFFFFFFu ? MMSYSERR_NODRIVER : MMSYSERR_BADDEVICEID;
}

/* No device can be opened, so no handle is valid. */
#define NO_HANDLE(name, ...) int name(int h, ##__VA_ARGS__) { return MMSYSERR_INVALHANDLE; }
NO_HANDLE(waveOutPrepareHeader, void *hdr, int size)
NO_HANDLE(waveOutWrite, void *hdr, int size)
NO_HANDLE(waveOutUnprepareHeader, void *hdr, int size)
NO_HANDLE(waveOutGetPosition, void *mmt, int size)
NO_HANDLE(waveOutReset)
NO_HANDLE(waveOutClose)
NO_HANDLE(waveOutPause)
NO_HANDLE(waveOutRestart)
NO_HANDLE(waveInPrepareHeader, void *hdr, int size)
NO_HANDLE(waveInAddBuffer, void *hdr, int size)
NO_HANDLE(waveInUnprepareHeader, void *hdr, int size)
NO_HANDLE(waveInGetPosition, void *mmt, int size)
NO_HANDLE(waveInStart)
NO_HANDLE(waveInStop)
NO_HANDLE(waveInReset)
NO_HANDLE(waveInClose)

int waveOutGetErrorText(int err, char *buf, int cch) { return copy_text(wave_text(err), buf, cch); }
int waveInGetErrorText(int err, char *buf, int cch) { return copy_text(wave_text(err), buf, cch); }

/* MCI: "open" finds no waveaudio/mpegvideo driver, "close all" has nothing to close, and every
   other command names a device alias that was never opened. */
int mciSendString(const char *cmd, char *ret, int cch, int hwnd)
{
	copy_text("", ret, cch);
	if (cmd && strncmp(cmd, "open", 4) == 0)
		return MCIERR_CANNOT_LOAD_DRIVER;
	if (cmd && strcmp(cmd, "close all") == 0)
		return 0;
	return MCIERR_INVALID_DEVICE_NAME;
}

int mciGetErrorString(int err, char *buf, int cch)
{
	const char *text = err == 0 ? "The specified command was carried out."
		: err == MCIERR_INVALID_DEVICE_NAME ? "The specified device is not open or is not recognized by MCI."
		: err == MCIERR_CANNOT_LOAD_DRIVER ? "The specified device driver cannot be loaded: no sound device is installed."
		: NULL;
	copy_text(text, buf, cch);
	return text != NULL;
}
