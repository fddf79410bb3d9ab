/* Stand-in for msacm32.dll, the Windows Audio Compression Manager, as 037's Dalretro.Audio calls it
   (WinApi.Acm.cs). Three built-in drivers do the conversions for real:
     1 PCM converter: sample rate (libsoxr), channels and sample width (here);
     2 IMA ADPCM codec: the IMA/DVI ADPCM algorithm in Microsoft's WAV block layout (here);
     3 MPEG Layer-3 codec: encoding through libmp3lame (no MP3 decoding, as 003 decodes MP3 files).
   Structures follow the declarations in WinApi.Acm.cs. Built into libmsacm32.so by 037's project
   (gcc, linked to Debian's libsoxr0 and libmp3lame0); Mono finds it for DllImport("msacm32.dll"). */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <stdint.h>
#include <math.h>

/* libsoxr and libmp3lame, declared here so that only their runtime packages are needed. */
typedef const char *soxr_error_t;
soxr_error_t soxr_oneshot(double irate, double orate, unsigned channels, const void *in, size_t ilen,
	size_t *idone, void *out, size_t olen, size_t *odone, const void *io, const void *q, const void *rt);
typedef void lame_t;
lame_t *lame_init(void);
int lame_set_num_channels(lame_t *, int);
int lame_set_in_samplerate(lame_t *, int);
int lame_set_out_samplerate(lame_t *, int);
int lame_set_brate(lame_t *, int);
int lame_set_mode(lame_t *, int);
int lame_set_bWriteVbrTag(lame_t *, int);
int lame_init_params(lame_t *);
int lame_encode_buffer(lame_t *, const short *, const short *, int, unsigned char *, int);
int lame_encode_buffer_interleaved(lame_t *, short *, int, unsigned char *, int);
int lame_encode_flush(lame_t *, unsigned char *, int);
int lame_close(lame_t *);

#define MMSYSERR_ERROR 1
#define MMSYSERR_NOTSUPPORTED 8
#define MMSYSERR_INVALPARAM 11
#define ACMERR_NOTPOSSIBLE 512
#define ACMERR_UNPREPARED 514
#define TAG_PCM 1
#define TAG_IMA 0x11
#define TAG_MP3 0x55
#define ENUM_TAG 0x10000
#define ENUM_CHANNELS 0x20000
#define ENUM_RATE 0x40000
#define ENUM_BITS 0x80000
#define ENUM_CONVERT 0x100000
#define HDR_DONE 0x10000
#define HDR_PREPARED 0x20000
#define CONVERT_BLOCKALIGN 4
#define MAX_FORMAT 30

typedef struct { int cbStruct, dwFormatIndex, dwFormatTag, fdwSupport; uint8_t *pwfx; int cbwfx; char szFormat[128]; } FORMATDETAILS;
typedef struct { int cbStruct, dwFormatTagIndex, dwFormatTag, cbFormatSize, fdwSupport, cStandardFormats; char szFormatTag[48]; } FORMATTAGDETAILS;
typedef struct { int cbStruct, fccType, fccComp; short wMid, wPid; int vdwACM, vdwDriver, fdwSupport, cFormatTags, cFilterTags;
	void *hicon; char szShortName[32], szLongName[128], szCopyright[80], szLicensing[128], szFeatures[512]; } DRIVERDETAILS;
typedef struct { int cbStruct, fdwStatus; void *dwUser; uint8_t *pbSrc; int cbSrcLength, cbSrcLengthUsed; void *dwSrcUser;
	uint8_t *pbDst; int cbDstLength, cbDstLengthUsed; void *dwDstUser; int dwReservedDriver[15]; } STREAMHEADER;
typedef int (*DRIVERENUMCB)(int hadid, void *instance, int support);
typedef int (*FORMATTAGENUMCB)(int hadid, FORMATTAGDETAILS *d, void *instance, int support);
typedef int (*FORMATENUMCB)(int hadid, FORMATDETAILS *d, void *instance, int support);

/* A WAVEFORMATEX and its extra bytes, read and written by byte offset (the layout has no padding). */
typedef struct { int tag, channels, rate, avg, align, bits, spb, kbps; } FMT;

