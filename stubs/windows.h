/* Stand-in shared by the user32 and desktop shell stand-ins: the window table is one folder
   under /tmp, a file per window class holding its owner's process id. */
#define WINDOW_TABLE "/tmp/galvonex-windows"
#define SHELLTRAY_QUIT 0x5B4
