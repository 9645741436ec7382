/*
 * Stand-in for a serial device's modem-control lines (DTR, RTS, CTS, ...), for running the
 * serial link on a socat pseudo-terminal pair instead of a real port.
 *
 * A pseudo-terminal has no modem lines, so ioctl(TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) on it
 * fails with ENOTTY or EINVAL, and Mono's SerialPort.Open gives up. Loaded with LD_PRELOAD, this
 * object passes every ioctl to the real one; only where one of those four requests fails that
 * way does it answer from a word of line bits of its own. Every other call is unchanged.
 *
 * Build: gcc -shared -fPIC -o stubs/modemlines.so stubs/modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int ret = real_ioctl(fd, request, arg);
    if (ret == -1 && (errno == ENOTTY || errno == EINVAL) && arg != 0)
    {
        int *bits = (int *)arg;
        switch (request)
        {
        case TIOCMGET: *bits = modem_lines; return 0;
        case TIOCMSET: modem_lines = *bits; return 0;
        case TIOCMBIS: modem_lines |= *bits; return 0;
        case TIOCMBIC: modem_lines &= ~*bits; return 0;
        }
    }
    return ret;
}
