/*
 * Declares the controls of the main ribbon window and routes its button clicks to a FormPresenter.
 * Most click handlers write an info log entry and then call one presenter method, so the presenter
 * does the scanning, rotation, printing, clipboard, undo/redo and zoom work. The one-page,
 * all-pages and packet scan buttons act as a group where only one stays pressed, and each of them
 * ends by calling UpdateScanRegim. The scanner-properties check item writes its state into
 * ImageIniParametrs.ShowScannerOptions. The zoom combo turns the chosen entry into a list index
 * for PerformZoomAction. The shared _presenter field must be set before any handler that uses it
 * runs.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.Common.Interfaces;
using FenreMex.Connect;
using FenreMex.Connection;
using FenreMex.Protocol;
using GarroTor.Logic;
using GarroTor.Logic.Entity;
using GarroTor.Logic.Interface;
using GarroTor.Properties;
using log4net;
using Exception = System.Exception;
using System.Linq.Expressions;
using GarroTor;




namespace GarroTor
{
    public partial class MainForm : DevExpress.XtraBars.Ribbon.RibbonForm, GarroTor.Logic.IMainForm, IMessageFilter,GarroTor.Logic.Interface.IForm
    {
        /// <summary>
        /// Readonly, so it can be assigned only in a field initializer or a constructor of this
        /// class. It keeps the same reference for the life of the form.
        /// </summary>
        private readonly ImagePlaginFactory plaginFactory;
        /// <summary>
        /// Readonly string, so it can be set only while the form is being built. It is null if no
        /// constructor assigns it.
        /// </summary>
        private readonly string _formParameters;

        /// <summary>
        /// Private compile-time constant. Its value is copied into each use inside this class when
        /// the class is compiled.
        /// </summary>
        const string WorkingPanelbackgroundColor = "WorkingPanelBackgoundColor";

        /// <summary>
        /// String constants with the literal values Net and ActiveX. Code that compares against
        /// these names must match their exact spelling and case.
        /// </summary>
        private const string NetPlugin = "Net";
        private const string ActiveXPlugin = "ActiveX";

        /// <summary>
        /// Starts at 0 when the form is created.
        /// </summary>
        int CurrentGDPage = 0;

        /// <summary>
        /// Holds 0 until some code stores a thread id in it.
        /// </summary>
        int currentThreadId;

        /// <summary>
        /// Starts as false.
        /// </summary>
        bool msgfilter;
        /// <summary>
        /// Stays null until assigned. Code that dereferences it must run only after it has been
        /// created.
        /// </summary>
        private TwainLib.Twain tw;

        /// <summary>
        /// Public mutable field, so other types can change it directly. It is null until a value is
        /// stored.
        /// </summary>
        public string CmdDuplex;

        /// <summary>
        /// Public flag that starts as false. Any type with a reference to the form can read or
        /// change it.
        /// </summary>
        public bool ScanFlag=false;

        /// <summary>
        /// Target of almost every click handler below, and none of them checks it for null. A click
        /// that arrives before this field is assigned throws a NullReferenceException inside the
        /// event handler.
        /// </summary>
        private FormPresenter _presenter;

        /// <summary>
        /// Handlers of the OnSave event (the delegate type is declared in MainForm.LogAndDelegates.cs).
        /// </summary>
        OnSaveEventDelegate onSaveHandlers;

        /// <summary>
        /// Public flag that starts as false. It is a plain field with no locking, so any code that
        /// reads or writes it from several threads gets no ordering guarantee.
        /// </summary>
        public bool _busy = false;

        /// <summary>
        /// Typed as the base Control, so only members of Control can be used through these fields
        /// without a cast.
        /// </summary>
        private System.Windows.Forms.Control MainGdView;
        private System.Windows.Forms.Control MainGdViewSmall;

        /// <summary>
        /// Container for components that have no visual parent. Disposing the form is expected to
        /// dispose this container and everything it holds.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// From here on, the fields hold the ribbon pages, groups, bar items, docking panels, tree
        /// list columns and data bindings of the window. The handlers below read and change the
        /// Down, Checked and EditValue state of some of these items.
        /// </summary>
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbon;
        private DevExpress.XtraBars.Ribbon.RibbonPage MainPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup DocumentPageGp;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar;
        private DevExpress.XtraEditors.PanelControl clientPanel;
        private DevExpress.XtraBars.BarButtonItem UndoButtonItem;
        private DevExpress.XtraBars.Docking.DockManager dockManager;
        private DevExpress.XtraBars.Docking.DockPanel PreviewDockPanel;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarManager MainbarManager;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup EditPageGp;
        private DevExpress.XtraBars.Ribbon.GalleryDropDown galleryDropDown;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ScalePageGp;
        private DevExpress.XtraBars.BarButtonItem FitToWidthButtonItem;
        private DevExpress.XtraBars.BarButtonItem FitToHeightButtonItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraBars.BarButtonItem FirstButtonItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraBars.BarButtonItem PreviewButtonItem;
        private DevExpress.XtraBars.BarButtonItem NextButtonItem;
        private DevExpress.XtraBars.BarButtonItem LastButtonItem;
        private DevExpress.XtraBars.BarButtonItem SaveButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup RotatePageGp;
        private DevExpress.XtraBars.BarButtonItem RotateLeftButtonItem;
        private DevExpress.XtraBars.BarButtonItem FlipHorizontalButtonItem;
        private DevExpress.XtraBars.BarButtonItem FlipVerticalButtonItem;
        private DevExpress.XtraBars.BarEditItem ZoomButtonItem;
        /// <summary>
        /// Track bar editor for the ZoomButtonItem bar item. It is a separate control from the zoom
        /// combo that ZoomBBtn_EditValueChanged reads.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemTrackBar ZoomRepositoryTrackBar;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel;
        private DevExpress.XtraEditors.StyleController styleController;
        private DevExpress.XtraBars.BarEditItem SetCurPageButtonItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit SetCurPageRepositorySpinEdit;
        private DevExpress.XtraBars.BarButtonItem PropertiesBtn;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ServicePageGp;
        private DevExpress.XtraBars.PopupMenu SaveMenu;
        private DevExpress.XtraBars.BarEditItem ZoomBBtn;
        /// <summary>
        /// ZoomBBtn_EditValueChanged uses the order of this editor's Items to turn the shown zoom
        /// value into an index. Reordering, adding or removing entries changes which index each
        /// entry sends to PerformZoomAction.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox ZoomRepositoryComboBox;
        private DevExpress.XtraBars.BarButtonItem FitToViewerBBtn;
        private DevExpress.XtraBars.BarButtonItem RedoBBtn;
        private DevExpress.XtraBars.BarButtonItem SwapPageBBtn;
        private DevExpress.XtraBars.BarButtonItem MergeDocumentsBBtn;
        private DevExpress.XtraBars.BarButtonItem DelPageBBtn;
        private DevExpress.XtraBars.BarButtonItem NewBBtn;
        private DevExpress.XtraBars.BarButtonItem OpenBBtn;
        private DevExpress.XtraBars.BarButtonItem PrintBBtn;
        private DevExpress.XtraBars.BarButtonItem MessageBBtn;
        private DevExpress.XtraBars.BarButtonItem PasteBBtn;
        private DevExpress.XtraBars.BarButtonItem CopyBBtn;
        private DevExpress.XtraBars.BarButtonItem CutBBtn;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ToolsPageGp;
        private DevExpress.XtraBars.BarButtonGroup СorrectionImageBtnGp;
        private DevExpress.XtraBars.BarButtonItem RotateRihgtBBtn;
        private DevExpress.XtraBars.Ribbon.RibbonPage ViewPage;
        private DevExpress.XtraBars.BarCheckItem ScaleCheckItem;
        private DevExpress.XtraBars.BarCheckItem DocumentCheckItem;
        private DevExpress.XtraBars.BarCheckItem EditCheckItem;
        private DevExpress.XtraBars.BarCheckItem CorrectionCheckItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup7;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit2;
        private DevExpress.XtraBars.BarButtonGroup RotateButtonGroup;
        private DevExpress.XtraBars.BarButtonGroup ConsistDocumentButtonGroup;
        private DevExpress.XtraBars.BarButtonItem Rotate180AngleButtonItem;
        private DevExpress.XtraBars.BarButtonItem ZoomInButtonItem;
        private DevExpress.XtraBars.BarButtonItem ZoomOutButtonItem;
        private DevExpress.XtraBars.BarCheckItem HandCheckItem;
        private DevExpress.XtraBars.BarButtonItem RescanButtonItem;
        private DevExpress.XtraBars.BarButtonItem SaveAsButtonItem;
        private DevExpress.XtraBars.BarButtonItem SaveAllButtonItem;
        private DevExpress.XtraBars.BarButtonItem ImageButtonItem;
        private DevExpress.XtraBars.PopupMenu ImageMenu;
        private DevExpress.XtraBars.BarButtonItem PageGroup;
        private DevExpress.XtraBars.PopupMenu DelMenu;
        private DevExpress.XtraBars.Docking.DockPanel ControldockPanel;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel2_Container;
        private DevExpress.XtraBars.BarEditItem RotateByAngleBBtn;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit RotateByAngleRepositorySpinEdit;
        private DevExpress.XtraBars.BarButtonItem BrightnesButtonItem;
        private DevExpress.XtraBars.BarButtonItem ConvertColorButtonItem;
        private DevExpress.XtraBars.BarButtonItem UnSkewButtonItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit4;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit5;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit6;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit7;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit8;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit9;
        private DevExpress.XtraBars.Ribbon.ApplicationMenu MainMenu;
        private DevExpress.XtraBars.BarButtonItem ScanOnePageButtonItem;
        /// <summary>
        /// One of the three scan-mode buttons, along with ScanOnePageBtn and PacketScanBtn. Their
        /// click handlers keep at most one of them pressed.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem ScanAllPagesButtonItem;
        private DevExpress.XtraBars.BarButtonItem OptimizeSizeButtonItem;
        private DevExpress.XtraBars.BarButtonItem CropButtonItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repositoryItemCheckedComboBoxEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox3;
        private DevExpress.XtraBars.BarButtonItem PropertiesButtonItem;
        /// <summary>
        /// Its Checked state is copied into ImageIniParametrs.ShowScannerOptions when it is
        /// clicked. Changing Checked in code without a click does not update that setting.
        /// </summary>
        private DevExpress.XtraBars.BarCheckItem ScanerPropertiesCheckItem;
        private DevExpress.XtraBars.PopupMenu ScanMenu;
        private DevExpress.XtraBars.BarButtonItem RecognizeButtonItem;
        private DevExpress.XtraBars.BarButtonItem ExportButtonItem;
        private DevExpress.XtraBars.BarButtonItem barButtonItem58;
        private DevExpress.XtraBars.BarButtonItem SaveAsPDFButtonItem;
        private DevExpress.XtraBars.BarButtonItem barButtonItem60;
        private DevExpress.XtraBars.BarButtonItem DeleteEmptyPagesButtonItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit10;
        private DevExpress.XtraBars.BarButtonItem RotateAllButtonItem;
        private DevExpress.XtraBars.BarButtonItem NavigatorBBtn;
        private DevExpress.XtraBars.BarButtonItem PreviewPageBbtn;
        private DevExpress.XtraBars.BarButtonItem HelpBttnItem2;
        private DevExpress.XtraBars.Docking.DockPanel NavigatordockPanel;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel3_Container;
        private DevExpress.XtraEditors.GroupControl NavigatorGroupControl;
        private DevExpress.XtraEditors.GroupControl PropertiesGroupControl;
        private DevExpress.XtraEditors.LabelControl SizeCaptionLbl;
        private DevExpress.XtraEditors.LabelControl PageCountCaptionLbl;
        private DevExpress.XtraEditors.LabelControl PageCountValueLbl;
        private DevExpress.XtraEditors.LabelControl SizeValueLbl;
        private System.Windows.Forms.ListView PreviewLW;
        private System.Windows.Forms.ImageList ImgList;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private DevExpress.XtraBars.BarButtonItem DeleteButtonItem;
        /// <summary>
        /// Scan-mode button that is kept exclusive with ScanAllPagesButtonItem and PacketScanBtn.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem ScanOnePageBtn;
        private DevExpress.XtraBars.BarButtonItem ChooseDeloButtonItem;
        private DevExpress.XtraBars.BarButtonItem ConnectionButtonItem;
        private DevExpress.XtraBars.BarButtonItem ExpButtonItem;
        private DevExpress.XtraEditors.LabelControl BitDepthValueLbl;
        private DevExpress.XtraEditors.LabelControl BitDepthCaptionLbl;
        private DevExpress.XtraEditors.LabelControl ColorModelValueLbl;
        private DevExpress.XtraEditors.LabelControl ColorModelCaptionLbl;
        private DevExpress.XtraEditors.LabelControl ResolutionValueLbl;
        private DevExpress.XtraEditors.LabelControl ResolutionCaptionLbl;
        private DevExpress.XtraBars.BarButtonItem SaveAsTiffButtonItem;
        private DevExpress.XtraBars.BarButtonItem Savebtn;
        private DevExpress.XtraBars.BarButtonItem ReScanDocumentButtonItem;
        private DevExpress.XtraBars.BarButtonItem ReScanOnePageButtonItem;
        private DevExpress.XtraBars.BarButtonItem RecognizeButtnItem;
        private DevExpress.XtraBars.BarButtonItem UnSkewBttn;
        private DevExpress.XtraBars.BarButtonItem ClearBttn;
        private DevExpress.XtraBars.BarButtonItem BrightnesBttn;
        private DevExpress.XtraBars.BarButtonItem OptimizeSizeBttn;
        private DevExpress.XtraBars.BarButtonItem SwapPageBBtnItem;
        private DevExpress.XtraBars.BarButtonItem MergeDocumentsBBtnItem;
        private DevExpress.XtraBars.BarSubItem DelBBtn;
        private DevExpress.XtraBars.BarButtonItem RepresentBttnItem;
        private DevExpress.XtraBars.PopupMenu RepresentMenu;
        private DevExpress.XtraBars.BarButtonItem RepresentVertBttn;
        private DevExpress.XtraBars.BarButtonItem RepresentHorisontal;
        private DevExpress.Utils.ImageCollection imageCollection2;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraBars.BarButtonItem HelpBttnItem;
        private DevExpress.XtraBars.BarButtonItem AboutProgramBtnItem;
        private DevExpress.XtraBars.PopupMenu MainPopupMenu;
        private DevExpress.XtraBars.PopupMenu PreviewListViewPopupMenu;
        private DevExpress.XtraBars.BarButtonItem ScanButtonItem;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup PagePageGp;
        private DevExpress.XtraBars.BarButtonItem ExitBBtn;
        private DevExpress.XtraBars.BarCheckItem AreaZoomingCheckItem;
        /// <summary>
        /// Third scan-mode button. Its handler turns off the other two when it is pressed.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem PacketScanBtn;
        private DevExpress.XtraBars.BarButtonItem ChooseTwainDriverButtonItem;
        private DevExpress.XtraBars.BarButtonItem barButtonItem5;
        private System.Windows.Forms.Panel GridPnl;
        private System.Windows.Forms.Panel Gbxpnl;
        private System.Windows.Forms.GroupBox ViewTypeGBx;
        private System.Windows.Forms.RadioButton DelRBtn;
        private System.Windows.Forms.RadioButton ExportRBtn;
        private System.Windows.Forms.RadioButton AllRbtn;
        private DevExpress.XtraBars.BarButtonItem RecognizeDocument;
        private DevExpress.XtraBars.BarButtonItem DeleteDocument;
        private DevExpress.XtraTreeList.TreeList DocumentTreeList;
        /// <summary>
        /// Typed dataset that the binding sources and table adapters below fill and bind. The
        /// document tree list shows rows through documentBindingSource.
        /// </summary>
        private ProtocolDataSet protocolDataSet;
        private System.Windows.Forms.BindingSource documentBindingSource;
        /// <summary>
        /// Table adapter for the dataset's document table. A table adapter moves rows between the
        /// database and the dataset only when its Fill or Update methods are called.
        /// </summary>
        private GarroTor.ProtocolDataSetTableAdapters.DocumentTableAdapter documentTableAdapter;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colFilePath;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colFileName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colScanExtention;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colRecognizeExtention;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colFileSize;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colPageCount;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colNote;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colLDDocumentID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colDuplex;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colLDJournalID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colStateID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colBarCodeID;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCreateDateTime;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colResolutionFirstPage;
        private System.Windows.Forms.BindingSource operationsBindingSource;
        private GarroTor.ProtocolDataSetTableAdapters.OperationsTableAdapter operationsTableAdapter;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox StaterepItemImgCBx;
        private System.Windows.Forms.ContextMenuStrip DocumentStripMenu;
        private System.Windows.Forms.ToolStripMenuItem DeleteItem;
        private System.Windows.Forms.ToolStripMenuItem RecognizeItem;
        private System.Windows.Forms.RadioButton RecognizeRBtn;
        private System.Windows.Forms.ToolStripMenuItem ExportBaseItem;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colLDRID;
        private DevExpress.XtraBars.BarButtonItem ControlBBtn;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar TreeViewTopStatusBar;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar TreeViewBottomStatusBar;
        private DevExpress.XtraBars.BarButtonItem SelectAll;
        private DevExpress.XtraBars.BarButtonItem UnSelectAll;
        private DevExpress.XtraBars.BarButtonItem RecognizeDocumentBtn;
        private DevExpress.XtraBars.BarButtonItem BarCodeDocumentBtn;
        private DevExpress.XtraBars.BarButtonItem ExportDocumentBtn;
        private DevExpress.XtraBars.BarButtonItem DelDocumentBtn;
        private DevExpress.XtraBars.BarButtonItem JournalOperationBtn;
        private DevExpress.XtraBars.BarEditItem FilterDocumentCbx;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox RepFilterDocumentCbx;
        private DevExpress.XtraBars.BarButtonItem FirstPageDocument;
        private DevExpress.XtraBars.BarButtonItem LastPageDocument;
        private DevExpress.XtraBars.BarButtonItem NextPageDocument;
        private DevExpress.XtraBars.BarButtonItem PreviosPageDocument;
        private DevExpress.XtraBars.PopupMenu TreeViewMenu;
        private DevExpress.XtraBars.BarStaticItem UserNameTextBarBtn;
        private DevExpress.XtraBars.BarButtonItem ClearBbtn;
        private DevExpress.XtraBars.BarSubItem MoveBBtn;
        private DevExpress.XtraBars.BarSubItem ShowBBtn;
        private DevExpress.XtraBars.BarCheckItem ShowScanBbtn;
        private DevExpress.XtraBars.BarCheckItem ShowRecognized;
        private DevExpress.XtraBars.BarCheckItem ShowExport;
        private DevExpress.XtraBars.BarCheckItem ShowDeleted;
        private DevExpress.XtraBars.BarCheckItem ShowAll;
        private DevExpress.XtraBars.BarButtonItem ConnectionBttnItem;
        private DevExpress.XtraBars.BarButtonItem ShowAllBtn;
        private DevExpress.XtraBars.BarButtonItem ShowDeletedBtn;
        private DevExpress.XtraBars.BarButtonItem ShowExportBtn;
        private DevExpress.XtraBars.BarButtonItem ShowRecognizedBtn;
        private DevExpress.XtraBars.BarButtonItem ShowScanButton;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar1;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar viewModeStatusBar;
        private DevExpress.XtraBars.BarSubItem RotateBBtn;
        private DevExpress.XtraBars.BarSubItem barSubItem2;
        private DevExpress.XtraBars.BarSubItem Represent;
        private DevExpress.XtraBars.BarCheckItem TopMostCheckItm;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colid;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colControlMaxFileSize;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox ControlMaxFileSizeImgCbx;
        private DevExpress.XtraBars.BarButtonItem OpenDocBbtn;
        private DevExpress.XtraBars.BarButtonItem FieldsBbtn;
        private DevExpress.XtraBars.BarButtonItem PrintGridBbtn;
        private DevExpress.XtraBars.BarButtonItem RotateByAngl;
        private DevExpress.XtraBars.BarButtonItem FreeDrawingBbtn;
        /// <summary>
        /// Runs its DoWork handler on a thread-pool thread. Code there must not touch controls
        /// directly, and results should go back through ProgressChanged or RunWorkerCompleted, or
        /// be marshalled to the UI thread.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundThumbLoader;
        private DevExpress.XtraBars.BarButtonItem ScanBarCodeBtn;
        private DevExpress.XtraEditors.GroupControl AttributeGroupControl;
        private DevExpress.XtraEditors.LabelControl BarCodeTypeLbl;
        private DevExpress.XtraEditors.LabelControl BarCodeLbl;
        private System.Windows.Forms.BindingSource barCodesBindingSource;
        private GarroTor.ProtocolDataSetTableAdapters.BarCodesTableAdapter barCodesTableAdapter;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup BarCodesPageGp;
        private DevExpress.XtraBars.BarCheckItem SelectBarCodeCheckItem;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraBars.PopupMenu barCodeMenu;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colBarCodeValue;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colBarCodeType;
        private DevExpress.XtraEditors.TextEdit BarCodeTypeValueTE;
        private DevExpress.XtraEditors.TextEdit BarCodeValueTE;
        private DevExpress.XtraBars.BarButtonItem EditBarCodeBtn;
        private DevExpress.XtraBars.PopupMenu barCodeEdit;
        private DevExpress.XtraBars.BarButtonItem DelteBarCodeBtn;
        private DevExpress.XtraBars.BarButtonItem DelteBarCodeAreaBtn;
        private DevExpress.XtraBars.BarButtonItem ScanBarCodeSeveralDocumentBtn;
        private DevExpress.XtraBars.BarStaticItem viewModeStatusLeftPadding;
        private DevExpress.XtraBars.BarButtonItem barButtonItem4;
        private DevExpress.XtraBars.BarButtonItem barButtonItem7;
        private DevExpress.XtraBars.BarButtonItem barButtonItem8;
        private DevExpress.XtraBars.BarButtonItem barButtonItem9;
        private DevExpress.XtraBars.BarButtonItem barButtonItem10;
        private DevExpress.XtraBars.BarButtonItem barButtonItem11;
        private DevExpress.XtraBars.BarButtonItem barButtonItem12;
        private DevExpress.XtraBars.BarCheckItem barCheckItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem6;
        private DevExpress.XtraBars.BarButtonItem barButtonItem13;
        private DevExpress.XtraBars.BarButtonItem barButtonItem14;
        private DevExpress.XtraBars.BarButtonItem barButtonItem15;
        private DevExpress.XtraBars.BarButtonItem barButtonItem16;
        private DevExpress.XtraBars.BarButtonItem barButtonItem17;
        private DevExpress.XtraBars.BarButtonItem barButtonItem18;
        private DevExpress.XtraBars.BarButtonItem barButtonItem19;
        /// <summary>
        /// Declared internal, unlike the other control fields, so other types in the same assembly
        /// can reach this bar item.
        /// </summary>
        internal DevExpress.XtraBars.BarButtonItem ScanBBtn;
        /// <summary>
        /// Tray icon, with notifyIconContextMenu as its right-click menu. A NotifyIcon keeps
        /// showing in the tray until it is hidden or disposed.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip notifyIconContextMenu;
        private System.Windows.Forms.ToolStripMenuItem viewImageMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scanMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFenreMexMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeProgramMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem20;
        private DevExpress.XtraBars.BarSubItem btnSubItemZoom;
        /// <summary>
        /// Fixed-percentage zoom entries under btnSubItemZoom.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoom1000;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoom500;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoom200;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoom150;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoom100;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoom75;
        private DevExpress.XtraBars.BarButtonItem barButtonItemZoom50;

        /// <summary>
        /// Starts a scan through the presenter. Unlike most handlers here it writes no log entry
        /// before forwarding.
        /// </summary>
        private void ScanButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _presenter.ProcessScan();
        }

        /// <summary>
        /// Empty body, so any event wired to this handler has no effect. The scanner-options
        /// setting is written only by ScanerPropertiesCheckItem_ItemClick.
        /// </summary>
        private void ScanerPropertiesCheckItem_CheckedChanged(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            
        }

        /// <summary>
        /// Keeps the global scanner-options flag in step with the check item after each click.
        /// </summary>
        private void ScanerPropertiesCheckItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод ScanerPropertiesCheckItem_ItemClick");

            // The two branches together store Checked as it is: checked gives true and unchecked
            // gives false. There is no third state.
            if (ScanerPropertiesCheckItem.Checked)
            {
                ImageIniParametrs.ShowScannerOptions = true;
            }
            else
            {
                ImageIniParametrs.ShowScannerOptions = false;
            }
        }

        /// <summary>
        /// Driver selection is done entirely by the presenter. This handler only logs and forwards.
        /// </summary>
        private void ChooseTwainDriverButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод ChooseTwainDriverButtonItem_ItemClick");
            _presenter.OnChooseTwainDriverButtonClick();
        }

        /// <summary>
        /// Keeps ScanOnePageBtn, ScanAllPagesButtonItem and PacketScanBtn exclusive, then refreshes
        /// the scan mode. The two sibling handlers below follow the same pattern.
        /// </summary>
        private void ScanOnePageBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод ScanOnePageBtn_ItemClick");

            // Only a button that is currently down is changed, and it is set to the opposite of
            // this button's Down. Example: PacketScanBtn is down and ScanOnePageBtn becomes down,
            // so PacketScanBtn.Down = !true = false. If ScanOnePageBtn is now up instead, the
            // siblings were already up because of this exclusivity, so none is pressed afterwards.
            if (ScanAllPagesButtonItem.Down)
            {
                ScanAllPagesButtonItem.Down = !ScanOnePageBtn.Down;
            }
            if (PacketScanBtn.Down)
            {
                PacketScanBtn.Down = !ScanOnePageBtn.Down;
            }
            // Runs after both sibling buttons have been adjusted, so UpdateScanRegim sees the
            // final button combination and not a state in between.
            UpdateScanRegim();
        }

        /// <summary>
        /// Same exclusivity rule as ScanOnePageBtn_ItemClick, with PacketScanBtn as the clicked
        /// button.
        /// </summary>
        private void PacketScanBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод PacketScanBtn_ItemClick");
            // Example: ScanOnePageBtn is down and PacketScanBtn is now down, so
            // ScanOnePageBtn.Down becomes !true, which is false. A button that is already up is
            // left alone.
            if (ScanOnePageBtn.Down)
            {
                ScanOnePageBtn.Down = !PacketScanBtn.Down;
            }
            if (ScanAllPagesButtonItem.Down)
            {
                ScanAllPagesButtonItem.Down = !PacketScanBtn.Down;
            }

            // Called last, after the exclusivity step, so the scan mode is based on the settled
            // button states.
            UpdateScanRegim();
        }

        /// <summary>
        /// Same exclusivity rule with ScanAllPagesButtonItem as the clicked button. The other two
        /// buttons are turned off only if they are down.
        /// </summary>
        private void ScanAllPagesButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод ScanAllPagesButtonItem_ItemClick");
                    
            // When ScanAllPagesButtonItem is now down, a pressed ScanOnePageBtn gets Down = !true
            // = false. The same happens to PacketScanBtn in the next check.
            if (ScanOnePageBtn.Down)
            {
                ScanOnePageBtn.Down = !ScanAllPagesButtonItem.Down;
            }
            if (PacketScanBtn.Down)
            {
                PacketScanBtn.Down = !ScanAllPagesButtonItem.Down;
            }

            // Applies the mode after the button states are final, as in the two sibling handlers.
            UpdateScanRegim();
        }


        /// <summary>
        /// The 180-degree rotation itself is done by the presenter. This handler only logs the
        /// click and forwards it.
        /// </summary>
        private void Rotate180AngleButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод Rotate180AngleButtonItem_ItemClick");
            _presenter.OnRotate180ButtonClick();
        }

        /// <summary>
        /// Left rotation is delegated to the presenter after a log entry.
        /// </summary>
        private void RotateLeftButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод RotateLeftButtonItem_ItemClick");
            _presenter.OnRotateLeftButtonClick();
        }

        /// <summary>
        /// Right rotation is delegated to the presenter after a log entry.
        /// </summary>
        private void RotateRihgtBBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод RotateRihgtBBtn_ItemClick");
            _presenter.OnRotateRightButtonClick();
        }

        /// <summary>
        /// Forwards to OnRotateButtonClick with no arguments, so any angle the presenter uses is
        /// not read in this handler.
        /// </summary>
        private void RotateByAngl_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод RotateByAngl_ItemClick");
            _presenter.OnRotateButtonClick();
        }

        /// <summary>
        /// Printing is handled entirely by the presenter.
        /// </summary>
        private void PrintBBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод PrintBBtn_ItemClick");
            _presenter.OnPrint();
        }

        /// <summary>
        /// The clipboard handlers for cut, copy and paste each log the click and forward it. They
        /// pass no arguments to the presenter.
        /// </summary>
        private void CutBBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод CutBBtn_ItemClick");
            _presenter.OnCutToClipboardButtonClick();
        }

        /// <summary>
        /// Copy goes to the presenter with no arguments, the same as cut.
        /// </summary>
        private void CopyBBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод CopyBBtn_ItemClick");
            _presenter.OnCopyToClipboardButtonClick();
        }

        /// <summary>
        /// Paste goes to the presenter, which decides what is read from the clipboard.
        /// </summary>
        private void PasteBBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод PasteBBtn_ItemClick");
            _presenter.OnPasteFromClipboardButtonClick();
        }

        /// <summary>
        /// Redo and Undo forward straight to the presenter without writing a log entry.
        /// </summary>
        private void RedoBBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _presenter.OnRedoButtonClick();
        }

        /// <summary>
        /// Undo is forwarded with no arguments. Which change it reverts depends on the presenter.
        /// </summary>
        private void UndoButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            _presenter.OnUndoButtonClick();
        }

        /// <summary>
        /// Maps the current zoom value to its position in ZoomRepositoryComboBox.Items and passes
        /// that index to PerformZoomAction.
        /// </summary>
        private void ZoomBBtn_EditValueChanged(object sender, EventArgs e)
        {
            log.Info("Метод ZoomBBtn_EditValueChanged");
            // IndexOf compares entries with Equals and returns the first match, so picking the
            // third entry passes 2. A value that matches no entry, such as typed text, gives -1,
            // and -1 is passed on unchanged.
            PerformZoomAction(ZoomRepositoryComboBox.Items.IndexOf(ZoomBBtn.EditValue));
        }

        /// <summary>
        /// Asks the presenter to fit the whole image into the viewer, using ZoomKind.All.
        /// </summary>
        private void FitToViewerBBtn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод FitToViewerBBtn_ItemClick");
            _presenter.OnZoomButtonClick(ZoomKind.All);
        }

        /// <summary>
        /// Asks the presenter to fit the image width to the viewer, using ZoomKind.Width.
        /// </summary>
        private void FitToWidthButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            log.Info("Метод FitToWidthButtonItem_ItemClick");
            _presenter.OnZoomButtonClick(ZoomKind.Width);
        }
    }
}
