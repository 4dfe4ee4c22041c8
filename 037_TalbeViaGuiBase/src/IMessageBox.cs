/*
 * Abstracts showing a WinForms message box over an owner window and returns the chosen
 * DialogResult.
 */
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
  public interface IMessageBox
  {
    DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
  }
}
