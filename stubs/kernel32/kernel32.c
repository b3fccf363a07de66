/* Stand-in for kernel32's GlobalMemoryStatusEx, which Mono lacks on Linux. Built by the build of
   002_desolleNixpaperCMD with the machine's C compiler and mapped for Mono by the dllmap in
   de.solleNix.paperCMD.Api.dll.config (see README). Fills the memory figures from sysinfo(2);
   available physical memory is MemAvailable of /proc/meminfo where the kernel gives it. */
#include <stdint.h>
#include <stdio.h>
#include <sys/sysinfo.h>

typedef struct {
    uint32_t dwLength;
    uint32_t dwMemoryLoad;
    uint64_t ullTotalPhys;
    uint64_t ullAvailPhys;
    uint64_t ullTotalPageFile;
    uint64_t ullAvailPageFile;
    uint64_t ullTotalVirtual;
    uint64_t ullAvailVirtual;
    uint64_t ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
    struct sysinfo info;
    if (status == 0 || status->dwLength < sizeof(MEMORYSTATUSEX) || sysinfo(&info) != 0) return 0;
    uint64_t unit = info.mem_unit;
    status->ullTotalPhys = info.totalram * unit;
    status->ullAvailPhys = (info.freeram + info.bufferram) * unit;
    FILE *meminfo = fopen("/proc/meminfo", "r");
    if (meminfo) {
        char line[128];
        unsigned long long kb;
        while (fgets(line, sizeof line, meminfo))
            if (sscanf(line, "MemAvailable: %llu kB", &kb) == 1) status->ullAvailPhys = kb * 1024;
        fclose(meminfo);
    }
    status->ullTotalPageFile = (info.totalram + info.totalswap) * unit;
    status->ullAvailPageFile = (info.freeram + info.freeswap) * unit;
    status->ullTotalVirtual = status->ullTotalPageFile;
    status->ullAvailVirtual = status->ullAvailPageFile;
    status->ullAvailExtendedVirtual = 0;
    status->dwMemoryLoad = info.totalram ? (uint32_t)(100 - status->ullAvailPhys * 100 / status->ullTotalPhys) : 0;
    return 1;
}
