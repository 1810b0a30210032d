/* Stand-in for cfgmgr32.dll, with only the calls CC30Workaround makes, on the device tree of devices.c:
   locating the root of the tree, enumerating it again (removed devices come back, started) and disabling
   and enabling a device. Built into libsetupapi.so with setupapi.c; the program maps cfgmgr32.dll there. */
#include <stdint.h>
#include "devices.h"

#define CR_SUCCESS 0
#define CR_FAILURE 0x13
#define CR_NO_SUCH_DEVNODE 0xD
#define CM_PROB_DISABLED 22

uint32_t CM_Locate_DevNode(uint32_t *dev_inst, const uint16_t *device_id, uint32_t flags)
{
	if (device_id && *device_id) return CR_NO_SUCH_DEVNODE;
	*dev_inst = 0;
	return CR_SUCCESS;
}

uint32_t CM_Reenumerate_DevNode(uint32_t dev_inst, uint32_t flags)
{
	int count = load_devices(), i;
	if (dev_inst > (uint32_t)count) return CR_NO_SUCH_DEVNODE;
	if (dev_inst != 0) return CR_SUCCESS; /* a device has no children here */
	for (i = 0; i < count; i++)
		if (devices[i].state == REMOVED) devices[i].state = STARTED, devices[i].problem = 0;
	return save_devices(count) ? CR_SUCCESS : CR_FAILURE;
}

static int set_state(uint32_t dev_inst, enum state state, int problem)
{
	int count = load_devices();
	if (dev_inst < 1 || dev_inst > (uint32_t)count || devices[dev_inst - 1].state == REMOVED)
		return CR_NO_SUCH_DEVNODE;
	devices[dev_inst - 1].state = state;
	devices[dev_inst - 1].problem = problem;
	return save_devices(count) ? CR_SUCCESS : CR_FAILURE;
}

int CM_Disable_DevNode(uint32_t dev_inst, uint32_t flags)
{
	return set_state(dev_inst, DISABLED, CM_PROB_DISABLED);
}

int CM_Enable_DevNode(uint32_t dev_inst, uint32_t flags)
{
	return set_state(dev_inst, STARTED, 0);
}
