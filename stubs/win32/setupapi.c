/*
 * Stand-in for setupapi.dll (Windows DLLs cannot be had under Mono on Linux): the enumeration of
 * the HID device interfaces in src/RenraZo/Usb/Hid.cs. The devices are the <n>.id files the
 * device stand-in keeps in $WIN32STUB_HIDDIR, named like Windows device paths.
 */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define MAX_DEVICES 64

struct set { int count; char paths[MAX_DEVICES][160]; };

/* SP_DEVICE_INTERFACE_DATA: cbSize, InterfaceClassGuid, Flags, Reserved (the index here). */
struct interface_data { int32_t size; unsigned char guid[16]; int32_t flags; intptr_t reserved; };

static struct set *list(void)
{
    struct set *s = calloc(1, sizeof *s);
    const char *dir = getenv("WIN32STUB_HIDDIR");
    DIR *d = dir ? opendir(dir) : NULL;
    struct dirent *e;
    while (d && (e = readdir(d)) && s->count < MAX_DEVICES) {
        int index;
        char tail[8];
        if (sscanf(e->d_name, "%d.%7s", &index, tail) != 2 || strcmp(tail, "id") != 0) continue;
        char file[512];
        snprintf(file, sizeof file, "%s/%s", dir, e->d_name);
        FILE *f = fopen(file, "r");
        unsigned vid, pid;
        if (!f) continue;
        if (fscanf(f, "%x %x", &vid, &pid) == 2)
            snprintf(s->paths[s->count++], 160, "\\\\?\\hid#vid_%04x&pid_%04x#sim&0&%d#{4d1e55b2-f16f-11cf-88cb-001111000030}", vid, pid, index);
        fclose(f);
    }
    if (d) closedir(d);
    return s;
}

void *SetupDiGetClassDevs(void *guid, void *enumerator, void *parent, uint32_t flags) { errno = 0; return list(); }
void *SetupDiGetClassDevsA(void *guid, void *enumerator, void *parent, uint32_t flags) { errno = 0; return list(); }
void *SetupDiGetClassDevsW(void *guid, void *enumerator, void *parent, uint32_t flags) { errno = 0; return list(); }

int SetupDiEnumDeviceInterfaces(struct set *s, void *info, void *guid, uint32_t index, struct interface_data *data)
{
    if ((int)index >= s->count) { errno = ERROR_NO_MORE_ITEMS; return 0; }
    data->reserved = index;
    data->flags = 1;
    errno = 0;
    return 1;
}

static int detail(struct set *s, struct interface_data *data, unsigned char *out, uint32_t size, uint32_t *required, int wide)
{
    const char *path = s->paths[data->reserved];
    uint32_t length = (uint32_t)strlen(path) + 1;
    uint32_t needed = 4 + length * (wide ? 2 : 1);
    if (required) *required = needed;
    if (!out || size < needed) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    for (uint32_t i = 0; i < length; i++) {
        if (wide) ((uint16_t *)(out + 4))[i] = (uint16_t)path[i];
        else out[4 + i] = (unsigned char)path[i];
    }
    errno = 0;
    return 1;
}

int SetupDiGetDeviceInterfaceDetail(struct set *s, struct interface_data *d, unsigned char *o, uint32_t n, uint32_t *r, void *i) { return detail(s, d, o, n, r, 0); }
int SetupDiGetDeviceInterfaceDetailA(struct set *s, struct interface_data *d, unsigned char *o, uint32_t n, uint32_t *r, void *i) { return detail(s, d, o, n, r, 0); }
int SetupDiGetDeviceInterfaceDetailW(struct set *s, struct interface_data *d, unsigned char *o, uint32_t n, uint32_t *r, void *i) { return detail(s, d, o, n, r, 1); }

int SetupDiDestroyDeviceInfoList(struct set *s) { free(s); errno = 0; return 1; }
