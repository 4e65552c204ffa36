/* Stand-in for coredll.dll, the Windows CE system library, built into libcoredll.so beside the
 * exe (Mono loads it for DllImport("coredll") and DllImport("coredll.dll")). Only the functions
 * the program calls:
 *  - GetSystemPowerStatusEx2 (JalnoNia.StartChargeDetecting): the AC line is read at every call
 *    from the file ACLineStatus.txt beside the exe (1 = charger in, 0 = out; missing or other =
 *    255, unknown). No battery is reported.
 *  - SetLocalTime (SetDateTime.SetClock): this machine's clock is left alone; the time asked
 *    for is kept in SetLocalTime.txt beside the exe and told on stderr.
 *  - PlaySound (CSound.cs): there is no sound card; the call is accepted and plays nothing.
 * BOOL is a 4-byte int. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef struct {
    uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
    uint32_t BatteryLifeTime, BatteryFullLifeTime;
    uint8_t Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
    uint32_t BackupBatteryLifeTime, BackupBatteryFullLifeTime;
    uint32_t BatteryVoltage, BatteryCurrent, BatteryAverageCurrent, BatteryAverageInterval;
    uint32_t BatterymAHourConsumed, BatteryTemperature, BackupBatteryVoltage;
    uint8_t BatteryChemistry;
} SYSTEM_POWER_STATUS_EX2;

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

/* path of NAME in the folder this library was loaded from (the exe's folder) */
static void beside(const char *name, char *path, size_t size)
{
    Dl_info info;
    const char *slash;
    path[0] = 0;
    if (dladdr((void *)beside, &info) && info.dli_fname && (slash = strrchr(info.dli_fname, '/')))
        snprintf(path, size, "%.*s/%s", (int)(slash - info.dli_fname), info.dli_fname, name);
    else
        snprintf(path, size, "%s", name);
}

uint32_t GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 *status, uint32_t len, int update)
{
    SYSTEM_POWER_STATUS_EX2 s;
    char path[4096];
    int c = EOF;
    FILE *f;
    (void)update;
    beside("ACLineStatus.txt", path, sizeof path);
    if ((f = fopen(path, "r"))) {
        c = fgetc(f);
        fclose(f);
    }
    memset(&s, 0, sizeof s);
    s.ACLineStatus = c == '1' ? 1 : c == '0' ? 0 : 255;
    s.BatteryFlag = s.BackupBatteryFlag = 128; /* no battery */
    s.BatteryLifePercent = s.BackupBatteryLifePercent = 255;
    s.BatteryLifeTime = s.BatteryFullLifeTime = 0xFFFFFFFF;
    s.BackupBatteryLifeTime = s.BackupBatteryFullLifeTime = 0xFFFFFFFF;
    s.BatteryChemistry = 255; /* unknown */
    if (!status) return 0;
    if (len > sizeof s) len = sizeof s;
    memcpy(status, &s, len);
    return len;
}

int SetLocalTime(const SYSTEMTIME *t)
{
    char path[4096], text[64];
    FILE *f;
    if (!t) return 0;
    snprintf(text, sizeof text, "%04u-%02u-%02u %02u:%02u:%02u.%03u", t->wYear, t->wMonth, t->wDay,
             t->wHour, t->wMinute, t->wSecond, t->wMilliseconds);
    fprintf(stderr, "coredll stand-in: SetLocalTime %s\n", text);
    beside("SetLocalTime.txt", path, sizeof path);
    if (!(f = fopen(path, "w"))) return 0;
    fprintf(f, "%s\n", text);
    return fclose(f) == 0;
}

int PlaySound(const void *sound, void *module, int flags)
{
    (void)sound; (void)module; (void)flags;
    return 1;
}
