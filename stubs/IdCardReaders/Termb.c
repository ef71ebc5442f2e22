/* Stands in for the CVR100 reader's Termb.dll (Lib\CVR100\Termb.dll): the entry points IDCardDriver_CVR100 calls.
   Texts are handed over in GB2312, NUL-terminated, *len set to their byte count; the photo as the BMP file's bytes. */
#include "card.h"

#define READER "CVR100"

static int open_port;
static int card_read;

int CVR_InitComm(int port)
{
    open_port = port == reader_port(READER) ? port : 0;
    return open_port ? 1 : 0;
}

int CVR_CloseComm(void)
{
    open_port = 0;
    card_read = 0;
    return 1;
}

int CVR_Authenticate(void)
{
    return open_port && load_card(READER) ? 1 : 0;
}

int CVR_Read_FPContent(void)
{
    card_read = open_port && load_card(READER);
    return card_read ? 1 : 0;
}

static int text(const char *key, unsigned char *buf, int *len)
{
    if (!card_read || *len <= 0)
        return 0;
    *len = card_field(key, (char *)buf, (size_t)*len);
    return 1;
}

int GetPeopleName(unsigned char *buf, int *len) { return text("name", buf, len); }
int GetPeopleChineseName(unsigned char *buf, int *len) { return text("cnname", buf, len); }
int GetPeopleSex(unsigned char *buf, int *len) { return text("sex", buf, len); }
int GetPeopleNation(unsigned char *buf, int *len) { return text("nation", buf, len); }
int GetNationCode(unsigned char *buf, int *len) { return text("nationcode", buf, len); }
int GetPeopleBirthday(unsigned char *buf, int *len) { return text("birthday", buf, len); }
int GetPeopleIDCode(unsigned char *buf, int *len) { return text("idcode", buf, len); }
int GetPeopleAddress(unsigned char *buf, int *len) { return text("address", buf, len); }
int GetDepartment(unsigned char *buf, int *len) { return text("department", buf, len); }
int GetStartDate(unsigned char *buf, int *len) { return text("startdate", buf, len); }
int GetEndDate(unsigned char *buf, int *len) { return text("enddate", buf, len); }
int GetCertType(unsigned char *buf, int *len) { return text("certtype", buf, len); }

/* The caller's buffer is 128 bytes. */
int CVR_GetSAMID(unsigned char *buf)
{
    int len = 128;
    return text("samid", buf, &len);
}

int GetBMPData(unsigned char *buf, int *len)
{
    if (!card_read)
        return 0;
    *len = (int)read_photo(buf, *len);
    return *len > 0 ? 1 : 0;
}
