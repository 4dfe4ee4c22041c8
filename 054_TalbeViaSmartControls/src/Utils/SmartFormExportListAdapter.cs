/*
 * Wires the export and print buttons of a bar, found through the owner's bar manager, to whatever
 * list adapter the exportable list owner currently exposes. The owner's BarNeeded event hooks
 * click handlers onto up to six named buttons: portrait and landscape versions of print preview,
 * Word export and Excel export. BarNotNeeded unhooks them and releases the buttons back to the
 * manager. A _wasLinked flag stops linking or unlinking from running twice in a row, so duplicate
 * events never attach a handler twice. Dispose unlinks and then detaches from the owner's events;
 * until then the owner holds a reference to this object through those handlers.
 */
using System;
using System.Windows.Forms;
using log4net;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Interfaces;
using System.Reflection;

namespace TalbeVia.SmartControls.Utils
{
    public class SmartFormExportListAdapter : IDisposable
    {
        /// <summary>
        /// The owner supplies the bar manager, the PetitionerID used as the key for bar lookups,
        /// and the adapter that each click is routed to.
        /// </summary>
        private readonly IExportableListOwner _exportableListOwner;
        /// <summary>
        /// Window passed to every export call as the parent for error messages.
        /// </summary>
        private readonly IWin32Window _owner;

        /// <summary>
        /// Only subscribes here; no button is hooked until the owner raises BarNeeded.
        /// </summary>
        public SmartFormExportListAdapter(IWin32Window owner, IExportableListOwner exportListOwner)
        {
            _exportableListOwner = exportListOwner;
            _owner = owner;
            _exportableListOwner.BarNeeded += ExportableListOwner_BarNeeded;
            _exportableListOwner.BarNotNeeded += ExportableListOwner_BarNotNeeded;
        }

        /// <summary>
        /// The event arguments are ignored; the event alone decides whether buttons are linked.
        /// </summary>
        private void ExportableListOwner_BarNotNeeded(object sender, BarEventArgs e)
        {
            DeLinkFromExportButtons();
        }

        private void ExportableListOwner_BarNeeded(object sender, BarEventArgs e)
        {
            LinkToExportButtons();
        }

        /// <summary>
        /// Looks up each button by its fixed name under the owner's PetitionerID. A button the
        /// manager does not return is skipped, so a bar with only some of the six buttons still
        /// works. The names here must match those in DeLinkFromExportButtons, or a handler would
        /// stay attached.
        /// </summary>
        private void LinkToExportButtons()
        {
            // Guards against a second BarNeeded without a BarNotNeeded in between. Without this
            // guard each handler would be added again and every export would run twice per click.
            if (_wasLinked)
            {
                return;
            }

            IBarItem barButtonExportToExcel = _exportableListOwner.Manager.FindBarItem(_exportableListOwner.PetitionerID,
                                                                                       "barButtonExportDocumentsGridToExcel");
            if (barButtonExportToExcel != null)
            {
                log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToExcel не найдена");
                barButtonExportToExcel.ItemClick += barButtonExportDocumentsGridToExcel_ItemClick;
            }

            var barButtonExportToWord = _exportableListOwner.Manager.FindBarItem(_exportableListOwner.PetitionerID,
                                                                                 "barButtonExportDocumentsGridToWord");
            if (barButtonExportToWord != null)
            {
                log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToWord не найдена");
                barButtonExportToWord.ItemClick += barButtonExportDocumentsGridToWord_ItemClick;
            }

            var barButtonExportToPreview = _exportableListOwner.Manager.FindBarItem(_exportableListOwner.PetitionerID,
                                                                                    "barButtonPrintDocumentsGrid");
            if (barButtonExportToPreview != null)
            {
                log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToPreview не найдена");
                barButtonExportToPreview.ItemClick += barButtonPrintDocumentsGrid_ItemClick;
            }


            // The landscape buttons route to the same adapter methods with landscape set to true.
            IBarItem barButtonExportToExcelLandscape =
                _exportableListOwner.Manager.FindBarItem(_exportableListOwner.PetitionerID,
                                                         "barButtonExportDocumentsGridToExcelLandscape");
            if (barButtonExportToExcelLandscape != null)
            {
                log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToExcelLandscape не найдена");
                barButtonExportToExcelLandscape.ItemClick += barButtonExportDocumentsGridToExcelLandscape_ItemClick;
            }

            var barButtonExportToWordLandscape = _exportableListOwner.Manager.FindBarItem(
                _exportableListOwner.PetitionerID, "barButtonExportDocumentsGridToWordLandscape");
            if (barButtonExportToWordLandscape != null)
            {
                log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToWordLandscape не найдена");
                barButtonExportToWordLandscape.ItemClick += barButtonExportDocumentsGridToWordLandscape_ItemClick;
            }

            var barButtonExportToPreviewLandscape = _exportableListOwner.Manager.FindBarItem(
                _exportableListOwner.PetitionerID, "barButtonPrintDocumentsGridLandscape");
            if (barButtonExportToPreviewLandscape != null)
            {
                log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToPreviewLandscape не найдена");
                barButtonExportToPreviewLandscape.ItemClick += barButtonPrintDocumentsGridLandscape_ItemClick;
            }

            // Set even when no button was found, so a later BarNotNeeded still runs the lookups.
            _wasLinked = true;
        }

