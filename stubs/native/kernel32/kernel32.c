/* Stand-in for the four kernel32 calls with which 040_TalbeViaSecurityClient loads SecurityServices under Mono. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* Same layout as the SYSTEM_INFO structure the caller passes. */
typedef struct {
	uint16_t wProcessorArchitecture;
	uint16_t wReserved;
	uint32_t dwPageSize;
	void *lpMinimumApplicationAddress;
	void *lpMaximumApplicationAddress;
	uintptr_t dwActiveProcessorMask;
	uint32_t dwNumberOfProcessors;
	uint32_t dwProcessorType;
	uint32_t dwAllocationGranularity;
	uint16_t wProcessorLevel;
	uint16_t wProcessorRevision;
} SYSTEM_INFO;

void GetSystemInfo(SYSTEM_INFO *info)
{
	memset(info, 0, sizeof *info);
#if defined(__x86_64__)
	info->wProcessorArchitecture = 9;
#elif defined(__i386__)
	info->wProcessorArchitecture = 0;
#else
	info->wProcessorArchitecture = 0xFFFF;
#endif
	info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
	info->dwAllocationGranularity = info->dwPageSize;
	info->dwNumberOfProcessors = (uint32_t)sysconf(_SC_NPROCESSORS_ONLN);
}

/*
 * fileName is UTF-16. A library named dir/Name.dll is looked for as dir/libName.so, the name a
 * shared library has here. On failure errno tells why, which Marshal.GetLastWin32Error reads.
 */
void *LoadLibrary(const uint16_t *fileName)
{
	size_t n = 0;
	while (fileName[n])
		n++;
	char *path = malloc(n * 3 + 8);
	size_t k = 0;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = fileName[i];
		if (c < 0x80) path[k++] = (char)c;
		else if (c < 0x800) { path[k++] = (char)(0xC0 | c >> 6); path[k++] = (char)(0x80 | (c & 0x3F)); }
		else { path[k++] = (char)(0xE0 | c >> 12); path[k++] = (char)(0x80 | (c >> 6 & 0x3F)); path[k++] = (char)(0x80 | (c & 0x3F)); }
	}
	path[k] = 0;
	if (k > 4 && strcasecmp(path + k - 4, ".dll") == 0) {
		char *slash = strrchr(path, '/');
		int dir = slash ? (int)(slash - path + 1) : 0;
		char *so = malloc(k + 8);
		sprintf(so, "%.*slib%.*s.so", dir, path, (int)k - dir - 4, path + dir);
		free(path);
		path = so;
	}
	void *module = dlopen(path, RTLD_NOW);
	free(path);
	if (!module)
		errno = ENOENT;
	return module;
}

void *GetProcAddress(void *module, const char *procName)
{
	void *proc = dlsym(module, procName);
	if (!proc)
		errno = ENOENT;
	return proc;
}

int FreeLibrary(void *module)
{
	return dlclose(module) == 0;
}
