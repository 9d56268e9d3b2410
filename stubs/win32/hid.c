/*
 * Stand-in for hid.dll (Windows DLLs cannot be had under Mono on Linux): the HID calls of
 * src/RenraZo/Usb. A device's serial string comes from $WIN32STUB_HIDDIR/<n>.id ("vid pid
 * serial"), which the device stand-in keeps; reports are 65 bytes both ways.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int w32stub_hid_index(void *h);

void HidD_GetHidGuid(unsigned char *guid)
{
    static const unsigned char hid_guid[16] = { 0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11,
                                                0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };
    memcpy(guid, hid_guid, 16);
}

int HidD_GetSerialNumberString(void *h, uint16_t *buffer, uint32_t length)
{
    int index = w32stub_hid_index(h);
    if (index < 0) return 0;
    char file[512];
    const char *dir = getenv("WIN32STUB_HIDDIR");
    snprintf(file, sizeof file, "%s/%d.id", dir ? dir : ".", index);
    FILE *f = fopen(file, "r");
    if (!f) return 0;
    unsigned vid = 0, pid = 0;
    unsigned long long serial = 0;
    int fields = fscanf(f, "%x %x %llu", &vid, &pid, &serial);
    fclose(f);
    char text[32] = "";
    if (fields == 3 && serial != 0 && serial != 0xFFFFFFFFull) snprintf(text, sizeof text, "%llu", serial);
    uint32_t i = 0;
    for (; text[i] && (i + 1) * 2 < length; i++) buffer[i] = (uint16_t)text[i];
    buffer[i] = 0;
    return 1;
}

int HidD_GetPreparsedData(void *h, void **data)
{
    *data = (void *)(intptr_t)(w32stub_hid_index(h) + 1);
    return w32stub_hid_index(h) >= 0;
}

/* HIDP_CAPS: Usage, UsagePage, InputReportByteLength, OutputReportByteLength, ... */
int HidP_GetCaps(void *data, uint16_t *caps)
{
    memset(caps, 0, 64);
    caps[2] = 65;
    caps[3] = 65;
    return 0x00110000;
}

int HidD_FreePreparsedData(void *data) { return 1; }
int HidD_GetAttributes(void *h, void *attributes) { return 1; }
int HidD_FlushQueue(void *h) { return 1; }
