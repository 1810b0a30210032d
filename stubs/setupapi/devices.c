/* Stand-in for the Windows device tree (PnP manager) behind setupapi.dll and cfgmgr32.dll: a device, not
   rebuilt. The devices are the lines of the file $DEVICES_STORE, else devices.txt in the current folder:
	{class guid} state problem hardware-id [hardware-id ...]
   state: started, problem (with its problem number), disabled (problem 22) or removed (gone until the
   tree is enumerated again). Each call reads the file; a call that changes a device writes it back. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "devices.h"

static const char *states[] = { "started", "problem", "disabled", "removed" };
device_t devices[MAX_DEVICES];

static const char *store_path(void)
{
	const char *path = getenv("DEVICES_STORE");
	return path && *path ? path : "devices.txt";
}

int load_devices(void)
{
	char line[512], state[16];
	int count = 0, s;
	FILE *f = fopen(store_path(), "r");
	if (!f) return 0;
	while (count < MAX_DEVICES && fgets(line, sizeof line, f)) {
		device_t *d = &devices[count];
		line[strcspn(line, "\r\n")] = 0;
		if (sscanf(line, "%39s %15s %d %399[^\n]", d->class_guid, state, &d->problem, d->hardware_ids) != 4) continue;
		for (s = 0; s < 4 && strcmp(state, states[s]); s++);
		if (s == 4) continue;
		d->state = s;
		count++;
	}
	fclose(f);
	return count;
}

int save_devices(int count)
{
	int i;
	FILE *f = fopen(store_path(), "w");
	if (!f) return 0;
	for (i = 0; i < count; i++)
		fprintf(f, "%s %s %d %s\n", devices[i].class_guid, states[devices[i].state], devices[i].problem,
			devices[i].hardware_ids);
	return fclose(f) == 0;
}

void class_guid(const device_t *device, guid_t *guid)
{
	unsigned b[8];
	int i;
	memset(guid, 0, sizeof *guid);
	if (sscanf(device->class_guid, "{%8x-%4hx-%4hx-%2x%2x-%2x%2x%2x%2x%2x%2x}", &guid->data1, &guid->data2,
			&guid->data3, &b[0], &b[1], &b[2], &b[3], &b[4], &b[5], &b[6], &b[7]) == 11)
		for (i = 0; i < 8; i++) guid->data4[i] = b[i];
}
