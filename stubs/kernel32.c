/* Stand-in for kernel32's WritePrivateProfileString, built as libkernel32.so. It sets key=value in
 * [section] of the INI file (reading \ as /): the key's line is replaced where the section has it,
 * else the key is added after the section's last line, else the section and the key are added at
 * the end. Every other line stays. It returns nonzero on success. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Whether s, after blanks, holds name, then blanks, then stop (case as Windows: ignored). */
static int named(const char *s, const char *name, char stop)
{
    size_t n = strlen(name);

    s += strspn(s, " \t");
    if (strncasecmp(s, name, n) != 0) return 0;
    s += n;
    return s[strspn(s, " \t")] == stop;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char *path = strdup(file), *text, *line, *next, *s, *p;
    long size = 0, start = -1, stop = -1;
    int in = 0, added, written;
    FILE *f;

    for (p = path; *p; p++) if (*p == '\\') *p = '/';
    f = fopen(path, "rb");
    if (f != NULL && fseek(f, 0, SEEK_END) == 0) size = ftell(f);
    text = calloc(size + 1, 1);
    if (f != NULL)
    {
        rewind(f);
        size = fread(text, 1, size, f);
        fclose(f);
    }

    /* start and stop bound the text that the key's line replaces. */
    for (line = text; *line; line = next)
    {
        next = line + strcspn(line, "\n");
        if (*next) next++;
        s = line + strspn(line, " \t");
        if (*s == '[')
        {
            if (start >= 0) break;
            in = named(s + 1, section, ']');
            if (in) start = stop = next - text;
        }
        else if (in && named(s, key, '='))
        {
            start = line - text;
            stop = next - text;
            break;
        }
        else if (in && *s != '\r' && *s != '\n' && *s) start = stop = next - text;
    }

    f = fopen(path, "wb");
    if (f == NULL)
    {
        free(path);
        free(text);
        return 0;
    }
    added = start < 0;
    if (added) start = stop = size;
    fwrite(text, 1, start, f);
    if (start > 0 && text[start - 1] != '\n') fputs("\r\n", f);
    if (added) fprintf(f, "[%s]\r\n", section);
    fprintf(f, "%s=%s\r\n", key, value);
    fwrite(text + stop, 1, size - stop, f);
    written = !ferror(f);
    written = fclose(f) == 0 && written;
    free(path);
    free(text);
    return written;
}
