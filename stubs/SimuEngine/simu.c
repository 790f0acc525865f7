/*
 * Stand-in for the simulator engine (the native library behind SolmeLin.Core.Simulate.SimulateDllModel).
 * The real engine runs the compiled PLC program; this one keeps only what the program reaches:
 * the simulated register memory (bits X Y M S T C SM, words D AI AO TV CV V Z SD) and the buffers of the two
 * simulated serial ports (0 = RS232, 1 = RS485).
 * Build (Linux): gcc -shared -fPIC -o libsimu.so simu.c   -- Mono finds "simu" as libsimu.so beside
 * the assembly; on Windows the library is simu.dll.
 */
#include <ctype.h>
#include <stdlib.h>
#include <string.h>

#define AREA_SIZE 65536
#define COM_COUNT 2
#define COM_SIZE 4096

typedef struct { const char *prefix; int isbit; unsigned short *words; unsigned char *bits; } area_t;

static unsigned char bits_x[AREA_SIZE], bits_y[AREA_SIZE], bits_m[AREA_SIZE], bits_s[AREA_SIZE],
    bits_t[AREA_SIZE], bits_c[AREA_SIZE], bits_sm[AREA_SIZE];
static unsigned short words_d[AREA_SIZE], words_ai[AREA_SIZE], words_ao[AREA_SIZE], words_tv[AREA_SIZE],
    words_cv[AREA_SIZE], words_v[AREA_SIZE], words_z[AREA_SIZE], words_sd[AREA_SIZE];

/* Two-letter prefixes come first so that "TV" is not read as "T". */
static area_t areas[] = {
    { "AI", 0, words_ai, 0 }, { "AO", 0, words_ao, 0 }, { "TV", 0, words_tv, 0 }, { "CV", 0, words_cv, 0 },
    { "SM", 1, 0, bits_sm }, { "SD", 0, words_sd, 0 }, { "V", 0, words_v, 0 }, { "Z", 0, words_z, 0 },
    { "X", 1, 0, bits_x }, { "Y", 1, 0, bits_y }, { "M", 1, 0, bits_m }, { "S", 1, 0, bits_s },
    { "T", 1, 0, bits_t }, { "C", 1, 0, bits_c }, { "D", 0, words_d, 0 },
};

typedef struct {
    unsigned char send[COM_SIZE]; int sendlen;   /* written by the PLC program, read by COM_Read */
    unsigned char recv[COM_SIZE]; int recvlen;   /* written by COM_Write, read by the PLC program */
    int event;                                   /* set when data arrives */
} com_t;

static com_t coms[COM_COUNT];

/* Finds the area and index of a name such as "D100" or "TV3"; count registers must fit.
 * X and Y numbers are octal, as the program names them ("Y10" is output 8; "Y8" is unknown). */
static area_t *find(const char *name, int count, int *index)
{
    size_t i, n;
    char *end;
    if (name == 0 || count < 0) return 0;
    for (i = 0; i < sizeof(areas) / sizeof(areas[0]); i++) {
        n = strlen(areas[i].prefix);
        if (strncmp(name, areas[i].prefix, n) == 0 && isdigit((unsigned char)name[n])) {
            *index = (int)strtol(name + n, &end, strcmp(areas[i].prefix, "X") && strcmp(areas[i].prefix, "Y") ? 10 : 8);
            return *index + count <= AREA_SIZE && !isdigit((unsigned char)*end) ? &areas[i] : 0;
        }
    }
    return 0;
}

/* One byte per bit, 0 or 1. Returns 0, or -1 for an unknown name or range. */
int GetBit(const char *name, int len, unsigned char *data)
{
    int i, at; area_t *a = find(name, len, &at);
    if (a == 0 || !a->isbit) return -1;
    for (i = 0; i < len; i++) data[i] = a->bits[at + i] ? 1 : 0;
    return 0;
}

int SetBit(const char *name, int len, const unsigned char *data)
{
    int i, at; area_t *a = find(name, len, &at);
    if (a == 0 || !a->isbit) return -1;
    for (i = 0; i < len; i++) a->bits[at + i] = data[i] ? 1 : 0;
    return 0;
}

/* Two bytes per word, low byte first. */
int GetWord_Byte(const char *name, int len, unsigned char *data)
{
    int i, at; area_t *a = find(name, len, &at);
    if (a == 0 || a->isbit) return -1;
    for (i = 0; i < len; i++) {
        data[2 * i] = (unsigned char)(a->words[at + i] & 0xff);
        data[2 * i + 1] = (unsigned char)(a->words[at + i] >> 8);
    }
    return 0;
}

int SetWord_Byte(const char *name, int len, const unsigned char *data)
{
    int i, at; area_t *a = find(name, len, &at);
    if (a == 0 || a->isbit) return -1;
    for (i = 0; i < len; i++) a->words[at + i] = (unsigned short)(data[2 * i] | (data[2 * i + 1] << 8));
    return 0;
}

/* A double word takes two consecutive words, low word first: four bytes, low byte first. */
int GetDoubleWord_Byte(const char *name, int len, unsigned char *data)
{
    return len < 0 ? -1 : GetWord_Byte(name, len * 2, data);
}

int SetDoubleWord_Byte(const char *name, int len, const unsigned char *data)
{
    return len < 0 ? -1 : SetWord_Byte(name, len * 2, data);
}

/* Copies up to size bytes the port has to send, without taking them; returns the count. */
int COM_Read(int comid, unsigned char *data, int size)
{
    int n;
    if (comid < 0 || comid >= COM_COUNT) return 0;
    n = coms[comid].sendlen < size ? coms[comid].sendlen : size;
    memcpy(data, coms[comid].send, (size_t)n);
    return n;
}

/* The bytes COM_Read gave have been sent: the send buffer is emptied. */
void COM_SendFinish(int comid)
{
    if (comid >= 0 && comid < COM_COUNT) coms[comid].sendlen = 0;
}

/* Bytes received on the port; what does not fit in the buffer is dropped. */
int COM_Write(int comid, const unsigned char *data, int len)
{
    com_t *c;
    int n;
    if (comid < 0 || comid >= COM_COUNT || len < 0) return -1;
    c = &coms[comid];
    n = COM_SIZE - c->recvlen < len ? COM_SIZE - c->recvlen : len;
    memcpy(c->recv + c->recvlen, data, (size_t)n);
    c->recvlen += n;
    c->event = 1;
    return n;
}

/* The port's event: non-zero while received data waits. */
void *COM_GetCOMEvent(int comid)
{
    return comid >= 0 && comid < COM_COUNT ? &coms[comid].event : 0;
}
