/*
 * Stand-in for the 32-microphone acquisition unit.
 *
 * No unit can be plugged in here, so this small library takes libusb-1.0's place (built as
 * libusb-1.0.so.0, its folder first on LD_LIBRARY_PATH) and behaves as the unit behind it. It
 * has only the libusb calls that Module1 imports, with libusb 1.0's signatures and meaning.
 *
 * One unit: vendor 0xFE27, product 0xAC03, interface 0. Control requests, type 0x40:
 *   C0, C4           no data: reset (streaming stops)
 *   B0+n             n + 1 bytes: sub-command, then its n arguments
 *     00             reset micros (streaming stops, settings back to their defaults)
 *     01 d           frequency divider d: 500000 / d Hz (default 10)
 *     02 t           start; t = 00 soft, 10 + m Trig1 (m: 0 rising, 1 falling, 2 high, 3 low);
 *                    an external trigger is taken as already present
 *     03 00          stop
 *     04 c0 c1 c2 c3 sample count, little-endian, 0 = open-ended (default 0)
 *     05 b0 b1 b2 b3 f  microphones of beams 0-3 (bit j = microphone j), f: bit 0 counter,
 *                    bit 1 status (default: all, counter)
 *     06 t           data type: 0 int32, 1 float32 (default 0)
 *     07 d           delay (default 10)
 * A request taken returns the bytes taken and is printed on standard error ("unit: B1 01 0A");
 * any other returns LIBUSB_ERROR_PIPE.
 *
 * After start the unit streams in real time. A frame is one 4-byte word per channel: the
 * counter (frame number from 0), the selected microphones in grid order, the status (bit 0
 * streaming, bits 8-15 the trigger byte). Microphone m carries a 440 Hz sine of amplitude
 * 1000 (m + 1)^2. Bulk transfers on endpoint 0x81 are filled from that stream back to back;
 * once the count is reached, or after stop, the next one carries what is left and no more data
 * comes. They complete in submission order from libusb_handle_events_timeout, as timed out
 * when no data came before their timeout, as cancelled once cancelled.
 */
#include <libusb.h>
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

struct libusb_context {
	int debug;
};

struct libusb_device_handle {
	int claimed;
};

struct pending {
	struct libusb_transfer *transfer;
	double deadline; /* 0: none */
	int cancelled;
	struct pending *next;
};

static struct pending *queue;
static struct libusb_device_handle *owner; /* handle that holds interface 0 */

static struct {
	unsigned divider, delay, trigger;
	uint32_t count, mics;
	int counter, status, floats;
	int running;        /* data still to come from the last start */
	double t0;          /* start time */
	uint64_t limit;     /* bytes the stream holds, UINT64_MAX when open-ended */
	uint64_t delivered; /* bytes handed to transfers */
} unit;

static double now(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return ts.tv_sec + ts.tv_nsec / 1e9;
}

static int channels(void)
{
	return __builtin_popcount(unit.mics) + unit.counter + unit.status;
}

static uint64_t produced(double t)
{
	uint64_t frames = (uint64_t)((t - unit.t0) * 500000.0 / unit.divider);
	uint64_t bytes = frames * 4 * channels();
	return bytes < unit.limit ? bytes : unit.limit;
}

/* Power-on and reset settings. */
__attribute__((constructor)) static void defaults(void)
{
	unit.divider = 10;
	unit.delay = 10;
	unit.count = 0;
	unit.mics = 0xFFFFFFFFu;
	unit.counter = 1;
	unit.status = 0;
	unit.floats = 0;
}

/* Ends the stream where it stands: what was produced and not yet handed on is still sent. */
static void stop_stream(uint64_t upto)
{
	if (unit.running && upto < unit.limit)
		unit.limit = upto;
}

