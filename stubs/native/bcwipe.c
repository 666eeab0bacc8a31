/* Stand-in for the product's native BCWipe.dll (003 and 006 DllExports/BCWipe.cs). It holds no
 * licence engine and no dialogs: the licence it reports is always an unregistered, expired trial
 * that offers registration, as any trial does, but nothing can register it, so the programs' demo
 * rules stay in force; each dialog entry point answers as a dialog the user closed without
 * changing anything. */
#include "native_util.h"
#include <stdlib.h>
#include <string.h>
#ifdef _WIN32
#include <windows.h>
#else
#include <dlfcn.h>
#endif

static const char LicenseInfoJson[] =
    "{\"enableRegistration\":true,\"daysLeft\":0,\"enterprise\":false,"
    "\"heading\":\"Trial version\","
    "\"description\":\"The trial period has expired. The program runs in demo mode.\","
    "\"link\":\"\",\"linkText\":\"\",\"button\":\"Register\","
    "\"demo\":true,\"expired\":true}";

/* Writes the licence JSON (UTF-8) into the file at path; 0 when written, -1 otherwise. */
EXPORT int GetLicenseInfoJson(const uint16_t *path) {
    char *u8path = u16_to_u8(path);
    FILE *f = u8path ? u8_fopen(u8path, "wb") : NULL;
    free(u8path);
    if (!f) return -1;
    size_t n = strlen(LicenseInfoJson);
    int ok = fwrite(LicenseInfoJson, 1, n, f) == n;
    return (fclose(f) == 0 && ok) ? 0 : -1;
}

/* Scheme editor closed without a choice: NULL, so the caller keeps its selection. */
EXPORT void *EditSchemeT(void *parentWindowHandle, uint16_t *schemeNameBuffer, int buffSize) {
    return NULL;
}

/* Dirty-records view shown and closed. */
EXPORT int viweDirtyRecordsDialog(void *parentWindowHandle, const uint16_t *mountPoint, int stopIt) {
    return 1;
}

/* Skipped-list editor on a list file, closed without a change: the file is left as it is (0). */
EXPORT int EditSkippedListEx(void *parentWindowHandle, const uint16_t *filePath) {
    return 0;
}

/* Skipped-list editor on a "\n"-separated list, closed without a change: answers the same list
 * in a buffer of this library, also handed out in *pOut for FreeBuffer. */
EXPORT uint16_t *EditSkippedListStr(void *parentWindowHandle, const uint16_t *text, uint16_t **pOut) {
    static const uint16_t empty[1] = {0};
    uint16_t *r = u16_dup(text ? text : empty);
    if (pOut) *pOut = r;
    return r;
}

EXPORT int FreeBuffer(void *pBuffer) {
    free(pBuffer);
    return 1;
}

/* The stand-in knows no wiping scheme reserved to enterprise licences. */
EXPORT int isSchemeAvailableForEnterpriseOnly(const uint16_t *schemeName) {
    return 0;
}

/* Loads the language file through the langfile2 library at dllPath (lfLoadLang), as the
 * dictionary the dialogs would be translated with; the previous one is dropped (lfReset). */
typedef int (*LoadLangFn)(const uint16_t *, intptr_t *);
typedef void (*ResetFn)(intptr_t);
static ResetFn resetLoaded;
static intptr_t loadedDict;

EXPORT int loadTranslation(const uint16_t *dllPath, const uint16_t *langFilePath) {
    LoadLangFn load = NULL;
    ResetFn reset = NULL;
    if (!dllPath || !langFilePath) return 0;
#ifdef _WIN32
    HMODULE lib = LoadLibraryW((const wchar_t *)dllPath);
    if (lib) {
        load = (LoadLangFn)(void *)GetProcAddress(lib, "lfLoadLang");
        reset = (ResetFn)(void *)GetProcAddress(lib, "lfReset");
    }
#else
    char *u8path = u16_to_u8(dllPath);
    void *lib = u8path ? dlopen(u8path, RTLD_NOW | RTLD_LOCAL) : NULL;
    free(u8path);
    if (lib) {
        load = (LoadLangFn)dlsym(lib, "lfLoadLang");
        reset = (ResetFn)dlsym(lib, "lfReset");
    }
#endif
    intptr_t dict = 0;
    if (!load || !reset || !load(langFilePath, &dict)) return 0;
    if (resetLoaded) resetLoaded(loadedDict);
    resetLoaded = reset;
    loadedDict = dict;
    return 1;
}
