/* Stand-in for InsydeDCHU.dll, the firmware's DCHU/WMI interface (a device: not rebuilt).
   Keeps the app settings pages and the data of each DCHU command in one file, so that what is
   written can be read back, also by another process. The file is $INSYDEDCHU_STORE, else
   InsydeDCHU.bin in the current folder: 256 pages of 256 bytes, then 256 bytes for each command
   (command & 0xFF). A command that was never set reads as zeros. Each call returns 1, or 0 when
   the file can't be used. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define BLOCK 256
#define COMMANDS_AT (256 * BLOCK)

static FILE *open_store(void)
{
	const char *path = getenv("INSYDEDCHU_STORE");
	FILE *f;
	if (!path || !*path) path = "InsydeDCHU.bin";
	f = fopen(path, "r+b");
	if (!f) f = fopen(path, "w+b");
	return f;
}

static int store_io(long at, unsigned char *buf, int len, int write)
{
	FILE *f;
	if (len < 0 || at < 0) return 0;
	if (!(f = open_store())) return 0;
	if (write) {
		fseek(f, at, SEEK_SET);
		fwrite(buf, 1, len, f);
	} else {
		memset(buf, 0, len);
		if (fseek(f, at, SEEK_SET) == 0) fread(buf, 1, len, f);
	}
	fclose(f);
	return 1;
}

static long command_at(int command) { return COMMANDS_AT + (long)(command & 0xFF) * BLOCK; }

int ReadAppSettings(int page, int offset, int length, unsigned char *buffer)
{
	return store_io((long)(page & 0xFF) * BLOCK + offset, buffer, length, 0);
}

int WriteAppSettings(int page, int offset, int length, unsigned char *buffer)
{
	return store_io((long)(page & 0xFF) * BLOCK + offset, buffer, length, 1);
}

int SetDCHU_Data(int command, unsigned char *buffer, int length)
{
	unsigned char block[BLOCK] = {0};
	memcpy(block, buffer, length < BLOCK ? length : BLOCK);
	return store_io(command_at(command), block, BLOCK, 1);
}

int GetDCHU_Data_Buffer(int command, unsigned char *buffer)
{
	return store_io(command_at(command), buffer, BLOCK, 0);
}

int GetDCHU_Data_Integer(int command, int *data)
{
	return store_io(command_at(command), (unsigned char *)data, sizeof(int), 0);
}
