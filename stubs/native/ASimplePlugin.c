/* Stand-in for the macOS alert-box plug-in ASimplePlugin (a device, not rebuilt here): it prints the alert
 * to stdout and returns the index of the button chosen, read from ASIMPLEPLUGIN_BUTTON (default 0). */
#include <stdio.h>
#include <stdlib.h>

static int chosen(void)
{
    const char *button = getenv("ASIMPLEPLUGIN_BUTTON");
    fflush(stdout);
    return button ? atoi(button) : 0;
}

int alertBoxWithOneButton(const char *title, const char *message, const char *one, const void *imageData, int size)
{
    printf("Alert: %s: %s [%s]\n", title, message, one);
    return chosen();
}

int alertBoxWithTwoButtons(const char *title, const char *message, const char *one, const char *two, const void *imageData, int size)
{
    printf("Alert: %s: %s [%s] [%s]\n", title, message, one, two);
    return chosen();
}

int alertBoxWithThreeButtons(const char *title, const char *message, const char *one, const char *two, const char *three, const void *imageData, int size)
{
    printf("Alert: %s: %s [%s] [%s] [%s]\n", title, message, one, two, three);
    return chosen();
}
