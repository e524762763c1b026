/*
 * Stand-in for the card driver VTioDLL.dll, which drives the PCI cards themselves and is not
 * rebuilt here. The simulated machine is vtio-cards.txt in the working directory: a line
 * "card TYPE ID BASE IRQ BUS SLOT" for each installed card and an optional line "open CODE",
 * the status that DriverOpen returns. The ports are 64 KiB of memory.
 * vtio.ld exports these functions under the decorated names that the DllImports use, and vtio.map
 * keeps their plain names out of the exports.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_CARDS 256

typedef struct
{
    unsigned long type, id, base, irq, bus, slot;
} card;

static card cards[MAX_CARDS];
static int numCards;
static card found[MAX_CARDS];
static int numFound;
static unsigned short openCode;
static unsigned char ports[65536];

static void load_cards(void)
{
    char line[256];
    FILE *file = fopen("vtio-cards.txt", "r");
    numCards = 0;
    openCode = 0;
    if (file == NULL)
        return;
    while (fgets(line, sizeof line, file) != NULL)
    {
        char *p = line + 4;
        if (strncmp(line, "open", 4) == 0)
        {
            openCode = (unsigned short)strtoul(p, NULL, 0);
        }
        else if (strncmp(line, "card", 4) == 0 && numCards < MAX_CARDS)
        {
            card *c = &cards[numCards++];
            c->type = strtoul(p, &p, 0);
            c->id = strtoul(p, &p, 0);
            c->base = strtoul(p, &p, 0);
            c->irq = strtoul(p, &p, 0);
            c->bus = strtoul(p, &p, 0);
            c->slot = strtoul(p, &p, 0);
        }
    }
    fclose(file);
}

unsigned short vtio_driver_open(void)
{
    load_cards();
    return openCode;
}

unsigned short vtio_driver_close(void)
{
    return 0;
}

unsigned short vtio_find_total_card(unsigned short *wDevice, unsigned int dwType,
                                    unsigned int dwVTDeviceID)
{
    int i;
    load_cards();
    numFound = 0;
    for (i = 0; i < numCards; i++)
    {
        if (cards[i].type == dwType && cards[i].id == dwVTDeviceID)
            found[numFound++] = cards[i];
    }
    *wDevice = (unsigned short)numFound;
    return numFound > 0 ? 0 : 9;
}

unsigned short vtio_get_device_address(unsigned short wDeviceNo, unsigned int *dwBaseAddr,
                                       unsigned short *wIrqNo, unsigned short *wBus,
                                       unsigned short *wSlot)
{
    if (wDeviceNo >= numFound)
        return 0xFFFF;
    *dwBaseAddr = (unsigned int)found[wDeviceNo].base;
    *wIrqNo = (unsigned short)found[wDeviceNo].irq;
    *wBus = (unsigned short)found[wDeviceNo].bus;
    *wSlot = (unsigned short)found[wDeviceNo].slot;
    return 0;
}

unsigned char vtio_inp_byte(unsigned int dwIOAddr)
{
    return ports[(unsigned short)dwIOAddr];
}

void vtio_outp_byte(unsigned int dwIOAddr, unsigned char bData)
{
    ports[(unsigned short)dwIOAddr] = bData;
}
