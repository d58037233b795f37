/* Stand-in for the Windows shell's "open" of a shortcut, preloaded into the main program
   (LD_PRELOAD, see stubs/start). Desktop.setRuns starts a .lnk with Process.Start; Mono runs only
   executables and this Mono hands no other file to xdg-open. So a readable .lnk counts as runnable
   here, and running it runs "xdg-open" from PATH (this folder's, see Shell.cs) with the .lnk and
   its arguments instead. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

static int is_lnk(const char *path)
{
	size_t n = path ? strlen(path) : 0;
	return n > 4 && strcasecmp(path + n - 4, ".lnk") == 0;
}

int access(const char *path, int mode)
{
	int (*real)(const char *, int) = (int (*)(const char *, int))dlsym(RTLD_NEXT, "access");
	return is_lnk(path) ? real(path, R_OK) : real(path, mode);
}

int execve(const char *path, char *const argv[], char *const envp[])
{
	int (*real)(const char *, char *const[], char *const[]) =
		(int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve");
	if (!is_lnk(path))
		return real(path, argv, envp);
	int n = 0;
	while (argv[n])
		n++;
	char **args = calloc(n + 2, sizeof(char *));
	args[0] = "xdg-open";
	args[1] = (char *)path;
	for (int i = 1; i < n; i++)
		args[i + 1] = argv[i];
	return execvpe("xdg-open", args, envp);
}
