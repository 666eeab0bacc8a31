/* Stand-in for the product's native langfile2.dll (005 DllExports/LangFile2.cs): loads a language
 * file in the format StringLocalizer writes and reads (UTF-8 text, "//" comment lines, section
 * header lines, entries written as "original"= on one line and "translation" on the next, or
 * "original"="translation" on one line) and answers the translation of an original text.
 * Dictionaries are numbered from 1; the number is the handle lfLoadLang hands back. */
#include "native_util.h"
#include <stdlib.h>
#include <string.h>

typedef struct { uint16_t *key, *value; } Entry;
typedef struct { Entry *entries; size_t count; int used; } Dict;

#define MAX_DICTS 64
static Dict dicts[MAX_DICTS];

static void dict_free(Dict *d) {
    for (size_t i = 0; i < d->count; i++) { free(d->entries[i].key); free(d->entries[i].value); }
    free(d->entries);
    memset(d, 0, sizeof *d);
}

static int dict_add(Dict *d, const char *key, size_t klen, const char *value, size_t vlen) {
    Entry *e = realloc(d->entries, (d->count + 1) * sizeof(Entry));
    if (!e) return 0;
    d->entries = e;
    e[d->count].key = u8_to_u16(key, klen);
    e[d->count].value = u8_to_u16(value, vlen);
    d->count++;
    return e[d->count - 1].key && e[d->count - 1].value;
}

/* Text between the first quote of s and the quote that closes the key: a quote followed by
 * optional blanks and '='. Returns a pointer just past the '=' or NULL. */
static const char *split_key(const char *s, const char *end, const char **key, size_t *klen) {
    for (const char *q = s + 1; q < end; q++) {
        if (*q != '"') continue;
        const char *p = q + 1;
        while (p < end && (*p == ' ' || *p == '\t')) p++;
        if (p < end && *p == '=') { *key = s + 1; *klen = (size_t)(q - s - 1); return p + 1; }
    }
    return NULL;
}

/* A quoted value: from its first to its last quote. */
static int quoted(const char *s, const char *end, const char **val, size_t *vlen) {
    while (s < end && (*s == ' ' || *s == '\t')) s++;
    while (end > s && (end[-1] == ' ' || end[-1] == '\t')) end--;
    if (end - s < 2 || *s != '"' || end[-1] != '"') return 0;
    *val = s + 1;
    *vlen = (size_t)(end - s - 2);
    return 1;
}

static int parse(Dict *d, const char *text, size_t len) {
    const char *p = text, *end = text + len, *key = NULL;
    size_t klen = 0;
    if (len >= 3 && memcmp(p, "\xEF\xBB\xBF", 3) == 0) p += 3;
    while (p < end) {
        const char *eol = memchr(p, '\n', (size_t)(end - p)), *s = p, *e;
        if (!eol) eol = end;
        e = eol;
        p = eol + 1;
        while (s < e && (*s == ' ' || *s == '\t')) s++;
        while (e > s && (e[-1] == '\r' || e[-1] == ' ' || e[-1] == '\t')) e--;
        if (s == e || (e - s >= 2 && s[0] == '/' && s[1] == '/')) continue;
        const char *val, *rest;
        size_t vlen;
        if (key && quoted(s, e, &val, &vlen)) {          /* value line of a pending "key"= */
            if (!dict_add(d, key, klen, val, vlen)) return 0;
            key = NULL;
        } else if (*s == '"' && (rest = split_key(s, e, &key, &klen)) != NULL) {
            if (quoted(rest, e, &val, &vlen)) {           /* "key"="value" on one line */
                if (!dict_add(d, key, klen, val, vlen)) return 0;
                key = NULL;
            }
        } else {
            key = NULL;                                   /* section header or other text */
        }
    }
    return 1;
}

static Dict *dict_at(intptr_t h) {
    return (h >= 1 && h <= MAX_DICTS && dicts[h - 1].used) ? &dicts[h - 1] : NULL;
}

/* Loads the language file; on success *phDict receives the dictionary handle. */
EXPORT int lfLoadLang(const uint16_t *path, intptr_t *phDict) {
    char *u8path = u16_to_u8(path);
    size_t len;
    char *text = u8path ? read_file(u8path, &len) : NULL;
    free(u8path);
    if (!text || !phDict) { free(text); return 0; }
    int slot = 0;
    while (slot < MAX_DICTS && dicts[slot].used) slot++;
    int ok = slot < MAX_DICTS;
    if (ok) {
        dicts[slot].used = 1;
        ok = parse(&dicts[slot], text, len);
        if (ok) *phDict = slot + 1; else dict_free(&dicts[slot]);
    }
    free(text);
    return ok;
}

/* Drops the dictionary; its handle no longer translates. */
EXPORT void lfReset(intptr_t hDict) {
    Dict *d = dict_at(hDict);
    if (d) dict_free(d);
}

/* The translation of key, or NULL when the dictionary holds none. The returned text is also
 * handed out in *bufferToBeFree, for FreeBuffer. */
EXPORT uint16_t *lfTranslateStrCompatW(intptr_t hDict, const uint16_t *key, uint16_t **bufferToBeFree) {
    Dict *d = dict_at(hDict);
    if (!d || !key) return NULL;
    for (size_t i = 0; i < d->count; i++) {
        const uint16_t *a = d->entries[i].key, *b = key;
        while (*a && *a == *b) a++, b++;
        if (*a == *b) {
            uint16_t *r = u16_dup(d->entries[i].value);
            if (bufferToBeFree) *bufferToBeFree = r;
            return r;
        }
    }
    return NULL;
}

EXPORT int FreeBuffer(void *pBuffer) {
    free(pBuffer);
    return 1;
}
