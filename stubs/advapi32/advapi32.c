/* Stands in for the Windows advapi32 registry and process-token calls and the kernel32 calls that go with them
   (CloseHandle, Wow64 file-system redirection), as AppHubUsers declares them; Mono reaches it through the dllmap in
   AppHubUsers.exe.config. HKEY_LOCAL_MACHINE etc. are read from registry.reg beside this library (.reg text form:
   a [HKEY_LOCAL_MACHINE\Sub\Key] line, then "Name"="string" lines), read anew on every query. A token is the uid
   that owns the process, which is what Mono's WindowsIdentity(IntPtr) reads a token as. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234

/* Opened keys: a key handle is its index + 1 here; the same name gives the same handle, so keys never closed
   (the caller has no RegCloseKey) cost nothing more. */
static char *keys[256];
static int key_count;
static pthread_mutex_t keys_lock = PTHREAD_MUTEX_INITIALIZER;

static const char *root_name(uintptr_t hkey)
{
    switch (hkey) {
    case 0x80000000: return "HKEY_CLASSES_ROOT";
    case 0x80000001: return "HKEY_CURRENT_USER";
    case 0x80000002: return "HKEY_LOCAL_MACHINE";
    case 0x80000003: return "HKEY_USERS";
    case 0x80000005: return "HKEY_CURRENT_CONFIG";
    }
    return NULL;
}

static const char *key_name(uintptr_t hkey)
{
    const char *name = root_name(hkey);
    pthread_mutex_lock(&keys_lock);
    if (name == NULL && hkey >= 1 && hkey <= (uintptr_t)key_count)
        name = keys[hkey - 1];
    pthread_mutex_unlock(&keys_lock);
    return name;
}

/* Opens registry.reg beside this library. */
static FILE *open_registry(void)
{
    Dl_info info;
    char path[4096];
    if (!dladdr((void *)open_registry, &info) || info.dli_fname == NULL)
        return NULL;
    if (strlen(info.dli_fname) + sizeof "registry.reg" > sizeof path)
        return NULL;
    strcpy(path, info.dli_fname);
    char *slash = strrchr(path, '/');
    strcpy(slash ? slash + 1 : path, "registry.reg");
    return fopen(path, "r");
}

/* Finds key (and, when name is not NULL, its value name) in registry.reg; the value is copied into out. */
static int find(const char *key, const char *name, char *out, size_t out_size)
{
    FILE *f = open_registry();
    char line[4096];
    int in_key = 0, found = 0;
    if (f == NULL)
        return 0;
    while (!found && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '[') {
            char *end = strrchr(line, ']');
            if (end) *end = 0;
            in_key = strcasecmp(line + 1, key) == 0;
            found = in_key && name == NULL;
        } else if (in_key && name != NULL && line[0] == '"') {
            char *eq = strstr(line + 1, "\"=\"");
            if (eq == NULL) continue;
            *eq = 0;
            if (strcasecmp(line + 1, name) != 0) continue;
            /* the value runs to the closing quote; \\ and \" are unescaped as in .reg files */
            size_t n = 0;
            for (char *p = eq + 3; *p && *p != '"' && n + 1 < out_size; p++)
                out[n++] = (*p == '\\' && (p[1] == '\\' || p[1] == '"')) ? *++p : *p;
            out[n] = 0;
            found = 1;
        }
    }
    fclose(f);
    return found;
}

unsigned int RegOpenKeyEx(uintptr_t hKey, const char *lpSubKey, unsigned int ulOptions, int samDesired, uintptr_t *phkResult)
{
    const char *parent = key_name(hKey);
    char full[4096];
    *phkResult = 0;
    if (parent == NULL)
        return ERROR_INVALID_HANDLE;
    snprintf(full, sizeof full, lpSubKey && *lpSubKey ? "%s\\%s" : "%s", parent, lpSubKey);
    if (!find(full, NULL, NULL, 0))
        return ERROR_FILE_NOT_FOUND;
    pthread_mutex_lock(&keys_lock);
    int i = 0;
    while (i < key_count && strcasecmp(keys[i], full) != 0)
        i++;
    if (i == key_count && key_count < 256)
        keys[key_count++] = strdup(full);
    pthread_mutex_unlock(&keys_lock);
    if (i == 256)
        return ERROR_FILE_NOT_FOUND;
    *phkResult = i + 1;
    return ERROR_SUCCESS;
}

int RegQueryValueEx(uintptr_t hKey, const char *lpValueName, int lpReserved, unsigned int *lpType, char *lpData, unsigned int *lpcbData)
{
    const char *key = key_name(hKey);
    char value[4096];
    if (key == NULL)
        return ERROR_INVALID_HANDLE;
    if (!find(key, lpValueName ? lpValueName : "", value, sizeof value))
        return ERROR_FILE_NOT_FOUND;
    unsigned int size = strlen(value) + 1;
    *lpType = 1; /* REG_SZ */
    if (size > *lpcbData) {
        *lpcbData = size;
        return ERROR_MORE_DATA;
    }
    memcpy(lpData, value, size);
    *lpcbData = size;
    return ERROR_SUCCESS;
}

/* There is no registry reflection here; the calls succeed and change nothing. */
long long RegDisableReflectionKey(uintptr_t hKey) { return ERROR_SUCCESS; }
long long RegEnableReflectionKey(uintptr_t hKey) { return ERROR_SUCCESS; }

/* Nor file-system redirection. */
int Wow64DisableWow64FsRedirection(void **oldValue) { *oldValue = NULL; return 1; }
int Wow64RevertWow64FsRedirection(void *oldValue) { return 1; }

/* Head of Mono's io-layer handle (MonoW32Handle in mono/metadata/w32handle.h): the Handle of a Process
   object points at one, and for a process its specific data starts with the pid. */
struct mono_w32handle {
    int type;
    unsigned int ref;
    int signalled;
    int in_use;
    pthread_mutex_t signal_mutex;
    pthread_cond_t signal_cond;
    pid_t *specific;
};

int OpenProcessToken(void *processHandle, int desiredAccess, intptr_t *tokenHandle)
{
    char proc[64];
    struct stat st;
    pid_t pid = processHandle == (void *)-1 ? getpid() : *((struct mono_w32handle *)processHandle)->specific;
    snprintf(proc, sizeof proc, "/proc/%d", (int)pid);
    if (stat(proc, &st) != 0)
        return 0;
    *tokenHandle = st.st_uid;
    return 1;
}

/* A token is a uid and holds nothing to release. */
int CloseHandle(void *handle) { return 1; }