        /// <summary>
        /// Mirrors LinkToExportButtons: for each button found, it removes the handler and then
        /// hands the item back with ReleaseBarItem under the same PetitionerID and name.
        /// </summary>
        private void DeLinkFromExportButtons()
        {
            // There is nothing to undo when linking never ran. So a BarNotNeeded before any
            // BarNeeded, or a second Dispose, does no lookups.
            if (!_wasLinked)
            {
                return;
            }

            try
            {
                // A null manager means the buttons cannot be looked up. The finally block still
                // clears the flag, so the next BarNeeded links afresh.
                if (_exportableListOwner.Manager == null)
                {
                    return;
                }

                // Each button is looked up again rather than kept from linking, so an item the
                // manager no longer returns is skipped without error.
                IBarItem barButtonExportToExcel = _exportableListOwner.Manager.FindBarItem(
                    _exportableListOwner.PetitionerID, "barButtonExportDocumentsGridToExcel");
                if (barButtonExportToExcel != null)
                {
                    log.Debug("SmartFormListsExporter.DeLinkFromExportButtons: buttonExportToExcel не найдена");
                    // The handler is removed before the release call, so a click can no longer
                    // reach this object whatever the manager then does with the item.
                    barButtonExportToExcel.ItemClick -= barButtonExportDocumentsGridToExcel_ItemClick;
                    _exportableListOwner.Manager.ReleaseBarItem(_exportableListOwner.PetitionerID,
                                                                "barButtonExportDocumentsGridToExcel");
                }

                var barButtonExportToWord = _exportableListOwner.Manager.FindBarItem(_exportableListOwner.PetitionerID,
                                                                                     "barButtonExportDocumentsGridToWord")
                    ;
                if (barButtonExportToWord != null)
                {
                    log.Debug("SmartFormListsExporter.DeLinkFromExportButtons: buttonExportToWord не найдена");
                    barButtonExportToWord.ItemClick -= barButtonExportDocumentsGridToWord_ItemClick;
                    _exportableListOwner.Manager.ReleaseBarItem(_exportableListOwner.PetitionerID,
                                                                "barButtonExportDocumentsGridToWord");
                }

                var barButtonExportToPreview = _exportableListOwner.Manager.FindBarItem(
                    _exportableListOwner.PetitionerID, "barButtonPrintDocumentsGrid");
                if (barButtonExportToPreview != null)
                {
                    log.Debug("SmartFormListsExporter.DeLinkFromExportButtons: buttonExportToPreview не найдена");
                    barButtonExportToPreview.ItemClick -= barButtonPrintDocumentsGrid_ItemClick;
                    _exportableListOwner.Manager.ReleaseBarItem(_exportableListOwner.PetitionerID,
                                                                "barButtonPrintDocumentsGrid");
                }

                IBarItem barButtonExportToExcelLandscape =
                    _exportableListOwner.Manager.FindBarItem(_exportableListOwner.PetitionerID,
                                                             "barButtonExportDocumentsGridToExcelLandscape");
                if (barButtonExportToExcelLandscape != null)
                {
                    log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToExcelLandscape не найдена");
                    barButtonExportToExcelLandscape.ItemClick -=
                        barButtonExportDocumentsGridToExcelLandscape_ItemClick;
                    _exportableListOwner.Manager.ReleaseBarItem(_exportableListOwner.PetitionerID,
                                                                "barButtonExportDocumentsGridToExcelLandscape");
                }

                IBarItem barButtonExportToWordLandscape =
                    _exportableListOwner.Manager.FindBarItem(_exportableListOwner.PetitionerID,
                                                             "barButtonExportDocumentsGridToWordLandscape");
                if (barButtonExportToWordLandscape != null)
                {
                    log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToWordLandscape не найдена");
                    barButtonExportToWordLandscape.ItemClick -=
                        barButtonExportDocumentsGridToWordLandscape_ItemClick;
                    _exportableListOwner.Manager.ReleaseBarItem(_exportableListOwner.PetitionerID,
                                                                "barButtonExportDocumentsGridToWordLandscape");
                }

                IBarItem barButtonExportToPreviewLandscape =
                    _exportableListOwner.Manager.FindBarItem(_exportableListOwner.PetitionerID,
                                                             "barButtonPrintDocumentsGridLandscape");
                if (barButtonExportToPreviewLandscape != null)
                {
                    log.Debug("SmartFormListsExporter.LinkToExportButtons: buttonExportToPreviewLandscape не найдена");
                    barButtonExportToPreviewLandscape.ItemClick -= barButtonPrintDocumentsGridLandscape_ItemClick;
                    _exportableListOwner.Manager.ReleaseBarItem(_exportableListOwner.PetitionerID,
                                                                "barButtonPrintDocumentsGridLandscape");
                }
            }
            finally
            {
                // Placed in finally so the flag is cleared even when a lookup or release throws.
                // The exception itself still propagates to whoever raised the event or called
                // Dispose.
                _wasLinked = false;
            }
        }