static int get16(const uint8_t *p) { return p[0] | p[1] << 8; }
static int get32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | p[3] << 24; }
static void put16(uint8_t *p, int v) { p[0] = v; p[1] = v >> 8; }
static void put32(uint8_t *p, int v) { put16(p, v); put16(p + 2, v >> 16); }

static const int pcm_rates[] = { 8000, 11025, 16000, 22050, 32000, 44100, 48000, 0 };
static const int ima_rates[] = { 8000, 11025, 22050, 44100, 0 };
static const int mp3_rates[] = { 8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000, 0 };
static const int mp3_kbps1[] = { 64, 96, 128, 160, 192, 256, 320, 0 };
static const int mp3_kbps2[] = { 8, 16, 24, 32, 48, 64, 96, 128, 160, 0 };

static int in_list(const int *list, int v) { for (; *list; list++) if (*list == v) return 1; return 0; }
static int mpeg1(int rate) { return rate >= 32000; }

static FMT pcm(int rate, int bits, int channels)
{
	FMT f = { TAG_PCM, channels, rate, 0, channels * bits / 8, bits, 0, 0 };
	f.avg = rate * f.align;
	return f;
}

/* Block sizes as Windows' IMA ADPCM codec chooses them: 256 bytes per channel up to 11 kHz. */
static FMT ima(int rate, int channels)
{
	FMT f = { TAG_IMA, channels, rate, 0, 256 * channels * (rate <= 11025 ? 1 : rate / 11025), 4, 0, 0 };
	f.spb = (f.align - 4 * channels) * 8 / (4 * channels) + 1;
	f.avg = (int)((long)rate * f.align / f.spb);
	return f;
}

static FMT mp3(int rate, int channels, int kbps)
{
	FMT f = { TAG_MP3, channels, rate, kbps * 1000 / 8, 1, 0, 0, kbps };
	return f;
}

static int fmt_size(const FMT *f) { return f->tag == TAG_PCM ? 16 : f->tag == TAG_IMA ? 20 : 30; }

static FMT read_fmt(const uint8_t *p)
{
	FMT f = { get16(p), get16(p + 2), get32(p + 4), get32(p + 8), get16(p + 12), get16(p + 14), 0, 0 };
	if (f.tag == TAG_IMA)
		f.spb = get16(p + 18);
	if (f.tag == TAG_MP3)
		f.kbps = f.avg * 8 / 1000;
	return f;
}

static void write_fmt(const FMT *f, uint8_t *p)
{
	memset(p, 0, fmt_size(f));
	put16(p, f->tag); put16(p + 2, f->channels); put32(p + 4, f->rate); put32(p + 8, f->avg);
	put16(p + 12, f->align); put16(p + 14, f->bits);
	if (f->tag == TAG_IMA) {
		put16(p + 16, 2); put16(p + 18, f->spb);
	}
	if (f->tag == TAG_MP3) { /* MPEGLAYER3WAVEFORMAT: id MPEG, padding off, block size, 1 frame, codec delay */
		put16(p + 16, 12); put16(p + 18, 1); put32(p + 20, 2);
		put16(p + 24, (mpeg1(f->rate) ? 144000 : 72000) * f->kbps / f->rate); put16(p + 26, 1); put16(p + 28, 1393);
	}
}

static void describe(const FMT *f, char *s)
{
	const char *ch = f->channels == 1 ? "Mono" : "Stereo";
	if (f->tag == TAG_MP3)
		sprintf(s, "%d kBit/s, %d Hz, %s", f->kbps, f->rate, ch);
	else
		sprintf(s, "%d.%03d kHz, %d Bit, %s", f->rate / 1000, f->rate % 1000, f->bits, ch);
}

static int pcm_ok(const FMT *f) { return f->tag == TAG_PCM && (f->bits == 8 || f->bits == 16) && (f->channels == 1 || f->channels == 2) && f->rate > 0; }

/* The conversions one stream can do: any PCM to any PCM, PCM to IMA ADPCM or MP3 and IMA ADPCM to
   16-bit PCM at the same rate and channel count. */
