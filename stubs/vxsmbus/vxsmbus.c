/*
 * Stand-in for the VxSmbus kernel driver, for the tests on Linux: the two kernel32 calls that
 * VxSmbusClient makes (CreateFile on \\.\VxSmbus, DeviceIoControl with IOCTL_GET_INFO and
 * IOCTL_TRANSFER) over an emulated SMBus. The bus holds the SPD EEPROMs of the populated slots
 * (0x50 + slot) and ENE DRAM lighting controllers that keep every register written to them: a word
 * write to command 0x00 selects a register (bytes swapped), a byte write to 0x01 stores at it, a
 * block write to 0x03 stores from it onwards and moves it on, a byte read from 0x81 returns it.
 * Writing register 0x80F9 moves the controller to the address written (shifted left one bit).
 * Any other CreateFile name is refused. The tests build the bus with stub_smbus_*.
 */
#include <fcntl.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define IOCTL_GET_INFO 0x8F00E000u
#define IOCTL_TRANSFER 0x8F00E004u

#pragma pack(push, 1)
typedef struct { uint32_t version, io_base; uint16_t vendor, device; } info_t;
typedef struct { uint8_t address, protocol, read, command, length, data[32]; } transfer_t;
#pragma pack(pop)

typedef struct { int present; uint8_t address; uint16_t selected; uint8_t regs[65536]; } module_t;

static module_t modules[8];
static int spd[8];
static int driver_present = 1;

void stub_smbus_reset(int with_driver)
{
    memset(modules, 0, sizeof modules);
    memset(spd, 0, sizeof spd);
    driver_present = with_driver;
}

/* A module in slot (0-7) with its SPD at 0x50 + slot and its controller at address. */
void stub_smbus_add_module(int slot, uint8_t address, const char *name, uint8_t leds)
{
    module_t *m = &modules[slot];
    memset(m, 0, sizeof *m);
    m->present = 1;
    m->address = address;
    strncpy((char *)&m->regs[0x1000], name, 16);
    m->regs[0x1C02] = leds;
    spd[slot] = 1;
}

/* Reads a register of the controller now at address; -1 when none answers there. */
int stub_smbus_register(uint8_t address, uint16_t reg)
{
    for (int i = 0; i < 8; i++)
        if (modules[i].present && modules[i].address == address) return modules[i].regs[reg];
    return -1;
}

static module_t *at(uint8_t address)
{
    for (int i = 0; i < 8; i++)
        if (modules[i].present && modules[i].address == address) return &modules[i];
    return 0;
}

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, intptr_t sa, uint32_t disposition, uint32_t flags, intptr_t tmpl)
{
    /* VxSmbusClient passes UTF-16, DiskInfoHelper UTF-8: compare the characters either way. */
    const char *want = "\\\\.\\VxSmbus";
    int wide = name[1] == 0;
    for (int i = 0;; i++)
    {
        char c = wide ? name[i * 2] : name[i];
        if (c != want[i]) return -1;
        if (c == 0) break;
    }
    return driver_present ? open("/dev/null", O_RDONLY) : -1;
}

static int transfer(transfer_t *t)
{
    if (t->address >= 0x50 && t->address < 0x58 && spd[t->address - 0x50] && t->read)
    {
        t->data[0] = 0;
        return 1;
    }
    module_t *m = at(t->address);
    if (!m) return 0;
    if (t->protocol == 3 && !t->read && t->command == 0x00)
    {
        uint16_t value = t->data[0] | (t->data[1] << 8);
        m->selected = (uint16_t)((value << 8) | (value >> 8));
    }
    else if (t->protocol == 2 && !t->read && t->command == 0x01)
    {
        m->regs[m->selected] = t->data[0];
        if (m->selected == 0x80F9) m->address = t->data[0] >> 1;
    }
    else if (t->protocol == 2 && t->read && t->command == 0x81)
        t->data[0] = m->regs[m->selected];
    else if (t->protocol == 4 && !t->read && t->command == 0x03 && t->length <= 32)
        for (int i = 0; i < t->length; i++) m->regs[m->selected++] = t->data[i];
    else
        return 0;
    return 1;
}

int DeviceIoControl(intptr_t h, uint32_t code, void *in, int in_size, void *out, int out_size, int *returned, intptr_t ov)
{
    if (code == IOCTL_GET_INFO && out_size >= (int)sizeof(info_t))
    {
        info_t info = { 1, 0x0B00, 0x1022, 0x790B };
        memcpy(out, &info, sizeof info);
        *returned = sizeof info;
        return 1;
    }
    if (code == IOCTL_TRANSFER && in_size >= (int)sizeof(transfer_t) && out == in)
    {
        *returned = sizeof(transfer_t);
        return transfer((transfer_t *)in);
    }
    return 0;
}
