/*
 * Stand-in for Windows Installer (msi.dll), a host program that isn't rebuilt here: only the four
 * functions that TsMsiApi imports. The install session's features come from the MSI_FEATURES
 * environment variable, as Name=state pairs separated by commas, for example
 * "TsSvr=1,SuiteScripting=3" (1 is advertised, 3 is local); it is read at the first call.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_UNKNOWN_FEATURE 1606
#define MAX_FEATURES 64

static char featureNames[MAX_FEATURES][128];
static int featureStates[MAX_FEATURES];
static int featureCount = -1;

static int *FindFeature(const char *feature)
{
    const char *list;
    int i;

    if (featureCount < 0)
    {
        featureCount = 0;
        list = getenv("MSI_FEATURES");
        while (list != NULL && featureCount < MAX_FEATURES)
        {
            if (sscanf(list, " %127[^=,]=%d", featureNames[featureCount], &featureStates[featureCount]) == 2)
            {
                featureCount++;
            }
            list = strchr(list, ',');
            if (list != NULL)
            {
                list++;
            }
        }
    }
    for (i = 0; i < featureCount; i++)
    {
        if (strcmp(featureNames[i], feature) == 0)
        {
            return &featureStates[i];
        }
    }
    return NULL;
}

int MsiGetFeatureState(unsigned int hInstall, const char *feature, int *installed, int *action)
{
    int *state;

    if (hInstall == 0)
    {
        return ERROR_INVALID_HANDLE;
    }
    state = FindFeature(feature);
    if (state == NULL)
    {
        return ERROR_UNKNOWN_FEATURE;
    }
    *installed = *state;
    *action = -1;
    return 0;
}

int MsiSetInstallLevel(unsigned int hInstall, int level)
{
    if (hInstall == 0)
    {
        return ERROR_INVALID_HANDLE;
    }
    fprintf(stderr, "msi stand-in: MsiSetInstallLevel(%u, %d)\n", hInstall, level);
    return 0;
}

int MsiSetFeatureState(unsigned int hInstall, const char *feature, int state)
{
    int *listed;

    if (hInstall == 0)
    {
        return ERROR_INVALID_HANDLE;
    }
    listed = FindFeature(feature);
    if (listed == NULL)
    {
        return ERROR_UNKNOWN_FEATURE;
    }
    *listed = state;
    fprintf(stderr, "msi stand-in: MsiSetFeatureState(%u, %s, %d)\n", hInstall, feature, state);
    return 0;
}

int MsiReinstallFeature(const char *product, const char *feature, unsigned int reinstallMode)
{
    if (FindFeature(feature) == NULL)
    {
        return ERROR_UNKNOWN_FEATURE;
    }
    fprintf(stderr, "msi stand-in: MsiReinstallFeature(%s, %s, 0x%x)\n", product, feature, reinstallMode);
    return 0;
}
