/* Stand-in for the desktop shell explorer.exe on a machine without Windows: it registers a
   Shell_TrayWnd window in the window table (windows.h), stays until told to quit (SIGTERM, which
   the user32 stand-in sends for SHELLTRAY_QUIT), then takes the window out and exits. */
#include <signal.h>
#include <stdio.h>
#include <sys/stat.h>
#include <unistd.h>
#include "windows.h"

static volatile sig_atomic_t quit;

static void onQuit(int signal) { quit = 1; }

int main(void) {
    const char *window = WINDOW_TABLE "/Shell_TrayWnd";
    signal(SIGTERM, onQuit);
    mkdir(WINDOW_TABLE, 0777);
    FILE *file = fopen(window, "w");
    if (!file) return 1;
    fprintf(file, "%ld\n", (long)getpid());
    fclose(file);
    while (!quit) pause();
    unlink(window);
    return 0;
}
