/*
 * Builds the client's default memory-guard settings from application settings, passing built-in
 * fallback values for each key.
 */
using System;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Loggers;
using TalbeVia.CommonTypes.Session;
using TalbeVia.CommonTypes.Storages.FileSystem;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;

using TalbeVia.Common.Interfaces.CommandQueue;
using TalbeVia.Common.Interfaces.CommonTypes.Threading;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase
{
    public static class ClientMemoryGuardParams
    {
        public static MemoryGuardParams GetDefault()
        {
            // Keys match the GC* constants in ConfigurationConstants. The check interval falls
            // back to 15 seconds and the maximum timeout to one minute.
            var checkTimeSpan = AppSettingsHelper.GetAppSettingsTimeSpan("GCTimer", TimeSpan.FromSeconds(15.0)); 
            var MaxtimeOut = AppSettingsHelper.GetAppSettingsTimeSpan("GCMaxTimeout", TimeSpan.FromMinutes(1.0));
            // Sizes are int byte counts. For example, 600*1024*1024 = 629,145,600 (600 MiB), the
            // minimum is 314,572,800 (300 MiB), and the delta is 52,428,800 (50 MiB).
            var maxheapSize = AppSettingsHelper.GetAppSettingsInt("GCMaxMemory", 600*1024*1024);
            var minheapSize = AppSettingsHelper.GetAppSettingsInt("GCMinMemory", 300*1024*1024);
            var minAllowedHeapSizeDelta = AppSettingsHelper.GetAppSettingsInt("GCAllowedMemoryDelta", 50*1024*1024);

            // The minimum heap size is passed before the maximum, followed by the delta, the check
            // interval and the timeout.
            return new MemoryGuardParams(minheapSize, maxheapSize, minAllowedHeapSizeDelta, checkTimeSpan, MaxtimeOut);
        }
    }

}