static int can_convert(const FMT *s, const FMT *d)
{
	if (d->tag == TAG_PCM && !pcm_ok(d))
		return 0;
	if (s->tag == TAG_PCM && pcm_ok(s)) {
		if (d->tag == TAG_PCM)
			return 1;
		if (s->rate != d->rate || s->channels != d->channels)
			return 0;
		if (d->tag == TAG_IMA)
			return in_list(ima_rates, d->rate) && d->spb > 1;
		return d->tag == TAG_MP3 && in_list(mp3_rates, d->rate) && d->kbps > 0;
	}
	return s->tag == TAG_IMA && d->tag == TAG_PCM && d->bits == 16 && s->rate == d->rate && s->channels == d->channels && s->spb > 1;
}

static const struct { int tag; const char *tagname, *shortname, *longname; int support, size; } drivers[] = {
	{ TAG_PCM, "PCM", "PCM", "PCM Converter (stand-in, libsoxr)", 2, 16 },
	{ TAG_IMA, "IMA ADPCM", "IMA ADPCM", "IMA ADPCM Codec (stand-in)", 1, 20 },
	{ TAG_MP3, "MPEG Layer-3", "MPEG Layer-3", "MPEG Layer-3 Codec (stand-in, LAME encoder)", 1, 30 },
};
#define DRIVERS 3

static int driver_of(int tag) { for (int i = 0; i < DRIVERS; i++) if (drivers[i].tag == tag) return i + 1; return 0; }

/* Calls back for each standard format of the driver's tag; a filter value, where given, restricts
   the list (a PCM rate outside the table is offered as asked, since the converter takes any rate). */
static int enum_formats(int hadid, const FMT *want, int flags, uint8_t *out, FORMATDETAILS *d, FORMATENUMCB cb, void *inst, int *index)
{
	int tag = drivers[hadid - 1].tag, one[2] = { want->rate, 0 };
	const int *rates = tag == TAG_PCM ? ((flags & ENUM_RATE) && !in_list(pcm_rates, want->rate) ? one : pcm_rates) : tag == TAG_IMA ? ima_rates : mp3_rates;
	for (const int *r = rates; *r; r++)
		for (int bits = 8; bits <= 16; bits += 8)
			for (int ch = 1; ch <= 2; ch++) {
				const int *kbps = tag != TAG_MP3 ? mp3_kbps1 : mpeg1(*r) ? mp3_kbps1 : mp3_kbps2;
				for (; *kbps; kbps++) {
					FMT f = tag == TAG_PCM ? pcm(*r, bits, ch) : tag == TAG_IMA ? ima(*r, ch) : mp3(*r, ch, *kbps);
					if ((tag != TAG_PCM && bits == 16) || ((flags & ENUM_CHANNELS) && f.channels != want->channels)
						|| ((flags & ENUM_RATE) && f.rate != want->rate) || ((flags & ENUM_BITS) && f.bits != want->bits)
						|| ((flags & ENUM_CONVERT) && !can_convert(want, &f)) || fmt_size(&f) > d->cbwfx)
						goto next;
					d->pwfx = out;
					write_fmt(&f, out);
					d->dwFormatIndex = (*index)++;
					d->dwFormatTag = tag;
					d->fdwSupport = drivers[hadid - 1].support;
					describe(&f, d->szFormat);
					if (!cb(hadid, d, inst, d->fdwSupport))
						return 0;
				next:
					if (tag != TAG_MP3)
						break;
				}
			}
	return 1;
}

int acmMetrics(int hao, int metric, int *value)
{
	if (metric != 50) /* ACM_METRIC_MAX_SIZE_FORMAT */
		return MMSYSERR_NOTSUPPORTED;
	*value = MAX_FORMAT;
	return 0;
}

int acmDriverEnum(DRIVERENUMCB cb, void *inst, int flags)
{
	for (int i = 1; i <= DRIVERS; i++)
		if (!cb(i, inst, drivers[i - 1].support))
			break;
	return 0;
}

