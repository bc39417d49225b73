/*
 * SDRplay API 2 stand-in: replaces mir_sdr_api.dll (and its copy mir_sdr_api_2_13.dll) and an
 * RSP2 receiver with one device whose samples come from a file. From mir_sdr_StreamInit until
 * mir_sdr_StreamUninit a thread passes the interleaved int16 I/Q of the file named by
 * STANDIN_SDRPLAY_IQ to the stream callback, at the output rate set (the sample rate, divided by
 * the decimation factor, and by 4 in low-IF mode) in real time; then zeros, no signal. Only the
 * functions ZalraVel.SDRplayRSP2 and SoftwareDefinedRadio/SDRplay.cs call are here.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef enum { mir_sdr_Success = 0, mir_sdr_Fail = 1, mir_sdr_InvalidParam = 2, mir_sdr_OutOfRange = 3, mir_sdr_AlreadyInitialised = 9 } mir_sdr_ErrT;
typedef enum {
    mir_sdr_BAND_AM_LO, mir_sdr_BAND_AM_MID, mir_sdr_BAND_AM_HI, mir_sdr_BAND_VHF,
    mir_sdr_BAND_3, mir_sdr_BAND_X, mir_sdr_BAND_4_5, mir_sdr_BAND_L
} mir_sdr_BandT;

typedef void (*mir_sdr_StreamCallback_t)(short *xi, short *xq, unsigned int firstSampleNum, int grChanged,
    int rfChanged, int fsChanged, unsigned int numSamples, unsigned int reset, void *cbContext);
typedef void (*mir_sdr_GainChangeCallback_t)(unsigned int gRdB, unsigned int lnaGRdB, void *cbContext);

typedef struct {
    char *SerNo;
    char *DevNm;
    unsigned char hwVer;
    unsigned char devAvail;
} mir_sdr_DeviceT;

#define SAMPLES_PER_PACKET 252
#define IF_LOW_KHZ 450

static struct {
    double fs_hz;
    double rf_hz;
    int if_khz;
    unsigned int decimation;
    mir_sdr_StreamCallback_t stream_cb;
    void *cb_context;
    volatile int streaming;
    pthread_t thread;
} radio = { .decimation = 1 };

static char serial_number[] = "STANDIN0001";
static char device_name[] = "RSP2 stand-in (I/Q file)";

mir_sdr_ErrT mir_sdr_ApiVersion(float *version) { *version = 2.13f; return mir_sdr_Success; }
mir_sdr_ErrT mir_sdr_DebugEnable(unsigned int enable) { (void)enable; return mir_sdr_Success; }

mir_sdr_ErrT mir_sdr_GetDevices(mir_sdr_DeviceT *devices, unsigned int *numDevs, unsigned int maxDevs)
{
    *numDevs = 0;
    if (maxDevs < 1)
        return mir_sdr_Success;
    devices[0].SerNo = serial_number;
    devices[0].DevNm = device_name;
    devices[0].hwVer = 2;
    devices[0].devAvail = 1;
    *numDevs = 1;
    return mir_sdr_Success;
}

mir_sdr_ErrT mir_sdr_SetDeviceIdx(unsigned int idx) { return idx == 0 ? mir_sdr_Success : mir_sdr_InvalidParam; }
mir_sdr_ErrT mir_sdr_ReleaseDeviceIdx(void) { return mir_sdr_Success; }
mir_sdr_ErrT mir_sdr_GetHwVersion(unsigned char *ver) { *ver = 2; return mir_sdr_Success; }

mir_sdr_ErrT mir_sdr_RSPII_RfNotchEnable(unsigned int enable) { (void)enable; return mir_sdr_Success; }
mir_sdr_ErrT mir_sdr_RSPII_AntennaControl(int select) { return select == 5 || select == 6 ? mir_sdr_Success : mir_sdr_InvalidParam; }
mir_sdr_ErrT mir_sdr_RSPII_BiasTControl(unsigned int enable) { (void)enable; return mir_sdr_Success; }
mir_sdr_ErrT mir_sdr_AmPortSelect(int port) { (void)port; return mir_sdr_Success; }
mir_sdr_ErrT mir_sdr_SetLoMode(int loMode) { (void)loMode; return mir_sdr_Success; }
mir_sdr_ErrT mir_sdr_DCoffsetIQimbalanceControl(unsigned int DCenable, unsigned int IQenable) { (void)DCenable; (void)IQenable; return mir_sdr_Success; }
mir_sdr_ErrT mir_sdr_SetDcMode(int dcCal, int speedUp) { (void)dcCal; (void)speedUp; return mir_sdr_Success; }
mir_sdr_ErrT mir_sdr_GainChangeCallbackMessageReceived(void) { return mir_sdr_Success; }

mir_sdr_ErrT mir_sdr_AgcControl(int enable, int setPoint_dBfs, int knee_dBfs, unsigned int decay_ms, int hang_ms, int syncUpdate, int lnaState)
{
    (void)enable; (void)setPoint_dBfs; (void)knee_dBfs; (void)decay_ms; (void)hang_ms; (void)syncUpdate; (void)lnaState;
    return mir_sdr_Success;
}

mir_sdr_ErrT mir_sdr_RSP_SetGr(int gRdB, int LNAstate, int abs, int syncUpdate)
{
    (void)abs; (void)syncUpdate;
    return gRdB >= 20 && gRdB <= 59 && LNAstate >= 0 && LNAstate <= 8 ? mir_sdr_Success : mir_sdr_OutOfRange;
}

mir_sdr_ErrT mir_sdr_DecimateControl(unsigned int enable, unsigned int decimationFactor, unsigned int wideBandSignal)
{
    (void)wideBandSignal;
    radio.decimation = enable ? decimationFactor : 1;
    return radio.decimation > 0 ? mir_sdr_Success : mir_sdr_InvalidParam;
}

/* The band edges the RSP2 switches its front end at */
static mir_sdr_BandT band_of(double rfMHz)
{
    if (rfMHz < 12) return mir_sdr_BAND_AM_LO;
    if (rfMHz < 30) return mir_sdr_BAND_AM_MID;
    if (rfMHz < 60) return mir_sdr_BAND_AM_HI;
    if (rfMHz < 120) return mir_sdr_BAND_VHF;
    if (rfMHz < 250) return mir_sdr_BAND_3;
    if (rfMHz < 420) return mir_sdr_BAND_X;
    if (rfMHz < 1000) return mir_sdr_BAND_4_5;
    return mir_sdr_BAND_L;
}

