/* Stand-in for the Windows Script Host shell object behind ole32's CoCreateInstance, built as
 * libole32.so. CoCreateInstance knows one class, the shell object that GlobalFunc.CreateShortcut
 * names; any other gets REGDB_E_CLASSNOTREG. The shell object serves WshShell with CreateShortcut,
 * whose IWshShortcut keeps the five values set on it; Save writes them as plain "Name=value" lines
 * to the shortcut's path (reading \ as /), in place of the binary .lnk. The vtables follow the
 * member order of stubs/IWshRuntimeLibrary.cs; strings come as BSTRs (UTF-16). */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_FAIL ((int)0x80004005)
#define E_NOINTERFACE ((int)0x80004002)
#define REGDB_E_CLASSNOTREG ((int)0x80040154)

typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;

static const GUID CLSID_WshShell = { 0x72C24DD5, 0xD70A, 0x438B, { 0x8A, 0x42, 0x98, 0x42, 0x4B, 0x88, 0xAF, 0xB8 } };
static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 } };
static const GUID IID_WshShell = { 0x41904400, 0xBE18, 0x11D3, { 0xA2, 0x8B, 0x00, 0x10, 0x4B, 0xC3, 0x50, 0x90 } };
static const GUID IID_IWshShortcut = { 0xF935DC23, 0x1CF0, 0x11D0, { 0xAD, 0xB9, 0x00, 0xC0, 0x4F, 0xD5, 0x8A, 0x0B } };

enum { ARGUMENTS, DESCRIPTION, TARGET_PATH, WORKING_DIRECTORY, VALUES };
static const char *names[VALUES] = { "Arguments", "Description", "TargetPath", "WorkingDirectory" };

typedef struct
{
    void **vtbl;
    const GUID *iid;
    int refs;
    char *path, *values[VALUES];
    int windowStyle;
} Object;

static char *utf8(const uint16_t *bstr)
{
    size_t units = 0, in, out;
    char *text, *from, *to;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");

    while (bstr != NULL && bstr[units]) units++;
    in = units * 2;
    out = units * 3;
    from = (char *)bstr;
    to = text = calloc(out + 1, 1);
    iconv(cd, &from, &in, &to, &out);
    iconv_close(cd);
    return text;
}

static int QueryInterface(Object *self, const GUID *iid, void **out)
{
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) != 0 && memcmp(iid, self->iid, sizeof(GUID)) != 0)
    {
        *out = NULL;
        return E_NOINTERFACE;
    }
    self->refs++;
    *out = self;
    return S_OK;
}

static unsigned AddRef(Object *self)
{
    return ++self->refs;
}

static unsigned Release(Object *self)
{
    int i;

    if (--self->refs > 0) return self->refs;
    for (i = 0; i < VALUES; i++) free(self->values[i]);
    free(self->path);
    free(self);
    return 0;
}

static void set(Object *self, int which, const uint16_t *bstr)
{
    free(self->values[which]);
    self->values[which] = utf8(bstr);
}

static int put_Arguments(Object *self, const uint16_t *bstr) { set(self, ARGUMENTS, bstr); return S_OK; }
static int put_Description(Object *self, const uint16_t *bstr) { set(self, DESCRIPTION, bstr); return S_OK; }
static int put_TargetPath(Object *self, const uint16_t *bstr) { set(self, TARGET_PATH, bstr); return S_OK; }
static int put_WindowStyle(Object *self, int style) { self->windowStyle = style; return S_OK; }
static int put_WorkingDirectory(Object *self, const uint16_t *bstr) { set(self, WORKING_DIRECTORY, bstr); return S_OK; }

static int Save(Object *self)
{
    FILE *f = fopen(self->path, "w");
    int i, failed;

    if (f == NULL) return E_FAIL;
    for (i = 0; i < VALUES; i++) fprintf(f, "%s=%s\n", names[i], self->values[i] ? self->values[i] : "");
    fprintf(f, "WindowStyle=%d\n", self->windowStyle);
    failed = ferror(f);
    return fclose(f) != 0 || failed ? E_FAIL : S_OK;
}

static void *shortcutVtbl[] = { QueryInterface, AddRef, Release, put_Arguments, put_Description,
                                put_TargetPath, put_WindowStyle, put_WorkingDirectory, Save };

static Object *create(void **vtbl, const GUID *iid)
{
    Object *self = calloc(1, sizeof(Object));

    self->vtbl = vtbl;
    self->iid = iid;
    self->refs = 1;
    return self;
}

static int CreateShortcut(Object *self, const uint16_t *pathLink, Object **out)
{
    char *p;

    *out = create(shortcutVtbl, &IID_IWshShortcut);
    (*out)->path = utf8(pathLink);
    for (p = (*out)->path; *p; p++) if (*p == '\\') *p = '/';
    return S_OK;
}

static void *shellVtbl[] = { QueryInterface, AddRef, Release, CreateShortcut };

int CoCreateInstance(const GUID *clsid, void *outer, unsigned context, const GUID *iid, void **out)
{
    Object *shell;
    int result;

    *out = NULL;
    if (memcmp(clsid, &CLSID_WshShell, sizeof(GUID)) != 0) return REGDB_E_CLASSNOTREG;
    shell = create(shellVtbl, &IID_WshShell);
    result = QueryInterface(shell, iid, out);
    Release(shell);
    return result;
}
