/* Stand-in for the kernel32 console window calls: a Mono process has no console window to show,
   hide, free or allocate. */
void *GetConsoleWindow(void) { return 0; }
int FreeConsole(void) { return 1; }
int AllocConsole(void) { return 1; }
