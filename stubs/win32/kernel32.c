/*
 * Stand-in for kernel32.dll (Windows DLLs cannot be had under Mono on Linux): the file calls of
 * the serial port (src/Interfaces/WinApiSerialPort.cs through Win32Com) and of the HID devices
 * (src/RenraZo/Usb/UsbDevice.cs). "\\.\COMn" opens $WIN32STUB_COMDIR/COMn, a pty of the device
 * stand-in; a HID path opens that device's socket in $WIN32STUB_HIDDIR, one message a report.
 * Errors are left in errno as Win32 codes, which Mono hands to Marshal.GetLastWin32Error.
 */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define INVALID ((void *)(intptr_t)-1)
#define BASE 0x1000
#define MAX_HANDLES 256
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_IO_PENDING 997

enum kind { FREE, SERIAL, HID, EVENT };

struct overlapped { uintptr_t internal, internal_high; uint32_t offset, offset_high; void *event; };

struct handle {
    enum kind kind;
    int fd;
    int hid_index;
    int timeouts[5];          /* COMMTIMEOUTS: interval, multiplier, constant, write x2 */
    int baud;
    unsigned char byte_size, parity, stop_bits;
    void *pending_buffer;     /* overlapped read of a HID handle */
    uint32_t pending_size;
    struct overlapped *pending;
};

static struct handle handles[MAX_HANDLES];

static void *new_handle(enum kind kind, int fd)
{
    for (int i = 0; i < MAX_HANDLES; i++) {
        if (handles[i].kind == FREE) {
            memset(&handles[i], 0, sizeof handles[i]);
            handles[i].kind = kind;
            handles[i].fd = fd;
            handles[i].baud = 115200;
            handles[i].byte_size = 8;
            return (void *)(intptr_t)(BASE + i);
        }
    }
    return INVALID;
}

static struct handle *get(void *h)
{
    intptr_t i = (intptr_t)h - BASE;
    if (i < 0 || i >= MAX_HANDLES || handles[i].kind == FREE) return NULL;
    return &handles[i];
}

static int fail(int code) { errno = code; return 0; }
static int ok(void) { errno = 0; return 1; }

static long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

/* Index n of "\\?\hid#vid_266e&pid_xxxx#sim&0&n#{...}", or -1. */
static int hid_index(const char *path)
{
    const char *p = strstr(path, "sim&0&");
    return p ? atoi(p + 6) : -1;
}

static void *open_path(const char *path)
{
    int index = hid_index(path);
    if (index >= 0) {
        const char *dir = getenv("WIN32STUB_HIDDIR");
        struct sockaddr_un addr = { .sun_family = AF_UNIX };
        snprintf(addr.sun_path, sizeof addr.sun_path, "%s/%d.sock", dir ? dir : ".", index);
        int fd = socket(AF_UNIX, SOCK_SEQPACKET, 0);
        if (fd < 0 || connect(fd, (struct sockaddr *)&addr, sizeof addr) < 0) {
            if (fd >= 0) close(fd);
            errno = ERROR_FILE_NOT_FOUND;
            return INVALID;
        }
        void *h = new_handle(HID, fd);
        get(h)->hid_index = index;
        errno = 0;
        return h;
    }
    const char *name = strrchr(path, '\\');
    name = name ? name + 1 : path;
    const char *dir = getenv("WIN32STUB_COMDIR");
    char file[512];
    snprintf(file, sizeof file, "%s/%s", dir ? dir : ".", name);
    int fd = open(file, O_RDWR | O_NOCTTY | O_NONBLOCK);
    if (fd < 0) {
        errno = errno == EACCES || errno == EBUSY ? ERROR_ACCESS_DENIED : ERROR_FILE_NOT_FOUND;
        return INVALID;
    }
    if (flock(fd, LOCK_EX | LOCK_NB) < 0) {
        close(fd);
        errno = ERROR_ACCESS_DENIED;
        return INVALID;
    }
    struct termios tio;
    if (tcgetattr(fd, &tio) == 0) {
        cfmakeraw(&tio);
        tcsetattr(fd, TCSANOW, &tio);
    }
    void *h = new_handle(SERIAL, fd);
    errno = 0;
    return h;
}

