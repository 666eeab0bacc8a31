/* Stand-in helpers shared by the native stand-ins (BCWipe.dll, PrivacyGuard.dll, langfile2.dll):
 * export macro, UTF-16/UTF-8 conversion, files and the folder of the loaded library. */
#ifndef NATIVE_UTIL_H
#define NATIVE_UTIL_H

#include <stdint.h>
#include <stdio.h>
#include <stddef.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#define PATH_SEP '\\'
#else
#define EXPORT __attribute__((visibility("default")))
#define PATH_SEP '/'
#endif

/* .NET marshals CharSet.Unicode strings as UTF-16 on every OS, so wide text is uint16_t here. */
size_t u16_len(const uint16_t *s);
uint16_t *u16_dup(const uint16_t *s);
char *u16_to_u8(const uint16_t *s);                     /* malloc'd, NULL on NULL */
uint16_t *u8_to_u16(const char *s, size_t len);         /* malloc'd, NUL-terminated */
char *str_dup(const char *s);
char *ansi_to_u8(const char *s);   /* CharSet.Ansi text: the ANSI code page on Windows, UTF-8 elsewhere */
char *env_u8(const char *name);    /* malloc'd value of an environment variable, NULL if unset */
char *path_join(const char *dir, const char *name);     /* malloc'd */

FILE *u8_fopen(const char *path, const char *mode);     /* UTF-8 path on every OS */
char *read_file(const char *path, size_t *len);         /* malloc'd, NUL-terminated; NULL if unreadable */
/* Folder holding the library that contains addr (UTF-8, malloc'd). */
char *module_dir(const void *addr);

#endif
