/* Stand-in helpers shared by the native stand-ins (BCWipe.dll, PrivacyGuard.dll, langfile2.dll). */
#ifndef _WIN32
#define _GNU_SOURCE
#endif
#include "native_util.h"
#include <stdlib.h>
#include <string.h>
#ifdef _WIN32
#include <windows.h>
#else
#include <dlfcn.h>
#include <sys/stat.h>
#endif

size_t u16_len(const uint16_t *s) {
    size_t n = 0;
    while (s[n]) n++;
    return n;
}

uint16_t *u16_dup(const uint16_t *s) {
    size_t n = (u16_len(s) + 1) * sizeof(uint16_t);
    uint16_t *r = malloc(n);
    if (r) memcpy(r, s, n);
    return r;
}

char *u16_to_u8(const uint16_t *s) {
    if (!s) return NULL;
    char *r = malloc(u16_len(s) * 3 + 1), *o = r;
    if (!r) return NULL;
    for (; *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
        else { *o++ = (char)(0xF0 | c >> 18); *o++ = (char)(0x80 | (c >> 12 & 0x3F)); *o++ = (char)(0x80 | (c >> 6 & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F)); }
    }
    *o = 0;
    return r;
}

uint16_t *u8_to_u16(const char *s, size_t len) {
    const unsigned char *p = (const unsigned char *)s, *e = p + len;
    uint16_t *r = malloc((len + 1) * sizeof(uint16_t)), *o = r;
    if (!r) return NULL;
    while (p < e) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- && p < e) c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) { c -= 0x10000; *o++ = (uint16_t)(0xD800 + (c >> 10)); *o++ = (uint16_t)(0xDC00 + (c & 0x3FF)); }
        else *o++ = (uint16_t)c;
    }
    *o = 0;
    return r;
}

char *str_dup(const char *s) {
    char *r = malloc(strlen(s) + 1);
    if (r) strcpy(r, s);
    return r;
}

char *ansi_to_u8(const char *s) {
#ifdef _WIN32
    int n = MultiByteToWideChar(CP_ACP, 0, s, -1, NULL, 0);
    uint16_t *w = n > 0 ? malloc((size_t)n * sizeof(uint16_t)) : NULL;
    char *r = (w && MultiByteToWideChar(CP_ACP, 0, s, -1, (wchar_t *)w, n)) ? u16_to_u8(w) : NULL;
    free(w);
    return r;
#else
    return str_dup(s);
#endif
}

char *env_u8(const char *name) {
#ifdef _WIN32
    uint16_t *wn = u8_to_u16(name, strlen(name));
    const wchar_t *v = wn ? _wgetenv((const wchar_t *)wn) : NULL;
    free(wn);
    return v ? u16_to_u8((const uint16_t *)v) : NULL;
#else
    const char *v = getenv(name);
    return v ? str_dup(v) : NULL;
#endif
}

char *path_join(const char *dir, const char *name) {
    char *r = malloc(strlen(dir) + strlen(name) + 2);
    if (r) sprintf(r, "%s%c%s", dir, PATH_SEP, name);
    return r;
}

FILE *u8_fopen(const char *path, const char *mode) {
#ifdef _WIN32
    uint16_t *wp = u8_to_u16(path, strlen(path)), *wm = u8_to_u16(mode, strlen(mode));
    FILE *f = (wp && wm) ? _wfopen((const wchar_t *)wp, (const wchar_t *)wm) : NULL;
    free(wp);
    free(wm);
    return f;
#else
    return fopen(path, mode);
#endif
}

char *read_file(const char *path, size_t *len) {
    FILE *f = u8_fopen(path, "rb");
    if (!f) return NULL;
    size_t cap = 4096, n = 0, got;
    char *buf = malloc(cap + 1);
    while (buf && (got = fread(buf + n, 1, cap - n, f)) > 0) {
        n += got;
        if (n == cap) { char *b = realloc(buf, (cap *= 2) + 1); if (!b) { free(buf); buf = NULL; } else buf = b; }
    }
    fclose(f);
    if (buf) buf[n] = 0;
    if (len) *len = n;
    return buf;
}

char *module_dir(const void *addr) {
    char *path = NULL, *cut;
#ifdef _WIN32
    HMODULE h;
    wchar_t buf[MAX_PATH * 4];
    if (GetModuleHandleExW(GET_MODULE_HANDLE_EX_FLAG_FROM_ADDRESS | GET_MODULE_HANDLE_EX_FLAG_UNCHANGED_REFCOUNT, (LPCWSTR)addr, &h) &&
        GetModuleFileNameW(h, buf, MAX_PATH * 4))
        path = u16_to_u8((const uint16_t *)buf);
    cut = path ? strrchr(path, '\\') : NULL;
#else
    Dl_info info;
    if (dladdr(addr, &info) && info.dli_fname) path = realpath(info.dli_fname, NULL);
    cut = path ? strrchr(path, '/') : NULL;
#endif
    if (!path) return str_dup(".");
    if (cut) *cut = 0;
    return path;
}
