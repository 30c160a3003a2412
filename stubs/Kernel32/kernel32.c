/* Stand-in for kernel32 under Mono on Linux: FindFirstFileW / FindNextFileW / FindClose over
 * "\\.\pipe\*". Mono serves a named pipe as the socket file "CoreFxPipe_<name>" in the temp folder;
 * each such entry is reported by its pipe name. */
#include <dirent.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define PIPE_PREFIX "CoreFxPipe_"

typedef struct {
    uint32_t dwFileAttributes;
    uint32_t ftTimes[6];
    uint32_t nFileSizeHigh;
    uint32_t nFileSizeLow;
    uint32_t dwReserved0;
    uint32_t dwReserved1;
    uint16_t cFileName[260];
    uint16_t cAlternateFileName[14];
} Win32FindData;

typedef struct {
    DIR *dir;
} FindHandle;

static int next_pipe(FindHandle *handle, Win32FindData *data)
{
    struct dirent *entry;
    while ((entry = readdir(handle->dir)) != NULL) {
        size_t prefix = strlen(PIPE_PREFIX), i;
        const char *name = entry->d_name + prefix;
        if (strncmp(entry->d_name, PIPE_PREFIX, prefix) != 0)
            continue;
        memset(data, 0, sizeof(*data));
        for (i = 0; name[i] != '\0' && i < 259; i++)
            data->cFileName[i] = (unsigned char)name[i];
        return 1;
    }
    return 0;
}

void *FindFirstFileW(const uint16_t *pattern, Win32FindData *data)
{
    const char *tmp = getenv("TMPDIR");
    FindHandle *handle;
    (void)pattern;
    handle = malloc(sizeof(FindHandle));
    if (handle == NULL)
        return (void *)(intptr_t)-1;
    handle->dir = opendir(tmp != NULL && tmp[0] != '\0' ? tmp : "/tmp");
    if (handle->dir == NULL || !next_pipe(handle, data)) {
        if (handle->dir != NULL)
            closedir(handle->dir);
        free(handle);
        return (void *)(intptr_t)-1;
    }
    return handle;
}

int FindNextFileW(void *handle, Win32FindData *data)
{
    return next_pipe((FindHandle *)handle, data);
}

int FindClose(void *handle)
{
    FindHandle *find = handle;
    closedir(find->dir);
    free(find);
    return 1;
}
