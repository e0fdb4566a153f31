/*
 * Stand-in for the vendor GPU library, for the tests on Linux: the entry points that the tested
 * code reaches, over emulated cards that the tests add with stub_nvpower_add_gpu. SetupTheTarget
 * answers 0 for a card that exists and the name comes back as added.
 */
#include <string.h>

typedef struct { char name[64]; } gpu_t;

static gpu_t gpus[4];
static int gpu_count;

void stub_nvpower_reset(void) { memset(gpus, 0, sizeof gpus); gpu_count = 0; }

void stub_nvpower_add_gpu(const char *name) { strncpy(gpus[gpu_count++].name, name, 63); }

int SetupTheTarget(int gpu) { return gpu >= 0 && gpu < gpu_count ? 0 : -1; }

int Nvpower_GPU_GetFullName(int gpu, char *name, int capacity)
{
    if (SetupTheTarget(gpu) != 0 || capacity <= 0) return -1;
    strncpy(name, gpus[gpu].name, capacity - 1);
    name[capacity - 1] = 0;
    return 0;
}
