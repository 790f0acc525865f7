/* Stand-in for the CMSIS-DSP math library libarm_cortexM3l_math.a: the function the runtime calls. */
#include <math.h>

/* 0 (ARM_MATH_SUCCESS), or -1 (ARM_MATH_ARGUMENT_ERROR) with 0 for a negative input. */
int arm_sqrt_f32(float in, float *out)
{
    if (in < 0.0f)
    {
        *out = 0.0f;
        return -1;
    }
    *out = sqrtf(in);
    return 0;
}
