using System.Windows.Forms;
using DevExpress.XtraEditors.ViewInfo;
using TalbeVia.VisualControls.InstructionSimpleControls;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    /// <summary>
    /// Hit tests of the button editor used by the instruction card.
    /// </summary>
    internal static class LDButtonEditExtensions
    {
        /// <summary>
        /// True when the mouse event lies on one of the editor's buttons rather than on its text.
        /// </summary>
        public static bool IsButtonClick(this LDButtonEdit edit, MouseEventArgs e)
        {
            return edit.ViewInfo.CalcHitInfo(e.Location).HitTest == EditHitTest.Button;
        }
    }
}
