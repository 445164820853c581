/*
 * Stand-in for XboxComm64.dll, the user-mode side of the XInput filter driver
 * (Xbox360Filter64.sys), which is a Windows device driver and is not rebuilt.
 * It has no driver behind it: the monitor starts with no pad, no pad can be written,
 * and nothing is ever delivered to the data callback. Built by 008's project with gcc
 * under the name the DllImport asks for.
 */
#include <stdint.h>
#include <stddef.h>

typedef int (*get_data_callback)(void *data, uint32_t context);

static get_data_callback data_callback;

int GetDataTest(void *data, uint32_t context) { return 0; }
int LoadDriver(void *driver_path, void *error, int8_t start_with_system) { return 0; }
int OpenDriver(void) { return -1; }
int UnLoadDriver(void *driver_path, void *error) { return 0; }
void *GetFileNameFromPath(void *full_path) { return full_path; }
int GetMacIndexByAddr(void *mac_addr, int addr_len) { return -1; }
void GetMessageLoop(uint32_t context) { }

/* Keeps the callback as the driver would; no pad ever reports through it. */
intptr_t InitXboxMonitorRes(const char *driver_path, int8_t start_with_system, get_data_callback callback, uint32_t context)
{
    data_callback = callback;
    return 0;
}

intptr_t UninitXboxMonitorRes(const char *driver_path)
{
    data_callback = NULL;
    return 0;
}

int IsCurrentUsbCanWrite(void) { return 0; }
int8_t WriteData2Usb(void *data, uint32_t length) { return 0; }
