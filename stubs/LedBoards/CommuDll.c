/* Stands in for the QSLED board library Lib\QSLED\CommuDll.dll (cdecl), with the entry points QueuingSystemSDK's
   QSLED, QSLED_S and QSLED_ZH call: it records the text each instance sends (record.h) and answers 1 (success), or
   0 (failure) for an unknown instance or a port that does not exist (com0: ports count from 1). */
#include "record.h"

static unsigned int instances;

void CommuDll_InitDll(void)
{
}

unsigned int CommuDll_NewInstance(void)
{
    return __sync_add_and_fetch(&instances, 1);
}

int CommuDll_SendCharcodeDataCom(unsigned int instance, int aid, int colorid, int moveid, const char *szData,
                                 const char *strComName, int baudrate, int screenid)
{
    if (instance == 0 || instance > instances || strcmp(strComName, "com0") == 0)
        return 0;
    record(szData, "QSLED SendCharcodeDataCom area=%d color=%d move=%d port=%s baud=%d screen=%d",
           aid, colorid, moveid, strComName, baudrate, screenid);
    return 1;
}

int CommuDll_DelInstance(unsigned int instance)
{
    return 1;
}
