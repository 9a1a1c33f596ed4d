/* Stand-in for Windows' cmd.exe with the net and sc commands of the Service Control Manager.
 * It reads command lines from standard input and runs each "&"-joined command in turn, whatever the
 * one before it did; quotes group a word and are dropped. It exits with the last command's status.
 * The service database is the folder named by SC_SERVICE_DB (made where it is missing): one file a
 * service, named after it, with a "key=value" line for each "key= value" given to sc create. */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

#define MAX_LINE 8192
#define MAX_WORDS 64

static const char *db;

static int run(int argc, char **argv)
{
    char path[MAX_LINE + 256];
    int i, fd;
    FILE *f;

    if (argc < 3 || (strcasecmp(argv[0], "net") != 0 && strcasecmp(argv[0], "sc") != 0))
    {
        printf("'%s' is not a command here\n", argv[0]);
        return 1;
    }
    snprintf(path, sizeof path, "%s/%s", db, argv[2]);

    if (strcasecmp(argv[0], "net") == 0 && strcasecmp(argv[1], "stop") == 0)
    {
        if (access(path, F_OK) != 0)
        {
            printf("net stop: service %s does not exist\n", argv[2]);
            return 2;
        }
        printf("net stop: service %s stopped\n", argv[2]);
        return 0;
    }
    if (strcasecmp(argv[0], "sc") == 0 && strcasecmp(argv[1], "delete") == 0)
    {
        if (unlink(path) != 0)
        {
            printf("sc delete: service %s does not exist\n", argv[2]);
            return 1060;
        }
        printf("sc delete: service %s deleted\n", argv[2]);
        return 0;
    }
    if (strcasecmp(argv[0], "sc") == 0 && strcasecmp(argv[1], "create") == 0 && argc % 2 == 1)
    {
        fd = open(path, O_WRONLY | O_CREAT | O_EXCL, 0644);
        if (fd < 0 || (f = fdopen(fd, "w")) == NULL)
        {
            printf("sc create: service %s exists or cannot be recorded\n", argv[2]);
            return 1073;
        }
        for (i = 3; i < argc; i += 2) fprintf(f, "%s%s\n", argv[i], argv[i + 1]);
        fclose(f);
        printf("sc create: service %s created\n", argv[2]);
        return 0;
    }
    printf("%s %s: not a command here, or its words are off\n", argv[0], argv[1]);
    return 1;
}

int main(void)
{
    char line[MAX_LINE], words[MAX_LINE], *argv[MAX_WORDS], *p, *o;
    int argc, word, quoted, status = 0;

    db = getenv("SC_SERVICE_DB");
    if (db == NULL)
    {
        fprintf(stderr, "cmd.exe: SC_SERVICE_DB names no service folder\n");
        return 1;
    }
    mkdir(db, 0755);

    while (fgets(line, sizeof line, stdin) != NULL)
    {
        argc = word = quoted = 0;
        o = words;
        for (p = line; ; p++)
        {
            if (*p == 0 || *p == '\n' || *p == '\r' || (!quoted && strchr(" \t&", *p) != NULL))
            {
                if (word) *o++ = 0;
                word = 0;
                if (*p == ' ' || *p == '\t') continue;
                if (argc) status = run(argc, argv);
                argc = 0;
                if (*p != '&') break;
                continue;
            }
            /* A quote starts a word too, so that "" is an empty word. */
            if (!word && argc < MAX_WORDS) argv[argc++] = o;
            word = 1;
            if (*p == '"') quoted = !quoted;
            else *o++ = *p;
        }
    }
    return status;
}
