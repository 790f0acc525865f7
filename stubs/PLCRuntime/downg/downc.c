/* Stand-in for the PLC runtime main file (downg/downc.c): the register memory and the scan
 * cycle (read inputs, run the generated ladder program, write outputs). */
#include "downlib.h"

uint8_t X[1536], Y[1536], M[8256], S[1000], T[384], C[256], SM[40];
int16_t D[8304], TV[384], AI[260], AO[260], V[8], Z[8], SD[200];
int32_t CV[256];

int main(void)
{
    for (;;)
    {
        PLC_ReadInputs();
        PLC_Ladder();
        PLC_WriteOutputs();
    }
}
