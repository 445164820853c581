/*
 * Stand-in for WCH55xISPDLL.DLL, the vendor's Windows library that programs WCH chips through
 * their USB boot loader (003_LibCommon's WchIspHelper). No USB is touched and no chip is
 * emulated: the options are accepted and one device in the boot loader is always found, as
 * device 0. Only the calls of the device scan are stood in for, not flashing. Built by
 * 003_LibCommon/LibCommon.csproj with gcc under the name the DllImport asks for.
 */
#include <stdint.h>
#include <string.h>

int32_t WCH55x_SetIspOption(void *option) { return 1; }

/* Writes the first device record's Index (its first 4 bytes) as 0 and counts one device. */
uint32_t WCH55x_EnumDevices(uint8_t *devices, uint8_t max_count, uint8_t *chip_series, uint8_t *chip_type, int32_t *is_pre_v230_boot)
{
    if (max_count == 0) return 0;
    memset(devices, 0, 4);
    return 1;
}
