/*
 * Stand-in for the native WCHBLEDLL (the vendor's Windows BLE library that 002_BLESPP loads as
 * "lib/x64/WCHBLEDLL"). No radio is used and no device is emulated beyond this: the adapter is
 * on and one cooler is in range, offering service FFF0 with notify FFF1 and write FFF2. Every
 * write is kept and acknowledged like the code's reply check expects: a frame
 * 5A A5 <cmd> 03 01 <sum> sent on the notify callback a few ms later (cmd = byte 2 of the write).
 * Tests reach the rest through the Stub* exports: read back what was written, queue the next
 * reply frames, stop answering, or send a frame (e.g. a pulse) now.
 * Built by 002_BLESPP/BLESPP.csproj with gcc.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*ConnChangeCallBack)(void *dev, uint8_t status);
typedef void (*ReadCallBack)(void *param, uint8_t *buffer, uint64_t length);
typedef void (*RSSICallBack)(uint8_t *mac, int rssi);

typedef struct {
    char name[260];
    char devId[260];
    int rssi;
} BLENameDevID;

#define BUF 255
#define LOG_SIZE 65536
#define QUEUE 32

static const char *DEVICE_NAME = "Lannomex BS1";
static const char *DEVICE_ID = "BluetoothLE#BluetoothLE00:00:00:00:00:00-c0:ff:ee:00:00:01";
static int device = 1; /* the handle points here */

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static ReadCallBack readCallBack;
static void *readParam;
static uint8_t written[LOG_SIZE];
static int writtenLen;
static uint8_t queue[QUEUE][BUF];
static int queueLen[QUEUE];
static int queueHead, queueCount;
static int silent;

static void deliver(const uint8_t *frame, int len)
{
    uint8_t buffer[BUF] = {0};
    pthread_mutex_lock(&lock);
    ReadCallBack cb = readCallBack;
    void *param = readParam;
    pthread_mutex_unlock(&lock);
    if (cb == NULL)
        return;
    memcpy(buffer, frame, len > BUF ? BUF : len);
    cb(param, buffer, (uint64_t)len);
}

typedef struct {
    uint8_t frame[BUF];
    int len;
} Reply;

static void *reply(void *arg)
{
    Reply *r = arg;
    struct timespec wait = {0, 15 * 1000 * 1000};
    nanosleep(&wait, NULL);
    deliver(r->frame, r->len);
    free(r);
    return NULL;
}

void WCHBLEInit(void) {}
int WCHBLEIsBluetoothOpened(void) { return 1; }
uint8_t WCHBLEGetBluetoothVer(void) { return 0; }

void WCHBLEEnumDevice(uint32_t scanTimes, const char *filter, BLENameDevID *infos, uint32_t *num)
{
    if (*num < 1)
        return;
    memset(&infos[0], 0, sizeof(BLENameDevID));
    strcpy(infos[0].name, DEVICE_NAME);
    strcpy(infos[0].devId, DEVICE_ID);
    infos[0].rssi = -50;
    *num = 1;
}

void *WCHBLEOpenDevice(const char *devId, ConnChangeCallBack onChange)
{
    return strcmp(devId, DEVICE_ID) == 0 ? &device : NULL;
}

void WCHBLECloseDevice(void *handle) {}

uint8_t WCHBLEGetAllServicesUUID(void *handle, uint16_t *uuids, uint16_t *num)
{
    uuids[0] = 0xFFF0;
    *num = 1;
    return 0;
}

uint8_t WCHBLEGetCharacteristicByUUID(void *handle, uint16_t service, uint16_t *uuids, uint16_t *num)
{
    if (service != 0xFFF0) {
        *num = 0;
        return 1;
    }
    uuids[0] = 0xFFF1;
    uuids[1] = 0xFFF2;
    *num = 2;
    return 0;
}

uint8_t WCHBLERegisterReadNotify(void *handle, uint16_t service, uint16_t characteristic, ReadCallBack cb, void *param)
{
    pthread_mutex_lock(&lock);
    readCallBack = cb;
    readParam = param;
    pthread_mutex_unlock(&lock);
    return 0;
}

uint8_t WCHBLERegisterRSSINotify(RSSICallBack cb) { return 0; }

uint8_t WCHBLEWriteCharacteristic(void *handle, uint16_t service, uint16_t characteristic, int withResponse, const uint8_t *buffer, uint32_t length)
{
    if (handle != &device || characteristic != 0xFFF2)
        return 1;
    Reply *r = calloc(1, sizeof(Reply));
    pthread_mutex_lock(&lock);
    if (writtenLen + (int)length <= LOG_SIZE) {
        memcpy(written + writtenLen, buffer, length);
        writtenLen += length;
    }
    if (queueCount > 0) {
        r->len = queueLen[queueHead];
        memcpy(r->frame, queue[queueHead], r->len);
        queueHead = (queueHead + 1) % QUEUE;
        queueCount--;
    } else if (!silent && length > 2) {
        uint8_t ack[6] = {0x5A, 0xA5, buffer[2], 0x03, 0x01, 0};
        ack[5] = (uint8_t)(ack[2] + ack[3] + ack[4]);
        memcpy(r->frame, ack, sizeof ack);
        r->len = sizeof ack;
    }
    pthread_mutex_unlock(&lock);
    pthread_t t;
    if (r->len == 0 || pthread_create(&t, NULL, reply, r) != 0) {
        free(r);
        return 0;
    }
    pthread_detach(t);
    return 0;
}

/* Copies out (up to cap bytes) and forgets everything written since the last call. */
int StubTakeWrites(uint8_t *out, int cap)
{
    pthread_mutex_lock(&lock);
    int n = writtenLen < cap ? writtenLen : cap;
    memcpy(out, written, n);
    writtenLen = 0;
    pthread_mutex_unlock(&lock);
    return n;
}

/* The next write is answered with this frame instead of the acknowledgement; len 0 = no answer. */
void StubQueueReply(const uint8_t *frame, int len)
{
    pthread_mutex_lock(&lock);
    if (queueCount < QUEUE) {
        int i = (queueHead + queueCount) % QUEUE;
        queueLen[i] = len > BUF ? BUF : len;
        memcpy(queue[i], frame, queueLen[i]);
        queueCount++;
    }
    pthread_mutex_unlock(&lock);
}

/* While on, writes are kept but never answered. Also empties the reply queue. */
void StubSetSilent(int on)
{
    pthread_mutex_lock(&lock);
    silent = on;
    queueCount = 0;
    pthread_mutex_unlock(&lock);
}

/* Sends a frame on the notify callback now, as the device would on its own. */
void StubNotify(const uint8_t *frame, int len)
{
    deliver(frame, len);
}
