/* Stands in for the PDC2 board library Lib\PDC2\PD101Ctrl_RZC2.dll, with the entry points QueuingSystemSDK's
   PDC2 calls: it records the opened port and each text with its card and colour (record.h). Like a serial port
   that does not exist, COM ports below 1 fail to open (-1). */
#include "record.h"

static int port = -1;

int pd101a_rzc2_OpenEx(int com, int baud)
{
    record(NULL, "PDC2 OpenEx com=%d baud=%d", com, baud);
    if (com < 1)
        return -1;
    port = com;
    return 0;
}

void pd101a_rzc2_SendSingleColorText(int card, const char *text, int color)
{
    record(text, "PDC2 SendSingleColorText com=%d card=%d color=%d", port, card, color);
}

void pd101a_rzc2_Close(void)
{
    record(NULL, "PDC2 Close");
    port = -1;
}
