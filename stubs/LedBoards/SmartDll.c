/* Stands in for the SmartLED board library Lib\SmartLED\SmartDll.dll, with the entry points QueuingSystemSDK's
   SmartLED calls: it records the port, the enable modes and each text with its display style (record.h). */
#include "record.h"

/* SmartLEDStyle as the wrapper marshals it: nine ints. */
struct style {
    int left, top, width, height, speed, wait, in, out, linespace;
};

static int port;

int SetConfig(int type, int params)
{
    port = params;
    record(NULL, "SmartLED SetConfig type=%d port=%d", type, params);
    return 1;
}

int SendEnAbleToLed(int led, int enable)
{
    record(NULL, "SmartLED SendEnAbleToLed led=%d enable=%d", led, enable);
    return 1;
}

int SendStrToLed(int led, int screen, int where, const struct style *s, const char *text)
{
    record(text, "SmartLED SendStrToLed port=%d led=%d screen=%d where=%d style=%d,%d,%d,%d,%d,%d,%d,%d,%d",
           port, led, screen, where, s->left, s->top, s->width, s->height, s->speed, s->wait, s->in, s->out, s->linespace);
    return 1;
}
