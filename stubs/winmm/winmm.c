/*
 * Stand-in for the Windows sound library winmm.dll, which does not exist on Linux.
 * It takes the calls that CPlayMusic and CChangeVol declare (mciSendString,
 * waveOutSetVolume, waveOutGetVolume) so that their code runs; it plays no sound
 * (the sound device is not emulated) and only keeps the wave-out volume.
 * The program's .config maps "winmm.dll" to this library with <dllmap>.
 * Build: gcc -shared -fPIC -O2 -o libwinmm.so stubs/winmm/winmm.c
 */
#include <stdint.h>

static uint32_t s_volume = 0xFFFFFFFF;

uint32_t mciSendString(const char *command, const char *returnString, uint32_t returnLength, uint32_t hwndCallback)
{
    (void)command; (void)returnString; (void)returnLength; (void)hwndCallback;
    return 0;
}

int32_t waveOutSetVolume(int32_t hwo, uint32_t volume)
{
    (void)hwo;
    s_volume = volume;
    return 0;
}

uint32_t waveOutGetVolume(int32_t hwo, uint32_t *volume)
{
    (void)hwo;
    if (volume)
    {
        *volume = s_volume;
    }
    return 0;
}
