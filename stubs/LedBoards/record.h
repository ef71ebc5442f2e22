/* Shared by the LED board stand-ins (stubs/LedBoards): each call a board receives is appended as one line to
   $LEDBOARDS_OUT/ledboards.txt (LEDBOARDS_OUT defaults to the current directory), text as hex of its bytes. */
#ifndef LEDBOARDS_RECORD_H
#define LEDBOARDS_RECORD_H

#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const char *out_dir(void)
{
    const char *dir = getenv("LEDBOARDS_OUT");
    return dir && *dir ? dir : ".";
}

/* Appends printf-style fields and, when text is not NULL, " text=<hex of its bytes up to the 0>". */
static void record(const char *text, const char *fmt, ...)
{
    char path[4096];
    snprintf(path, sizeof path, "%s/ledboards.txt", out_dir());
    FILE *f = fopen(path, "a");
    if (!f)
        return;
    va_list args;
    va_start(args, fmt);
    vfprintf(f, fmt, args);
    va_end(args);
    if (text) {
        fputs(" text=", f);
        for (const unsigned char *p = (const unsigned char *)text; *p; p++)
            fprintf(f, "%02x", *p);
    }
    fputc('\n', f);
    fclose(f);
}

#endif
