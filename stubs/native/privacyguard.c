/* Stand-in for the product's native PrivacyGuard.dll (003 DllExports/PrivacyGuard.cs). It changes
 * no Windows setting: it serves the settings catalogue PrivacyGuardConfig.json shipped beside it,
 * keeps each SID's settings state in PrivacyState.<SID>.json (beside it, or in the folder named by
 * the PRIVACYGUARD_STATE_DIR environment variable), merging the settings setState sends by ids,
 * and lists the files of an element's "makeFileList" action from the folder its catalogue names.
 * Buffers are ANSI JSON (ASCII here) released with privacyGuardUtility_freeBuffer; every entry
 * point answers a code of PrivacyGuard.ExportedFunctionReturnValue. */
#include "json.h"
#include "native_util.h"
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#ifndef _WIN32
#include <dirent.h>
#include <sys/stat.h>
#else
#include <windows.h>
#endif

enum {
    Success = 0, InvalidFormat = 1, ElementNotFound = 2, ErrorReadingFile = 3, ErrorWritngFile = 4,
    InvalidFunction = 7, InvalidFunctionResult = 8, NoActionFound = 9, NoMemory = 10
};

static const char ConfigFileName[] = "PrivacyGuardConfig.json";
static const char StateDirVariable[] = "PRIVACYGUARD_STATE_DIR";
static const char FunctionMakeFileList[] = "makeFileList";

/* The settings tree: each level's list and the member that identifies its items. */
static const char *const Tree[3][2] = {{"categories", "categoryId"}, {"groups", "groupId"}, {"elements", "elementId"}};
/* Lists merged item by item (as the DAL classes merge them), by the id member. */
static const char *const MergedLists[][2] = {
    {"categories", "categoryId"}, {"groups", "groupId"}, {"elements", "elementId"},
    {"radioButtons", "buttonId"}, {"actions", "actionType"}};
/* What getState reports of the catalogue at each level before any change is saved. */
static const char *const StateMembers[4][3] = {
    {"categories"}, {"categoryId", "groups"}, {"groupId", "elements"}, {"elementId", "state", "radioButton"}};

static JVal *find_by_id(const JVal *list, const char *idKey, const char *id) {
    if (!list || list->type != J_ARR || !id) return NULL;
    for (size_t i = 0; i < list->n; i++) {
        const char *itemId = json_get_str(list->items[i], idKey);
        if (itemId && strcmp(itemId, id) == 0) return list->items[i];
    }
    return NULL;
}

static int merge(JVal *dst, const JVal *src);

static int merge_list(JVal *dst, const JVal *src, const char *idKey) {
    for (size_t i = 0; i < src->n; i++) {
        JVal *d = find_by_id(dst, idKey, json_get_str(src->items[i], idKey));
        if (d ? !merge(d, src->items[i]) : !json_push(dst, json_clone(src->items[i]))) return 0;
    }
    return 1;
}

/* Members of src replace those of dst; objects merge member by member, MergedLists by ids. */
static int merge(JVal *dst, const JVal *src) {
    if (dst->type != J_OBJ || src->type != J_OBJ) return 1;
    for (size_t i = 0; i < src->n; i++) {
        const char *key = src->keys[i], *idKey = NULL;
        const JVal *s = src->items[i];
        JVal *d = json_get(dst, key);
        for (size_t k = 0; k < sizeof MergedLists / sizeof MergedLists[0]; k++)
            if (strcmp(MergedLists[k][0], key) == 0) idKey = MergedLists[k][1];
        int ok = (d && idKey && d->type == J_ARR && s->type == J_ARR) ? merge_list(d, s, idKey)
               : (d && d->type == J_OBJ && s->type == J_OBJ) ? merge(d, s)
               : json_set(dst, key, json_clone(s));
        if (!ok) return 0;
    }
    return 1;
}