int acmDriverDetails(int hadid, DRIVERDETAILS *d, int flags)
{
	if (hadid < 1 || hadid > DRIVERS)
		return MMSYSERR_INVALPARAM;
	d->fccType = 0x63647561; /* 'audc' */
	d->vdwACM = d->vdwDriver = 0x01000000;
	d->fdwSupport = drivers[hadid - 1].support;
	d->cFormatTags = 1;
	strcpy(d->szShortName, drivers[hadid - 1].shortname);
	strcpy(d->szLongName, drivers[hadid - 1].longname);
	strcpy(d->szCopyright, "Mimic stand-in");
	d->szLicensing[0] = d->szFeatures[0] = 0;
	return 0;
}

static void tag_details(int hadid, FORMATTAGDETAILS *d)
{
	int tag = drivers[hadid - 1].tag;
	d->dwFormatTagIndex = 0;
	d->dwFormatTag = tag;
	d->cbFormatSize = drivers[hadid - 1].size;
	d->fdwSupport = drivers[hadid - 1].support;
	d->cStandardFormats = tag == TAG_PCM ? 28 : tag == TAG_IMA ? 8 : 3 * 2 * 7 + 6 * 2 * 9;
	strcpy(d->szFormatTag, drivers[hadid - 1].tagname);
}

int acmFormatTagEnum(int had, FORMATTAGDETAILS *d, FORMATTAGENUMCB cb, void *inst, int flags)
{
	for (int i = 1; i <= DRIVERS; i++)
		if (had == 0 || had == i) {
			tag_details(i, d);
			if (!cb(i, d, inst, d->fdwSupport))
				break;
		}
	return 0;
}

int acmFormatTagDetails(int had, FORMATTAGDETAILS *d, int flags)
{
	int hadid = driver_of(d->dwFormatTag);
	if (flags != 1 || hadid == 0 || (had != 0 && had != hadid)) /* ACM_FORMATTAGDETAILSF_FORMATTAG */
		return ACMERR_NOTPOSSIBLE;
	tag_details(hadid, d);
	return 0;
}

int acmFormatEnum(int had, FORMATDETAILS *d, FORMATENUMCB cb, void *inst, int flags)
{
	/* Each format is written to the caller's buffer, whatever a callback leaves in pwfx. */
	uint8_t *buf = d->pwfx;
	FMT want = read_fmt(buf);
	int index = 0;
	for (int i = 1; i <= DRIVERS; i++)
		if ((had == 0 || had == i) && (!(flags & ENUM_TAG) || drivers[i - 1].tag == want.tag))
			if (!enum_formats(i, &want, flags, buf, d, cb, inst, &index))
				break;
	d->pwfx = buf;
	return 0;
}

int acmFormatDetails(int had, FORMATDETAILS *d, int flags)
{
	FMT f = read_fmt(d->pwfx);
	int hadid = driver_of(f.tag);
	if (flags != 1) /* ACM_FORMATDETAILSF_FORMAT */
		return MMSYSERR_NOTSUPPORTED;
	if (hadid == 0)
		return ACMERR_NOTPOSSIBLE;
	d->dwFormatIndex = 0;
	d->dwFormatTag = f.tag;
	d->fdwSupport = drivers[hadid - 1].support;
	describe(&f, d->szFormat);
	return 0;
}

int acmFormatSuggest(void *had, const uint8_t *src, uint8_t *dst, size_t cbdst, int flags)
{
	FMT s = read_fmt(src), d;
	int tag = (flags & 0x10000) ? get16(dst) : TAG_PCM; /* ACM_FORMATSUGGESTF_WFORMATTAG */
	int bits = s.tag == TAG_PCM ? s.bits : 16;
	if (tag == TAG_PCM)
		d = pcm((flags & 0x40000) ? get32(dst + 4) : s.rate, (flags & 0x80000) ? get16(dst + 14) : bits, (flags & 0x20000) ? get16(dst + 2) : s.channels);
	else if (tag == TAG_IMA)
		d = ima(s.rate, s.channels);
	else if (tag == TAG_MP3)
		d = mp3(s.rate, s.channels, (s.rate >= 32000 ? 64 : s.rate >= 16000 ? 32 : 16) * s.channels);
	else
		return ACMERR_NOTPOSSIBLE;
	if (!can_convert(&s, &d))
		return ACMERR_NOTPOSSIBLE;
	if ((size_t)fmt_size(&d) > cbdst)
		return MMSYSERR_INVALPARAM;
	write_fmt(&d, dst);
	return 0;
}

