#!/bin/sh
# Builds the stand-in PLC runtime libraries into downg/ (next to the runtime sources and linker
# scripts the program's CompilerHelper compiles and links against): lib<model>.a and the math library.
set -e
cd "$(dirname "$0")"
CFLAGS="-mcpu=cortex-m3 -mthumb -std=gnu11 -O2 -ffunction-sections -fdata-sections -ffreestanding"
mkdir -p obj
arm-none-eabi-gcc $CFLAGS -c lib/model.c -o obj/model.o
arm-none-eabi-gcc $CFLAGS -c lib/arm_math.c -o obj/arm_math.o
rm -f downg/libFGs_32MT_A.a downg/libarm_cortexM3l_math.a
arm-none-eabi-ar rcs downg/libFGs_32MT_A.a obj/model.o
arm-none-eabi-ar rcs downg/libarm_cortexM3l_math.a obj/arm_math.o
