/*
 * DCHU commands and bits that the CPU overclock app reads: which WMI package holds the customer id,
 * the register that tells who controls CPU undervolting, and the CPU OC support bits.
 */
namespace CPUOC_Launcher
{
    class DCHUString
    {
        public const int _SMI_CPUUnderVoltAPI_Wmi17 = 17;       // package whose byte 2 is the customer id
        public const int _DCHU_0x10_BIT6 = 0x40;                // WMI 0x10 byte 0: CPU OC supported
        public const int _DCHU_0x60_Reg = 0x60;
        public const int _DCHU_0x60_BIT6 = 0x40;                // set: the BIOS, not the control center, undervolts
        public const int _DCHU_0x7a_BIT23 = 0x00800000;         // WMI 0x7a: CPU OC supported
    }
}
