using System.Linq;
using System.Windows.Forms;
using TalbeVia.CommonTypes.Logging;

namespace TalbeVia.SmartControls.Utils
{
    /// <summary>
    /// Provides object representing the data which is dragged from the desktop.
    /// </summary>
    public class DesktopDataObjectCreator : IDataObjectCreator
    {
        #region IDataObjectCreator Members

        /// <summary>
        /// Wraps the raw drag data in a DesktopDataObject so that files dropped from the desktop go
        /// through the common drop interface.
        /// </summary>
        public IDropDataObject CreateObject(DragEventArgs e)
        {
            return new DesktopDataObject(e.Data);
        }

        #endregion
    }
}
