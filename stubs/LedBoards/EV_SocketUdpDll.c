/* Stands in for the TWZH network board library Lib\TWZH\EV_SocketUdpDll.dll, with the entry points
   QueuingSystemSDK's TWZH calls. GDCCreate hands out a drawing context on a libgdiplus bitmap (under Mono an HDC
   is a GDI+ graphics, which Graphics.FromHdc draws on); NetSendPicOnceNew9G saves that picture as
   $LEDBOARDS_OUT/twzh.png and records the call (record.h); ClearMemory frees it. */
#include "record.h"

typedef struct {
    unsigned int d1;
    unsigned short d2, d3;
    unsigned char d4[8];
} CLSID;

int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
int GdipGetImageGraphicsContext(void *image, void **graphics);
int GdipSaveImageToFile(void *image, const unsigned short *file, const CLSID *encoder, const void *params);
int GdipDeleteGraphics(void *graphics);
int GdipDisposeImage(void *image);

static const CLSID png = { 0x557cf406, 0x1a04, 0x11d3, { 0x9a, 0x73, 0x00, 0x00, 0xf8, 0x1e, 0xf3, 0x2e } };
static void *bitmap, *graphics;

void *GDCCreate(int width, int height)
{
    if (GdipCreateBitmapFromScan0(width, height, 0, 0x26200a /* 32bpp ARGB */, NULL, &bitmap) != 0
        || GdipGetImageGraphicsContext(bitmap, &graphics) != 0)
        return NULL;
    return graphics;
}

int NetSendPicOnceNew9G(int localPort, const char *ip, void *gdc, int scrNo, int x, int y, int width, int height,
                        int picWidth, int picHeight, int colorSign, int sendMode, int showMode, int showSpeed,
                        int showTime, int pageTime)
{
    char path[4096];
    unsigned short wide[4096];
    int i;
    if (!gdc || gdc != graphics)
        return 0;
    snprintf(path, sizeof path, "%s/twzh.png", out_dir());
    for (i = 0; path[i]; i++)
        wide[i] = (unsigned char)path[i];
    wide[i] = 0;
    if (GdipSaveImageToFile(bitmap, wide, &png, NULL) != 0)
        return 0;
    record(NULL, "TWZH NetSendPicOnceNew9G localport=%d ip=%s screen=%d x=%d y=%d width=%d height=%d picture=%dx%d "
           "color=%d send=%d show=%d speed=%d time=%d page=%d", localPort, ip, scrNo, x, y, width, height,
           picWidth, picHeight, colorSign, sendMode, showMode, showSpeed, showTime, pageTime);
    return 1;
}

int ClearMemory(void)
{
    if (graphics)
        GdipDeleteGraphics(graphics);
    if (bitmap)
        GdipDisposeImage(bitmap);
    graphics = bitmap = NULL;
    return 1;
}