/* Every category, group and element of in is one of known's. */
static int ids_known(const JVal *known, const JVal *in, int level) {
    const JVal *list = level < 3 ? json_get(in, Tree[level][0]) : NULL;
    int rc = Success;
    if (!list) return Success;
    if (list->type != J_ARR) return InvalidFormat;
    for (size_t i = 0; rc == Success && i < list->n; i++) {
        const JVal *k = find_by_id(json_get(known, Tree[level][0]), Tree[level][1], json_get_str(list->items[i], Tree[level][1]));
        rc = k ? ids_known(k, list->items[i], level + 1) : ElementNotFound;
    }
    return rc;
}

static JVal *state_of(const JVal *src, int level) {
    JVal *r = json_new(J_OBJ);
    for (int k = 0; r && k < 3 && StateMembers[level][k]; k++) {
        const JVal *v = json_get(src, StateMembers[level][k]);
        JVal *c = NULL;
        if (!v) continue;
        if (level < 3 && v->type == J_ARR) {
            c = json_new(J_ARR);
            for (size_t i = 0; c && i < v->n; i++)
                if (!json_push(c, state_of(v->items[i], level + 1))) { json_free(c); c = NULL; }
        } else c = json_clone(v);
        if (!json_set(r, StateMembers[level][k], c)) { json_free(r); r = NULL; }
    }
    return r;
}

static char *library_dir(void) {
    return module_dir((const void *)&state_of);
}

/* Reads a JSON object file; a missing file gives {} when missingIsEmpty. */
static int load(const char *path, int missingIsEmpty, JVal **out) {
    *out = NULL;
    if (!path) return NoMemory;
    errno = 0;
    char *text = read_file(path, NULL);
    if (!text) {
        if (missingIsEmpty && errno == ENOENT) return (*out = json_new(J_OBJ)) ? Success : NoMemory;
        return errno == ENOMEM ? NoMemory : ErrorReadingFile;
    }
    *out = json_parse(text);
    free(text);
    if (*out && (*out)->type == J_OBJ) return Success;
    json_free(*out);
    *out = NULL;
    return InvalidFormat;
}

static int load_catalogue(JVal **out) {
    char *dir = library_dir(), *path = dir ? path_join(dir, ConfigFileName) : NULL;
    int rc = load(path, 0, out);
    free(dir);
    free(path);
    return rc;
}

static char *state_path(const char *sid) {
    char *dir = env_u8(StateDirVariable), *name = malloc(strlen(sid) + 20), *path = NULL;
    if (!dir || !*dir) { free(dir); dir = library_dir(); }
    if (dir && name) {
        char *p = name + sprintf(name, "PrivacyState.");
        for (; *sid; sid++) {
            char c = *sid;
            *p++ = ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_') ? c : '_';
        }
        strcpy(p, ".json");
        path = path_join(dir, name);
    }
    free(dir);
    free(name);
    return path;
}

/* The SID's saved state ({} before the first save); *path receives the file's path if asked. */
static int load_state(const char *sid, JVal **out, char **path) {
    char *p = state_path(sid);
    int rc = load(p, 1, out);
    if (path) *path = p; else free(p);
    return rc;
}

/* Hands text out as the caller's buffer. */
static int answer(const JVal *v, char **ppBf, intptr_t *pBfSize) {
    char *text = json_write(v);
    if (!text) return NoMemory;
    *ppBf = text;
    *pBfSize = (intptr_t)strlen(text);
    return Success;
}

static int parse_input(const char *pBf, JVal **out) {
    char *text = ansi_to_u8(pBf);
    *out = text ? json_parse(text) : NULL;
    free(text);
    if (*out && (*out)->type == J_OBJ) return Success;
    json_free(*out);
    *out = NULL;
    return InvalidFormat;
}

/* The catalogue with the SID's saved state merged in. */
EXPORT intptr_t privacyGuardUtility_getConfig(const char *szSid, char **ppBf, intptr_t *pBfSize) {
    JVal *catalogue = NULL, *state = NULL;
    if (!szSid || !*szSid || !ppBf || !pBfSize) return InvalidFormat;
    int rc = load_catalogue(&catalogue);
    if (rc == Success) rc = load_state(szSid, &state, NULL);
    if (rc == Success) rc = merge(catalogue, state) ? answer(catalogue, ppBf, pBfSize) : NoMemory;
    json_free(catalogue);
    json_free(state);
    return rc;
}

