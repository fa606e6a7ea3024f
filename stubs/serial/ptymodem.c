/* Part of the stand-in for the ICD005 serial device (see device.sh): an LD_PRELOAD library that lets
 * Mono open a pseudo-terminal as a serial port. Mono's SerialPort reads and sets the modem lines
 * (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC), which a pty refuses with ENOTTY; on a pty these four
 * calls succeed here (no lines are up). Every other call goes to the real ioctl. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    struct stat st;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    /* Unix98 pty slaves have the majors 136 to 143. */
    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
        && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return real_ioctl(fd, request, arg);
}
