/* Stand-in for the library script: the C and support libraries every link needs. */
GROUP(libgcc.a libc_nano.a libm.a libnosys.a)
