/*
 * Stand-in for ole32.dll (Windows DLLs cannot be had under Mono on Linux): CoCreateInstance for
 * the shell's drag image helper (src/DragDropHelper.cs, used as IDropTargetHelper). The object
 * it makes accepts every call and draws nothing.
 */
#include <stdint.h>
#include <string.h>

#define S_OK 0
#define E_NOINTERFACE ((int32_t)0x80004002)

static const unsigned char IID_IUnknown[16] = { 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
static const unsigned char IID_IDropTargetHelper[16] = { 0x8B, 0x27, 0x57, 0x46, 0x1B, 0x41, 0xD2, 0x11,
                                                         0x83, 0x9A, 0x00, 0xC0, 0x4F, 0xD9, 0x18, 0xD0 };

struct object { void **vtable; };

static int32_t query_interface(struct object *self, const unsigned char *iid, void **out)
{
    if (memcmp(iid, IID_IUnknown, 16) != 0 && memcmp(iid, IID_IDropTargetHelper, 16) != 0) {
        *out = NULL;
        return E_NOINTERFACE;
    }
    *out = self;
    return S_OK;
}

static uint32_t add_ref(struct object *self) { return 1; }
static uint32_t release(struct object *self) { return 1; }
/* DragEnter, DragLeave, DragOver, Drop, Show */
static int32_t nothing(struct object *self, void *a, void *b, void *c, void *d) { return S_OK; }

static void *vtable[] = { query_interface, add_ref, release, nothing, nothing, nothing, nothing, nothing };
static struct object helper = { vtable };

int32_t CoCreateInstance(const void *clsid, void *outer, uint32_t context, const unsigned char *iid, void **out)
{
    return query_interface(&helper, iid, out);
}
