/* Stand-in for LibB3WaveUtilities, the native library behind 003's Converter: FConvert(in, out)
   decodes the MP3 file `in` and writes it to `out` as a 16-bit PCM WAV file, returning 0, or
   nonzero when the file can't be decoded or written. The decoding is Debian's libmpg123.
   Built into libLibB3WaveUtilities.so by 003's project (gcc). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* libmpg123, declared here so that only its runtime package is needed. */
typedef struct mpg123_handle_struct mpg123_handle;
int mpg123_init(void);
mpg123_handle *mpg123_new(const char *decoder, int *error);
int mpg123_open(mpg123_handle *mh, const char *path);
int mpg123_getformat(mpg123_handle *mh, long *rate, int *channels, int *encoding);
int mpg123_format_none(mpg123_handle *mh);
int mpg123_format(mpg123_handle *mh, long rate, int channels, int encodings);
int mpg123_read(mpg123_handle *mh, void *out, size_t size, size_t *done);
int mpg123_close(mpg123_handle *mh);
void mpg123_delete(mpg123_handle *mh);
#define MPG123_OK 0
#define MPG123_DONE (-12)
#define MPG123_NEW_FORMAT (-11)
#define MPG123_ENC_SIGNED_16 0xd0

static void put32(FILE *f, unsigned v) { unsigned char b[4] = { v, v >> 8, v >> 16, v >> 24 }; fwrite(b, 1, 4, f); }
static void put16(FILE *f, unsigned v) { unsigned char b[2] = { v, v >> 8 }; fwrite(b, 1, 2, f); }

static void header(FILE *f, long rate, int channels, unsigned bytes)
{
	fseek(f, 0, SEEK_SET);
	fwrite("RIFF", 1, 4, f); put32(f, 36 + bytes); fwrite("WAVEfmt ", 1, 8, f);
	put32(f, 16); put16(f, 1); put16(f, channels); put32(f, rate); put32(f, rate * channels * 2);
	put16(f, channels * 2); put16(f, 16); fwrite("data", 1, 4, f); put32(f, bytes);
}

int FConvert(const char *inFile, const char *outFile)
{
	int err = 0, channels = 0, encoding = 0, rc = 1, r;
	long rate = 0;
	unsigned bytes = 0;
	unsigned char buf[16384];
	size_t done;
	mpg123_init();
	mpg123_handle *mh = mpg123_new(NULL, &err);
	if (!mh)
		return 1;
	if (mpg123_open(mh, inFile) == MPG123_OK && mpg123_getformat(mh, &rate, &channels, &encoding) == MPG123_OK) {
		/* Keep the stream's rate and channels, as 16-bit samples. */
		mpg123_format_none(mh);
		mpg123_format(mh, rate, channels, MPG123_ENC_SIGNED_16);
		FILE *f = fopen(outFile, "wb");
		if (f) {
			header(f, rate, channels, 0);
			do {
				r = mpg123_read(mh, buf, sizeof buf, &done);
				fwrite(buf, 1, done, f);
				bytes += done;
			} while (r == MPG123_OK || r == MPG123_NEW_FORMAT);
			header(f, rate, channels, bytes);
			rc = (r == MPG123_DONE && bytes > 0 && !ferror(f)) ? 0 : 2;
			fclose(f);
		}
		mpg123_close(mh);
	}
	mpg123_delete(mh);
	return rc;
}
