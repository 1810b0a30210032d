/* The device tree the setupapi/cfgmgr32 stand-in keeps (see devices.c). */
#include <stdint.h>

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } guid_t;

enum state { STARTED, PROBLEM, DISABLED, REMOVED };

typedef struct {
	char class_guid[40];
	enum state state;
	int problem;
	char hardware_ids[400];
} device_t;

#define MAX_DEVICES 256
extern device_t devices[MAX_DEVICES];

/* Devices are numbered 1..count (their device instance); 0 is the root of the tree. */
int load_devices(void);
int save_devices(int count);
void class_guid(const device_t *device, guid_t *guid);
