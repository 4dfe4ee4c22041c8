/*
 * Wraps a window handle as an IWindowInfo.
 */
using System.Windows.Forms;

using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls
{
    public class WindowInfo : IWindowInfo
    {
        #region Properties

        public IWin32Window Window { get; private set; }

        #endregion

        #region Constructors

        public WindowInfo(IWin32Window form)
        {
            Window = form;
        }

        public WindowInfo(Control control)
        {
            // FindForm returns null when the control is not on a form, which leaves Window null; a
            // null control throws here.
            Window = control.FindForm();
        }

        #endregion
    }
}
