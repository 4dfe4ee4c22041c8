/*
 * Offers print preview, Word export and Excel export for a list, each taking an owner window and a
 * landscape flag.
 */
using System.Windows.Forms;
namespace TalbeVia.SmartControls.Interfaces
{
    public interface IExportableListAdapter
    {
        void ShowPrintPreview(IWin32Window owner, bool landscape);

        void ExportToWord(IWin32Window owner, bool lanscape);

        void ExportToExcel(IWin32Window owner, bool landscape);
    }
}