/* Writes the stream's bytes [from, from + len) into out; whole words only. */
static void generate(unsigned char *out, uint64_t from, uint64_t len)
{
	int nb = channels(), ch[34], n = 0, m;
	uint64_t w;

	if (unit.counter)
		ch[n++] = -1;
	for (m = 0; m < 32; m++)
		if (unit.mics & (1u << m))
			ch[n++] = m;
	if (unit.status)
		ch[n++] = -2;
	for (w = from / 4; w < (from + len) / 4; w++) {
		uint64_t frame = w / nb;
		int c = ch[w % nb];
		uint32_t word;
		if (c == -1) {
			word = (uint32_t)frame;
		} else if (c == -2) {
			word = 1u | unit.trigger << 8;
		} else {
			double v = 1000.0 * (c + 1) * (c + 1) *
				   sin(2 * M_PI * 440.0 * frame * unit.divider / 500000.0);
			if (unit.floats) {
				float f = (float)v;
				memcpy(&word, &f, 4);
			} else {
				word = (uint32_t)(int32_t)lrint(v);
			}
		}
		memcpy(out + (w - from / 4) * 4, &word, 4);
	}
}

int libusb_init(libusb_context **ctx)
{
	if (ctx)
		*ctx = calloc(1, sizeof(libusb_context));
	return 0;
}

void libusb_set_debug(libusb_context *ctx, int level)
{
	if (ctx)
		ctx->debug = level;
}

void libusb_exit(libusb_context *ctx)
{
	free(ctx);
}

libusb_device_handle *libusb_open_device_with_vid_pid(libusb_context *ctx, uint16_t vendor_id,
						       uint16_t product_id)
{
	(void)ctx;
	if (vendor_id != 0xFE27 || product_id != 0xAC03)
		return NULL;
	return calloc(1, sizeof(libusb_device_handle));
}

int libusb_claim_interface(libusb_device_handle *h, int interface_number)
{
	if (interface_number != 0)
		return LIBUSB_ERROR_NOT_FOUND;
	if (owner && owner != h)
		return LIBUSB_ERROR_BUSY;
	owner = h;
	return 0;
}

int libusb_release_interface(libusb_device_handle *h, int interface_number)
{
	if (interface_number != 0 || owner != h)
		return LIBUSB_ERROR_NOT_FOUND;
	owner = NULL;
	return 0;
}

void libusb_close(libusb_device_handle *h)
{
	if (owner == h)
		owner = NULL;
	free(h);
}

static int take(unsigned char *d, int n)
{
	switch (d[0]) {
	case 0:
		if (n != 0)
			return 0;
		stop_stream(unit.delivered);
		defaults();
		return 1;
	case 1:
		if (n != 1 || d[1] == 0)
			return 0;
		unit.divider = d[1];
		return 1;
	case 2:
		if (n != 1 || channels() == 0)
			return 0;
		unit.trigger = d[1];
		unit.t0 = now();
		unit.delivered = 0;
		unit.limit = unit.count ? (uint64_t)unit.count * 4 * channels() : UINT64_MAX;
		unit.running = 1;
		return 1;
	case 3:
		if (n != 1)
			return 0;
		stop_stream(produced(now()));
		return 1;
	case 4:
		if (n != 4)
			return 0;
		unit.count = d[1] | d[2] << 8 | d[3] << 16 | (uint32_t)d[4] << 24;
		return 1;
	case 5:
		if (n != 5)
			return 0;
		unit.mics = d[1] | d[2] << 8 | d[3] << 16 | (uint32_t)d[4] << 24;
		unit.counter = d[5] & 1;
		unit.status = (d[5] >> 1) & 1;
		return 1;
	case 6:
		if (n != 1 || d[1] > 1)
			return 0;
		unit.floats = d[1];
		return 1;
	case 7:
		if (n != 1)
			return 0;
		unit.delay = d[1];
		return 1;
	}
	return 0;
}

