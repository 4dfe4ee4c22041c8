/*
 * Extends IElbeRen with a Windows Forms application context and an accessed flag.
 */
using System.Windows.Forms;
using TalbeVia.Reporting.Common;

namespace TalbeVia.Reporting.Server
{
    public interface ILocalReportingServer : IElbeRen
    {
        ApplicationContext Context { get; }

        bool IsAccessed { get; }
    }
}
