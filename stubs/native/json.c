/* Compact JSON reader/writer for the PrivacyGuard.dll stand-in (see json.h). */
#include "json.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

JVal *json_new(JType type) {
    JVal *v = calloc(1, sizeof(JVal));
    if (v) v->type = type;
    return v;
}

void json_free(JVal *v) {
    if (!v) return;
    for (size_t i = 0; i < v->n; i++) {
        if (v->keys) free(v->keys[i]);
        json_free(v->items[i]);
    }
    free(v->keys);
    free(v->items);
    free(v->str);
    free(v);
}

static int grow(JVal *v) {
    if (v->n < v->cap) return 1;
    size_t cap = v->cap ? v->cap * 2 : 8;
    JVal **items = realloc(v->items, cap * sizeof(JVal *));
    if (!items) return 0;
    v->items = items;
    if (v->type == J_OBJ) {
        char **keys = realloc(v->keys, cap * sizeof(char *));
        if (!keys) return 0;
        v->keys = keys;
    }
    v->cap = cap;
    return 1;
}

int json_push(JVal *arr, JVal *val) {
    if (!val || !grow(arr)) { json_free(val); return 0; }
    arr->items[arr->n++] = val;
    return 1;
}

JVal *json_get(const JVal *obj, const char *key) {
    if (!obj || obj->type != J_OBJ) return NULL;
    for (size_t i = 0; i < obj->n; i++)
        if (strcmp(obj->keys[i], key) == 0) return obj->items[i];
    return NULL;
}

const char *json_get_str(const JVal *obj, const char *key) {
    JVal *v = json_get(obj, key);
    return v && v->type == J_STR ? v->str : NULL;
}

int json_set(JVal *obj, const char *key, JVal *val) {
    if (!val) return 0;
    for (size_t i = 0; i < obj->n; i++)
        if (strcmp(obj->keys[i], key) == 0) { json_free(obj->items[i]); obj->items[i] = val; return 1; }
    char *k = malloc(strlen(key) + 1);
    if (!k || !grow(obj)) { free(k); json_free(val); return 0; }
    strcpy(k, key);
    obj->keys[obj->n] = k;
    obj->items[obj->n++] = val;
    return 1;
}

JVal *json_str(const char *s) {
    JVal *v = json_new(J_STR);
    if (v && !(v->str = malloc(strlen(s) + 1))) { free(v); return NULL; }
    if (v) strcpy(v->str, s);
    return v;
}

JVal *json_clone(const JVal *v) {
    JVal *c = v->str ? json_str(v->str) : json_new(v->type);
    if (!c) return NULL;
    c->type = v->type;
    for (size_t i = 0; i < v->n; i++) {
        JVal *item = json_clone(v->items[i]);
        if (!(v->type == J_OBJ ? json_set(c, v->keys[i], item) : json_push(c, item))) { json_free(c); return NULL; }
    }
    return c;
}

/* ---- reader ---- */

static void ws(const char **p) {
    while (**p == ' ' || **p == '\t' || **p == '\r' || **p == '\n') (*p)++;
}

static void put_utf8(char **o, unsigned c) {
    if (c < 0x80) *(*o)++ = (char)c;
    else if (c < 0x800) { *(*o)++ = (char)(0xC0 | c >> 6); *(*o)++ = (char)(0x80 | (c & 0x3F)); }
    else if (c < 0x10000) { *(*o)++ = (char)(0xE0 | c >> 12); *(*o)++ = (char)(0x80 | (c >> 6 & 0x3F)); *(*o)++ = (char)(0x80 | (c & 0x3F)); }
    else { *(*o)++ = (char)(0xF0 | c >> 18); *(*o)++ = (char)(0x80 | (c >> 12 & 0x3F)); *(*o)++ = (char)(0x80 | (c >> 6 & 0x3F)); *(*o)++ = (char)(0x80 | (c & 0x3F)); }
}

static int hex4(const char *p, unsigned *c) {
    *c = 0;
    for (int i = 0; i < 4; i++) {
        char h = p[i];
        *c <<= 4;
        if (h >= '0' && h <= '9') *c |= (unsigned)(h - '0');
        else if (h >= 'a' && h <= 'f') *c |= (unsigned)(h - 'a' + 10);
        else if (h >= 'A' && h <= 'F') *c |= (unsigned)(h - 'A' + 10);
        else return 0;
    }
    return 1;
}

/* *p at the opening quote; returns the malloc'd UTF-8 text. */
static char *read_string(const char **p) {
    const char *s = ++*p;
    while (*s && *s != '"') s += (*s == '\\' && s[1]) ? 2 : 1;
    if (!*s) return NULL;
    char *r = malloc((size_t)(s - *p) + 1), *o = r;
    if (!r) return NULL;
    while (**p != '"') {
        char ch = *(*p)++;
        if (ch != '\\') { *o++ = ch; continue; }
        ch = *(*p)++;
        unsigned c, lo;
        switch (ch) {
        case 'b': *o++ = '\b'; break;
        case 'f': *o++ = '\f'; break;
        case 'n': *o++ = '\n'; break;
        case 'r': *o++ = '\r'; break;
        case 't': *o++ = '\t'; break;
        case 'u':
            if (!hex4(*p, &c)) { free(r); return NULL; }
            *p += 4;
            if (c >= 0xD800 && c < 0xDC00 && (*p)[0] == '\\' && (*p)[1] == 'u' && hex4(*p + 2, &lo) && lo >= 0xDC00 && lo < 0xE000) {
                c = 0x10000 + ((c - 0xD800) << 10) + (lo - 0xDC00);
                *p += 6;
            }
            put_utf8(&o, c);
            break;
        default: *o++ = ch; break;
        }
    }
    (*p)++;
    *o = 0;
    return r;
}