mir_sdr_ErrT mir_sdr_GetGrByFreq(double rfMHz, mir_sdr_BandT *band, int *gRdB, int LNAstate, int *gRdBsystem, int setGrMode)
{
    (void)LNAstate; (void)setGrMode;
    *band = band_of(rfMHz);
    *gRdBsystem = *gRdB;
    return mir_sdr_Success;
}

mir_sdr_ErrT mir_sdr_SetRf(double drfHz, int abs, int syncUpdate)
{
    (void)syncUpdate;
    radio.rf_hz = abs ? drfHz : radio.rf_hz + drfHz;
    return mir_sdr_Success;
}

static double output_rate(void)
{
    double rate = radio.fs_hz / radio.decimation;
    return radio.if_khz == IF_LOW_KHZ ? rate / 4 : rate;
}

/* Hands the file's samples to the stream callback, one packet at a time, in real time */
static void *stream_thread(void *unused)
{
    (void)unused;
    const char *path = getenv("STANDIN_SDRPLAY_IQ");
    FILE *file = path && *path ? fopen(path, "rb") : NULL;
    short iq[2 * SAMPLES_PER_PACKET], xi[SAMPLES_PER_PACKET], xq[SAMPLES_PER_PACKET];
    struct timespec start;
    clock_gettime(CLOCK_MONOTONIC, &start);
    unsigned int sample_number = 0;
    uint64_t samples_sent = 0;
    while (radio.streaming) {
        size_t count = file ? fread(iq, 2 * sizeof(short), SAMPLES_PER_PACKET, file) : 0;
        memset(iq + 2 * count, 0, (SAMPLES_PER_PACKET - count) * 2 * sizeof(short));
        for (int i = 0; i < SAMPLES_PER_PACKET; i++) {
            xi[i] = iq[2 * i];
            xq[i] = iq[2 * i + 1];
        }

        samples_sent += SAMPLES_PER_PACKET;
        uint64_t due_ns = (uint64_t)(samples_sent * 1e9 / output_rate());
        struct timespec due = start;
        due.tv_sec += due_ns / 1000000000ull;
        due.tv_nsec += due_ns % 1000000000ull;
        if (due.tv_nsec >= 1000000000L) {
            due.tv_sec++;
            due.tv_nsec -= 1000000000L;
        }
        clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &due, NULL);

        if (radio.streaming)
            radio.stream_cb(xi, xq, sample_number, 0, 0, 0, SAMPLES_PER_PACKET, sample_number == 0, radio.cb_context);
        sample_number += SAMPLES_PER_PACKET;
    }
    if (file)
        fclose(file);
    return NULL;
}

mir_sdr_ErrT mir_sdr_StreamInit(int *gRdB, double fsMHz, double rfMHz, int bwType, int ifType, int LNAstate, int *gRdBsystem,
    int setGrMode, int *samplesPerPacket, mir_sdr_StreamCallback_t StreamCbFn, mir_sdr_GainChangeCallback_t GainChangeCbFn, void *cbContext)
{
    (void)bwType; (void)LNAstate; (void)setGrMode; (void)GainChangeCbFn;
    if (radio.streaming)
        return mir_sdr_AlreadyInitialised;
    if (fsMHz <= 0 || !StreamCbFn)
        return mir_sdr_InvalidParam;
    radio.fs_hz = fsMHz * 1e6;
    radio.rf_hz = rfMHz * 1e6;
    radio.if_khz = ifType;
    radio.stream_cb = StreamCbFn;
    radio.cb_context = cbContext;
    *gRdBsystem = *gRdB;
    *samplesPerPacket = SAMPLES_PER_PACKET;
    radio.streaming = 1;
    if (pthread_create(&radio.thread, NULL, stream_thread, NULL) != 0) {
        radio.streaming = 0;
        return mir_sdr_Fail;
    }
    return mir_sdr_Success;
}

mir_sdr_ErrT mir_sdr_Reinit(int *gRdB, double fsMHz, double rfMHz, int bwType, int ifType, int loMode, int LNAstate,
    int *gRdBsystem, int setGrMode, int *samplesPerPacket, int reasonForReinit)
{
    (void)bwType; (void)loMode; (void)LNAstate; (void)setGrMode; (void)reasonForReinit;
    radio.fs_hz = fsMHz * 1e6;
    radio.rf_hz = rfMHz * 1e6;
    radio.if_khz = ifType;
    *gRdBsystem = *gRdB;
    *samplesPerPacket = SAMPLES_PER_PACKET;
    return mir_sdr_Success;
}

mir_sdr_ErrT mir_sdr_StreamUninit(void)
{
    if (!radio.streaming)
        return mir_sdr_Fail;
    radio.streaming = 0;
    pthread_join(radio.thread, NULL);
    return mir_sdr_Success;
}
