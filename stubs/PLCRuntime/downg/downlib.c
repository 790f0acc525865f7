/* Stand-in for the PLC runtime library of the device firmware (downg/downlib.c): the instruction
 * functions the generated ladder code calls, working on the register memory of downc.c. */
#include <string.h>
#include "downlib.h"

int32_t _rd(const int16_t *base, int idx)
{
    return (int32_t)(((uint32_t)(uint16_t)base[idx + 1] << 16) | (uint16_t)base[idx]);
}

void _wd(int16_t *base, int idx, int32_t v)
{
    base[idx] = (int16_t)(v & 0xFFFF);
    base[idx + 1] = (int16_t)((uint32_t)v >> 16);
}

float _rf(const int16_t *base, int idx)
{
    int32_t i = _rd(base, idx);
    float f;
    memcpy(&f, &i, sizeof(f));
    return f;
}

void _wf(int16_t *base, int idx, float v)
{
    int32_t i;
    memcpy(&i, &v, sizeof(i));
    _wd(base, idx, i);
}

int _getbit(const int16_t *base, int idx)
{
    return ((uint16_t)base[idx >> 4] >> (idx & 15)) & 1;
}

void _setbit(int16_t *base, int idx, int v)
{
    if (v) base[idx >> 4] |= (int16_t)(1u << (idx & 15));
    else base[idx >> 4] &= (int16_t)~(1u << (idx & 15));
}

int32_t _rbw(const uint8_t *base, int idx, int size)
{
    uint32_t v = 0;
    int i;
    for (i = size - 1; i >= 0; i--) v = (v << 1) | (base[idx + i] ? 1u : 0u);
    return (int32_t)v;
}

void _wbw(uint8_t *base, int idx, int size, int32_t v)
{
    int i;
    for (i = 0; i < size; i++) base[idx + i] = ((uint32_t)v >> i) & 1;
}

int _rise(uint8_t *m, int v)
{
    int r = v && !*m;
    *m = v != 0;
    return r;
}

int _fall(uint8_t *m, int v)
{
    int r = !v && *m;
    *m = v != 0;
    return r;
}

int32_t _div(int32_t a, int32_t b)
{
    return b == 0 ? 0 : a / b;
}

int32_t _mod(int32_t a, int32_t b)
{
    return b == 0 ? 0 : a % b;
}

/* Start tick of each running timer and each counter's previous input. */
static uint32_t tstart[384];
static uint8_t cprev[256];

/* Counts in the timer's base: T0-T199 100 ms, T200-T249 10 ms, the rest 1 ms (ticks are 1 ms). */
static void tcount(int t)
{
    uint32_t unit = t < 200 ? 100 : t < 250 ? 10 : 1;
    uint32_t el = (PLC_Ticks - tstart[t]) / unit;
    if (el > 0)
    {
        TV[t] = (int16_t)(TV[t] + el > 32767 ? 32767 : TV[t] + el);
        tstart[t] += el * unit;
    }
}

void _ton(int en, int t, int sv)
{
    if (!en) { TV[t] = 0; T[t] = 0; tstart[t] = PLC_Ticks; return; }
    tcount(t);
    T[t] = TV[t] >= sv;
}

void _tonr(int en, int t, int sv)
{
    if (!en) { tstart[t] = PLC_Ticks; return; }
    tcount(t);
    T[t] = TV[t] >= sv;
}

void _tof(int en, int t, int sv)
{
    if (en) { TV[t] = 0; T[t] = 1; tstart[t] = PLC_Ticks; return; }
    if (!T[t]) return;
    tcount(t);
    if (TV[t] >= sv) T[t] = 0;
}

void _ctu(int en, int c, int32_t sv)
{
    if (_rise(&cprev[c], en) && CV[c] < 0x7FFFFFFF) CV[c]++;
    C[c] = CV[c] >= sv;
}

void _rstt(int t)
{
    T[t] = 0;
    TV[t] = 0;
    tstart[t] = PLC_Ticks;
}

void _rstc(int c)
{
    C[c] = 0;
    CV[c] = 0;
}