        /// <summary>
        /// Each handler reads ExportableListAdapter at click time, so if the owner swaps its
        /// adapter the buttons follow without relinking. The bool argument selects landscape.
        /// </summary>
        private void barButtonPrintDocumentsGrid_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _exportableListOwner.ExportableListAdapter.ShowPrintPreview(_owner, false);
        }

        private void barButtonExportDocumentsGridToWord_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _exportableListOwner.ExportableListAdapter.ExportToWord(_owner, false);
        }

        private void barButtonPrintDocumentsGridLandscape_ItemClick(object sender,
                                                                          DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _exportableListOwner.ExportableListAdapter.ShowPrintPreview(_owner, true);
        }

        private void barButtonExportDocumentsGridToWordLandscape_ItemClick(object sender,
                                                                                 DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _exportableListOwner.ExportableListAdapter.ExportToWord(_owner, true);
        }

        private void barButtonExportDocumentsGridToExcel_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _exportableListOwner.ExportableListAdapter.ExportToExcel(_owner, false);
        }

        private void barButtonExportDocumentsGridToExcelLandscape_ItemClick(object sender,
                                                                                  DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _exportableListOwner.ExportableListAdapter.ExportToExcel(_owner, true);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// True between a completed link and the next unlink; it is the only state the two methods
        /// share.
        /// </summary>
        private bool _wasLinked;
        #region IDisposable Members

        /// <summary>
        /// Unlinks first, while the owner's manager can still be reached. Then it removes this
        /// object's handlers from the owner's events so the owner no longer holds a reference to
        /// it.
        /// </summary>
        public void Dispose()
        {
            DeLinkFromExportButtons();
            _exportableListOwner.BarNeeded -= ExportableListOwner_BarNeeded;
            _exportableListOwner.BarNotNeeded -= ExportableListOwner_BarNotNeeded;
        }
        #endregion
    }
}