typedef struct { FMT src, dst; } STREAM;

int acmStreamOpen(STREAM **phas, int had, const uint8_t *src, const uint8_t *dst, void *filter, void *cb, void *inst, int flags)
{
	FMT s = read_fmt(src), d = read_fmt(dst);
	if (!can_convert(&s, &d))
		return ACMERR_NOTPOSSIBLE;
	if (flags & 1) /* ACM_STREAMOPENF_QUERY */
		return 0;
	*phas = malloc(sizeof(STREAM));
	(*phas)->src = s;
	(*phas)->dst = d;
	return 0;
}

int acmStreamClose(STREAM *has, int flags) { free(has); return 0; }

int acmStreamSize(STREAM *has, int input, int *output, int flags)
{
	FMT *s = &has->src, *d = &has->dst;
	long frames = s->tag == TAG_IMA ? (long)(input + s->align - 1) / s->align * s->spb : input / s->align;
	if (flags != 0) /* only ACM_STREAMSIZEF_SOURCE */
		return MMSYSERR_NOTSUPPORTED;
	if (d->tag == TAG_PCM)
		*output = (int)((frames * d->rate / s->rate + 16) * d->align);
	else if (d->tag == TAG_IMA)
		*output = (int)((frames + d->spb - 1) / d->spb * d->align);
	else
		*output = (int)(frames * 5 / 4 + 14400);
	return 0;
}

int acmStreamPrepareHeader(STREAM *has, STREAMHEADER *h, int flags) { h->fdwStatus |= HDR_PREPARED; return 0; }
int acmStreamUnprepareHeader(STREAM *has, STREAMHEADER *h, int flags) { h->fdwStatus &= ~HDR_PREPARED; return 0; }

/* 8- or 16-bit PCM to interleaved floats, and back with clipping. */
static float *to_float(const uint8_t *p, long frames, const FMT *f)
{
	long n = frames * f->channels;
	float *out = malloc((n + 1) * sizeof(float));
	for (long i = 0; i < n; i++)
		out[i] = f->bits == 8 ? (p[i] - 128) / 128.0f : (int16_t)get16(p + 2 * i) / 32768.0f;
	return out;
}

static void from_float(const float *in, long frames, const FMT *f, uint8_t *p)
{
	for (long i = 0; i < frames * f->channels; i++) {
		long v = lrintf(in[i] * (f->bits == 8 ? 128 : 32768));
		long lo = f->bits == 8 ? -128 : -32768, hi = -lo - 1;
		v = v < lo ? lo : v > hi ? hi : v;
		if (f->bits == 8)
			p[i] = (uint8_t)(v + 128);
		else
			put16(p + 2 * i, (int)v);
	}
}

static float *remix(float *in, long frames, int from, int to)
{
	if (from == to)
		return in;
	float *out = malloc((frames * to + 1) * sizeof(float));
	for (long i = 0; i < frames; i++)
		if (to == 2)
			out[2 * i] = out[2 * i + 1] = in[i];
		else
			out[i] = (in[2 * i] + in[2 * i + 1]) / 2;
	free(in);
	return out;
}

static long convert_pcm(const FMT *s, const FMT *d, const uint8_t *src, long frames, uint8_t *dst, long cap)
{
	if (s->rate == d->rate && s->bits == d->bits && s->channels == d->channels) {
		long n = frames * s->align < cap ? frames * s->align : cap / d->align * d->align;
		memcpy(dst, src, n);
		return n;
	}
	float *buf = remix(to_float(src, frames, s), frames, s->channels, d->channels);
	long out = frames;
	if (s->rate != d->rate) {
		size_t olen = (size_t)(frames * (double)d->rate / s->rate) + 16, odone = 0;
		float *res = malloc((olen * d->channels + 1) * sizeof(float));
		soxr_error_t err = soxr_oneshot(s->rate, d->rate, d->channels, buf, frames, NULL, res, olen, &odone, NULL, NULL, NULL);
		free(buf);
		if (err) {
			free(res);
			return -1;
		}
		buf = res;
		out = (long)odone;
	}
	if (out * d->align > cap)
		out = cap / d->align;
	from_float(buf, out, d, dst);
	free(buf);
	return out * d->align;
}

