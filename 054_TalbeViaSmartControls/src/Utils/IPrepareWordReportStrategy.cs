/*
 * Prepares a Word report by name and opens it for an owner window, optionally in wysiwyg mode.
 */
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Utils
{
    public interface IPrepareWordReportStrategy
    {
        void PrepareAndOpenWordReport(IWin32Window owner, string name);
        void PrepareAndOpenWordReport(IWin32Window owner, string name, bool wysiwyg);
    }
}
