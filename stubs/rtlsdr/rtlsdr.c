/*
 * RTL-SDR stand-in: replaces the rtlsdr.dll driver library (librtlsdr) and its USB dongle with
 * one device whose samples come from a file. From rtlsdr_read_async until rtlsdr_cancel_async it
 * streams the interleaved unsigned 8-bit I/Q of the file named by STANDIN_RTLSDR_IQ, at the
 * sample rate set, in real time; after the file's end (or with no file) it sends the centre
 * value 127, no signal. Only the functions ZalraVel.RTLSDR calls are here.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define CENTRE_VALUE 127
#define DEFAULT_BUFFER_BYTES (16 * 32 * 512)

typedef struct rtlsdr_dev {
    uint32_t sample_rate;
    uint32_t center_freq;
    volatile int cancel;
} rtlsdr_dev_t;

typedef void (*rtlsdr_read_async_cb_t)(unsigned char *buf, uint32_t len, void *ctx);

uint32_t rtlsdr_get_device_count(void) { return 1; }

const char *rtlsdr_get_device_name(uint32_t index) { return index == 0 ? "RTL-SDR stand-in (I/Q file)" : ""; }

int rtlsdr_open(rtlsdr_dev_t **dev, uint32_t index)
{
    if (index != 0)
        return -1;
    *dev = calloc(1, sizeof(rtlsdr_dev_t));
    return *dev ? 0 : -1;
}

int rtlsdr_close(rtlsdr_dev_t *dev)
{
    if (!dev)
        return -1;
    free(dev);
    return 0;
}

int rtlsdr_get_xtal_freq(rtlsdr_dev_t *dev, uint32_t *rtl_freq, uint32_t *tuner_freq)
{
    (void)dev;
    *rtl_freq = 28800000;
    *tuner_freq = 28800000;
    return 0;
}

/* R820T in the driver's tuner list */
int rtlsdr_get_tuner_type(rtlsdr_dev_t *dev) { (void)dev; return 5; }

int rtlsdr_set_sample_rate(rtlsdr_dev_t *dev, uint32_t rate)
{
    if (rate == 0)
        return -1;
    dev->sample_rate = rate;
    return 0;
}

uint32_t rtlsdr_get_sample_rate(rtlsdr_dev_t *dev) { return dev->sample_rate; }

int rtlsdr_set_center_freq(rtlsdr_dev_t *dev, uint32_t freq)
{
    dev->center_freq = freq;
    return 0;
}

uint32_t rtlsdr_get_center_freq(rtlsdr_dev_t *dev) { return dev->center_freq; }

int rtlsdr_set_testmode(rtlsdr_dev_t *dev, int on) { (void)dev; (void)on; return 0; }
int rtlsdr_set_tuner_gain_mode(rtlsdr_dev_t *dev, int manual) { (void)dev; (void)manual; return 0; }
int rtlsdr_set_agc_mode(rtlsdr_dev_t *dev, int on) { (void)dev; (void)on; return 0; }
int rtlsdr_set_direct_sampling(rtlsdr_dev_t *dev, int on) { (void)dev; (void)on; return 0; }
int rtlsdr_reset_buffer(rtlsdr_dev_t *dev) { (void)dev; return 0; }

/* Blocks, calling cb with one buffer at a time, until rtlsdr_cancel_async */
int rtlsdr_read_async(rtlsdr_dev_t *dev, rtlsdr_read_async_cb_t cb, void *ctx, uint32_t buf_num, uint32_t buf_len)
{
    (void)buf_num;
    if (dev->sample_rate == 0)
        return -1;
    if (buf_len == 0)
        buf_len = DEFAULT_BUFFER_BYTES;

    const char *path = getenv("STANDIN_RTLSDR_IQ");
    FILE *file = path && *path ? fopen(path, "rb") : NULL;
    if (path && *path && !file)
        return -1;
    unsigned char *buf = malloc(buf_len);
    if (!buf) {
        if (file)
            fclose(file);
        return -1;
    }

    struct timespec start;
    clock_gettime(CLOCK_MONOTONIC, &start);
    uint64_t samples_sent = 0;
    dev->cancel = 0;
    while (!dev->cancel) {
        size_t count = file ? fread(buf, 1, buf_len, file) : 0;
        memset(buf + count, CENTRE_VALUE, buf_len - count);

        /* A buffer goes out once the time it takes to receive it has passed */
        samples_sent += buf_len / 2;
        uint64_t due_ns = samples_sent * 1000000000ull / dev->sample_rate;
        struct timespec due = start;
        due.tv_sec += due_ns / 1000000000ull;
        due.tv_nsec += due_ns % 1000000000ull;
        if (due.tv_nsec >= 1000000000L) {
            due.tv_sec++;
            due.tv_nsec -= 1000000000L;
        }
        clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &due, NULL);

        if (!dev->cancel)
            cb(buf, buf_len, ctx);
    }

    free(buf);
    if (file)
        fclose(file);
    return 0;
}

int rtlsdr_cancel_async(rtlsdr_dev_t *dev)
{
    if (!dev)
        return -1;
    dev->cancel = 1;
    return 0;
}
