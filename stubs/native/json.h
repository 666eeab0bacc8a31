/* Compact JSON reader/writer for the PrivacyGuard.dll stand-in. Strings are held as UTF-8;
 * numbers keep their source text; the writer emits ASCII only (\uXXXX for the rest). */
#ifndef JSON_H
#define JSON_H

#include <stddef.h>

typedef enum { J_NULL, J_FALSE, J_TRUE, J_NUM, J_STR, J_ARR, J_OBJ } JType;

typedef struct JVal {
    JType type;
    char *str;              /* J_STR text, J_NUM source text */
    size_t n, cap;          /* J_ARR items / J_OBJ members */
    char **keys;            /* J_OBJ only */
    struct JVal **items;
} JVal;

JVal *json_parse(const char *text);                    /* NULL on a syntax error or no memory */
char *json_write(const JVal *v);                        /* malloc'd, NULL on no memory */
void json_free(JVal *v);
JVal *json_new(JType type);
JVal *json_str(const char *s);
JVal *json_clone(const JVal *v);
JVal *json_get(const JVal *obj, const char *key);       /* NULL if absent or obj not an object */
const char *json_get_str(const JVal *obj, const char *key);
int json_set(JVal *obj, const char *key, JVal *val);    /* takes val, replaces an old member */
int json_push(JVal *arr, JVal *val);                    /* takes val */

#endif
