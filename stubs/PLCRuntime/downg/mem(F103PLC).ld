/* Stand-in for the memory script of the F103PLC boards: the flash left for the program and the RAM. */
MEMORY
{
    FLASH (rx)  : ORIGIN = 0x08000000, LENGTH = 64K
    RAM   (xrw) : ORIGIN = 0x20000000, LENGTH = 64K
}
