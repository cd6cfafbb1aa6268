/*
 * Stand-in for the Windows sound library winmm.dll, which does not exist on Linux.
 * It takes the call that CPlayMusic declares (mciSendString) so that its code
 * runs; it plays no sound (the sound device is not emulated).
 * The program's .config maps "winmm.dll" to this library with <dllmap>.
 * Build: gcc -shared -fPIC -O2 -o libwinmm.so stubs/winmm/winmm.c
 */
#include <stdint.h>

uint32_t mciSendString(const char *command, const char *returnString, uint32_t returnLength, uint32_t hwndCallback)
{
    (void)command; (void)returnString; (void)returnLength; (void)hwndCallback;
    return 0;
}
