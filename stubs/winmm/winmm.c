/*
 * Stand-in for Windows' winmm.dll on machines that lack it: exports mciSendString for the
 * three MCI command strings that Tools' AudioHelper sends, and nothing else.
 *   open "<path>" type waveaudio alias <alias>   reads the RIFF/WAVE header and keeps it under <alias>
 *   status <alias> length                        writes the length in milliseconds into the buffer
 *   close <alias>                                forgets <alias>
 * Every failure (unknown command or alias, missing or non-WAV file, a buffer too small) returns
 * a non-zero code and writes no answer. Built as libwinmm.dll.so, the name .NET looks for when
 * it loads "winmm.dll" on Linux.
 */
#include <stdio.h>
#include <string.h>
#include <strings.h>

#define ERR_COMMAND 1
#define ERR_FILE 2
#define ERR_NOT_WAVE 3
#define ERR_ALIAS 4
#define ERR_BUFFER 5

#define MAX_DEVICES 16
#define MAX_TEXT 1024

struct device {
	int used;
	char alias[MAX_TEXT];
	unsigned long long data_bytes;
	unsigned long byte_rate;
};

static struct device devices[MAX_DEVICES];

static unsigned long read_le32(const unsigned char *b)
{
	return b[0] | (b[1] << 8) | ((unsigned long)b[2] << 16) | ((unsigned long)b[3] << 24);
}

/* Copies the next word, or a "quoted" text, from *cursor into out; returns 0 when none is left. */
static int next_token(const char **cursor, char *out)
{
	const char *p = *cursor;
	size_t n = 0;
	char end = ' ';

	while (*p == ' ' || *p == '\t')
		p++;
	if (*p == '\0')
		return 0;
	if (*p == '"')
		end = *p++;
	while (*p != '\0' && *p != end && !(end == ' ' && *p == '\t') && n < MAX_TEXT - 1)
		out[n++] = *p++;
	if (*p == end && end == '"')
		p++;
	out[n] = '\0';
	*cursor = p;
	return 1;
}

static struct device *find_device(const char *alias)
{
	for (int i = 0; i < MAX_DEVICES; i++)
		if (devices[i].used && strcasecmp(devices[i].alias, alias) == 0)
			return &devices[i];
	return NULL;
}

/* Walks the chunks of a RIFF/WAVE file to its "fmt " byte rate and its "data" size. */
static int read_wave(const char *path, unsigned long long *data_bytes, unsigned long *byte_rate)
{
	unsigned char header[12], chunk[8], fmt[16];
	int have_fmt = 0, have_data = 0;
	FILE *file = fopen(path, "rb");

	if (file == NULL)
		return ERR_FILE;
	if (fread(header, 1, 12, file) != 12 || memcmp(header, "RIFF", 4) != 0 || memcmp(header + 8, "WAVE", 4) != 0) {
		fclose(file);
		return ERR_NOT_WAVE;
	}
	while (!(have_fmt && have_data) && fread(chunk, 1, 8, file) == 8) {
		unsigned long size = read_le32(chunk + 4);
		long skip = (long)size + (size & 1); /* chunks are padded to an even size */

		if (memcmp(chunk, "fmt ", 4) == 0 && size >= 16) {
			if (fread(fmt, 1, 16, file) != 16)
				break;
			*byte_rate = read_le32(fmt + 8);
			have_fmt = 1;
			skip -= 16;
		} else if (memcmp(chunk, "data", 4) == 0) {
			*data_bytes = size;
			have_data = 1;
		}
		if (fseek(file, skip, SEEK_CUR) != 0)
			break;
	}
	fclose(file);
	return have_fmt && have_data && *byte_rate > 0 ? 0 : ERR_NOT_WAVE;
}

static unsigned int open_device(const char *rest)
{
	char path[MAX_TEXT], word[MAX_TEXT], alias[MAX_TEXT] = "";
	unsigned long long data_bytes = 0;
	unsigned long byte_rate = 0;
	int result;

	if (!next_token(&rest, path))
		return ERR_COMMAND;
	while (next_token(&rest, word)) {
		if (strcasecmp(word, "alias") == 0 && !next_token(&rest, alias))
			return ERR_COMMAND;
		/* "type waveaudio" names the only device this stand-in has */
	}
	if (alias[0] == '\0')
		strcpy(alias, path);
	if (find_device(alias) != NULL)
		return ERR_ALIAS;

	result = read_wave(path, &data_bytes, &byte_rate);
	if (result != 0)
		return result;
	for (int i = 0; i < MAX_DEVICES; i++) {
		if (!devices[i].used) {
			devices[i].used = 1;
			strcpy(devices[i].alias, alias);
			devices[i].data_bytes = data_bytes;
			devices[i].byte_rate = byte_rate;
			return 0;
		}
	}
	return ERR_ALIAS;
}

unsigned int mciSendString(const char *command, char *returnValue, int returnLength, void *winHandle)
{
	char verb[MAX_TEXT], alias[MAX_TEXT], item[MAX_TEXT];
	const char *rest = command;
	struct device *device;

	(void)winHandle;
	if (command == NULL || !next_token(&rest, verb))
		return ERR_COMMAND;
	if (strcasecmp(verb, "open") == 0)
		return open_device(rest);
	if (!next_token(&rest, alias))
		return ERR_COMMAND;
	device = find_device(alias);
	if (device == NULL)
		return ERR_ALIAS;

	if (strcasecmp(verb, "close") == 0) {
		device->used = 0;
		return 0;
	}
	if (strcasecmp(verb, "status") == 0 && next_token(&rest, item) && strcasecmp(item, "length") == 0) {
		char answer[32];
		int n = snprintf(answer, sizeof answer, "%llu", device->data_bytes * 1000 / device->byte_rate);

		if (returnValue == NULL || n >= returnLength)
			return ERR_BUFFER;
		memcpy(returnValue, answer, (size_t)n + 1);
		return 0;
	}
	return ERR_COMMAND;
}
