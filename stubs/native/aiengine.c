/* Stand-in for the speech-scoring SDK's native libaiengine (a device/SDK, not rebuilt here). It keeps
 * the calls ChivoxNative makes: start stores the callback, feed counts the 16-bit PCM it is given and
 * tracks its peak, stop calls the callback with a JSON result computed from that audio. Option 6, the
 * serial number, is the SDK's licence step: the stand-in always refuses it. */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef int (*aiengine_callback)(const void *usrdata, const char *id, int type, const void *message, int size);

struct aiengine
{
    aiengine_callback callback;
    const void *usrdata;
    char id[64];
    int records;
    long bytes;
    int peak;
};

struct aiengine *aiengine_new(const char *cfg)
{
    return calloc(1, sizeof(struct aiengine));
}

int aiengine_start(struct aiengine *engine, const char *param, char *id, aiengine_callback callback, const void *usrdata)
{
    engine->callback = callback;
    engine->usrdata = usrdata;
    engine->bytes = 0;
    engine->peak = 0;
    snprintf(engine->id, sizeof engine->id, "%p-%d", (void *)engine, ++engine->records);
    snprintf(id, 64, "%s", engine->id);
    return 0;
}

int aiengine_feed(struct aiengine *engine, const void *data, int size)
{
    const unsigned char *pcm = data;
    for (int i = 0; i + 1 < size; i += 2)
    {
        int sample = (short)(pcm[i] | pcm[i + 1] << 8);
        if (abs(sample) > engine->peak)
            engine->peak = abs(sample);
    }
    engine->bytes += size;
    return 0;
}

int aiengine_stop(struct aiengine *engine)
{
    char result[256];
    int size = snprintf(result, sizeof result, "{\"recordId\":\"%s\",\"eof\":1,\"result\":{\"bytes\":%ld,\"samples\":%ld,\"peak\":%d}}",
                        engine->id, engine->bytes, engine->bytes / 2, engine->peak);
    return engine->callback(engine->usrdata, engine->id, 1, result, size);
}

int aiengine_cancel(struct aiengine *engine)
{
    engine->bytes = 0;
    engine->peak = 0;
    return 0;
}

int aiengine_delete(struct aiengine *engine)
{
    free(engine);
    return 0;
}

int aiengine_get_device_id(char *device_id)
{
    return gethostname(device_id, 64);
}

int aiengine_opt(struct aiengine *engine, int opt, char *data, int size)
{
    if (opt != 6)
        return 0;
    snprintf(data, size, "{\"errId\":60010,\"error\":\"licence refused: the stand-in issues no serial number\"}");
    return -1;
}
