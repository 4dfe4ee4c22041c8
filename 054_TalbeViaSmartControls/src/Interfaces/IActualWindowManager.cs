/*
 * Exposes the currently active window, both as an IWindowInfo and as a WinForms Form.
 */
using System.Windows.Forms;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IActualWindowManager
    {
        IWindowInfo ActiveWindow { get; }
        Form ActiveForm { get; }
    }
}
