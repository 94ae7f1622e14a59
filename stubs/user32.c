/* Stand-in for the two user32.dll calls of src/Ui.cs. It prints a message box's caption and
   text; a box that asks Yes/No/Cancel reads one line from standard input: y is Yes (6), n is
   No (7), anything else or the end of input Cancel (2). */
#include <stdio.h>
#include <stdint.h>

static void put(const uint16_t *s)
{
    for (; s && *s; s++) {
        unsigned c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) putchar(c);
        else if (c < 0x800) { putchar(0xC0 | c >> 6); putchar(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { putchar(0xE0 | c >> 12); putchar(0x80 | (c >> 6 & 0x3F)); putchar(0x80 | (c & 0x3F)); }
        else { putchar(0xF0 | c >> 18); putchar(0x80 | (c >> 12 & 0x3F)); putchar(0x80 | (c >> 6 & 0x3F)); putchar(0x80 | (c & 0x3F)); }
    }
}

int MessageBoxW(void *hwnd, const uint16_t *text, const uint16_t *caption, unsigned type)
{
    char line[64];
    fputs("[message box] ", stdout); put(caption); fputs(": ", stdout); put(text); putchar('\n');
    fflush(stdout);
    if ((type & 0xF) != 3) return 1;                  /* OK */
    if (!fgets(line, sizeof line, stdin)) return 2;
    return line[0] == 'y' ? 6 : line[0] == 'n' ? 7 : 2;
}

void *GetForegroundWindow(void) { return 0; }
