/*
 * Exports a DevExpress GridControl for printing in three ways: as a print preview, as an RTF file
 * handed to a Word-report strategy, or as an XLS file that is then started by path. Before each
 * export or preview, every GridView of the grid is set to print its detail views and to calculate
 * preview line counts. A fresh A4 PrintableComponentLink is then built around the grid in the
 * requested orientation. Any exception in these actions is caught and shown to the owner window as
 * an error message, so it never reaches the caller.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using System.Reflection;

namespace TalbeVia.SmartControls.Utils
{
    public class ExportableGridAdapter : IExportableListAdapter
    {
        readonly GridControl _grid;
        private readonly IPrepareWordReportStrategy _prepareReportStrategy; 

        /// <summary>
        /// Uses the default PrepareWordReportStrategy for the Word step; the second constructor
        /// lets a caller supply another strategy.
        /// </summary>
        public ExportableGridAdapter(GridControl grid)
            : this(grid, new PrepareWordReportStrategy())
        {
        }

        public ExportableGridAdapter(GridControl grid, IPrepareWordReportStrategy prepareReportStrategy)
        {
            _grid = grid;
            _prepareReportStrategy = prepareReportStrategy;
        }

        /// <summary>
        /// GetCurrentMethod here runs inside the static type initializer, so DeclaringType is this
        /// class and the logger is named after it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region IExportableListAdapter Members

        public void ShowPrintPreview(IWin32Window owner, bool landscape)
        {
            try
            {
                log.InfoFormat("Show print preview");
                InitGridViews();
                PrintableComponentLink printingComponent = GetPrintingComponent(landscape);
                printingComponent.ShowPreview();
            }
            catch (Exception e)
            {
                ResourceMessageBox.ShowError(owner, e.Message);
            }
        }

        /// <summary>
        /// Changes the live grid's views, not a copy, so these settings stay on the grid after the
        /// export. Views that are not a GridView are skipped.
        /// </summary>
        private void InitGridViews()
        {
            foreach (Object view in _grid.Views)
            {
                GridView gridView = view as GridView;
                if (gridView != null)
                {
                    gridView.OptionsView.AutoCalcPreviewLineCount = true;
                    gridView.OptionsPrint.PrintDetails = true;
                }
            }
        }

        /// <summary>
        /// Builds a new PrintingSystem and link on every call, so no printing state is shared
        /// between consecutive previews or exports.
        /// </summary>
        private PrintableComponentLink GetPrintingComponent(bool landscape)
        {
            var pcl1 = new PrintableComponentLink();
            var ps = new PrintingSystem();
            ps.Links.AddRange(new[] {pcl1});
            pcl1.Landscape = landscape;
            pcl1.PaperKind = System.Drawing.Printing.PaperKind.A4;
            pcl1.PrintingSystem = ps;
            pcl1.PrintingSystemBase = ps;
            pcl1.Component = _grid;
            return pcl1;
        }

        public void ExportToWord(IWin32Window owner, bool landscape)
        {
            try
            {
                string tmpWordFile = FileUtils.GetTempFileName("rtf");
                log.InfoFormat("Export grid data to Word/ Temp file name {0}", tmpWordFile);
                InitGridViews();
                GetPrintingComponent(landscape).ExportToRtf(tmpWordFile, new RtfExportOptions()
                                                                             {
                                                                                 ExportMode =
                                                                                     RtfExportMode.
                                                                                     SingleFilePageByPage
                                                                             });
                // A missing file is only logged; the method still passes the same path on to the
                // strategy.
                if (!System.IO.File.Exists(tmpWordFile))
                {
                    log.Error("Документ Word не был создан");
                }
                
                // The flag is true when the grid holds more than one view. For example, a main
                // view plus one detail view gives Count 2, so true is passed.
                _prepareReportStrategy.PrepareAndOpenWordReport(owner, tmpWordFile, _grid.Views.Count > 1);
            }
            catch (Exception e)
            {
                ResourceMessageBox.ShowError(owner, e.Message);
            }
        }

        public void ExportToExcel(IWin32Window owner, bool landscape)
        {
            try
            {
                string tmpExelName = FileUtils.GetTempFileName("xls");
                log.InfoFormat("Export grid data to Excel/ Temp file name {0}", tmpExelName);
                InitGridViews();
                GetPrintingComponent(landscape).ExportToXls(tmpExelName);
                if (!System.IO.File.Exists(tmpExelName))
                {
                    log.Error("Документ Excel не был создан");
                }
                
                // The exported file is started straight from its temporary location.
                System.Diagnostics.Process.Start(tmpExelName);
            }
            catch (Exception e)
            {
                ResourceMessageBox.ShowError(owner, e.Message);
            }
        }

        #endregion
    }
}
