/*
 * Stand-in for the three kernel32.dll functions src/D3DLink.cs imports ([DllImport("kernel32")]):
 * LoadLibrary, GetProcAddress and FreeLibrary, over dlopen/dlsym/dlclose. Mono looks for
 * libkernel32.so next to the program, so this file is built to that name (see Makefile).
 * A bare file name is looked for as Windows does for a program: first in the program's folder
 * (the folder this library was loaded from), then by the system loader, then in the current folder.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

EXPORT void *LoadLibrary(const char *name)
{
	char path[PATH_MAX];
	Dl_info self;
	void *handle;

	if (name == NULL || *name == 0)
		return NULL;
	if (strchr(name, '/') != NULL)
		return dlopen(name, RTLD_NOW);
	if (dladdr((void *)LoadLibrary, &self) && self.dli_fname != NULL) {
		const char *slash = strrchr(self.dli_fname, '/');
		int dir = slash != NULL ? (int)(slash - self.dli_fname) : 0;
		if (dir > 0 && snprintf(path, sizeof path, "%.*s/%s", dir, self.dli_fname, name) < (int)sizeof path
			&& (handle = dlopen(path, RTLD_NOW)) != NULL)
			return handle;
	}
	if ((handle = dlopen(name, RTLD_NOW)) != NULL)
		return handle;
	if (getcwd(path, sizeof path) != NULL && strlen(path) + strlen(name) + 2 <= sizeof path) {
		strcat(path, "/");
		strcat(path, name);
		return dlopen(path, RTLD_NOW);
	}
	return NULL;
}

EXPORT void *GetProcAddress(void *module, const char *name)
{
	return module != NULL && name != NULL ? dlsym(module, name) : NULL;
}

/* Windows BOOL: nonzero on success */
EXPORT int FreeLibrary(void *module)
{
	return module != NULL && dlclose(module) == 0;
}
