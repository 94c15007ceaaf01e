/* Stand-in for coredll.dll, the phone's system library, built as libcoredll.so beside the exe.
   Sleep really sleeps; no key is ever held; PlaySound plays nothing (there is no sound device)
   and answers success. */
#include <stdint.h>
#include <time.h>

void Sleep(int64_t milisegundos)
{
	struct timespec t;
	if (milisegundos <= 0)
		return;
	t.tv_sec = milisegundos / 1000;
	t.tv_nsec = (milisegundos % 1000) * 1000000;
	nanosleep(&t, 0);
}

short GetAsyncKeyState(int vkey)
{
	return 0;
}

int PlaySound(const char *sound, void *module, int flags)
{
	return 1;
}
