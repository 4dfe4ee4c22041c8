/*
 * A selection source linked to the ITreeNodeContentView that shows node content. It can focus a
 * node from an info string.
 */
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface ITreeView : ISelectionSource
    {
        ITreeNodeContentView NodeContentView { get; set; }

        void FocusNodeByInfo(string nodeInfo);
    }
}
