/*
 * Stand-in for the two winmm.dll functions the simulator link (src/___.cs, [DllImport("winmm")])
 * calls: timeBeginPeriod and timeEndPeriod, which ask Windows for a finer timer resolution. Linux
 * timers are already fine-grained, so there is nothing to change; like Windows, a period of 0 is
 * refused with TIMERR_NOCANDO and every other period accepted with TIMERR_NOERROR. Mono looks for
 * libwinmm.so next to the program, so this file is built to that name (see Makefile).
 */
#define EXPORT __attribute__((visibility("default")))
#define TIMERR_NOERROR 0
#define TIMERR_NOCANDO 97

EXPORT unsigned int timeBeginPeriod(unsigned int period)
{
	return period == 0 ? TIMERR_NOCANDO : TIMERR_NOERROR;
}

EXPORT unsigned int timeEndPeriod(unsigned int period)
{
	return period == 0 ? TIMERR_NOCANDO : TIMERR_NOERROR;
}