void *CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t creation, uint32_t flags, void *template)
{
    return open_path(name);
}

void *CreateFileA(const char *name, uint32_t access, uint32_t share, void *security, uint32_t creation, uint32_t flags, void *template)
{
    return open_path(name);
}

void *CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *security, uint32_t creation, uint32_t flags, void *template)
{
    char path[512];
    int i = 0;
    for (; name[i] && i < (int)sizeof path - 1; i++) path[i] = (char)name[i];
    path[i] = 0;
    return open_path(path);
}

/* Index of the HID device behind a handle, for the hid stand-in. */
int w32stub_hid_index(void *h)
{
    struct handle *x = get(h);
    return x && x->kind == HID ? x->hid_index : -1;
}

int SetCommMask(void *h, uint32_t mask) { return get(h) ? ok() : fail(ERROR_INVALID_HANDLE); }
int SetupComm(void *h, uint32_t in, uint32_t out) { return get(h) ? ok() : fail(ERROR_INVALID_HANDLE); }

int PurgeComm(void *h, uint32_t flags)
{
    struct handle *x = get(h);
    if (!x) return fail(ERROR_INVALID_HANDLE);
    tcflush(x->fd, TCIOFLUSH);
    return ok();
}

int GetCommTimeouts(void *h, int *timeouts)
{
    struct handle *x = get(h);
    if (!x) return fail(ERROR_INVALID_HANDLE);
    memcpy(timeouts, x->timeouts, sizeof x->timeouts);
    return ok();
}

int SetCommTimeouts(void *h, const int *timeouts)
{
    struct handle *x = get(h);
    if (!x) return fail(ERROR_INVALID_HANDLE);
    memcpy(x->timeouts, timeouts, sizeof x->timeouts);
    return ok();
}

/* DCB: DCBlength, BaudRate, Flags, 3 x WORD, ByteSize at 18, Parity 19, StopBits 20. */
int GetCommState(void *h, unsigned char *dcb)
{
    struct handle *x = get(h);
    if (!x) return fail(ERROR_INVALID_HANDLE);
    int32_t length = 28;
    memcpy(dcb, &length, 4);
    memcpy(dcb + 4, &x->baud, 4);
    dcb[18] = x->byte_size;
    dcb[19] = x->parity;
    dcb[20] = x->stop_bits;
    return ok();
}

int SetCommState(void *h, const unsigned char *dcb)
{
    struct handle *x = get(h);
    if (!x) return fail(ERROR_INVALID_HANDLE);
    memcpy(&x->baud, dcb + 4, 4);
    x->byte_size = dcb[18];
    x->parity = dcb[19];
    x->stop_bits = dcb[20];
    return ok();
}

int WriteFile(void *h, const void *buffer, uint32_t count, uint32_t *written, void *overlapped)
{
    struct handle *x = get(h);
    if (!x || x->kind == EVENT) return fail(ERROR_INVALID_HANDLE);
    if (x->kind == HID) {
        ssize_t n = send(x->fd, buffer, count, MSG_NOSIGNAL);
        if (n < 0) return fail(ERROR_ACCESS_DENIED);
        if (written) *written = (uint32_t)n;
        return ok();
    }
    uint32_t done = 0;
    while (done < count) {
        ssize_t n = write(x->fd, (const char *)buffer + done, count - done);
        if (n < 0 && errno == EAGAIN) {
            struct pollfd p = { .fd = x->fd, .events = POLLOUT };
            if (poll(&p, 1, 1000) <= 0) break;
            continue;
        }
        if (n <= 0) break;
        done += (uint32_t)n;
    }
    if (written) *written = done;
    return done == count ? ok() : fail(ERROR_ACCESS_DENIED);
}

/* Serial read with COMMTIMEOUTS: up to constant + multiplier * count ms in all, and at most the
 * interval between two bytes once the first has come. */