/* The SID's settings state: each catalogue element's id, state and radio button as shipped,
 * with everything setState saved for the SID merged in. */
EXPORT intptr_t privacyGuardUtility_getState(const char *szSid, char **ppBf, intptr_t *pBfSize) {
    JVal *catalogue = NULL, *current = NULL, *state = NULL;
    if (!szSid || !*szSid || !ppBf || !pBfSize) return InvalidFormat;
    int rc = load_catalogue(&catalogue);
    if (rc == Success) rc = (current = state_of(catalogue, 0)) ? Success : NoMemory;
    if (rc == Success) rc = load_state(szSid, &state, NULL);
    if (rc == Success) rc = merge(current, state) ? answer(current, ppBf, pBfSize) : NoMemory;
    json_free(catalogue);
    json_free(current);
    json_free(state);
    return rc;
}

/* Merges pBf (a whole tree or a one-element tree) into the SID's saved state by ids: only its
 * settings (the members getState reports), so names and presets stay the catalogue's. */
EXPORT intptr_t privacyGuardUtility_setState(const char *szSid, const char *pBf, int bfSize) {
    JVal *in = NULL, *catalogue = NULL, *state = NULL, *settings = NULL;
    char *path = NULL, *text = NULL;
    if (!szSid || !*szSid || !pBf || bfSize < 0) return InvalidFormat;
    int rc = parse_input(pBf, &in);
    if (rc == Success) rc = load_catalogue(&catalogue);
    if (rc == Success) rc = ids_known(catalogue, in, 0);
    if (rc == Success) rc = (settings = state_of(in, 0)) ? Success : NoMemory;
    if (rc == Success) rc = load_state(szSid, &state, &path);
    if (rc == Success) rc = (merge(state, settings) && (text = json_write(state))) ? Success : NoMemory;
    if (rc == Success) {
        FILE *f = u8_fopen(path, "wb");
        size_t n = strlen(text);
        int written = f && fwrite(text, 1, n, f) == n;
        if (f && fclose(f) != 0) written = 0;
        if (!written) rc = ErrorWritngFile;
    }
    free(path);
    free(text);
    json_free(in);
    json_free(settings);
    json_free(catalogue);
    json_free(state);
    return rc;
}

/* %NAME% replaced by the environment variable's value; relative to the library's folder. */
static char *expand_folder(const char *folder) {
    size_t cap = strlen(folder) + 1;
    char *r = malloc(cap), *o = r;
    for (const char *p = folder; r && *p;) {
        const char *close = *p == '%' ? strchr(p + 1, '%') : NULL;
        char *name = close ? malloc((size_t)(close - p)) : NULL, *value = NULL;
        if (name) {
            memcpy(name, p + 1, (size_t)(close - p - 1));
            name[close - p - 1] = 0;
            value = env_u8(name);
            free(name);
        }
        if (!value) { *o++ = *p++; continue; }
        size_t at = (size_t)(o - r), n = strlen(value);
        char *g = realloc(r, cap += n);
        if (g) { r = g; o = r + at; memcpy(o, value, n); o += n; p = close + 1; } else { free(r); r = NULL; }
        free(value);
    }
    if (!r) return NULL;
    *o = 0;
#ifdef _WIN32
    int absolute = (r[0] && r[1] == ':') || (r[0] == '\\' && r[1] == '\\');
#else
    for (char *c = r; *c; c++) if (*c == '\\') *c = '/';
    int absolute = r[0] == '/';
#endif
    if (absolute) return r;
    char *dir = library_dir(), *joined = dir ? path_join(dir, r) : NULL;
    free(dir);
    free(r);
    return joined;
}

