/* Stands in for the CK16 serial LED board library Lib\CK16A\dlltpzp.dll and Lib\CK16B\dlltpzp.dll (BOARD names
   which, set by the build), with the entry points QueuingSystemSDK's CK16A/CK16B call: it records what the board
   is sent (record.h). C# long is 64-bit, hence long long. */
#include "record.h"

int portOpen(int com, int bps, unsigned char par, unsigned char dbit, unsigned char sbit)
{
    record(NULL, BOARD " portOpen com=%d bps=%d par=%c dbit=%d sbit=%d", com, bps, par, dbit, sbit);
    return com;
}

int SendDataZHLine(int comport, int bps, int address, const char *sendData, int color)
{
    record(sendData, BOARD " SendDataZHLine com=%d bps=%d address=%d color=%d", comport, bps, address, color);
    return 1;
}

int dataSendgen(int handle, int address, int commandbyte, const char *sendData, int color, int showMode, int showSpeed, int showTime)
{
    record(sendData, BOARD " dataSendgen handle=%d address=%d command=%d color=%d mode=%d speed=%d time=%d",
           handle, address, commandbyte, color, showMode, showSpeed, showTime);
    return 1;
}

int portClose(long long handle, long long bps, long long plainnum, unsigned char par, unsigned char dbit, unsigned char sbit)
{
    record(NULL, BOARD " portClose handle=%lld", handle);
    return 1;
}