static JVal *read_value(const char **p) {
    JVal *v = NULL;
    ws(p);
    if (**p == '{' || **p == '[') {
        char close = **p == '{' ? '}' : ']';
        if (!(v = json_new(close == '}' ? J_OBJ : J_ARR))) return NULL;
        (*p)++;
        ws(p);
        if (**p == close) { (*p)++; return v; }
        for (;;) {
            ws(p);
            if (v->type == J_OBJ) {
                char *key = **p == '"' ? read_string(p) : NULL;
                ws(p);
                if (!key || **p != ':') { free(key); break; }
                (*p)++;
                JVal *item = read_value(p);
                int ok = item && json_set(v, key, item);
                free(key);
                if (!ok) break;
            } else if (!json_push(v, read_value(p))) break;
            ws(p);
            if (**p == ',') { (*p)++; continue; }
            if (**p == close) { (*p)++; return v; }
            break;
        }
        json_free(v);
        return NULL;
    }
    if (**p == '"') {
        char *s = read_string(p);
        if (s && (v = json_new(J_STR))) v->str = s; else free(s);
        return v;
    }
    static const char *words[] = {"null", "false", "true"};
    for (int i = 0; i < 3; i++)
        if (strncmp(*p, words[i], strlen(words[i])) == 0) { *p += strlen(words[i]); return json_new((JType)i); }
    const char *s = *p;
    if (*s == '-') s++;
    if (*s < '0' || *s > '9') return NULL;
    while ((*s >= '0' && *s <= '9') || *s == '.' || *s == 'e' || *s == 'E' || *s == '+' || *s == '-') s++;
    if ((v = json_new(J_NUM)) && (v->str = malloc((size_t)(s - *p) + 1))) {
        memcpy(v->str, *p, (size_t)(s - *p));
        v->str[s - *p] = 0;
    } else { free(v); v = NULL; }
    *p = s;
    return v;
}

JVal *json_parse(const char *text) {
    const char *p = text;
    if (strncmp(p, "\xEF\xBB\xBF", 3) == 0) p += 3;
    JVal *v = read_value(&p);
    if (v) ws(&p);
    if (v && *p) { json_free(v); v = NULL; }
    return v;
}

/* ---- writer ---- */

typedef struct { char *buf; size_t n, cap; int failed; } Out;

static void emit(Out *o, const char *s, size_t len) {
    if (o->failed) return;
    if (o->n + len + 1 > o->cap) {
        size_t cap = (o->n + len + 1) * 2;
        char *b = realloc(o->buf, cap);
        if (!b) { o->failed = 1; return; }
        o->buf = b;
        o->cap = cap;
    }
    memcpy(o->buf + o->n, s, len);
    o->n += len;
    o->buf[o->n] = 0;
}

static void emit_u(Out *o, unsigned c) {
    char h[12];
    sprintf(h, "\\u%04x", c & 0xFFFF);
    emit(o, h, 6);
}

static void write_string(Out *o, const char *s) {
    const unsigned char *p = (const unsigned char *)s;
    emit(o, "\"", 1);
    while (*p) {
        unsigned c = *p++;
        if (c == '"' || c == '\\') { char e[2] = {'\\', (char)c}; emit(o, e, 2); }
        else if (c >= 0x20 && c < 0x80) emit(o, (const char *)p - 1, 1);
        else if (c < 0x80) emit_u(o, c);
        else {
            int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
            if (more) c &= 0x3Fu >> more;
            while (more-- && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 0x3F);
            if (c >= 0x10000) { c -= 0x10000; emit_u(o, 0xD800 + (c >> 10)); emit_u(o, 0xDC00 + (c & 0x3FF)); }
            else emit_u(o, c);
        }
    }
    emit(o, "\"", 1);
}

static void write_value(Out *o, const JVal *v) {
    static const char *words[] = {"null", "false", "true"};
    switch (v->type) {
    case J_NULL: case J_FALSE: case J_TRUE: emit(o, words[v->type], strlen(words[v->type])); break;
    case J_NUM: emit(o, v->str, strlen(v->str)); break;
    case J_STR: write_string(o, v->str); break;
    case J_ARR: case J_OBJ:
        emit(o, v->type == J_OBJ ? "{" : "[", 1);
        for (size_t i = 0; i < v->n; i++) {
            if (i) emit(o, ",", 1);
            if (v->type == J_OBJ) { write_string(o, v->keys[i]); emit(o, ":", 1); }
            write_value(o, v->items[i]);
        }
        emit(o, v->type == J_OBJ ? "}" : "]", 1);
        break;
    }
}

char *json_write(const JVal *v) {
    Out o = {0};
    write_value(&o, v);
    if (o.failed) { free(o.buf); return NULL; }
    return o.buf;
}
