/* Stand-in for the kernel32 console window call: a Mono process has no console window to show or hide. */
void *GetConsoleWindow(void) { return 0; }
