/*
 * Replacement for the Windows activation library Tsnstall.dll, which can't be had here.
 * Only TSD_SaveActivation, the one function ScreenWriter calls. It appends the activation to the
 * application's screen file, <tempScreenFolder>Screen/<appAbbr>.scr, and returns 0; when that file
 * is missing or can't be written it returns nonzero. It checks no code and makes none.
 */
#include <stdio.h>

int TSD_SaveActivation(const char *appAbbr, const char *tempScreenFolder, const char *registrationName,
                       int numUses, int activationCode, int useZero)
{
    char path[4096];
    char *c;
    FILE *screenFile;
    int written;

    (void)useZero;
    if (snprintf(path, sizeof path, "%sScreen/%s.scr", tempScreenFolder, appAbbr) >= (int)sizeof path)
    {
        return 1;
    }
    for (c = path; *c; c++)
    {
        if (*c == '\\')
        {
            *c = '/';
        }
    }

    /* "r+" opens only a file that is there and writable. */
    screenFile = fopen(path, "r+");
    if (screenFile == NULL)
    {
        return 1;
    }
    written = fseek(screenFile, 0, SEEK_END) == 0
              && fprintf(screenFile, "Registration: %s, Uses: %d, Activation code: %d\n",
                         registrationName, numUses, activationCode) > 0;
    return fclose(screenFile) == 0 && written ? 0 : 1;
}
