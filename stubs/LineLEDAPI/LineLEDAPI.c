/* Stand-in for LineLEDAPI.dll, the light bar's LED library (a device: not rebuilt). The light bar
   is there: its I/O opens, and a command with its 62 data bytes is taken as sent. */
int InitLineLEDIo(void)
{
	return 1;
}

int SetLightBarData62(unsigned char cmd, unsigned char *data)
{
	(void)cmd; (void)data;
	return 1;
}