int libusb_control_transfer(libusb_device_handle *h, uint8_t request_type, uint8_t bRequest,
			    uint16_t wValue, uint16_t wIndex, unsigned char *data, uint16_t wLength,
			    unsigned int timeout)
{
	int i, ok = 0;

	(void)wValue;
	(void)wIndex;
	(void)timeout;
	if (!h || request_type != 0x40)
		return LIBUSB_ERROR_PIPE;
	if ((bRequest == 0xC0 || bRequest == 0xC4) && wLength == 0) {
		stop_stream(unit.delivered);
		ok = 1;
	} else if (bRequest >= 0xB0 && bRequest <= 0xBF && wLength == bRequest - 0xB0 + 1) {
		ok = take(data, wLength - 1);
	}
	if (!ok)
		return LIBUSB_ERROR_PIPE;
	fprintf(stderr, "unit: %02X", bRequest);
	for (i = 0; i < wLength; i++)
		fprintf(stderr, " %02X", data[i]);
	fprintf(stderr, "\n");
	return wLength;
}

struct libusb_transfer *libusb_alloc_transfer(int iso_packets)
{
	return calloc(1, sizeof(struct libusb_transfer) +
				 iso_packets * sizeof(struct libusb_iso_packet_descriptor));
}

int libusb_submit_transfer(struct libusb_transfer *t)
{
	struct pending **p, *e;

	if (!t->dev_handle)
		return LIBUSB_ERROR_NO_DEVICE;
	if (t->endpoint != 0x81 || t->type != LIBUSB_TRANSFER_TYPE_BULK)
		return LIBUSB_ERROR_NOT_FOUND;
	for (p = &queue; *p; p = &(*p)->next)
		if ((*p)->transfer == t)
			return LIBUSB_ERROR_BUSY;
	e = calloc(1, sizeof(*e));
	e->transfer = t;
	e->deadline = t->timeout ? now() + t->timeout / 1000.0 : 0;
	*p = e;
	return 0;
}

int libusb_cancel_transfer(struct libusb_transfer *t)
{
	struct pending *e;

	for (e = queue; e; e = e->next)
		if (e->transfer == t && !e->cancelled) {
			e->cancelled = 1;
			return 0;
		}
	return LIBUSB_ERROR_NOT_FOUND;
}

/* Completes the transfer at the head of the queue if it is due; returns 1 if it did. */
static int complete_head(void)
{
	struct pending *e = queue;
	struct libusb_transfer *t;
	double t_now = now();

	if (!e)
		return 0;
	t = e->transfer;
	t->actual_length = 0;
	if (e->cancelled) {
		t->status = LIBUSB_TRANSFER_CANCELLED;
	} else if (unit.running && produced(t_now) - unit.delivered >= (uint64_t)t->length) {
		generate(t->buffer, unit.delivered, t->length);
		unit.delivered += t->length;
		t->actual_length = t->length;
		t->status = LIBUSB_TRANSFER_COMPLETED;
	} else if (unit.running && produced(t_now) == unit.limit) {
		/* The end of the stream: what is left, shorter than the transfer. */
		t->actual_length = (int)(unit.limit - unit.delivered);
		generate(t->buffer, unit.delivered, t->actual_length);
		unit.delivered = unit.limit;
		unit.running = 0;
		t->status = LIBUSB_TRANSFER_COMPLETED;
	} else if (e->deadline && t_now >= e->deadline) {
		t->status = LIBUSB_TRANSFER_TIMED_OUT;
	} else {
		return 0;
	}
	queue = e->next;
	free(e);
	((libusb_transfer_cb_fn)t->callback)(t);
	return 1;
}

int libusb_handle_events_timeout(libusb_context *ctx, struct timeval *tv)
{
	double end = now() + tv->tv_sec + tv->tv_usec / 1e6;
	struct timespec pause = {0, 500000};
	int done = 0;

	(void)ctx;
	for (;;) {
		while (complete_head())
			done = 1;
		if (done || now() >= end)
			return 0;
		nanosleep(&pause, NULL);
	}
}