static int serial_read(struct handle *x, unsigned char *buffer, uint32_t count, uint32_t *read_count)
{
    long start = now_ms(), last = start;
    long total = x->timeouts[2] + (long)x->timeouts[1] * count;
    uint32_t got = 0;
    while (got < count) {
        long t = now_ms();
        long wait = total > 0 ? start + total - t : 1000;
        if (got > 0 && x->timeouts[0] > 0 && last + x->timeouts[0] - t < wait) wait = last + x->timeouts[0] - t;
        if (wait <= 0) break;
        struct pollfd p = { .fd = x->fd, .events = POLLIN };
        if (poll(&p, 1, (int)wait) <= 0) break;
        ssize_t n = read(x->fd, buffer + got, count - got);
        if (n <= 0) break;
        got += (uint32_t)n;
        last = now_ms();
    }
    if (read_count) *read_count = got;
    return ok();
}

int ReadFile(void *h, void *buffer, uint32_t count, uint32_t *read_count, struct overlapped *overlapped)
{
    struct handle *x = get(h);
    if (!x || x->kind == EVENT) return fail(ERROR_INVALID_HANDLE);
    if (x->kind == SERIAL) return serial_read(x, buffer, count, read_count);
    if (!overlapped) {
        ssize_t n = recv(x->fd, buffer, count, 0);
        if (n < 0) return fail(ERROR_ACCESS_DENIED);
        if (read_count) *read_count = (uint32_t)n;
        return ok();
    }
    x->pending_buffer = buffer;
    x->pending_size = count;
    x->pending = overlapped;
    overlapped->internal_high = 0;
    return fail(ERROR_IO_PENDING);
}

void *CreateEvent(void *security, int manual, int initial, const void *name) { void *h = new_handle(EVENT, -1); errno = 0; return h; }
void *CreateEventA(void *security, int manual, int initial, const char *name) { return CreateEvent(security, manual, initial, name); }
void *CreateEventW(void *security, int manual, int initial, const uint16_t *name) { return CreateEvent(security, manual, initial, name); }

/* An event signals when the HID read that waits on it has got its report. */
uint32_t WaitForSingleObject(void *event, uint32_t ms)
{
    for (int i = 0; i < MAX_HANDLES; i++) {
        struct handle *x = &handles[i];
        if (x->kind != HID || !x->pending || x->pending->event != event) continue;
        struct pollfd p = { .fd = x->fd, .events = POLLIN };
        if (poll(&p, 1, ms == 0xFFFFFFFF ? -1 : (int)ms) <= 0) { errno = 0; return 0x102; }
        ssize_t n = recv(x->fd, x->pending_buffer, x->pending_size, 0);
        x->pending->internal_high = n > 0 ? (uintptr_t)n : 0;
        errno = 0;
        return 0;
    }
    errno = 0;
    return 0x102;
}

int GetOverlappedResult(void *h, struct overlapped *overlapped, uint32_t *transferred, int wait)
{
    struct handle *x = get(h);
    if (!x) return fail(ERROR_INVALID_HANDLE);
    if (transferred) *transferred = (uint32_t)overlapped->internal_high;
    x->pending = NULL;
    return ok();
}

int CancelIo(void *h)
{
    struct handle *x = get(h);
    if (!x) return fail(ERROR_INVALID_HANDLE);
    x->pending = NULL;
    return ok();
}

int ClearCommError(void *h, uint32_t *errors, void *stat)
{
    if (!get(h)) return fail(ERROR_INVALID_HANDLE);
    if (errors) *errors = 0;
    if (stat) memset(stat, 0, 12);
    return ok();
}

int GetHandleInformation(void *h, uint32_t *flags)
{
    if (!get(h)) return fail(ERROR_INVALID_HANDLE);
    if (flags) *flags = 0;
    return ok();
}

int CloseHandle(void *h)
{
    struct handle *x = get(h);
    if (!x) return fail(ERROR_INVALID_HANDLE);
    if (x->fd >= 0) close(x->fd);
    x->kind = FREE;
    return ok();
}
