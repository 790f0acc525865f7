/* Stand-in for the float part of the PLC runtime (downg/downf.c): the float functions the
 * generated ladder code calls, on newlib's libm and the model's math library. */
#include <math.h>
#include "downlib.h"

/* From the math library (libarm_cortexM*_math), CMSIS-DSP signature. */
extern int arm_sqrt_f32(float in, float *out);

float _sqrtf(float v)
{
    float r = 0.0f;
    arm_sqrt_f32(v, &r);
    return r;
}

float _sinf(float v) { return sinf(v); }
float _cosf(float v) { return cosf(v); }
float _tanf(float v) { return tanf(v); }
float _absf(float v) { return fabsf(v); }
