// Stand-in for the Intel XTU overclocking SDK (Intel.Overclocking.SDK, a vendor library for Windows only, not
// served here), with only the members CPUOC_Background calls. Its processor is a list of tuning controls and
// monitors kept in this process: a value tuned is kept as the control's proposed value, and as its active
// value once applied (at once, or by ApplyChanges when a restart is required), so that it can be read back.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Intel.Overclocking.SDK.Tuning
{
    public class ClientTuningControl
    {
        public uint Id { get; set; }
        public decimal DefaultValue { get; set; }
        public decimal ActiveValue { get; set; }
        public decimal ProposedValue { get; set; }
        public bool RequiresReboot { get; set; }
        internal decimal MaxPossibleValue;

        public decimal GetMaxPossibleValue()
        {
            return MaxPossibleValue;
        }
    }

    public interface ITuningLibrary
    {
        bool Tune(uint controlId, decimal value, bool rebootRequired);
        bool ApplyChanges(bool reboot);
    }

    public class TuningLibrary : ITuningLibrary
    {
        public static ITuningLibrary Instance { get; } = new TuningLibrary();

        // the processor's controls: ids 0 and 1 the power limits and 29 the multiplier (as CPU_XTU reads
        // them), the others under the ids that CPUOC_Launcher.XTU_tuning_control_id names
        internal static readonly List<ClientTuningControl> Controls = new List<ClientTuningControl>
        {
            Control(0, 45, 250),       // power limit 1 (W)
            Control(1, 90, 250),       // power limit 2 (W)
            Control(2, 28, 448),       // power limit time window (s)
            Control(3, 140, decimal.MaxValue), // VR current limit (A), the largest value for auto
            Control(4, 0, 0),          // core voltage offset (mV)
            Control(5, 0, 2),          // core override voltage (V)
            Control(6, 0, 1),          // graphics voltage mode
            Control(7, 0, 0),          // graphics core voltage offset (mV)
            Control(8, 0, 0),          // graphics media voltage offset (mV)
            Control(10, 46, 60), Control(11, 46, 60), Control(12, 45, 60), Control(13, 45, 60),
            Control(14, 44, 60), Control(15, 44, 60), Control(16, 43, 60), // P-core ratio limits
            Control(17, 36, 45), Control(18, 36, 45), Control(19, 35, 45), // E-core ratio limits
            Control(29, 46, 60),       // multiplier
        };

        static ClientTuningControl Control(uint id, decimal value, decimal max)
        {
            return new ClientTuningControl { Id = id, DefaultValue = value, ActiveValue = value, ProposedValue = value, MaxPossibleValue = max };
        }

        public bool Tune(uint controlId, decimal value, bool rebootRequired)
        {
            ClientTuningControl control = Controls.Find(x => x.Id == controlId);
            if (control == null)
                return false;
            control.ProposedValue = value;
            if (!rebootRequired)
                control.ActiveValue = value;
            return true;
        }

        public bool ApplyChanges(bool reboot)
        {
            foreach (ClientTuningControl control in Controls)
                control.ActiveValue = control.ProposedValue;
            return true;
        }
    }
}

namespace Intel.Overclocking.SDK.Monitoring
{
    using Intel.Overclocking.SDK.Tuning;

    public class ClientMonitor
    {
        public uint Id { get; set; }
        public decimal Maximum { get; set; }
    }

    public static class Monitors
    {
        internal static readonly List<ClientMonitor> List = new List<ClientMonitor>
        {
            new ClientMonitor { Id = 5, Maximum = 6 },             // core frequency (GHz)
            new ClientMonitor { Id = 2768240644u, Maximum = 2 },   // core voltage (V)
            new ClientMonitor { Id = 17, Maximum = 3200 },         // DDR clock (MHz)
        };

        // what the processor runs at: the active multiplier at 100 MHz, the override voltage (else 1.1 V)
        // with the offset, the memory at its most
        internal static decimal Value(uint id)
        {
            decimal Active(uint control) => TuningLibrary.Controls.Find(x => x.Id == control).ActiveValue;
            switch (id)
            {
                case 5: return Active(29) / 10;
                case 2768240644u: return (Active(5) != 0 ? Active(5) : 1.1m) + Active(4) / 1000;
                case 17: return List.Find(x => x.Id == 17).Maximum;
                default: return 0;
            }
        }
    }
}

namespace Intel.Overclocking.SDK.Services
{
    public class ServiceInfoData
    {
        public string Data { get; set; }

        // the processor's name, read from /proc/cpuinfo
        internal static List<ServiceInfoData> Read()
        {
            string name = File.Exists("/proc/cpuinfo")
                ? File.ReadLines("/proc/cpuinfo").Where(l => l.StartsWith("model name")).Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault()
                : null;
            return new List<ServiceInfoData> { new ServiceInfoData { Data = name ?? "" } };
        }
    }
}

// CPU_XTU names this namespace in a using; nothing of it is called
namespace Intel.Overclocking.SDK.Logger
{
}
