/* Stand-in shim (LD_PRELOAD) for Windows path separators in image files.
 * The code joins file names as AppPath + "\\" + name. MONO_IOMAP=all maps such paths for
 * Mono's own file calls, but images are opened by libgdiplus through fopen, which MONO_IOMAP
 * does not reach: this shim turns backslashes into slashes in the paths given to fopen. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

static const char *unix_path(const char *path, char *buf, size_t size)
{
    if (path == NULL || strchr(path, '\\') == NULL || strlen(path) >= size)
        return path;
    size_t i;
    for (i = 0; path[i]; i++)
        buf[i] = path[i] == '\\' ? '/' : path[i];
    buf[i] = 0;
    return buf;
}

FILE *fopen(const char *path, const char *mode)
{
    static FILE *(*real_fopen)(const char *, const char *);
    char buf[4096];
    if (!real_fopen)
        real_fopen = (FILE *(*)(const char *, const char *))dlsym(RTLD_NEXT, "fopen");
    return real_fopen(unix_path(path, buf, sizeof buf), mode);
}

FILE *fopen64(const char *path, const char *mode)
{
    static FILE *(*real_fopen64)(const char *, const char *);
    char buf[4096];
    if (!real_fopen64)
        real_fopen64 = (FILE *(*)(const char *, const char *))dlsym(RTLD_NEXT, "fopen64");
    return real_fopen64(unix_path(path, buf, sizeof buf), mode);
}
