/*
 * Stand-in for tmapp_lic.dll, the maker's native licence library, which cannot be had.
 * It exports tmlic as TM-APP's LicenseMethod imports it (Cdecl, ANSI string, 4-byte BOOL)
 * and refuses every key, so TM-APP stays unlicensed: only 2S and 4S files open and are offered.
 *
 * Windows (beside TM-APP.exe):  cl /LD tmlic.c /Fe:tmapp_lic.dll
 *                          or:  x86_64-w64-mingw32-gcc -shared -o tmapp_lic.dll tmlic.c
 */
#ifdef _WIN32
#define TMLIC_EXPORT __declspec(dllexport)
#else
#define TMLIC_EXPORT __attribute__((visibility("default")))
#define __cdecl
#endif

TMLIC_EXPORT int __cdecl tmlic(const char *key)
{
    (void)key;
    return 0;
}
