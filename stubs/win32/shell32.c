/*
 * Stand-in for shell32.dll (Windows DLLs cannot be had under Mono on Linux): SHChangeNotify,
 * which the file association (src/FileAssociation.cs) calls; there is no shell to tell here.
 */
#include <errno.h>
#include <stdint.h>

void SHChangeNotify(int32_t event, uint32_t flags, void *item1, void *item2)
{
    errno = 0;
}
