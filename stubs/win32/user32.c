/*
 * Stand-in for user32.dll (Windows DLLs cannot be had under Mono on Linux), also loaded as
 * libUser32.so for DllImport("User32.dll"). Window messages the program sends are no-ops; the
 * screen is 96 DPI. RegisterDeviceNotification records the window; a thread then reads lines
 * "arrive <path>" / "remove <path>" from the FIFO $WIN32STUB_NOTIFY (written by the device
 * stand-in when a USB device restarts) and posts WM_DEVICECHANGE to that window through the X
 * server, as Mono's PostMessage does (a ClientMessage of type _SWF_PostMessageAtom).
 * SetClipboardViewer likewise posts WM_DRAWCLIPBOARD to its window whenever the X CLIPBOARD
 * selection changes hands (the XFixes extension tells), until the window is destroyed or leaves
 * the chain (ChangeClipboardChain).
 */
#include <X11/Xlib.h>
#include <X11/extensions/Xfixes.h>
#include <errno.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define WM_DEVICECHANGE 0x0219
#define WM_DRAWCLIPBOARD 0x0308
#define DBT_DEVICEARRIVAL 0x8000
#define DBT_DEVICEREMOVECOMPLETE 0x8004
#define SLOTS 64
#define SLOT_SIZE 1024

static volatile unsigned long window;
static pthread_t notify_thread, clipboard_thread;
static int thread_started;
static unsigned char *slots;
static volatile unsigned long viewer;
static Display *clipboard_display;
static pthread_mutex_t clipboard_lock = PTHREAD_MUTEX_INITIALIZER;
static int clipboard_started, fixes_event;