static const int ima_index[8] = { -1, -1, -1, -1, 2, 4, 6, 8 };
static const int ima_step[89] = { 7, 8, 9, 10, 11, 12, 13, 14, 16, 17, 19, 21, 23, 25, 28, 31, 34, 37, 41, 45,
	50, 55, 60, 66, 73, 80, 88, 97, 107, 118, 130, 143, 157, 173, 190, 209, 230, 253, 279, 307, 337, 371,
	408, 449, 494, 544, 598, 658, 724, 796, 876, 963, 1060, 1166, 1282, 1411, 1552, 1707, 1878, 2066, 2272,
	2499, 2749, 3024, 3327, 3660, 4026, 4428, 4871, 5358, 5894, 6484, 7132, 7845, 8630, 9493, 10442, 11487,
	12635, 13899, 15289, 16818, 18500, 20350, 22385, 24623, 27086, 29794, 32767 };

/* One nibble through the IMA predictor; encodes when sample is given (>= -32768), else decodes n. */
static int ima_nibble(int *pred, int *index, int sample, int n)
{
	int step = ima_step[*index], diff;
	if (sample >= -32768) {
		diff = sample - *pred;
		n = diff < 0 ? 8 : 0;
		diff = abs(diff);
		if (diff >= step) { n |= 4; diff -= step; }
		if (diff >= step >> 1) { n |= 2; diff -= step >> 1; }
		if (diff >= step >> 2) n |= 1;
	}
	diff = step >> 3;
	if (n & 4) diff += step;
	if (n & 2) diff += step >> 1;
	if (n & 1) diff += step >> 2;
	*pred += n & 8 ? -diff : diff;
	*pred = *pred < -32768 ? -32768 : *pred > 32767 ? 32767 : *pred;
	*index += ima_index[n & 7];
	*index = *index < 0 ? 0 : *index > 88 ? 88 : *index;
	return n;
}

/* Microsoft IMA ADPCM blocks: per channel a header (first sample, step index), then groups of four
   bytes (eight samples) per channel in turn, low nibble first. */
static long ima_encode(const FMT *s, const FMT *d, const uint8_t *src, long frames, uint8_t *dst, int whole)
{
	int ch = d->channels, pred[2] = { 0, 0 }, index[2] = { 0, 0 };
	long blocks = whole ? frames / d->spb : (frames + d->spb - 1) / d->spb;
	FMT p16 = pcm(s->rate, 16, ch);
	int16_t *pcm16 = malloc((blocks * d->spb * ch + 1) * 2);
	memset(pcm16, 0, (blocks * d->spb * ch + 1) * 2);
	long have = frames < blocks * d->spb ? frames : blocks * d->spb;
	float *f = to_float(src, have, s);
	from_float(f, have, &p16, (uint8_t *)pcm16);
	free(f);
	/* The first block starts with a step near the first change, not the smallest one. */
	for (int c = 0; c < ch && blocks > 0; c++)
		while (index[c] < 88 && ima_step[index[c]] < abs(pcm16[ch + c] - pcm16[c]))
			index[c]++;
	for (long b = 0; b < blocks; b++) {
		const int16_t *in = pcm16 + b * d->spb * ch;
		uint8_t *out = dst + b * d->align;
		for (int c = 0; c < ch; c++) {
			pred[c] = in[c];
			put16(out + 4 * c, pred[c]);
			out[4 * c + 2] = index[c];
			out[4 * c + 3] = 0;
		}
		out += 4 * ch;
		for (int g = 0; g < (d->spb - 1) / 8; g++)
			for (int c = 0; c < ch; c++)
				for (int k = 0; k < 8; k += 2, out++) {
					int lo = ima_nibble(&pred[c], &index[c], in[(1 + g * 8 + k) * ch + c], 0);
					int hi = ima_nibble(&pred[c], &index[c], in[(2 + g * 8 + k) * ch + c], 0);
					*out = lo | hi << 4;
				}
	}
	free(pcm16);
	return blocks * d->align;
}

