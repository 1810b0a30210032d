// Stand-in for CPU_DRAM_OC.Model, the model classes that wrap the Intel XTU SDK (outside code, not in this
// project), with only the members CPU_XTU calls: each reads the SDK stand-in (IntelXTU.cs) beside it.
using System.Collections.Generic;
using Intel.Overclocking.SDK.Monitoring;
using Intel.Overclocking.SDK.Services;
using Intel.Overclocking.SDK.Tuning;

namespace CPU_DRAM_OC.Model
{
    public class ServiceInfo
    {
        public List<ServiceInfoData> GetServiceInfoList()
        {
            return ServiceInfoData.Read();
        }
    }

    public class TuningInfo
    {
        public List<ClientTuningControl> GetAvailableControls()
        {
            return TuningLibrary.Controls;
        }
    }

    public class MonitorInfo
    {
        public List<ClientMonitor> GetAvailableMonitors()
        {
            return Monitors.List;
        }

        public decimal GetMonitorValue(uint id)
        {
            return Monitors.Value(id);
        }
    }
}