intptr_t SendMessage(void *hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageA(void *hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageW(void *hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
int32_t GetWindowLong(void *hwnd, int32_t index) { return 0; }
int32_t GetWindowLongA(void *hwnd, int32_t index) { return 0; }
int32_t GetWindowLongW(void *hwnd, int32_t index) { return 0; }
int SetForegroundWindow(void *hwnd) { return 1; }
uint32_t GetSystemDpiForProcess(void *process) { return 96; }
void *FindWindowExW(void *parent, void *after, const void *cls, const void *title) { return NULL; }
int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, uint32_t flags) { return 1; }

/* DEV_BROADCAST_DEVICEINTERFACE_W in memory below 2^31, since format-32 X data holds 32 bits. */
static unsigned long broadcast(int n, const char *path)
{
    unsigned char *b = slots + (n % SLOTS) * SLOT_SIZE;
    memset(b, 0, SLOT_SIZE);
    int32_t size = 28 + 2 * ((int32_t)strlen(path) + 1), type = 5;
    memcpy(b, &size, 4);
    memcpy(b + 4, &type, 4);
    for (int i = 0; path[i] && 28 + 2 * i < SLOT_SIZE - 2; i++) ((uint16_t *)(b + 28))[i] = (uint16_t)path[i];
    return (unsigned long)(uintptr_t)b;
}

/* Posts a message to a window as Mono's PostMessage does. */
static void post(Display *display, unsigned long to, long msg, long wparam, long lparam)
{
    XEvent e;
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    e.xclient.window = to;
    e.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    e.xclient.format = 32;
    e.xclient.data.l[0] = (long)to;
    e.xclient.data.l[1] = msg;
    e.xclient.data.l[2] = wparam;
    e.xclient.data.l[3] = lparam;
    XSendEvent(display, to, False, NoEventMask, &e);
    XFlush(display);
}

static void *notify(void *unused)
{
    const char *fifo = getenv("WIN32STUB_NOTIFY");
    Display *display = XOpenDisplay(NULL);
    if (!fifo || !display) return NULL;
    char line[512];
    for (int n = 0;; n++) {
        FILE *f = fopen(fifo, "r");
        if (!f) return NULL;
        while (fgets(line, sizeof line, f)) {
            line[strcspn(line, "\r\n")] = 0;
            int arrive = strncmp(line, "arrive ", 7) == 0;
            if ((!arrive && strncmp(line, "remove ", 7) != 0) || !window) continue;
            post(display, window, WM_DEVICECHANGE, arrive ? DBT_DEVICEARRIVAL : DBT_DEVICEREMOVECOMPLETE,
                (long)broadcast(n++, line + 7));
        }
        fclose(f);
    }
    return NULL;
}

/* The viewer's own display is shared with SetClipboardViewer under the lock, and waited on
   outside it. */
static void *clipboard(void *unused)
{
    struct pollfd fd = { ConnectionNumber(clipboard_display), POLLIN, 0 };
    for (;;) {
        pthread_mutex_lock(&clipboard_lock);
        while (XPending(clipboard_display)) {
            XEvent e;
            XNextEvent(clipboard_display, &e);
            if (e.type == DestroyNotify && e.xdestroywindow.window == viewer) viewer = 0;
            else if (e.type == fixes_event + XFixesSelectionNotify && viewer) post(clipboard_display, viewer, WM_DRAWCLIPBOARD, 0, 0);
        }
        pthread_mutex_unlock(&clipboard_lock);
        poll(&fd, 1, -1);
    }
    return NULL;
}

/* The window is the only viewer in the chain, so there is no next one to return. */
int32_t SetClipboardViewer(int32_t hwnd)
{
    pthread_mutex_lock(&clipboard_lock);
    if (!clipboard_display) clipboard_display = XOpenDisplay(NULL);
    int error_base;
    if (!clipboard_started && clipboard_display && XFixesQueryExtension(clipboard_display, &fixes_event, &error_base)) {
        XFixesSelectSelectionInput(clipboard_display, DefaultRootWindow(clipboard_display), XInternAtom(clipboard_display, "CLIPBOARD", False),
            XFixesSetSelectionOwnerNotifyMask | XFixesSelectionWindowDestroyNotifyMask | XFixesSelectionClientCloseNotifyMask);
        clipboard_started = pthread_create(&clipboard_thread, NULL, clipboard, NULL) == 0;
    }
    if (clipboard_started) {
        viewer = (uint32_t)hwnd;
        XSelectInput(clipboard_display, viewer, StructureNotifyMask);
        XFlush(clipboard_display);
    }
    pthread_mutex_unlock(&clipboard_lock);
    return 0;
}

int ChangeClipboardChain(void *hwnd, void *next)
{
    pthread_mutex_lock(&clipboard_lock);
    if (viewer == (uint32_t)(uintptr_t)hwnd) viewer = 0;
    pthread_mutex_unlock(&clipboard_lock);
    return 1;
}

void *RegisterDeviceNotification(void *hwnd, void *filter, uint32_t flags)
{
    window = (unsigned long)(uintptr_t)hwnd;
    if (!thread_started && getenv("WIN32STUB_NOTIFY")) {
        for (uintptr_t hint = 0x10000000; !slots && hint < 0x70000000; hint += 0x1000000) {
            void *p = mmap((void *)hint, SLOTS * SLOT_SIZE, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
            if (p == MAP_FAILED) continue;
            if ((uintptr_t)p + SLOTS * SLOT_SIZE < 0x80000000u) slots = p;
            else munmap(p, SLOTS * SLOT_SIZE);
        }
        thread_started = slots && pthread_create(&notify_thread, NULL, notify, NULL) == 0;
    }
    errno = 0;
    return (void *)1;
}

void *RegisterDeviceNotificationA(void *hwnd, void *filter, uint32_t flags) { return RegisterDeviceNotification(hwnd, filter, flags); }
void *RegisterDeviceNotificationW(void *hwnd, void *filter, uint32_t flags) { return RegisterDeviceNotification(hwnd, filter, flags); }

int UnregisterDeviceNotification(void *handle)
{
    window = 0;
    errno = 0;
    return 1;
}
