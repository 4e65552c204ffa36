/* Stand-in shim (LD_PRELOAD) for serial ports on a pseudo-terminal.
 * Mono's SerialPort sets and reads the modem lines (DTR, RTS, ...) with TIOCMGET/TIOCMSET/
 * TIOCMBIS/TIOCMBIC; a pty has no modem lines and answers ENOTTY, so Open throws. This shim
 * keeps the modem-line word per descriptor in memory when the kernel refuses, so the program's
 * own port code runs unchanged against a device stand-in on the other end of the pty. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines[1024];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real_ioctl(fd, request, arg);
    if (r == -1 && errno == ENOTTY && fd >= 0 && fd < 1024 && arg != 0) {
        int *bits = (int *)arg;
        switch (request) {
        case TIOCMGET: *bits = lines[fd]; return 0;
        case TIOCMSET: lines[fd] = *bits; return 0;
        case TIOCMBIS: lines[fd] |= *bits; return 0;
        case TIOCMBIC: lines[fd] &= ~*bits; return 0;
        }
    }
    return r;
}
