/*
 * Extends ITreeView with the selected business object and the focused node's text.
 */
using TalbeVia.BusinessObjects.Interfaces;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IMainTreeView:ITreeView
    {
        IBusinessObject SelectedBusinessObject { get; }
        string FocusedNodeText { get; }
    }
}
