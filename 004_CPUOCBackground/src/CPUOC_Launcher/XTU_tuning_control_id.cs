/*
 * Ids of the Intel XTU tuning controls that the CPU overclock app sets.
 */
namespace CPUOC_Launcher
{
    /// <summary>
    /// Ids of the Intel XTU tuning controls as the app passes them to XTU: power limits and their
    /// time window, a VR limit, voltage offset and override, graphics voltages, and core ratio
    /// limits.
    /// </summary>
    enum XTU_tuning_control_id
    {
        power_limit_1 = 0,
        power_limit_2 = 1,
        power_limit_time_window = 2,
        cpu_vr_voltage_limit = 3,
        offset_voltage_offset = 4,
        offset_voltage_override = 5,
        braritix_graphics_core_voltage_mode = 6,
        braritix_graphics_core_voltage_offset = 7,
        braritix_graphics_media_voltage_offset = 8,
        /// <summary>
        /// The ids jump from 8 to 10, so there is no id 9.
        /// </summary>
        p_core_0_1_ratio_limit = 10,
        p_core_2_ratio_limit = 11,
        p_core_3_ratio_limit = 12,
        p_core_4_ratio_limit = 13,
        p_core_5_ratio_limit = 14,
        p_core_6_ratio_limit = 15,
        p_core_7_ratio_limit = 16,
        e_core_0_ratio_limit = 17,
        e_core_1_ratio_limit = 18,
        e_core_2_ratio_limit = 19,
    }
}
