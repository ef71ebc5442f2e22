/* Stands in for the IDRA16D reader's SynIDCardAPI.dll (Lib\IDRA16D\SynIDCardAPI.dll): the entry points
   IDCardDriver_IDRA16D calls; 0 is success. Syn_ReadMsg fills the caller's packed record in the ANSI code page it is
   decoded with and writes the card's photo as <ID number>.bmp (Syn_SetPhotoName(1): <name>.bmp) in the folder set by
   Syn_SetPhotoPath (empty: the working directory). The card file holds the text formats the driver selects
   (Chinese sex and nation, YYYYMMDD dates), so the other format setters only answer. */
#include "card.h"

#define READER "IDRA16D"

#pragma pack(push, 1)
typedef struct {
    char Name[32];
    char Sex[6];
    char Nation[20];
    char Born[18];
    char Address[72];
    char IDCardNo[38];
    char GrantDept[32];
    char UserLifeBegin[18];
    char UserLifeEnd[18];
    char reserved[38];
    char PhotoFileName[255];
} IDCardData;
#pragma pack(pop)

static int open_port;
static char photo_path[255];
static int photo_name;

int Syn_FindReader(void)
{
    return reader_port(READER);
}

/* A port is held by one opener at a time: opening it again before Syn_ClosePort fails. */
int Syn_OpenPort(int port)
{
    if (open_port)
        return -1;
    open_port = port != 0 && port == reader_port(READER) ? port : 0;
    return open_port ? 0 : -1;
}

int Syn_ClosePort(int port)
{
    open_port = 0;
    return 0;
}

int Syn_SetPhotoPath(int option, char *path)
{
    snprintf(photo_path, sizeof photo_path, "%s", path);
    return 0;
}

int Syn_SetPhotoName(int type)
{
    photo_name = type;
    return 0;
}

int Syn_SetPhotoType(int type) { return 0; }
int Syn_SetSexType(int type) { return 0; }
int Syn_SetNationType(int type) { return 0; }
int Syn_SetBornType(int type) { return 0; }
int Syn_SetUserLifeBType(int type) { return 0; }
int Syn_SetUserLifeEType(int type, int option) { return 0; }

int Syn_SetMaxRFByte(int port, unsigned char size, int if_open)
{
    return port == open_port && open_port ? 0 : -1;
}

int Syn_StartFindIDCard(int port, unsigned char *iin, int if_open)
{
    return port == open_port && open_port && load_card(READER) ? 0 : -1;
}

int Syn_SelectIDCard(int port, unsigned char *sn, int if_open)
{
    return port == open_port && open_port && load_card(READER) ? 0 : -1;
}

int Syn_ReadMsg(int port, int if_open, IDCardData *data)
{
    char file[64];
    if (port != open_port || !open_port || !load_card(READER))
        return -1;
    memset(data, 0, sizeof *data);
    card_field_ansi("name", data->Name, sizeof data->Name);
    card_field_ansi("sex", data->Sex, sizeof data->Sex);
    card_field_ansi("nation", data->Nation, sizeof data->Nation);
    card_field_ansi("birthday", data->Born, sizeof data->Born);
    card_field_ansi("address", data->Address, sizeof data->Address);
    card_field_ansi("idcode", data->IDCardNo, sizeof data->IDCardNo);
    card_field_ansi("department", data->GrantDept, sizeof data->GrantDept);
    card_field_ansi("startdate", data->UserLifeBegin, sizeof data->UserLifeBegin);
    card_field_ansi("enddate", data->UserLifeEnd, sizeof data->UserLifeEnd);
    card_field_ansi(photo_name == 1 ? "name" : "idcode", file, sizeof file);
    snprintf(data->PhotoFileName, sizeof data->PhotoFileName, "%s%s%s.bmp", photo_path,
             *photo_path && photo_path[strlen(photo_path) - 1] != '/' ? "/" : "", file);
    if (!save_photo(data->PhotoFileName))
        data->PhotoFileName[0] = 0;
    return 0;
}
