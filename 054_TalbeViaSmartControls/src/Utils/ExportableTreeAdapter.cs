/*
 * Exports a tree list control for printing in the same three ways as the grid adapter: a print
 * preview, an RTF file passed to a Word-report strategy, or an XLSX file started by path. Each
 * action builds a fresh A4 PrintableComponentLink around the tree in the requested orientation.
 * Unlike the grid adapter, it changes no view options before printing. Any exception is caught and
 * shown to the owner window instead of propagating.
 */
using System;
using System.Windows.Forms;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using DevExpress.XtraPrinting;
using System.Reflection;

namespace TalbeVia.SmartControls.Utils
{
    public class ExportableTreeAdapter : IExportableListAdapter
    {
        private readonly Tree.InternalTreeList _tree;
        private readonly IPrepareWordReportStrategy _prepareReportStrategy; 
        
        /// <summary>
        /// Defaults to PrepareWordReportStrategy. This constructor repeats the field assignments
        /// rather than chaining to the other one, so a new field must be set in both.
        /// </summary>
        public ExportableTreeAdapter(Tree.InternalTreeList tree)
        {
            _tree = tree;
            _prepareReportStrategy = new PrepareWordReportStrategy();
        }

        public ExportableTreeAdapter(Tree.InternalTreeList tree, IPrepareWordReportStrategy prepareReportStrategy)
        {
            _tree = tree;
            _prepareReportStrategy = prepareReportStrategy;
        }

        /// <summary>
        /// The logger is named after this class, since the current method in a static field
        /// initializer is the type initializer.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region IExportableListAdapter Members

        public void ShowPrintPreview(IWin32Window owner, bool landscape)
        {
            try
            {
                log.InfoFormat("Show print preview");
                PrintableComponentLink printingComponent = GetPrintingComponent(landscape);
                printingComponent.ShowPreview();
            }
            catch(Exception e)
            {
                ResourceMessageBox.ShowError(owner, e.Message);
            }
        }

        public void ExportToExcel(IWin32Window owner, bool landscape)
        {
            try
            {
                string tmpExelName = FileUtils.GetTempFileName("xlsx");
                log.InfoFormat("Export grid data to Excel/ Temp file name {0}", tmpExelName);
                // Writes XLSX, where the grid adapter writes XLS; the file is started right after
                // the export.
                GetPrintingComponent(landscape).ExportToXlsx(tmpExelName);
                System.Diagnostics.Process.Start(tmpExelName);
            }
            catch(Exception e)
            {
                ResourceMessageBox.ShowError(owner, e.Message);
            }
        }

        public void ExportToWord(IWin32Window owner, bool landscape)
        {
            try
            {
                string tmpWordFile = FileUtils.GetTempFileName("rtf");
                log.InfoFormat("Export grid data to Word/ Temp file name {0}", tmpWordFile);
                GetPrintingComponent(landscape).ExportToRtf(tmpWordFile, new RtfExportOptions()
                                                                             {
                                                                                 ExportMode = RtfExportMode.
                                                                                     SingleFilePageByPage
                                                                             });
                // No multi-view flag is passed here, unlike in the grid adapter.
                _prepareReportStrategy.PrepareAndOpenWordReport(owner, tmpWordFile);
            }
            catch (Exception e)
            {
                ResourceMessageBox.ShowError(owner, e.Message);
            }
        }
        #endregion
        
        /// <summary>
        /// Same link setup as the grid adapter, with the tree as the printed component; a new
        /// PrintingSystem is created on every call.
        /// </summary>
        private PrintableComponentLink GetPrintingComponent(bool landscape)
        {
            var pcl1 = new PrintableComponentLink();
            var ps = new PrintingSystem();
            ps.Links.AddRange(new[] { pcl1 });
            pcl1.Landscape = landscape;
            pcl1.PaperKind = System.Drawing.Printing.PaperKind.A4;
            pcl1.PrintingSystem = ps;
            pcl1.PrintingSystemBase = ps;
            pcl1.Component = _tree;
            return pcl1;
        }
    }
}
