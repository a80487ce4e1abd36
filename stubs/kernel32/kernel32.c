/*
 * Stand-in for kernel32, the Windows host library that these machines lack. It exports the one
 * kernel32 function the library calls, SetThreadExecutionState: the state is kept per thread, as
 * Windows does, the previous state is returned (zero before the first call), and each call prints
 * one line to stderr naming the state it was given.
 */
#include <stdio.h>

static __thread unsigned int threadExecutionState = 0;

unsigned int SetThreadExecutionState(unsigned int esFlags) {
    unsigned int previousState = threadExecutionState;
    threadExecutionState = esFlags;
    fprintf(stderr, "kernel32 stand-in: SetThreadExecutionState(0x%08X)\n", esFlags);
    return previousState;
}
