/* Stand-in for the kernel32 calls that open the firmware's ACPI device and wait for its notify
   events (a device: not rebuilt). The device is the file $ACPI_NOTIFY, else acpi_notify in the
   current folder, a FIFO or a plain file: each line written to it is one notify value. A wait on
   the device's event reads the next line, waiting until one is written; an event that no wait
   call armed is never signalled. As on Windows, a call naming no output buffer but an output
   size fails. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <fcntl.h>
#include <stdlib.h>
#include <unistd.h>

#define IOCTL_ACPIBIOS_WAIT_EVENT 0x322404
#define IOCTL_ACPIBIOS_GET_NOTIFY_VALUE 0x322408
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102
#define WAIT_ABANDONED 0x80

typedef struct { int fd; long long value; } device_t;
typedef struct { int fd; device_t *device; } event_t; /* fd -1: CloseHandle tells the two apart */

void *CreateFile(const char *name, unsigned access, unsigned share, void *security, unsigned mode,
	unsigned options, void *template_file)
{
	const char *path = getenv("ACPI_NOTIFY");
	device_t *device;
	int fd = open(path && *path ? path : "acpi_notify", O_RDWR | O_CREAT, 0666);
	if (fd < 0) return (void *)-1;
	device = calloc(1, sizeof(device_t));
	device->fd = fd;
	return device;
}

void *CreateEvent(void *security, int manual_reset, int initial_state, const char *name)
{
	event_t *event = calloc(1, sizeof(event_t));
	event->fd = -1;
	return event;
}

int DeviceIoControl(device_t *device, unsigned code, void *in, int in_size, void *out, unsigned out_size,
	unsigned *returned, void *overlapped)
{
	if (!out && out_size) return 0;
	if (code == IOCTL_ACPIBIOS_WAIT_EVENT && in) {
		(*(event_t **)in)->device = device;
		return 1;
	}
	if (code == IOCTL_ACPIBIOS_GET_NOTIFY_VALUE && out && out_size >= sizeof(long long)) {
		*(long long *)out = device->value;
		if (returned) *returned = sizeof(long long);
		return 1;
	}
	return 0;
}

unsigned WaitForSingleObject(event_t *event, unsigned milliseconds)
{
	char line[64];
	unsigned n = 0;
	char c;
	/* Mono stops the process only once no thread is waiting in native code: let the wait end then */
	int (*shutting_down)(void) = (int (*)(void))dlsym(RTLD_DEFAULT, "mono_runtime_is_shutting_down");
	if (!event) return WAIT_TIMEOUT;
	for (;;) {
		ssize_t got = event->device ? read(event->device->fd, &c, 1) : 0;
		if (got == 1 && c != '\n') {
			if (n < sizeof(line) - 1) line[n++] = c;
		} else if (got == 1) {
			if (n == 0) continue;
			line[n] = 0;
			event->device->value = strtoll(line, NULL, 0);
			return WAIT_OBJECT_0;
		} else {
			if (shutting_down && shutting_down()) return WAIT_ABANDONED;
			usleep(100000);
		}
	}
}

int ResetEvent(event_t *event) { return 1; }

void CloseHandle(device_t *device)
{
	if (device && device != (void *)-1) {
		if (device->fd >= 0) close(device->fd);
		free(device);
	}
}