/* Adds the files under dir (all levels) to files; a missing folder holds none. */
static int list_files(const char *dir, JVal *files) {
#ifdef _WIN32
    char *pattern = path_join(dir, "*");
    uint16_t *wpattern = pattern ? u8_to_u16(pattern, strlen(pattern)) : NULL;
    WIN32_FIND_DATAW fd;
    HANDLE h = wpattern ? FindFirstFileW((const wchar_t *)wpattern, &fd) : INVALID_HANDLE_VALUE;
    DWORD error = GetLastError();
    free(pattern);
    free(wpattern);
    if (h == INVALID_HANDLE_VALUE) return error == ERROR_FILE_NOT_FOUND || error == ERROR_PATH_NOT_FOUND;
    do {
        char *name = u16_to_u8((const uint16_t *)fd.cFileName), *path;
        if (name && strcmp(name, ".") && strcmp(name, "..") && (path = path_join(dir, name))) {
            if (!(fd.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY)) json_push(files, json_str(path));
            else if (!(fd.dwFileAttributes & FILE_ATTRIBUTE_REPARSE_POINT)) list_files(path, files);
            free(path);
        }
        free(name);
    } while (FindNextFileW(h, &fd));
    FindClose(h);
#else
    DIR *d = opendir(dir);
    struct dirent *e;
    struct stat st;
    if (!d) return errno == ENOENT;
    while ((e = readdir(d)) != NULL) {
        char *path;
        if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..") || !(path = path_join(dir, e->d_name))) continue;
        if (lstat(path, &st) == 0) {
            if (S_ISDIR(st.st_mode)) list_files(path, files);
            else json_push(files, json_str(path));
        }
        free(path);
    }
    closedir(d);
#endif
    return 1;
}

static int by_text(const void *a, const void *b) {
    return strcmp((*(JVal *const *)a)->str, (*(JVal *const *)b)->str);
}

/* pBfIn is the hierarchical path of one action (category, group, element, action type); the
 * answer is {"files":[...]} from the folder of the catalogue action's makeFileList function. */
EXPORT intptr_t privacyGuardUtility_performActions(const char *szSid, const char *pBfIn, int bfSInSize, char **pBfOut, intptr_t *bfSOutSize) {
    JVal *in = NULL, *catalogue = NULL, *result = NULL, *files = NULL;
    if (!szSid || !*szSid || !pBfIn || bfSInSize < 0 || !pBfOut || !bfSOutSize) return InvalidFormat;
    int rc = parse_input(pBfIn, &in);
    if (rc == Success) rc = load_catalogue(&catalogue);
    const JVal *known = catalogue, *step = in;
    for (int level = 0; rc == Success && level < 3; level++) {
        const JVal *list = json_get(step, Tree[level][0]);
        if (!list || list->type != J_ARR || list->n < 1) { rc = InvalidFormat; break; }
        step = list->items[0];
        known = find_by_id(json_get(known, Tree[level][0]), Tree[level][1], json_get_str(step, Tree[level][1]));
        if (!known) rc = ElementNotFound;
    }
    if (rc == Success) {
        const JVal *actions = json_get(step, "actions");
        const char *type = (actions && actions->type == J_ARR && actions->n) ? json_get_str(actions->items[0], "actionType") : NULL;
        const JVal *action = find_by_id(json_get(known, "actions"), "actionType", type ? type : "perform");
        const JVal *function = action ? json_get(action, "function") : NULL;
        const char *name = json_get_str(function, "name"), *folder = json_get_str(function, "folder");
        char *dir = NULL;
        if (!action) rc = NoActionFound;
        else if (!name || strcmp(name, FunctionMakeFileList) || !folder) rc = InvalidFunction;
        else if (!(dir = expand_folder(folder)) || !(files = json_new(J_ARR)) || !(result = json_new(J_OBJ))) rc = NoMemory;
        else if (!list_files(dir, files)) rc = InvalidFunctionResult;
        free(dir);
    }
    if (rc == Success) {
        if (files->n) qsort(files->items, files->n, sizeof(JVal *), by_text);
        rc = json_set(result, "files", files) ? answer(result, pBfOut, bfSOutSize) : NoMemory;
        files = NULL;
    }
    json_free(files);
    json_free(result);
    json_free(in);
    json_free(catalogue);
    return rc;
}

EXPORT intptr_t privacyGuardUtility_freeBuffer(void *pBf) {
    free(pBf);
    return Success;
}
