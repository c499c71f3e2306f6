/* Stand-in for user32 (FindWindowW, PostMessageW) on a machine without Windows: a window is a
   file in the window table (windows.h), and a window handle is its owner's process id. */
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include "windows.h"

intptr_t FindWindowW(const uint16_t *className, const uint16_t *windowName) {
    char path[512];
    int n = snprintf(path, sizeof path, "%s/", WINDOW_TABLE);
    for (; *className && n < (int)sizeof path - 1; className++)
        path[n++] = *className < 128 ? (char)*className : '_';
    path[n] = 0;
    FILE *file = fopen(path, "r");
    if (!file) return 0;
    long pid = 0;
    if (fscanf(file, "%ld", &pid) != 1) pid = 0;
    fclose(file);
    return pid > 0 && kill((pid_t)pid, 0) == 0 ? pid : 0;
}

int PostMessageW(intptr_t hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam) {
    if (hWnd <= 0 || msg != SHELLTRAY_QUIT) return 0;
    return kill((pid_t)hWnd, SIGTERM) == 0;
}
