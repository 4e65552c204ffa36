/* Stand-in (LD_PRELOAD) for the Windows shell's "open a document" step of Process.Start.
 * On Windows, Process.Start(FileName = a document) hands the document to the program registered
 * for its type. Mono 6.8 on Linux looks up xdg-open on PATH for that, but never runs it: for an
 * existing file without the execute bit its Process.Start throws Win32Exception "Access denied".
 * This shim makes Mono's own start path go on: a regular file with no execute bit counts as
 * startable (access X_OK), and starting it (execve) runs `xdg-open DOCUMENT` found on PATH
 * instead, as the shell's association would. stubs/opener/xdg-open is the stand-in opener. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <sys/stat.h>
#include <unistd.h>

static int is_document(const char *path)
{
    struct stat st;
    return path && stat(path, &st) == 0 && S_ISREG(st.st_mode) && (st.st_mode & 0111) == 0;
}

int access(const char *path, int mode)
{
    static int (*real_access)(const char *, int);
    if (!real_access)
        real_access = (int (*)(const char *, int))dlsym(RTLD_NEXT, "access");
    int r = real_access(path, mode);
    if (r == -1 && errno == EACCES && (mode & X_OK) && is_document(path))
        return 0;
    return r;
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    static int (*real_execve)(const char *, char *const[], char *const[]);
    if (!real_execve)
        real_execve = (int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve");
    if (is_document(path)) {
        char *const open_argv[] = { "xdg-open", (char *)path, 0 };
        return execvpe("xdg-open", open_argv, envp);
    }
    return real_execve(path, argv, envp);
}
