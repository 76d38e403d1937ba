/* Stand-in for the one user32.dll function the plug-in calls under Mono: MessageBeep
   rings the terminal bell on stderr. */
#include <stdio.h>

void MessageBeep(int value)
{
	fputc('\a', stderr);
	fflush(stderr);
}
