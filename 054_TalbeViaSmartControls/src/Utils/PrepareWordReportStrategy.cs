/*
 * Opens a Word file through WordDocumentWrapper and leaves it visible to the user. Unless wysiwyg
 * output is requested, it then sets the first table's rows to automatic height and the table to
 * full page width, and warns the user if either step fails. If opening fails, the error is logged
 * and shown, and no formatting is attempted. The wrapper is neither kept nor disposed here, so the
 * document stays open in Word.
 */
#region Usings

using System;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using TalbeVia.GuiBase;

#endregion

namespace TalbeVia.SmartControls.Utils
{
    public class PrepareWordReportStrategy : IPrepareWordReportStrategy
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Always formats the table, because wysiwyg is passed as false.
        /// </summary>
        public void PrepareAndOpenWordReport(IWin32Window owner, string name)
        {
            PrepareAndOpenWordReport(owner, name, false);
        }

        public void PrepareAndOpenWordReport(IWin32Window owner, string name, bool wysiwyg)
        {
            WordDocumentWrapper wrapper = OpenDocument(owner, name);
            if (wrapper == null)
            {
                return;
            }
            if (!wysiwyg)
            {
                // Both formatting calls run before the check, so the width step is still tried
                // when the row-height step fails. Each step also returns false when the document
                // has no table, so a document without a table triggers the warning.
                var allCellsFormated = wrapper.SetRowAutoHeight();
                bool isTableFormatted = wrapper.SetTableWidthToA4();
                if (!allCellsFormated || !isTableFormatted)
                {
                    ResourceMessageBox.ShowWarning(owner, MessageBoxButtons.OK, "errWordFormating");
                }
            }
        }

        private WordDocumentWrapper OpenDocument(IWin32Window owner, string name)
        {
            try
            {
                // Passing true shows the document before any formatting, so the user sees it even
                // when formatting later fails.
                return new WordDocumentWrapper(name, true);
            }
            catch (Exception ex)
            {
                log.Error("ResourcesConstants.errWord", ex);
                ResourceMessageBox.ShowError(owner, "errWord");
                return null;
            }
        }
    }
}
