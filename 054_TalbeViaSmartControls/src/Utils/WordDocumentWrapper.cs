/*
 * Opens one Word document through Office interop in a new Word Application instance and offers
 * helpers that edit it: deleting blank rows of the first table, setting its width and row height,
 * page orientation, header text, page numbers, and save and close. The constructor hooks Word's
 * document Close event. When Word closes the document, IsClosed becomes true and the handlers
 * added through SubscribeCloseDocEvent are raised. The table helpers log exceptions and return
 * false on failure or when there is no table; the other helpers let interop exceptions propagate.
 * Dispose only detaches the registered handlers and does not close the document or quit Word.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using log4net;

using Microsoft.Office.Interop.Word;

using Font = Microsoft.Office.Interop.Word.Font;
using Table = Microsoft.Office.Interop.Word.Table;

#endregion

namespace TalbeVia.SmartControls.Utils
{
    public class WordDocumentWrapper : IDisposable
    {
        private event EventHandler DocClosed;
        private readonly Document _document;
        private readonly string _fileName;
        /// <summary>
        /// Records every handler added to DocClosed so that Dispose can remove each one again.
        /// </summary>
        private readonly List<EventHandler> _subscriptions;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Opens the file in Word and follows the document's closing; visible shows the document at once.
        /// </summary>
        public WordDocumentWrapper(string fileName, bool visible)
        {
            _fileName = fileName;
            _subscriptions = new List<EventHandler>();
            // Each wrapper starts its own Word instance, and nothing in this class quits it.
            var application = new Application();
            _document = (Document)application.Documents.Open(fileName);
            ((DocumentEvents2_Event)_document).Close += DocumentEvents2Closed;
            if (visible)
            {
                ShowDoc();
            }
        }

        public bool IsClosed { get; private set; }

        public void SubscribeCloseDocEvent(EventHandler action)
        {
            _subscriptions.Add(action);
            DocClosed += action;
        }

        /// <summary>
        /// Runs when Word closes the document. It sets IsClosed before raising DocClosed, so
        /// handlers already see the closed state.
        /// </summary>
        private void DocumentEvents2Closed()
        {
            IsClosed = true;
            if (DocClosed != null)
            {
                DocClosed(this, new EventArgs());
            }
        }

        public void SaveAndCloseDoc()
        {
            _document.Save();
            // The three optional Close arguments are passed as Missing.Value, so Word uses its
            // defaults. Because Save runs first, the closed file matches the saved one.
            _document.Close(Missing.Value, Missing.Value, Missing.Value);
        }
        
        public void ShowDoc()
        {
            if (_document == null)
            {
                return;
            }
            // The window is minimized before Word is made visible and activated. Activation
            // failures are only logged, so the document window is still maximized at the end.
            _document.Application.WindowState = WdWindowState.wdWindowStateMinimize;
            _document.Application.Visible = true;
            try
            {
                _document.Application.Activate();
            }
            catch (Exception ex)
            {
                log.Error("Error WordDocument.Application.Activate for " + _fileName, ex);
            }
            try
            {
                _document.Activate();
            }
            catch(Exception ex)
            {
                log.Error("Error WordDocument.Activate for " + _fileName, ex);
            }
            _document.ActiveWindow.WindowState = WdWindowState.wdWindowStateMaximize;
        }
        
        /// <summary>
        /// Works only on the first table, since Word collections are 1-based. Rows are walked from
        /// last to first so that a deletion never shifts rows not yet visited. For example, with 5
        /// rows, deleting row 3 leaves rows 1 and 2 at the same indexes. Returns true even when no
        /// row was removed.
        /// </summary>
        public bool DeleteEmptyRows()
        {
            try
            {
                if (_document == null)
                {
                    return false;
                }

                if (_document.Tables.Count == 0)
                {
                    return false;
                }

                Table table = _document.Tables[1];
                for (var i = table.Rows.Count; i >= 1; i--)
                {
                    var row = table.Rows[i];
                   
                    // A Word cell's Range.Text ends with the two-character end-of-cell marker, so
                    // a length of 2 or less means the cell holds no text. A row is deleted only
                    // when every one of its cells is empty.
                    if (row.Cells.Cast<Cell>().All(cell => cell.Range.Text.Length <= 2))
                    {
                        row.Delete();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error("errWord:Error delete empty rows", ex);
                return false;
            }
        }

        /// <summary>
        /// Fixed autofit stops Word from resizing columns to fit their contents. A preferred width
        /// of 100 percent then stretches the first table across the full space between the margins,
        /// whatever the page size.
        /// </summary>
        public bool SetTableWidthToA4()
        {
            try
            {
                if (_document.Tables.Count == 0)
                {
                    return false;
                }

                var table = _document.Tables[1];
                table.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitFixed);
                table.PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                table.PreferredWidth = 100.0f;
                return true;
            }
            catch (Exception ex)
            {
                log.Error("errWord:Error set table width to A4", ex);
                return false;
            }
        }

        public bool SetRowAutoHeight()
        {
            try
            {
                if (_document.Tables.Count == 0)
                {
                    return false;
                }
                var table = _document.Tables[1];
                // Automatic height lets each row of the first table grow to fit wrapped text.
                table.Rows.HeightRule = WdRowHeightRule.wdRowHeightAuto;
                return true;
            }
            catch (Exception ex)
            {
                log.Error("errWord:Error set row autoheight", ex);
                return false;
            }
        }

        public void SetPageOrientation(WdOrientation orientation)
        {
            _document.PageSetup.Orientation = orientation;
        }

        /// <summary>
        /// Appends text to the primary header of the first section only. The five font properties
        /// are copied onto the whole header range, not just the new text, so a later call with a
        /// font restyles all header text. The closing paragraph mark puts the next call's text on a
        /// new line.
        /// </summary>
        public void AddPageHeader(string text, Font font = null)
        {
            if (_document == null)
            {
                return;
            }

            HeaderFooter header = _document.Sections[1].Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary];
            header.Range.InsertAfter(text);
            if (font != null)
            {
                header.Range.Font.ColorIndex = font.ColorIndex;
                header.Range.Font.Size = font.Size;
                header.Range.Font.Name = font.Name;
                header.Range.Font.Bold = font.Bold;
                header.Range.Font.Italic = font.Italic;
            }

            header.Range.InsertParagraphAfter();
        }
        
        /// <summary>
        /// The arguments are boxed into object locals because the interop Add method takes them by
        /// ref. firstPage controls whether a number appears on the first page. Only the first
        /// section is affected.
        /// </summary>
        public void AddHeaderPageNumber(WdPageNumberAlignment alignment, bool firstPage)
        {
            object objAlignment = alignment;
            object objFirstPage = firstPage;
            _document.Sections[1].Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].PageNumbers.Add(ref objAlignment, ref objFirstPage);
        }
        
        public void AddFooterPageNumber(WdPageNumberAlignment alignment, bool firstPage)
        {
            object objAlignment = alignment;
            object objFirstPage = firstPage;
            _document.Sections[1].Footers[WdHeaderFooterIndex.wdHeaderFooterPrimary].PageNumbers.Add(ref objAlignment, ref objFirstPage);
        }

        public void Dispose()
        {
            if (DocClosed != null)
            {
                foreach (var action in _subscriptions)
                {
                    DocClosed -= action;
                }
            }
        }
    }
}
