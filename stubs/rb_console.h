/* Stand-in for the editor host's C console runtime: the two calls that the generated C makes. */
#include <stdio.h>

static void rb_console_write_number(double value) { printf("%.17g", value); }

static void rb_console_newline(void) { putchar('\n'); }
