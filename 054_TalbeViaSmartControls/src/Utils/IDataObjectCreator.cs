/*
 * Wraps drag-and-drop event data in a data object that can also list the dropped file names.
 */
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Utils
{
    public interface IDataObjectCreator
    {
        IDropDataObject CreateObject(DragEventArgs e);
    }

    public interface IDropDataObject : IDataObject
    {
        string[] GetFileNames();
    }
}
