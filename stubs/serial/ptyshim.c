/*
 * Serial-line shim, loaded with LD_PRELOAD: lets Mono's SerialPort open a pseudo-terminal.
 * SerialPort sets DTR and RTS with the modem-line ioctls, which a pseudo-terminal refuses
 * ("Inappropriate ioctl for device"). When a terminal refuses TIOCMGET, TIOCMSET, TIOCMBIS or
 * TIOCMBIC, this answers them from a stored set of modem lines instead. Every other call goes
 * to the C library unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modem_lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);

    int result = real_ioctl(fd, request, argument);
    int error = errno;
    if (result == 0 || (error != ENOTTY && error != EINVAL) || !isatty(fd)) {
        errno = error;
        return result;
    }

    int *lines = argument;
    switch (request) {
    case TIOCMGET:
        *lines = modem_lines;
        return 0;
    case TIOCMSET:
        modem_lines = *lines;
        return 0;
    case TIOCMBIS:
        modem_lines |= *lines;
        return 0;
    case TIOCMBIC:
        modem_lines &= ~*lines;
        return 0;
    default:
        errno = error;
        return result;
    }
}
