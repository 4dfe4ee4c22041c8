using System.Windows.Forms;

namespace TalbeVia.SmartControls.Utils
{
    /// <summary>
    /// Provides object representing the data which is dragged from Outlook (messages and attachments).
    /// </summary>
    public class OutlookDataObjectCreator : IDataObjectCreator
    {
        #region IDataObjectCreator Members

        public IDropDataObject CreateObject(DragEventArgs e)
        {
            return new OutlookDataObject(e.Data);
        }

        #endregion
    }
}
