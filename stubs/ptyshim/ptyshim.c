/*
 * ptyshim: an LD_PRELOAD shim (our own code, not part of the project) that lets Mono's SerialPort
 * open a pseudo-terminal, as used by the stand-in drive and the tests (a socat pty pair).
 *  - ioctl TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC (modem lines) failing with ENOTTY on a terminal
 *    succeed instead (Mono treats only EINVAL as "pseudo-terminal, ignore"); TIOCMGET reports
 *    DTR, RTS, CTS, DSR and CD set.
 *  - tcsetattr failing with EINVAL while parity is asked for is retried without parity (a pty
 *    has no parity bit).
 * Build: gcc -shared -fPIC -O2 -o libptyshim.so ptyshim.c -ldl   (see ./build)
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) &&
        isatty(fd)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        errno = 0;
        return 0;
    }
    return rc;
}

int tcsetattr(int fd, int actions, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    int rc;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");

    rc = real_tcsetattr(fd, actions, t);
    if (rc == -1 && errno == EINVAL && t && (t->c_cflag & PARENB)) {
        struct termios plain = *t;
        plain.c_cflag &= ~(PARENB | PARODD);
        rc = real_tcsetattr(fd, actions, &plain);
    }
    return rc;
}
