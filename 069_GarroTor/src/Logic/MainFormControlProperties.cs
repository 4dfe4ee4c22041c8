/*
 * Computes which main-form ribbon groups, bar items and dock panels are visible or enabled, from
 * the work-mode flags, the last operation and the page state, and returns them as one value for
 * the form to apply. Initialize assigns most members on every call, but several are set only
 * inside mode checks, so in PDF or read-only mode those keep whatever the struct held before,
 * which is false or the default for a fresh value. ScanerPropertiesChecked and
 * NavigatordockPanelVisibility are never set here.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;

namespace GarroTor.Logic
{
    public struct MainFormControlProperties
    {
        public bool ScanerPropertiesChecked { get; set; }
        public bool EditPageGroupVisible { get; set; }
        public bool ToolsPageGroupVisible { get; set; }
        public bool PagePageGpVisible { get; set; }
        public bool RotatePageGroupVisible { get; set; }
        public bool IsPDFRegim { get; set; }
        public bool DocumentPageGpVisible { get; set; }
        public bool ScanBBtnVisible { get; set; }
        public bool SavebtnVisible { get; set; }
        public bool MainPageVisible { get; set; }
        public bool ViewerStatusBarVisible { get; set; }
        public DockVisibility NavigatordockPanelVisibility { get; set; }
        public BarItemVisibility SaveAsButtonItemVisibility { get; set; }
        public DockVisibility ControldockPanelVisibility { get; set; }
        public BarItemVisibility ControlBBtnVisibility { get; set; }
        public BarItemVisibility HelpBttnItemVisibility { get; set; }
        public BarItemVisibility AboutProgramBtnItemVisibility { get; set; }
        public BarItemVisibility PacketScanBtnVisibility { get; set; }
        public BarItemVisibility ConnectionButtonItemVisibility { get; set; }
        public BarItemVisibility UserNameTextBarBtnVisibility { get; set; }
        public BarItemVisibility TopMostCheckItmVisibility { get; set; }
        public BarItemVisibility NavigatorBBtnVisibility { get; set; }
        public BarItemVisibility SaveAsTiffButtonItemVisibility { get; set; }
        public BarItemVisibility SaveAsPDFButtonItemVisibility { get; set; }

        public bool ScanButtonItemEnable { get; set; }
        public bool ScanOnePageBtnEnable { get; set; }
        public bool ScanAllPagesButtonItemEnable { get; set; }
        public bool SavebtnEnable { get; set; }
        public bool NewbtnEnable { get; set; }
        public bool OpenbtnEnable { get; set; }
        public bool SaveAsTiffButtonItemEnable { get; set; }
        public bool SaveAsPDFButtonItemEnable { get; set; }
        public bool RecognizeButtnItemEnable { get; set; }
        public bool UndoButtonItemEnable { get; set; }
        public bool RedoBBtnEnable { get; set; }
        public bool CutBBtnEnable { get; set; }
        public bool CopyBBtnEnable { get; set; }
        public bool PasteBBtnEnable { get; set; }
        public bool ZoomInButtonItemEnable { get; set; }
        public bool ZoomOutButtonItemEnable { get; set; }
        public bool ZoomBBtnEnable { get; set; }
        public bool FitToViewerBBtnEnable { get; set; }
        public bool FitToWidthButtonItemEnable { get; set; }
        public bool FitToHeightButtonItemEnable { get; set; }
        public bool HandCheckItemEnable { get; set; }
        public bool AreaZoomingCheckItemEnable { get; set; }
        public bool UnSkewBttnEnable { get; set; }
        public bool ClearBttnEnable { get; set; }
        public bool BrightnesBttnEnable { get; set; }
        public bool OptimizeSizeBttnEnable { get; set; }
        public bool SwapPageBBtnItemEnable { get; set; }
        public bool MergeDocumentsBBtnItemEnable { get; set; }
        public bool DelBBtnEnable { get; set; }
        public bool RotateRihgtBBtnEnable { get; set; }
        public bool RotateLeftButtonItemEnable { get; set; }
        public bool RotateByAngl { get; set; }
        public bool Rotate180AngleButtonItemEnable { get; set; }
        public bool RepresentBttnItemEnable { get; set; }
        public bool RepresentVertBttnEnable { get; set; }
        public bool RepresentHorisontalEnable { get; set; }
        public bool PropertiesBtnEnable { get; set; }
        public bool HelpBttnItemEnable { get; set; }
        public bool AboutProgramBtnItemEnable { get; set; }
        public bool FirstButtonItemEnable { get; set; }
        public bool PreviewButtonItemEnable { get; set; }
        public bool SetCurPageButtonItemEnable { get; set; }
        public bool NextButtonItemEnable { get; set; }
        public bool LastButtonItemEnable { get; set; }
        public bool PreviewPageBbtnEnable { get; set; }
        public bool NavigatorBBtnEnable { get; set; }
        public bool ZoomButtonItemEnable { get; set; }
        public bool ReScanDocumentButtonItemEnable { get; set; }
        public bool ReScanOnePageButtonItemEnable { get; set; }
        public bool PrintBBtnEnable { get; set; }
        public bool SaveAsButtonItemEnable { get; set; }
        public bool MessageBBtnEnable { get; set; }
        public bool SelectBarcodeAreaEnable { get; set; }
        public bool ScanBarcodeEnable { get; set; }
        public bool ResolutionCaptionLblVisible { get; set; }

        /// <summary>
        /// Mutates this instance and returns a copy of the result, so a caller holding the struct
        /// in a readonly field only sees the changes through the return value.
        /// </summary>
        internal MainFormControlProperties Initialize(WorkModes workModes, Operations oper, int curPage, int pageCount,
            bool oleFlag, bool modifiedFlag, bool redoFlag, bool cutFlag, bool copyFlag, bool hasBarCode)
        {
            // WorkModes is tested as bit flags, so several modes can hold at once; e.g. Pdf
            // together with Readonly hides the edit groups for both reasons.
            bool isPdfMode = (workModes & WorkModes.Pdf) == WorkModes.Pdf;
            bool isBatchMode = (workModes & WorkModes.Batch) == WorkModes.Batch;
            bool isReadOnlyMode = (workModes & WorkModes.Readonly) == WorkModes.Readonly;
            bool isViewerMode = (workModes & WorkModes.Viewer) == WorkModes.Viewer;

            bool isOperNone = oper == Operations.None;
            bool isOperNewFile = oper == Operations.NewFile;
            // isViewEmpty is true only when an operation other than None or NewFile has run and at
            // least one page exists. It gates most view, zoom, print and barcode controls.
            bool isViewEmpty = !isOperNone && !isOperNewFile && pageCount > 0;
            bool isMultiPages = !isOperNone && !isOperNewFile && pageCount > 1;

            // Pages are treated as one-based. With pageCount 3, curPage 1 disables First/Previous
            // and enables Next/Last, curPage 3 does the opposite, and curPage 2 enables all four.
            bool isBtnEnablePrev = isMultiPages && curPage > 1;
            bool isBtnEnableNext = isMultiPages && curPage < pageCount;

            // Saving needs unsaved changes, at least one page and a last operation that was not
            // None, Open or Save; e.g. modifiedFlag true right after Open still leaves Save
            // disabled.
            bool isBtnEnableSave = modifiedFlag && pageCount > 0 && !isOperNone &&
                                   oper != Operations.Open && oper != Operations.Save;

            PropertiesBtnEnable = true;
            HelpBttnItemEnable = true;
            AboutProgramBtnItemEnable = true;

            ZoomInButtonItemEnable = isViewEmpty;
            ZoomOutButtonItemEnable = isViewEmpty;
            ZoomBBtnEnable = isViewEmpty;
            ZoomButtonItemEnable = isViewEmpty;
            FitToViewerBBtnEnable = isViewEmpty;
            FitToWidthButtonItemEnable = isViewEmpty;
            FitToHeightButtonItemEnable = isViewEmpty;
            HandCheckItemEnable = isViewEmpty;
            AreaZoomingCheckItemEnable = isViewEmpty;

            FirstButtonItemEnable = isBtnEnablePrev;
            PreviewButtonItemEnable = isBtnEnablePrev;
            SetCurPageButtonItemEnable = isMultiPages;
            NextButtonItemEnable = isBtnEnableNext;
            LastButtonItemEnable = isBtnEnableNext;
            PreviewPageBbtnEnable = isViewEmpty;

            SavebtnEnable = isBtnEnableSave;
            ResolutionCaptionLblVisible = !isPdfMode;

            // In read-only mode IsPDFRegim is not touched, so it keeps the value the struct
            // already held.
            if (!isReadOnlyMode)
                IsPDFRegim = isPdfMode;

            // These items show only in batch mode; the control dock panel is also hidden in viewer
            // mode.
            ConnectionButtonItemVisibility = isBatchMode ? BarItemVisibility.Always : BarItemVisibility.Never;
            ControlBBtnVisibility = isBatchMode ? BarItemVisibility.Always : BarItemVisibility.Never;
            PacketScanBtnVisibility = isBatchMode ? BarItemVisibility.Always : BarItemVisibility.Never;
            UserNameTextBarBtnVisibility = isBatchMode ? BarItemVisibility.Always : BarItemVisibility.Never;
            ControldockPanelVisibility = isBatchMode && !isViewerMode ? DockVisibility.Visible : DockVisibility.Hidden;
            SaveAsButtonItemVisibility = BarItemVisibility.Always;
            // This is an exact comparison, not a flag test. The message button is forced off only
            // when workModes equals ImageReadOnly exactly; any other combination follows
            // isViewEmpty.
            MessageBBtnEnable = workModes != WorkModes.ImageReadOnly ? isViewEmpty : false;
            PrintBBtnEnable = isViewEmpty;

            // The topmost toggle appears only in read-only non-viewer mode, while help and about
            // are hidden in either read-only or viewer mode.
            TopMostCheckItmVisibility = isReadOnlyMode && !isViewerMode ? BarItemVisibility.Always : BarItemVisibility.Never;
            AboutProgramBtnItemVisibility = isReadOnlyMode || isViewerMode ? BarItemVisibility.Never : BarItemVisibility.Always;
            HelpBttnItemVisibility = isReadOnlyMode || isViewerMode ? BarItemVisibility.Never : BarItemVisibility.Always;
            // Navigator stays enabled in read-only mode even with no pages; otherwise it needs a
            // real operation, whatever the page count.
            NavigatorBBtnEnable = isReadOnlyMode || (!isOperNone && !isOperNewFile);
            // oleFlag disables New here and Save As below; read-only mode also disables New.
            NewbtnEnable = !isReadOnlyMode && !oleFlag;
            OpenbtnEnable = true;
            DocumentPageGpVisible = true;
            ScanBBtnVisible = !isPdfMode;
            SavebtnVisible = true;
            EditPageGroupVisible = !isPdfMode && !isReadOnlyMode;
            PagePageGpVisible = !isPdfMode && !isReadOnlyMode;
            RotatePageGroupVisible = !isPdfMode && !isReadOnlyMode;
            ToolsPageGroupVisible = !isPdfMode && !isReadOnlyMode;
            MainPageVisible = !isReadOnlyMode && !isViewerMode;
            ViewerStatusBarVisible = isViewerMode;
            ScanBarcodeEnable = isViewEmpty;
            SelectBarcodeAreaEnable = isViewEmpty;

            SaveAsButtonItemEnable = isViewEmpty && !oleFlag;

            // Outside read-only mode the Save As PDF/TIFF items are always hidden. In read-only
            // mode their visibility keeps its prior value, as does the Recognize enable.
            if (!isReadOnlyMode)
            {
                SaveAsPDFButtonItemVisibility = BarItemVisibility.Never;
                SaveAsTiffButtonItemVisibility = BarItemVisibility.Never;
                RecognizeButtnItemEnable = isViewEmpty;
            }
            // Editing, scanning and page-management enables are set only outside PDF and read-only
            // modes; otherwise they keep prior values, false for a fresh struct.
            if (!isPdfMode && !isReadOnlyMode)
            {
                BrightnesBttnEnable = isViewEmpty;
                ClearBttnEnable = isViewEmpty;
                CopyBBtnEnable = isViewEmpty;
                CutBBtnEnable = isViewEmpty;
                MergeDocumentsBBtnItemEnable = isViewEmpty;
                OptimizeSizeBttnEnable = isViewEmpty;
                SaveAsPDFButtonItemEnable = isViewEmpty;
                SaveAsTiffButtonItemEnable = isViewEmpty;
                UnSkewBttnEnable = isViewEmpty;
                ScanAllPagesButtonItemEnable = true;
                ScanButtonItemEnable = true;
                ScanOnePageBtnEnable = true;        
                
                // Delete and swap need at least two pages.
                DelBBtnEnable = isMultiPages;
                SwapPageBBtnItemEnable = isMultiPages;
                ReScanDocumentButtonItemEnable = !isOperNone && !isOperNewFile;
                ReScanOnePageButtonItemEnable = !isOperNone && !isOperNewFile;
                // Paste needs a real operation, a pending copy or cut, and a last operation other
                // than Paste; e.g. copyFlag true after oper Paste disables it until another
                // operation runs.
                PasteBBtnEnable = !isOperNone && ((copyFlag || cutFlag) && oper != Operations.Paste) && !isOperNewFile;
                // Redo and Undo receive the same expression: true when an operation ran or
                // redoFlag is set, with pages present and the last operation not NewFile; e.g.
                // oper None, redoFlag true and pageCount 2 enable both.
                RedoBBtnEnable = ((!isOperNone || redoFlag) && pageCount > 0 && !isOperNewFile);
                UndoButtonItemEnable = ((!isOperNone || redoFlag) && pageCount > 0 && !isOperNewFile);
            }
            // Rotate and representation buttons are set outside PDF mode even when read-only.
            if (!isPdfMode)
            {
                RepresentBttnItemEnable = isViewEmpty;
                RepresentHorisontalEnable = isViewEmpty;
                RepresentVertBttnEnable = isViewEmpty;
                Rotate180AngleButtonItemEnable = isViewEmpty;
                RotateByAngl = isViewEmpty;
                RotateLeftButtonItemEnable = isViewEmpty;
                RotateRihgtBBtnEnable = isViewEmpty;
            }
            return this;
        }
    }
}
