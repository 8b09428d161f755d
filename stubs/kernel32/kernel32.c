/*
 * Stand-in for kernel32 and the pan/tilt camera's driver (libkernel32.so), for QCamCtrl's DllImports.
 * A device \\.\filtCtlpN is present when a file named filtCtlpN stands in the folder that the
 * environment variable QCAM_DEVICE_DIR names. CreateFile opens that file, DeviceIoControl appends
 * the request's 4 command bytes (those after the 16-byte header) to it as one line of hex, and
 * CloseHandle closes it.
 */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define DEVICE_PREFIX "\\\\.\\"
#define HEADER_SIZE 16
#define COMMAND_SIZE 4

int CreateFile(const char *name, unsigned access, unsigned share, unsigned security,
               unsigned disposition, unsigned flags, unsigned templateFile)
{
	const char *dir = getenv("QCAM_DEVICE_DIR");
	char path[4096];

	if (dir == NULL || strncmp(name, DEVICE_PREFIX, strlen(DEVICE_PREFIX)) != 0)
		return -1;
	snprintf(path, sizeof(path), "%s/%s", dir, name + strlen(DEVICE_PREFIX));
	return open(path, O_WRONLY | O_APPEND);
}

int DeviceIoControl(int device, int code, const unsigned char *in, int inSize,
                    void *out, int outSize, int *bytesReturned, int overlapped)
{
	char line[3 * COMMAND_SIZE + 1];
	int i;

	if (inSize < HEADER_SIZE + COMMAND_SIZE)
		return 0;
	for (i = 0; i < COMMAND_SIZE; i++)
		sprintf(line + 3 * i, i + 1 < COMMAND_SIZE ? "%02X " : "%02X\n", in[HEADER_SIZE + i]);
	if (write(device, line, strlen(line)) < 0)
		return 0;
	*bytesReturned = 0;
	return 1;
}

int CloseHandle(int handle)
{
	return close(handle) == 0;
}
