/* Stand-in for shell32's SHGetKnownFolderPath on a machine without Windows: the known folders are
   folders of the user's home. Mono ignores PreserveSig = false, so this form returns the UTF-16
   path itself, allocated with malloc, and NULL for an id it doesn't know. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;

static const struct { GUID id; const char *folder; } knownFolders[] = {
    { { 0x56784854, 0xC6CB, 0x462B, { 0x81, 0x69, 0x88, 0xE3, 0x50, 0xAC, 0xB8, 0x82 } }, "Contacts" },
    { { 0x374DE290, 0x123F, 0x4565, { 0x91, 0x64, 0x39, 0xC4, 0x92, 0x5E, 0x46, 0x7B } }, "Downloads" },
    { { 0x1777F761, 0x68AD, 0x4D8A, { 0x87, 0xBD, 0x30, 0xB7, 0x59, 0xFA, 0x33, 0xDD } }, "Favorites" },
    { { 0xBFB9D5E0, 0xC6A9, 0x404C, { 0xB2, 0xB2, 0xAE, 0x6D, 0xB6, 0xAF, 0x49, 0x68 } }, "Links" },
    { { 0x4C5C32FF, 0xBB9D, 0x43B0, { 0xB5, 0xB4, 0x2D, 0x72, 0xE5, 0x4E, 0xAA, 0xA4 } }, "Saved Games" },
    { { 0x7D1D3A04, 0xDEBB, 0x4115, { 0x95, 0xCF, 0x2F, 0x29, 0xDA, 0x29, 0x20, 0xDA } }, "Searches" },
};

uint16_t *SHGetKnownFolderPath(const GUID *rfid, uint32_t dwFlags, void *hToken) {
    const char *home = getenv("HOME");
    for (size_t i = 0; home && i < sizeof knownFolders / sizeof knownFolders[0]; i++) {
        if (memcmp(rfid, &knownFolders[i].id, sizeof(GUID)) != 0) continue;
        char narrow[4096];
        int length = snprintf(narrow, sizeof narrow, "%s/%s", home, knownFolders[i].folder);
        if (length < 0 || length >= (int)sizeof narrow) return NULL;
        uint16_t *path = malloc((length + 1) * sizeof(uint16_t));
        if (!path) return NULL;
        /* UTF-8 bytes are widened one by one: the folder names are ASCII, and so is a home here. */
        for (int j = 0; j <= length; j++) path[j] = (unsigned char)narrow[j];
        return path;
    }
    return NULL;
}
