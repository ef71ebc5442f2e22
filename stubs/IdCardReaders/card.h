/* Shared by the ID-card reader stand-ins (stubs/IdCardReaders). A reader is attached while the environment variable
   IDCARD_<READER> (CVR100, IDR210, IDRA16D) is set; it names the card data file, and a card lies on the reader while
   that file exists. The reader answers on port IDCARD_<READER>_PORT (default 1001). The card file is GB2312 text,
   one "key=value" per line: name, cnname, sex, nation, nationcode, birthday, idcode, address, department,
   startdate, enddate, certtype, samid, photo (path of the card's BMP photo). */
#ifndef IDCARDREADERS_CARD_H
#define IDCARDREADERS_CARD_H

#include <iconv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char card_text[8192];

static const char *card_file(const char *reader)
{
    char name[64];
    snprintf(name, sizeof name, "IDCARD_%s", reader);
    return getenv(name);
}

/* The port the attached reader answers on; 0 when no reader is attached. */
static int reader_port(const char *reader)
{
    char name[64];
    if (!card_file(reader))
        return 0;
    snprintf(name, sizeof name, "IDCARD_%s_PORT", reader);
    const char *port = getenv(name);
    return port && *port ? atoi(port) : 1001;
}

/* Reads the card on the reader into card_text; 0 when there is none. */
static int load_card(const char *reader)
{
    const char *path = card_file(reader);
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f)
        return 0;
    size_t n = fread(card_text, 1, sizeof card_text - 1, f);
    card_text[n] = 0;
    fclose(f);
    return 1;
}

/* Copies the GB2312 value of key in the loaded card to out (NUL-terminated, at most size bytes); returns its length. */
static int card_field(const char *key, char *out, size_t size)
{
    size_t klen = strlen(key);
    out[0] = 0;
    for (const char *line = card_text; *line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : line + strlen(line)) {
        if (strncmp(line, key, klen) == 0 && line[klen] == '=') {
            const char *value = line + klen + 1;
            size_t n = strcspn(value, "\r\n");
            if (n >= size)
                n = size - 1;
            memcpy(out, value, n);
            out[n] = 0;
            return (int)n;
        }
    }
    return 0;
}

/* The value of key in the platform's ANSI code page, as Mono marshals ANSI strings (UTF-8). */
static void card_field_ansi(const char *key, char *out, size_t size)
{
    char gb[1024];
    size_t inleft = card_field(key, gb, sizeof gb), outleft = size - 1;
    char *in = gb, *o = out;
    iconv_t cd = iconv_open("UTF-8", "GB2312");
    if (cd != (iconv_t)-1) {
        iconv(cd, &in, &inleft, &o, &outleft);
        iconv_close(cd);
    }
    *o = 0;
}

/* Reads the card's photo into buf (at most size bytes); returns the byte count. */
static long read_photo(unsigned char *buf, long size)
{
    char path[1024];
    card_field("photo", path, sizeof path);
    FILE *f = fopen(path, "rb");
    if (!f)
        return 0;
    long n = (long)fread(buf, 1, (size_t)size, f);
    fclose(f);
    return n;
}

/* Writes the card's photo to the file dest; 0 when there is no photo. */
static int save_photo(const char *dest)
{
    static unsigned char photo[1 << 20];
    long n = read_photo(photo, sizeof photo);
    FILE *f = n > 0 ? fopen(dest, "wb") : NULL;
    if (!f)
        return 0;
    fwrite(photo, 1, (size_t)n, f);
    fclose(f);
    return 1;
}

#endif
