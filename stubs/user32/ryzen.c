/* Stand-in for the user32 ShowWindow call that InstallRyzenMasterSDK makes on its console window:
   a Mono process has no window, so there is none to show or hide and it was not visible before (FALSE). */
int ShowWindow(void *hwnd, int nCmdShow)
{
    (void)hwnd; (void)nCmdShow;
    return 0;
}
