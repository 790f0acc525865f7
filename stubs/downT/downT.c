/*
 * Stand-in for downT.dll, the USB bridge to the PLC's USB port that SamDrawUsbAPI calls.
 * No USB device stands behind it: connect marks the bridge connected, writes are taken and
 * dropped, and reads find nothing, as with a cable that has no PLC on its far end.
 * Built as libdownT.so beside SolmeLin.exe; SolmeLin.exe.config maps the DLL name to it.
 */
#include <string.h>

static int connected;

void SamdrawUsb_init(void) { connected = 0; }
int SamdrawUsb_isconnected(void) { return connected; }
void SamdrawUsb_connect(void) { connected = 1; }
void SamdrawUsb_disconnect(void) { connected = 0; }
int SamdrawUsb_readRaw(unsigned char *data, int size) { (void)data; (void)size; return connected ? 0 : -1; }
int SamdrawUsb_writeRaw(const unsigned char *data, int size) { (void)data; return connected ? size : -1; }
void SamdrawUsb_clear_outbuffer(void) { }
