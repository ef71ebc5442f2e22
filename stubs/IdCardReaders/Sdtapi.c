/* Stands in for the IDR210 reader's Sdtapi.dll (Lib\IDR210\Sdtapi.dll): the entry points IDCardDriver_IDR210 calls.
   ReadBaseInfos fills the caller's buffers (capacities 31, 3, 10, 9, 19, 71, 31, 9, 9 characters) in the ANSI code
   page the caller decodes them with, and writes the card's photo to photo.bmp in the working directory. */
#include "card.h"

#define READER "IDR210"

static int open_port;

int InitComm(int port)
{
    open_port = port == reader_port(READER) ? port : 0;
    return open_port ? 1 : 0;
}

int CloseComm(void)
{
    open_port = 0;
    return 1;
}

int Authenticate(void)
{
    return open_port && load_card(READER) ? 1 : 0;
}

int ReadBaseInfos(char *name, char *gender, char *folk, char *birthday, char *code, char *address, char *agency,
                  char *expire_start, char *expire_end)
{
    if (!open_port || !load_card(READER))
        return 0;
    card_field_ansi("name", name, 32);
    card_field_ansi("sex", gender, 4);
    card_field_ansi("nation", folk, 11);
    card_field_ansi("birthday", birthday, 10);
    card_field_ansi("idcode", code, 20);
    card_field_ansi("address", address, 72);
    card_field_ansi("department", agency, 32);
    card_field_ansi("startdate", expire_start, 10);
    card_field_ansi("enddate", expire_end, 10);
    save_photo("photo.bmp");
    return 1;
}
