/* Stand-in for shell32's SHGetFolderPath, built as libshell32.so. It knows one folder, the
 * all-users Startup folder (CSIDL_COMMON_STARTUP): $ALLUSERSPROFILE/Microsoft/Windows/Start
 * Menu/Programs/Startup, made where it is missing, as Windows always has it. For any other folder
 * it fails with an empty path. */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

#define CSIDL_COMMON_STARTUP 0x18
#define MAX_PATH 260
#define E_FAIL ((int)0x80004005)

int SHGetFolderPath(void *owner, int folder, void *token, unsigned flags, char *path)
{
    const char *root = getenv("ALLUSERSPROFILE");
    char *p;

    if (folder != CSIDL_COMMON_STARTUP || root == NULL || snprintf(path, MAX_PATH,
            "%s/Microsoft/Windows/Start Menu/Programs/Startup", root) >= MAX_PATH)
    {
        path[0] = 0;
        return E_FAIL;
    }

    for (p = path + 1; *p; p++)
    {
        if (*p != '/') continue;
        *p = 0;
        mkdir(path, 0755);
        *p = '/';
    }
    if (mkdir(path, 0755) != 0 && errno != EEXIST)
    {
        path[0] = 0;
        return E_FAIL;
    }
    return 0;
}