static long ima_decode(const FMT *s, const uint8_t *src, long bytes, uint8_t *dst, long cap)
{
	int ch = s->channels;
	long n = 0;
	for (long b = 0; b * s->align < bytes; b++) {
		const uint8_t *in = src + b * s->align;
		long len = bytes - b * s->align < s->align ? bytes - b * s->align : s->align;
		int groups = len < 4 * ch ? -1 : (int)((len - 4 * ch) / (4 * ch)), pred[2], index[2];
		if (groups < 0 || (long)(1 + groups * 8) * ch * 2 > cap - n * ch * 2)
			break;
		int16_t *out = (int16_t *)dst + n * ch;
		for (int c = 0; c < ch; c++) {
			pred[c] = (int16_t)get16(in + 4 * c);
			index[c] = in[4 * c + 2] > 88 ? 88 : in[4 * c + 2];
			out[c] = pred[c];
		}
		in += 4 * ch;
		for (int g = 0; g < groups; g++)
			for (int c = 0; c < ch; c++)
				for (int k = 0; k < 8; k += 2, in++) {
					ima_nibble(&pred[c], &index[c], -32769, *in & 15);
					out[(1 + g * 8 + k) * ch + c] = pred[c];
					ima_nibble(&pred[c], &index[c], -32769, *in >> 4);
					out[(2 + g * 8 + k) * ch + c] = pred[c];
				}
		n += 1 + groups * 8;
	}
	return n * ch * 2;
}

static long mp3_encode(const FMT *s, const FMT *d, const uint8_t *src, long frames, uint8_t *dst, long cap)
{
	FMT p16 = pcm(s->rate, 16, s->channels);
	short *pcm16 = malloc((frames * s->channels + 1) * 2);
	float *f = to_float(src, frames, s);
	from_float(f, frames, &p16, (uint8_t *)pcm16);
	free(f);
	lame_t *gf = lame_init();
	long n = -1;
	if (gf) {
		lame_set_num_channels(gf, d->channels);
		lame_set_in_samplerate(gf, d->rate);
		lame_set_out_samplerate(gf, d->rate);
		lame_set_brate(gf, d->kbps);
		lame_set_mode(gf, d->channels == 1 ? 3 : 1); /* MONO, JOINT_STEREO */
		lame_set_bWriteVbrTag(gf, 0);
		if (lame_init_params(gf) >= 0) {
			int r = d->channels == 1 ? lame_encode_buffer(gf, pcm16, pcm16, (int)frames, dst, (int)cap)
				: lame_encode_buffer_interleaved(gf, pcm16, (int)frames, dst, (int)cap);
			int e = r < 0 ? -1 : lame_encode_flush(gf, dst + r, (int)(cap - r));
			n = r < 0 || e < 0 ? -1 : r + e;
		}
		lame_close(gf);
	}
	free(pcm16);
	return n;
}

int acmStreamConvert(STREAM *has, STREAMHEADER *h, int flags)
{
	FMT *s = &has->src, *d = &has->dst;
	long used = h->cbSrcLength, n;
	if (!(h->fdwStatus & HDR_PREPARED))
		return ACMERR_UNPREPARED;
	if (s->tag == TAG_IMA)
		n = ima_decode(s, h->pbSrc, used, h->pbDst, h->cbDstLength);
	else {
		long frames = used / s->align;
		if (d->tag == TAG_IMA && (flags & CONVERT_BLOCKALIGN))
			frames = frames / d->spb * d->spb;
		used = frames * s->align;
		n = d->tag == TAG_PCM ? convert_pcm(s, d, h->pbSrc, frames, h->pbDst, h->cbDstLength)
			: d->tag == TAG_IMA ? ima_encode(s, d, h->pbSrc, frames, h->pbDst, flags & CONVERT_BLOCKALIGN)
			: mp3_encode(s, d, h->pbSrc, frames, h->pbDst, h->cbDstLength);
	}
	if (n < 0)
		return MMSYSERR_ERROR;
	h->cbSrcLengthUsed = (int)used;
	h->cbDstLengthUsed = (int)n;
	h->fdwStatus |= HDR_DONE;
	return 0;
}
