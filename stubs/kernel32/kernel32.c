/* Stand-in for Windows' kernel32 GetPrivateProfileString (INI reading), so the
 * mod's settings load under Mono on Linux. Mono loads this as libkernel32.so
 * when it sits beside the assembly whose [DllImport("kernel32")] needs it.
 * Strings are UTF-16 (CharSet.Unicode); the INI file itself is read as UTF-8. */
#define _POSIX_C_SOURCE 200809L /* for getline */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* UTF-16 (NULL = empty) -> newly malloc'd UTF-8 string. */
static char *to_utf8(const uint16_t *s)
{
    size_t n = 0, i = 0;
    while (s && s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    if (!out) return NULL;
    for (; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* Copy UTF-8 text s into the UTF-16 buffer: at most size-1 units plus a zero. */
static int put_utf8(uint16_t *buf, int size, const char *s)
{
    const unsigned char *p = (const unsigned char *)s;
    int n = 0;
    if (!buf || size <= 0) return 0;
    while (*p && n < size - 1) {
        uint32_t c = *p++;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (extra) c &= 0x3F >> extra;
        for (; extra && (*p & 0xC0) == 0x80; extra--) c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            if (n + 2 > size - 1) break;
            c -= 0x10000;
            buf[n++] = (uint16_t)(0xD800 + (c >> 10));
            c = 0xDC00 + (c & 0x3FF);
        }
        buf[n++] = (uint16_t)c;
    }
    buf[n] = 0;
    return n;
}

/* Trim spaces/tabs at both ends, in place; returns the new start. */
static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t') s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t')) e--;
    *e = 0;
    return s;
}

/* ASCII case-insensitive equality. */
static int same(const char *a, const char *b)
{
    for (; *a && *b; a++, b++) {
        char x = *a >= 'A' && *a <= 'Z' ? *a + 32 : *a;
        char y = *b >= 'A' && *b <= 'Z' ? *b + 32 : *b;
        if (x != y) return 0;
    }
    return *a == *b;
}

int GetPrivateProfileString(const uint16_t *section, const uint16_t *key, const uint16_t *def,
                            uint16_t *buf, int size, const uint16_t *path)
{
    char *sec = to_utf8(section), *k = to_utf8(key), *file = to_utf8(path), *line = NULL;
    char *d = to_utf8(def);
    size_t cap = 0;
    int in_section = 0, first = 1, result = -1;
    FILE *f = (sec && k && file && section && key) ? fopen(file, "rb") : NULL;

    while (f && result < 0 && getline(&line, &cap, f) != -1) {
        char *s = line, *eq;
        if (first && (unsigned char)s[0] == 0xEF && (unsigned char)s[1] == 0xBB && (unsigned char)s[2] == 0xBF)
            s += 3; /* UTF-8 byte order mark */
        first = 0;
        s[strcspn(s, "\r\n")] = 0;
        s = trim(s);
        if (*s == ';' || *s == 0) continue;
        if (*s == '[') {
            char *end = strchr(s, ']');
            if (end) *end = 0;
            in_section = same(trim(s + 1), sec);
        } else if (in_section && (eq = strchr(s, '=')) != NULL) {
            *eq = 0;
            if (same(trim(s), k))
                result = put_utf8(buf, size, trim(eq + 1));
        }
    }
    if (result < 0) /* missing file, section or key: use the default */
        result = put_utf8(buf, size, d ? d : "");
    if (f) fclose(f);
    free(line); free(sec); free(k); free(file); free(d);
    return result;
}
