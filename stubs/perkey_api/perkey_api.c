/* Stand-in for perkey_api.dll, the per-key keyboard's LED library (a device: not rebuilt). It keeps
   what it is given so that it can be read back: SetLEDStatus(cmd, data0, ...) stores data0-data3 as
   entry data0 of command cmd, and GetLedData(cmd, type, ...) reads entry type of command cmd, in the
   file $PERKEY_STORE (else perkey.bin in the current folder): 256 commands of 256 entries of 4 bytes. */
#include <stdio.h>
#include <string.h>
#include <stdlib.h>

static FILE *open_store(void)
{
	const char *path = getenv("PERKEY_STORE");
	FILE *f;
	if (!path || !*path) path = "perkey.bin";
	f = fopen(path, "r+b");
	if (!f) f = fopen(path, "w+b");
	return f;
}

void *InitPerkeyIo(void)
{
	FILE *f = open_store();
	if (f) fclose(f);
	return f;
}

void SetLEDStatus(unsigned char cmd, unsigned char data0, unsigned char data1, unsigned char data2, unsigned char data3)
{
	unsigned char entry[4] = { data0, data1, data2, data3 };
	FILE *f = open_store();
	if (!f) return;
	fseek(f, ((long)cmd * 256 + data0) * 4, SEEK_SET);
	fwrite(entry, 1, 4, f);
	fclose(f);
}

int GetLedData(unsigned char cmd, unsigned char type, unsigned char *arr, unsigned char size)
{
	FILE *f = open_store();
	memset(arr, 0, size);
	if (!f) return 0;
	fseek(f, ((long)cmd * 256 + type) * 4, SEEK_SET);
	fread(arr, 1, size, f);
	fclose(f);
	return 1;
}
