/* Stand-in for the Windows setup program that starts the installer. It is a native program named
 * setup, so that the installer finds it among the running processes and takes the watchdog files
 * from its folder. It runs the command given on its command line, waits for it and exits with its
 * status. */
#include <stdio.h>
#include <sys/wait.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    pid_t child;
    int status;

    if (argc < 2)
    {
        fprintf(stderr, "usage: setup command [argument ...]\n");
        return 2;
    }
    child = fork();
    if (child == 0)
    {
        execvp(argv[1], argv + 1);
        perror(argv[1]);
        _exit(127);
    }
    if (child < 0 || waitpid(child, &status, 0) < 0)
    {
        perror("setup");
        return 1;
    }
    return WIFEXITED(status) ? WEXITSTATUS(status) : 1;
}
