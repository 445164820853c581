/*
 * Stand-in for lannomexmapclient.dll, the client of the virtual game pad driver
 * (hidvirtualdriver.sys), a Windows device driver that is not rebuilt. The driver
 * cannot be installed here, so no virtual pad is ever created. Built by 008's project
 * with gcc under the name the DllImport asks for.
 */
#include <stdint.h>
#include <stddef.h>

int InstallViGem(const char *inf_path, const char *driver_path) { return 0; }
int UnloadDriver(void) { return 0; }
void *GenerateXgipGamePad(void) { return NULL; }
void DestroyXgipGamePad(void *game_pad) { }
int RegisterDs4GetDataCb(void *game_pad, void *callback, uint32_t user_data) { return 0; }
void UnRegisterDs4GetDataCb(void *game_pad) { }
int SendReportData2Ds4GamePad(void *game_pad, uint8_t thumb_lx, uint8_t thumb_ly, uint8_t thumb_rx, uint8_t thumb_ry,
                              uint8_t left_trigger, uint8_t right_trigger, uint8_t buttons1, uint8_t buttons2,
                              uint8_t special, const uint8_t *motion12) { return 0; }
