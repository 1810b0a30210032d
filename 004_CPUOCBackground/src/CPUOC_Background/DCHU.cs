/*
 * The DCHU calls of the CPU overclock app: those of the DCHU service (001_DCHUService/src/DCHU.cs,
 * linked), under this app's namespace.
 */
namespace CPUOC_Background
{
    class DCHU : DCHUService.DCHU
    {
    }
}
