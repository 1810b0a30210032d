/* Stand-in for setupapi.dll, with only the calls CC30Workaround makes: a device information set of all
   devices (or of one class), each device's class and hardware ids, class install parameters and a state
   change (disable/enable) that acts on the device tree of devices.c, removing a device, and
   CM_Get_DevNode_Status (setupapi exports the cfgmgr32 calls too). Errors go to errno, which Mono hands
   to Marshal.GetLastWin32Error for SetLastError imports; a call that succeeds sets it to 0. */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include "devices.h"

#define DIGCF_ALLCLASSES 0x4
#define SPDRP_HARDWAREID 1
#define REG_MULTI_SZ 7
#define DICS_ENABLE 1
#define DICS_DISABLE 2
#define DN_STARTED 0x8
#define DN_HAS_PROBLEM 0x400
#define CM_PROB_DISABLED 22
#define CR_SUCCESS 0
#define CR_NO_SUCH_DEVNODE 0xD
#define ERROR_INVALID_DATA 13
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_NO_SUCH_DEVINST 0xE000020B
#define ERROR_NO_CLASSINSTALL_PARAMS 0xE0000215

typedef struct { uint32_t size; guid_t class_guid; uint32_t dev_inst; void *reserved; } devinfo_data_t;
typedef struct { uint32_t size, install_function, state_change, scope, hw_profile; } propchange_params_t;

typedef struct {
	int count;
	uint32_t dev_inst[MAX_DEVICES];
	uint32_t state_change[MAX_DEVICES]; /* class install parameters of each member, 0 if none */
} devinfo_set_t;

static int done(int result, unsigned error)
{
	errno = error;
	return result;
}

/* the member of the set for the device, or -1; its device loaded in devices[] */
static int member(devinfo_set_t *set, devinfo_data_t *data, int *count)
{
	int i;
	*count = load_devices();
	for (i = 0; i < set->count; i++)
		if (set->dev_inst[i] == data->dev_inst && data->dev_inst <= (uint32_t)*count
			&& devices[data->dev_inst - 1].state != REMOVED)
			return i;
	return -1;
}

void *SetupDiGetClassDevsW(guid_t *class, const uint16_t *enumerator, void *parent, uint32_t flags)
{
	devinfo_set_t *set = calloc(1, sizeof *set);
	int count = load_devices(), i;
	guid_t g;
	for (i = 0; i < count; i++) {
		class_guid(&devices[i], &g);
		if (devices[i].state != REMOVED && ((flags & DIGCF_ALLCLASSES) || !memcmp(&g, class, sizeof g)))
			set->dev_inst[set->count++] = i + 1;
	}
	errno = 0;
	return set;
}

int SetupDiDestroyDeviceInfoList(devinfo_set_t *set)
{
	free(set);
	return done(1, 0);
}

int SetupDiEnumDeviceInfo(devinfo_set_t *set, uint32_t index, devinfo_data_t *data)
{
	if (index >= (uint32_t)set->count) return done(0, ERROR_NO_MORE_ITEMS);
	load_devices();
	data->size = sizeof *data;
	data->dev_inst = set->dev_inst[index];
	class_guid(&devices[data->dev_inst - 1], &data->class_guid);
	data->reserved = 0;
	return done(1, 0);
}

int SetupDiGetDeviceRegistryPropertyW(devinfo_set_t *set, devinfo_data_t *data, uint32_t property,
	uint32_t *type, uint16_t *buffer, uint32_t size, uint32_t *required)
{
	int count, n = 0;
	uint32_t bytes;
	const char *c;
	if (member(set, data, &count) < 0) return done(0, ERROR_NO_SUCH_DEVINST);
	if (property != SPDRP_HARDWAREID) return done(0, ERROR_INVALID_DATA);
	c = devices[data->dev_inst - 1].hardware_ids;
	bytes = (strlen(c) + 2) * 2;
	if (type) *type = REG_MULTI_SZ;
	if (required) *required = bytes;
	if (!buffer || size < bytes) return done(0, ERROR_INSUFFICIENT_BUFFER);
	for (; *c; c++) buffer[n++] = *c == ' ' ? 0 : (unsigned char)*c;
	buffer[n++] = 0;
	buffer[n] = 0;
	return done(1, 0);
}

int SetupDiSetClassInstallParams(devinfo_set_t *set, devinfo_data_t *data, propchange_params_t *params,
	uint32_t size)
{
	int count, i = member(set, data, &count);
	if (i < 0) return done(0, ERROR_NO_SUCH_DEVINST);
	if (size < sizeof *params || (params->state_change != DICS_ENABLE && params->state_change != DICS_DISABLE))
		return done(0, ERROR_INVALID_PARAMETER);
	set->state_change[i] = params->state_change;
	return done(1, 0);
}

int SetupDiChangeState(devinfo_set_t *set, devinfo_data_t *data)
{
	int count, i = member(set, data, &count);
	device_t *d;
	if (i < 0) return done(0, ERROR_NO_SUCH_DEVINST);
	if (!set->state_change[i]) return done(0, ERROR_NO_CLASSINSTALL_PARAMS);
	d = &devices[data->dev_inst - 1];
	d->state = set->state_change[i] == DICS_ENABLE ? STARTED : DISABLED;
	d->problem = d->state == DISABLED ? CM_PROB_DISABLED : 0;
	return done(save_devices(count), 0);
}

int SetupDiRemoveDevice(devinfo_set_t *set, devinfo_data_t *data)
{
	int count;
	if (member(set, data, &count) < 0) return done(0, ERROR_NO_SUCH_DEVINST);
	devices[data->dev_inst - 1].state = REMOVED;
	return done(save_devices(count), 0);
}

int CM_Get_DevNode_Status(int *status, int *problem, uint32_t dev_inst, int flags)
{
	int count = load_devices();
	device_t *d;
	if (dev_inst < 1 || dev_inst > (uint32_t)count || devices[dev_inst - 1].state == REMOVED)
		return done(CR_NO_SUCH_DEVNODE, 0);
	d = &devices[dev_inst - 1];
	*status = d->state == STARTED ? DN_STARTED : DN_HAS_PROBLEM;
	*problem = d->problem;
	return done(CR_SUCCESS, 0);
}
