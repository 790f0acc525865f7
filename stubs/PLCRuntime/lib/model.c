/* Stand-in for the per-model PLC library lib{PLCType}.a (here FGs_32MT_A, an STM32F103 board):
 * start-up (vector table, reset), the millisecond tick, and the input/output refresh that copies
 * the GPIO pins to X0-X15 and Y0-Y15. */
#include <stdint.h>
#include "../downg/downlib.h"

extern uint32_t _sidata, _sdata, _edata, _sbss, _ebss, _estack;
extern int main(void);

volatile uint32_t PLC_Ticks;

#define SYST_CSR  (*(volatile uint32_t *)0xE000E010)
#define SYST_RVR  (*(volatile uint32_t *)0xE000E014)
#define SYST_CVR  (*(volatile uint32_t *)0xE000E018)
#define GPIOA_IDR (*(volatile uint32_t *)0x40010808)
#define GPIOB_ODR (*(volatile uint32_t *)0x40010C0C)

void Reset_Handler(void)
{
    uint32_t *src = &_sidata, *dst = &_sdata;
    while (dst < &_edata) *dst++ = *src++;
    for (dst = &_sbss; dst < &_ebss; ) *dst++ = 0;
    SYST_RVR = 72000 - 1;       /* 1 ms at 72 MHz */
    SYST_CVR = 0;
    SYST_CSR = 7;
    main();
    for (;;) ;
}

void SysTick_Handler(void)
{
    PLC_Ticks++;
}

static void Default_Handler(void)
{
    for (;;) ;
}

__attribute__((section(".isr_vector"), used))
void (*const vectors[16])(void) =
{
    (void (*)(void))&_estack, Reset_Handler, Default_Handler, Default_Handler,
    Default_Handler, Default_Handler, Default_Handler, 0, 0, 0, 0,
    Default_Handler, Default_Handler, 0, Default_Handler, SysTick_Handler,
};

void PLC_ReadInputs(void)
{
    uint32_t in = GPIOA_IDR;
    int i;
    for (i = 0; i < 16; i++) X[i] = (in >> i) & 1;
}

void PLC_WriteOutputs(void)
{
    uint32_t out = 0;
    int i;
    for (i = 0; i < 16; i++) out |= (uint32_t)(Y[i] != 0) << i;
    GPIOB_ODR = out;
}
