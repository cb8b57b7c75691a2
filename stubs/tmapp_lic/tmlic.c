/*
 * Stand-in for tmapp_lic.dll, the maker's native licence library, which cannot be had.
 * It exports tmlic as TM-APP's LicenseMethod imports it (Cdecl, ANSI string, 4-byte BOOL)
 * and refuses every key, so TM-APP stays unlicensed: only 2S and 4S files open and are offered.
 * TM-APP's build (TMApp.csproj, BuildTmLic) compiles it under that name beside TM-APP.exe.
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
