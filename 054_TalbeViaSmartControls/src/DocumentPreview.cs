/*
 * Previews a single document inside a WinForms control. The top strip shows its registration
 * details. Below it are a strip of attached files and one shared area where the annotation panel,
 * the resolutions grid and an inline file viewer take turns, each brought forward with
 * BringToFront. Setting DisplayedObject turns shortcuts and edited-file records into a loaded
 * document. DisplayData then fills the texts, the file list and the grid, and EndChanging calls it
 * again after edits without changing the visible view. InitializeBars looks up every menu and bar
 * item by name; the focus handlers and UpdateBarItemsStatusUnsafe rely on those lookups having
 * run. PreviewFile and ClearFilePreview share _previewFile and the GroupIndex of the two check
 * buttons to switch between the file viewer and the other two views.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Adds the requisites panel, file viewer and resolutions grid on top of the annotation, file
    /// and button panels that BasePreview supplies, and wires their selection and focus events to
    /// the shared bar menus.
    /// </summary>
    public sealed class DocumentPreview : BasePreview
    {
        #region Поля
        /// <summary>
        /// The file last passed to filesPreview1. PreviewFile compares by reference so re-selecting
        /// the same file does not reload it, and ClearFilePreview sets it to null so the next
        /// selection loads again.
        /// </summary>
        private IFileSource _previewFile;

        private PanelControl pnlRequisites;
        private TextEdit textEditRegNum;
        private TextEdit textEditJournal;
        private FilesList filesList;
        /// <summary>
        /// Public so that owning forms can reach the grid directly; the InstructionsHasFocus
        /// property reports whether focus is inside it.
        /// </summary>
        public InstructionGrid instructionGrid1;
        private LabelControl lblRegDate;
        private LabelControl lblDocType;
        private LabelControl lblJournal;
        private LabelControl lblRegNum;
        private TextEdit textEditDocType;
        private TextEdit textEditRegDate;
        private FilesPreview filesPreview1;
        /// <summary>
        /// Toggles the resolutions view; it stays hidden until DisplayData finds at least one
        /// resolution row in the grid.
        /// </summary>
        public CheckButton btnInstructions;

        /// <summary>
        /// Bar items for the base-document and response-document submenus of a selected resolution.
        /// They are null until InitializeBars fetches them by name, and DocBarSubscribeEvents casts
        /// the two parent items to SubBarItem.
        /// </summary>
        private IBarItem _barButtonInstructionBaseDocument;
        private IBarItem _barButtonInstructionBaseDocumentOpen;
        private IBarItem _barButtonInstructionBaseDocumentFiles;
        private IBarItem _barButtonInstrBaseDocumentFilesList;
        private IBarItem _barButtonInstrBaseDocumentOpenAllFiles;
        private IBarItem _barButtonInstructionBaseDocumentMail;
        private IBarItem _barButtonInstructionBaseDocumentLinkedDocs;
        private IBarItem _barButtonInstructionBaseDocumentLists;
        private IBarItem _barButtonInstructionBaseDocumentHistory;
        private IBarItem _barButtonInstructionBaseDocumentEDS;
        private IBarItem _barButtonInstructionBaseDocumentAccess;
        private IBarItem _barButtonInstructionBaseDocumentProperties;
        private IBarItem _barButtonReportResponseDocument;
        private IBarItem _barButtonReportResponseDocumentOpen;
        private IBarItem _barButtonReportResponseDocumentFiles;
        private IBarItem _barButtonReportResponseDocumentFilesList;
        private IBarItem _barButtonReportResponseDocumentOpenAllFiles;
        private IBarItem _barButtonReportResponseDocumentMail;
        private IBarItem _barButtonReportResponseDocumentLinkedDocs;
        private IBarItem _barButtonReportResponseDocumentLists;
        private IBarItem _barButtonReportResponseDocumentHistory;
        private IBarItem _barButtonReportResponseDocumentEDS;
        private IBarItem _barButtonReportResponseDocumentAccess;
        private IBarItem _barButtonReportResponseDocumentProperties;

        /// <summary>
        /// Fetched separately from the other file menu items because UpdateBarItemsStatusUnsafe
        /// enables these three by their own rules after the blanket pass over FilesMenu.
        /// </summary>
        private IBarItem barButtonPreviewDocFilesEds;
        private IBarItem barButtonPreviewDocFilesEdit;
        /// <summary>
        /// Despite its name, this holds the item named barButtonPreviewDocFilesSaveAs, the Save As
        /// entry of the document file menu.
        /// </summary>
        private IBarItem barButtonPreviewInstrFileSaveAs;

        #endregion

        #region События
        /// <summary>
        /// Raised on both focus gain and focus loss in the file list, passing the file list's own
        /// sender, so subscribers must read FilesFocused to know which one happened.
        /// </summary>
        public event EventHandler FileFocusChanged;

        #endregion

        #region Конструкторы

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The order matters here: controls must exist before the handlers are attached, and the
        /// skin colours are applied once before subscribing to later style changes.
        /// </summary>
        public DocumentPreview()
        {
            InitializeComponent();

            // Goes through the overriding setter, which hands null to the base, so the control
            // starts in its empty state.
            DisplayedObject = null;

            // Убираем выделенность для файлов
            filesList.ListViewFiles.HideSelection = true;
            // The file list's focus events show or hide the file menu and may start a file preview
            // on focus loss.
            filesList.FileGotFocus += filesList_FileGotFocus;
            filesList.FileLostFocus += filesList_FileLostFocus;

            filesList.ListViewFiles.Scrollable = true;

            // Focus on the grid itself, not the whole InstructionGrid control, drives the
            // resolution menu and the document bar subscriptions.
            instructionGrid1.Grid.GotFocus += Grid_GotFocus;
            instructionGrid1.Grid.LostFocus += Grid_LostFocus;

            SetSkinBackColor();
            // The look-and-feel default is a static object, so this subscription would keep the
            // control reachable; Dispose removes it.
            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;

        }

        /// <summary>
        /// Base disposal runs first; the style handler is then detached and the displayed object
        /// cleared through the overriding setter, which passes null to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                log.Debug("Dispose");
                DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged -= Default_StyleChanged;
                DisplayedObject = null;
                log.Debug("Dispose, return");
            }
        }

        #endregion

        #region Свойства
        /// <summary>
        /// Находится ли фокус в списке резолюций
        /// </summary>
        public bool InstructionsHasFocus
        {
            // Uses ContainsFocus, so focus on any child of the grid control counts.
            get { return instructionGrid1.ContainsFocus; }
        }

        /// <summary>
        /// Меню резолюций
        /// </summary>
        private IBar InstructionsMenu { get; set; }

        /// <summary>
        /// Меню файлов
        /// </summary>
        private IBar FilesMenu { get; set; }
        /// <summary>
        /// No single data control is exposed to the base class; this preview manages its own child
        /// controls.
        /// </summary>
        protected override Control DataControl { get { return null; } }

        public bool FilesFocused
        {
            get { return filesList.ContainsFocus; }
        }

        public bool FilesHasSelected
        {
            // True when at least one list item is selected, whatever the focused item is.
            get { return filesList.ListViewFiles.SelectedItems.Count > 0; }
        }

        public IRuntimeDocument DisplayedDocument
        {
            // Null when nothing is displayed or the displayed object is not an IRuntimeDocument;
            // DisplayData then falls back to the base display only.
            get { return DisplayedObject as IRuntimeDocument; }
        }

        public override IDocumentViewDocument DisplayedObject
        {
            get { return base.DisplayedObject; }
            // Resolves what is really shown. A DocumentShortcut is replaced by its document loaded
            // with card attributes. An object of type CURRENTLYEDITEDFILE is replaced by the
            // document loaded by its DocumentID attribute. Anything else passes through, but a
            // value that is not IViewableObject becomes null through the as-cast, so the base
            // receives null.
            set
            {
                IViewableObject o = value as IViewableObject;
                DocumentShortcut shortcut = o as DocumentShortcut;
                if (shortcut != null)
                {
                    base.DisplayedObject = shortcut.GetDocument(GroupAttributes.Card);
                }
                else if (o != null && o.IsA("CURRENTLYEDITEDFILE"))
                {
                    base.DisplayedObject = Document.GetDocumentById(o.Attributes.GetLong("DocumentID"), GroupAttributes.Card);
                }
                else
                {
                    base.DisplayedObject = o;
                }
            }
        }

        protected override String LoadMode
        {
            // Asks the base to load all attributes, since LoadTexts reads registration number,
            // type, container, annotation and dates.
            get { return "AllAttributes"; }
        }
        #endregion

        #region Реализация

        /// <summary>
        /// True means DisplayData resets the view to the annotation tab. EndChanging sets it to
        /// false around its own DisplayData call so a refresh after editing keeps the tab the user
        /// had open.
        /// </summary>
        private bool _needApplyDefaultSettings = true;

        /// <summary>
        /// Builds the layout in designer style. The requisites panel is docked at the top, 114 px
        /// high, with four read-only, borderless, unfocusable text edits next to gray labels. The
        /// file viewer and the resolutions grid fill the remaining area, and the file list fills
        /// the files panel beside the buttons. The SetChildIndex calls move each listed control to
        /// index 0 in turn, so filesPreview1, set last, ends up in front. btnBusinessObject starts
        /// hidden with its Click handler attached here, and btnInstructions starts hidden in group
        /// 0.
        /// </summary>
        private void InitializeComponent()
        {
            pnlRequisites = new DevExpress.XtraEditors.PanelControl();
            lblRegDate = new DevExpress.XtraEditors.LabelControl();
            lblDocType = new DevExpress.XtraEditors.LabelControl();
            lblJournal = new DevExpress.XtraEditors.LabelControl();
            lblRegNum = new DevExpress.XtraEditors.LabelControl();
            textEditRegNum = new DevExpress.XtraEditors.TextEdit();
            textEditJournal = new DevExpress.XtraEditors.TextEdit();
            textEditRegDate = new DevExpress.XtraEditors.TextEdit();
            textEditDocType = new DevExpress.XtraEditors.TextEdit();
            this.filesList = new TalbeVia.SmartControls.FilesList();
            this.instructionGrid1 = new TalbeVia.SmartControls.InstructionGrid();
            this.btnInstructions = new DevExpress.XtraEditors.CheckButton();
            this.filesPreview1 = new TalbeVia.SmartControls.FilesPreview();

            ((System.ComponentModel.ISupportInitialize)(this.pnlAnnotation)).BeginInit();
            this.pnlAnnotation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFilesAndButtons)).BeginInit();
            this.pnlFilesAndButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlButtons)).BeginInit();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlVerticalBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRequisites)).BeginInit();
            this.pnlRequisites.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditRegNum.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditJournal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditRegDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDocType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlAnnotation
            // 
            this.pnlAnnotation.Location = new System.Drawing.Point(0, 180);
            this.pnlAnnotation.LookAndFeel.UseDefaultLookAndFeel = true;
            this.pnlAnnotation.Size = new System.Drawing.Size(669, 151);
            // 
            // pnlFilesAndButtons
            // 
            this.pnlFilesAndButtons.Controls.Add(this.filesList);
            this.pnlFilesAndButtons.Location = new System.Drawing.Point(0, 114);
            this.pnlFilesAndButtons.LookAndFeel.UseDefaultLookAndFeel = true;
            this.pnlFilesAndButtons.Size = new System.Drawing.Size(669, 66);
            this.pnlFilesAndButtons.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlFilesAndButtons.Controls.SetChildIndex(this.filesList, 0);
            this.pnlFilesAndButtons.Controls.SetChildIndex(this.pnlVerticalBorder, 0);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnInstructions);
            this.pnlButtons.LookAndFeel.UseDefaultLookAndFeel = true;
            this.pnlButtons.Size = new System.Drawing.Size(106, 62);
            this.pnlButtons.Controls.SetChildIndex(this.btnBusinessObject, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnInstructions, 0);
            // 
            // btnBusinessObject
            // 
            this.btnBusinessObject.Appearance.BorderColor = System.Drawing.SystemColors.Window;
            this.btnBusinessObject.Appearance.Options.UseBorderColor = true;
            this.btnBusinessObject.Visible = false;
            this.btnBusinessObject.Click += btnBusinessObject_Click;
            // 
            // rtxtAnnotation
            // 
            this.rtxtAnnotation.Appearance.Text.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rtxtAnnotation.Appearance.Text.Options.UseFont = true;
            this.rtxtAnnotation.Appearance.Text.Options.UseTextOptions = true;
            this.rtxtAnnotation.Appearance.Text.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.rtxtAnnotation.Appearance.Text.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.rtxtAnnotation.Options.HorizontalScrollbar.Visibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Hidden;
            this.rtxtAnnotation.Size = new System.Drawing.Size(669, 151);
            this.rtxtAnnotation.Views.SimpleView.Padding = new System.Windows.Forms.Padding(15, 20, 15, 15);
            // 
            // pnlVerticalBorder
            // 
            this.pnlVerticalBorder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.pnlVerticalBorder.LookAndFeel.UseDefaultLookAndFeel = true;
            this.pnlVerticalBorder.Size = new System.Drawing.Size(2, 62);
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(669, 331);
            // 
            // pnlRequisites
            // 
            this.pnlRequisites.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlRequisites.Controls.Add(this.lblRegDate);
            this.pnlRequisites.Controls.Add(this.lblDocType);
            this.pnlRequisites.Controls.Add(this.lblJournal);
            this.pnlRequisites.Controls.Add(this.lblRegNum);         
            this.pnlRequisites.Controls.Add(this.textEditRegNum);
            this.pnlRequisites.Controls.Add(this.textEditJournal);
            this.pnlRequisites.Controls.Add(this.textEditRegDate);
            this.pnlRequisites.Controls.Add(this.textEditDocType);
            this.pnlRequisites.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRequisites.Location = new System.Drawing.Point(0, 0);
            this.pnlRequisites.LookAndFeel.UseDefaultLookAndFeel = true;
            this.pnlRequisites.Name = "pnlRequisites";
            this.pnlRequisites.Size = new System.Drawing.Size(669, 114);
            this.pnlRequisites.TabIndex = 114;
            
            // 
            // lblRegDate
            // 
            this.lblRegDate.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblRegDate.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lblRegDate.Location = new System.Drawing.Point(10, 66);
            this.lblRegDate.Name = "lblRegDate";
            this.lblRegDate.Size = new System.Drawing.Size(119, 13);
            this.lblRegDate.TabIndex = 115;
            this.lblRegDate.Text = "lblRegDate";
            // 
            // lblDocType
            // 
            this.lblDocType.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblDocType.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lblDocType.Location = new System.Drawing.Point(10, 90);
            this.lblDocType.Name = "lblDocType";
            this.lblDocType.Size = new System.Drawing.Size(119, 13);
            this.lblDocType.TabIndex = 115;
            this.lblDocType.Text = "lblDocType";
            // 
            // lblJournal
            // 
            this.lblJournal.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblJournal.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lblJournal.Location = new System.Drawing.Point(10, 42);
            this.lblJournal.Name = "lblJournal";
            this.lblJournal.Size = new System.Drawing.Size(119, 13);
            this.lblJournal.TabIndex = 115;
            this.lblJournal.Text = "lblJournal";
            // 
            // lblRegNum
            // 
            this.lblRegNum.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblRegNum.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lblRegNum.Location = new System.Drawing.Point(10, 18);
            this.lblRegNum.Name = "lblRegNum";
            this.lblRegNum.Size = new System.Drawing.Size(119, 13);
            this.lblRegNum.TabIndex = 115;
            this.lblRegNum.Text = "lblRegNum";
            // 
            // textEditRegNum
            // 
            this.textEditRegNum.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditRegNum.CausesValidation = false;
            this.textEditRegNum.EditValue = "";
            this.textEditRegNum.Location = new System.Drawing.Point(133, 14);
            this.textEditRegNum.Name = "textEditRegNum";
            this.textEditRegNum.Properties.AllowFocused = false;
            this.textEditRegNum.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.textEditRegNum.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.textEditRegNum.Properties.LookAndFeel.UseDefaultLookAndFeel = true;
            this.textEditRegNum.Properties.ReadOnly = true;
            this.textEditRegNum.Size = new System.Drawing.Size(533, 18);
            this.textEditRegNum.TabIndex = 102;
            // 
            // textEditJournal
            // 
            this.textEditJournal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditJournal.EditValue = "";
            this.textEditJournal.Location = new System.Drawing.Point(133, 38);
            this.textEditJournal.Name = "textEditJournal";
            this.textEditJournal.Properties.AllowFocused = false;
            this.textEditJournal.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.textEditJournal.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.textEditJournal.Properties.LookAndFeel.UseDefaultLookAndFeel = true;
            this.textEditJournal.Properties.ReadOnly = true;
            this.textEditJournal.Size = new System.Drawing.Size(533, 18);
            this.textEditJournal.TabIndex = 103;
            // 
            // textEditRegDate
            // 
            this.textEditRegDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditRegDate.EditValue = "";
            this.textEditRegDate.Location = new System.Drawing.Point(133, 62);
            this.textEditRegDate.Name = "textEditRegDate";
            this.textEditRegDate.Properties.AllowFocused = false;
            this.textEditRegDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.textEditRegDate.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.textEditRegDate.Properties.LookAndFeel.UseDefaultLookAndFeel = true;
            this.textEditRegDate.Properties.ReadOnly = true;
            this.textEditRegDate.Size = new System.Drawing.Size(533, 18);
            this.textEditRegDate.TabIndex = 104;
            // 
            // textEditDocType
            // 
            this.textEditDocType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditDocType.EditValue = "";
            this.textEditDocType.Location = new System.Drawing.Point(133, 86);
            this.textEditDocType.Name = "textEditDocType";
            this.textEditDocType.Properties.AllowFocused = false;
            this.textEditDocType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.textEditDocType.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.textEditDocType.Properties.LookAndFeel.UseDefaultLookAndFeel = true;
            this.textEditDocType.Properties.ReadOnly = true;
            this.textEditDocType.Size = new System.Drawing.Size(533, 18);
            this.textEditDocType.TabIndex = 104;
            // 
            // filesList
            // 
            this.filesList.AutoScroll = true;
            this.filesList.DisplayedObject = null;
            this.filesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesList.FileEntityName = null;
            this.filesList.Location = new System.Drawing.Point(108, 2);
            this.filesList.Name = "filesList";
            this.filesList.Padding = new System.Windows.Forms.Padding(5);
            this.filesList.Size = new System.Drawing.Size(559, 62);
            this.filesList.TabIndex = 120;
            this.filesList.ItemSelectionChanged += new System.EventHandler(this.filesList_ItemSelectionChanged);
            // 
            // instructionGrid1
            // 
            this.instructionGrid1.AllowFiltering = true;
            this.instructionGrid1.AllowGrouping = true;
            this.instructionGrid1.AllowMultipleSelection = true;
            this.instructionGrid1.AllowSorting = true;
            this.instructionGrid1.BlankView = null;
            this.instructionGrid1.ColumnSettingsConfigNodeName = "DocumentPreviewInstructions";
            this.instructionGrid1.ConfigurationNode = "";
            this.instructionGrid1.ConfigurationNodePrefix = null;
            this.instructionGrid1.CurrentLoadModeName = "DefaultAttributesClient";
            this.instructionGrid1.CurrentSchemaName = null;
            this.instructionGrid1.DelaySelection = true;
            this.instructionGrid1.DisabledGroupBox = false;
            this.instructionGrid1.DisplayedObject = null;
            this.instructionGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.instructionGrid1.Editable = false;
            this.instructionGrid1.ExtensionColumn = "Extension";
            this.instructionGrid1.FileMode = false;
            this.instructionGrid1.HasBlank = false;
            this.instructionGrid1.Location = new System.Drawing.Point(0, 180);
            this.instructionGrid1.Name = "instructionGrid1";
            this.instructionGrid1.NameColumn = "Name";
            this.instructionGrid1.NeedApplyFilters = true;
            this.instructionGrid1.NeedRestoreFocus = true;
            this.instructionGrid1.ObjectType = null;
            this.instructionGrid1.RowFilter = "";
            this.instructionGrid1.ShowLogicalDeleted = false;
            this.instructionGrid1.Size = new System.Drawing.Size(669, 151);
            this.instructionGrid1.StatusBarVisible = false;
            this.instructionGrid1.TabIndex = 120;
            this.instructionGrid1.UseFilterParameterPanel = false;
            this.instructionGrid1.SelectionChanged += new System.EventHandler(this.instructionGrid1_SelectionChanged);
            this.instructionGrid1.ItemActivate += new System.EventHandler(this.OnInstructionActivate);
            // 
            // btnInstructions
            // 
            this.btnInstructions.Appearance.BorderColor = System.Drawing.SystemColors.Window;
            this.btnInstructions.Appearance.Options.UseBorderColor = true;
            this.btnInstructions.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnInstructions.GroupIndex = 0;
            this.btnInstructions.Location = new System.Drawing.Point(5, 34);
            this.btnInstructions.Name = "btnInstructions";
            this.btnInstructions.Size = new System.Drawing.Size(96, 23);
            this.btnInstructions.TabIndex = 4;
            this.btnInstructions.TabStop = false;
            this.btnInstructions.Text = "btnInstructions";
            this.btnInstructions.Visible = false;
            this.btnInstructions.Click += new System.EventHandler(this.btnInstructions_Click);
            // 
            // filesPreview1
            // 
            this.filesPreview1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesPreview1.Location = new System.Drawing.Point(0, 180);
            this.filesPreview1.Name = "filesPreview1";
            this.filesPreview1.Size = new System.Drawing.Size(669, 151);
            this.filesPreview1.TabIndex = 121;
            // 
            // DocumentPreview
            // 
            this.Controls.Add(this.filesPreview1);
            this.Controls.Add(this.instructionGrid1);
            this.Controls.Add(this.pnlRequisites);
            this.Name = "DocumentPreview";
            this.Size = new System.Drawing.Size(669, 331);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlRequisites, 0);
            this.Controls.SetChildIndex(this.pnlFilesAndButtons, 0);
            this.Controls.SetChildIndex(this.pnlAnnotation, 0);
            this.Controls.SetChildIndex(this.instructionGrid1, 0);
            this.Controls.SetChildIndex(this.filesPreview1, 0);
            
            ((System.ComponentModel.ISupportInitialize)(this.pnlAnnotation)).EndInit();
            this.pnlAnnotation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFilesAndButtons)).EndInit();
            this.pnlFilesAndButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlButtons)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlVerticalBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRequisites)).EndInit();
            this.pnlRequisites.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textEditRegNum.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditJournal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditRegDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDocType.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Requires DisplayedDocument to be non-null. Attribute strings go straight into the
        /// editors and the annotation.
        /// </summary>
        private void LoadTexts()
        {
            textEditRegNum.Text = DisplayedDocument.Attributes.GetString("RegistrationNumber");   
            textEditDocType.Text = DisplayedDocument.Attributes.GetString("DocumentType");
            textEditJournal.Text = DisplayedDocument.Attributes.GetString("ContainerName");   
            rtxtAnnotation.Text = DisplayedDocument.Attributes.GetString("Annotation");

            // Projects show their creation timestamp as the registration date. Other documents
            // must be Document instances, because the else branch casts to Document to read
            // RegistrationDate.
            if (DisplayedDocument.IsA("DOCUMENTPROJECT"))
            {
                textEditRegDate.Text = DisplayedDocument.Attributes.GetString("CreateDateTime");
            }
            else
            {
                textEditRegDate.Text = ((Document)DisplayedDocument).RegistrationDate.ToString();
            }
        }

        /// <summary>
        /// Fills every part of the preview from the current document. With no document only the
        /// base display runs, and the early return comes before SuspendLayout, so the suspend and
        /// resume pair stays balanced.
        /// </summary>
        protected override void DisplayData()
        {
            if (DisplayedDocument == null)
            {
                base.DisplayData();
                return;
            }
            SuspendLayout();
            // The grid's configuration node follows the document's object type, so documents of
            // different types can use different grid setups.
            instructionGrid1.ConfigurationNode = DisplayedDocument.ObjectType;
            // Only a fresh display switches back to the annotation view; the refresh from
            // EndChanging leaves the current view in front.
            if (_needApplyDefaultSettings)
            {
                btnBusinessObject.Checked = true;
                pnlAnnotation.BringToFront();
            }
            LoadTexts();

            // Заполняем список файлов
            log.Debug("Заполняем список файлов");

            var displayedDocument = DisplayedDocument;
            if (displayedDocument != null)
            {
                // The FILES collection supplies both the content and the item type for the file
                // list.
                IObjectList files = displayedDocument["FILES"];
                filesList.FillListFiles(files._GetContent(), files.ItemObjectType);
            }

            // Recomputes the list layout for its current height after refilling.
            filesList.ResizeFilesList(filesList.Height);

            // Read after the FILES step; DisplayedDocument was already checked for null at the top
            // of the method.
            var instructions = displayedDocument["INSTRUCTIONS"]; // Список резолюций по документу
            // A logically deleted document, or one with no INSTRUCTIONS collection, hides the
            // resolutions button.
            if (instructions != null && !DisplayedDocument.IsLogicalDeleted)
            {
                // The grid is rebound for every document already on the server; only a new
                // document, whose resolutions cannot be loaded, keeps what the grid holds.
                if (DisplayedDocument.State != ObjectState.New)
                {
                    // A negative Count is treated as not yet loaded, so the collection is loaded
                    // only in that case and not on every redisplay.
                    if (instructions.Count < 0) instructions.Load("Instructions");
                    instructionGrid1.DisplayedObject = instructions;
                    // Deleted resolutions are hidden, and the client-side row filter is applied
                    // again after rebinding.
                    instructionGrid1.ShowDeleted = false;
                    instructionGrid1.ApplyClientRowFilterConstraint();
                }
                // The button appears only when the grid, after filtering, has at least one row.
                btnInstructions.Visible = instructionGrid1.Count > 0;
            }
            else
            {
                btnInstructions.Visible = false;
            }

            // The base display runs after this control has filled its own parts; the button
            // captions and images are then set from the resource and image managers on every call.
            base.DisplayData();

            btnBusinessObject.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "Document");
            btnBusinessObject.Image = ImageManager.Instance.SmallImages.Images[ImageManager.Instance["FormsGroup", "DocumentPropertiesTab"]];

            btnInstructions.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "tabPageInstructions");
            btnInstructions.Image = ImageManager.Instance.SmallImages.Images[ImageManager.Instance["FormsGroup", "DocumentInstructionsTab"]];

            // Shown on every document display, because the designer leaves this button hidden.
            btnBusinessObject.Visible = true;
            ResumeLayout();
        }

        #region docBar

        /// <summary>
        /// Created on first access, because it needs BaseView.WindowManager and Manager, which may
        /// not be ready in the constructor.
        /// </summary>
        private InstructionDocBarLogic _docBarLogic;

        private InstructionDocBarLogic DocumentBarLogic
        {
            get
            {
                return _docBarLogic ?? (_docBarLogic = new InstructionDocBarLogic(this, BaseView.WindowManager, Manager.Manager));
            }
        }

        /// <summary>
        /// Several items share one handler, and each item's Tag says which tab to open. Open, files
        /// list, mail and lists go to OnOpenBaseDocument or OnOpenResponseDocument. History, EDS,
        /// access and properties go to the properties handlers. The two parent items must be
        /// SubBarItem instances for the Popup cast to work.
        /// </summary>
        private void DocBarSubscribeEvents()
        {
            ((SubBarItem)_barButtonInstructionBaseDocument).Popup += barButtonInstructionBaseDocument_Popup;
            _barButtonInstructionBaseDocumentOpen.ItemClick += OnOpenBaseDocument;
            _barButtonInstrBaseDocumentFilesList.ItemClick += OnOpenBaseDocument;
            _barButtonInstrBaseDocumentOpenAllFiles.ItemClick += BaseDocumentOpenAllFiles;
            _barButtonInstructionBaseDocumentMail.ItemClick += OnOpenBaseDocument;
            _barButtonInstructionBaseDocumentLists.ItemClick += OnOpenBaseDocument;
            _barButtonInstructionBaseDocumentHistory.ItemClick += OpenBaseDocumentProperties;
            _barButtonInstructionBaseDocumentEDS.ItemClick += OpenBaseDocumentProperties;
            _barButtonInstructionBaseDocumentAccess.ItemClick += OpenBaseDocumentProperties;
            _barButtonInstructionBaseDocumentProperties.ItemClick += OpenBaseDocumentProperties;
            ((SubBarItem)_barButtonReportResponseDocument).Popup += barButtonReportResponseDocument_Popup;
            _barButtonReportResponseDocumentOpen.ItemClick += OnOpenResponseDocument;
            _barButtonReportResponseDocumentFilesList.ItemClick += OnOpenResponseDocument;
            _barButtonReportResponseDocumentOpenAllFiles.ItemClick += ResponseDocumentOpenAllFiles;
            _barButtonReportResponseDocumentMail.ItemClick += OnOpenResponseDocument;
            _barButtonReportResponseDocumentLists.ItemClick += OnOpenResponseDocument;
            _barButtonReportResponseDocumentHistory.ItemClick += OpenResponseDocumentProperties;
            _barButtonReportResponseDocumentEDS.ItemClick += OpenResponseDocumentProperties;
            _barButtonReportResponseDocumentAccess.ItemClick += OpenResponseDocumentProperties;
            _barButtonReportResponseDocumentProperties.ItemClick += OpenResponseDocumentProperties;
        }

        /// <summary>
        /// Mirrors DocBarSubscribeEvents handler for handler. Grid_GotFocus calls it before
        /// subscribing so that repeated focus does not attach a handler twice.
        /// </summary>
        private void DocBarUnsubscribeEvents()
        {
            ((SubBarItem)_barButtonInstructionBaseDocument).Popup -= barButtonInstructionBaseDocument_Popup;
            _barButtonInstructionBaseDocumentOpen.ItemClick -= OnOpenBaseDocument;
            _barButtonInstrBaseDocumentFilesList.ItemClick -= OnOpenBaseDocument;
            _barButtonInstrBaseDocumentOpenAllFiles.ItemClick -= BaseDocumentOpenAllFiles;
            _barButtonInstructionBaseDocumentMail.ItemClick -= OnOpenBaseDocument;
            _barButtonInstructionBaseDocumentLists.ItemClick -= OnOpenBaseDocument;
            _barButtonInstructionBaseDocumentHistory.ItemClick -= OpenBaseDocumentProperties;
            _barButtonInstructionBaseDocumentEDS.ItemClick -= OpenBaseDocumentProperties;
            _barButtonInstructionBaseDocumentAccess.ItemClick -= OpenBaseDocumentProperties;
            _barButtonInstructionBaseDocumentProperties.ItemClick -= OpenBaseDocumentProperties;
            ((SubBarItem)_barButtonReportResponseDocument).Popup -= barButtonReportResponseDocument_Popup;
            _barButtonReportResponseDocumentOpen.ItemClick -= OnOpenResponseDocument;
            _barButtonReportResponseDocumentFilesList.ItemClick -= OnOpenResponseDocument;
            _barButtonReportResponseDocumentOpenAllFiles.ItemClick -= ResponseDocumentOpenAllFiles;
            _barButtonReportResponseDocumentMail.ItemClick -= OnOpenResponseDocument;
            _barButtonReportResponseDocumentLists.ItemClick -= OnOpenResponseDocument;
            _barButtonReportResponseDocumentHistory.ItemClick -= OpenResponseDocumentProperties;
            _barButtonReportResponseDocumentEDS.ItemClick -= OpenResponseDocumentProperties;
            _barButtonReportResponseDocumentAccess.ItemClick -= OpenResponseDocumentProperties;
            _barButtonReportResponseDocumentProperties.ItemClick -= OpenResponseDocumentProperties;
        }

        /// <summary>
        /// Updates the document bar for the single selected resolution; it does nothing when the
        /// selection is not an Instruction.
        /// </summary>
        private void EnableDisableDocBarMenu()
        {
            var instruction = instructionGrid1.SelectedObject as Instruction;
            if (instruction == null)
                return;
            // The relation object is set up before the state queries below run, because they take
            // the instruction as their input.
            if (instruction.RelationObject == null)
                instruction.SetRelationObject();
            // Each numeric code passed to GetInstructionState yields a flag. The parent submenu,
            // its Open item and its Files item share the first result, while the open-all-files
            // item uses the second.
            var baseDocumentHasHiddenFiles = Instruction.GetInstructionState(instruction, 17, true);
            _barButtonInstructionBaseDocument.Visibility = BarItemVisibility.Always;
            _barButtonInstructionBaseDocument.Enabled = baseDocumentHasHiddenFiles;
            _barButtonInstructionBaseDocumentOpen.Visibility = BarItemVisibility.Always;
            _barButtonInstructionBaseDocumentOpen.Enabled = baseDocumentHasHiddenFiles;
            var baseDocumentHasVisibleFiles = Instruction.GetInstructionState(instruction, 37, true);
            _barButtonInstructionBaseDocumentFiles.Visibility = BarItemVisibility.Always;
            _barButtonInstructionBaseDocumentFiles.Enabled = baseDocumentHasHiddenFiles;
            _barButtonInstrBaseDocumentOpenAllFiles.Visibility = BarItemVisibility.Always;
            _barButtonInstrBaseDocumentOpenAllFiles.Enabled = baseDocumentHasVisibleFiles;

            // The response-document items follow the same pattern with their own pair of codes;
            // every item is also forced visible.
            var responseDocumentHasHiddenFiles = Instruction.GetInstructionState(instruction, 18, true);
            _barButtonReportResponseDocument.Visibility = BarItemVisibility.Always;
            _barButtonReportResponseDocument.Enabled = responseDocumentHasHiddenFiles;
            _barButtonReportResponseDocumentOpen.Visibility = BarItemVisibility.Always;
            _barButtonReportResponseDocumentOpen.Enabled = responseDocumentHasHiddenFiles;

            var responseDocumentHasVisibleFiles = Instruction.GetInstructionState(instruction, 38, true);
            _barButtonReportResponseDocumentFiles.Visibility = BarItemVisibility.Always;
            _barButtonReportResponseDocumentFiles.Enabled = responseDocumentHasHiddenFiles;
            _barButtonReportResponseDocumentOpenAllFiles.Visibility = BarItemVisibility.Always;
            _barButtonReportResponseDocumentOpenAllFiles.Enabled = responseDocumentHasVisibleFiles;

        }

        #endregion

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Fired by the global look-and-feel whenever the skin changes, so colours follow the new
        /// skin.
        /// </summary>
        void Default_StyleChanged(object sender, EventArgs e)
        {
            SetSkinBackColor();
        }

        /// <summary>
        /// Repaints the requisites area, this control's background and the button captions with the
        /// current skin colours. The label colours set here replace the gray set in
        /// InitializeComponent.
        /// </summary>
        private void SetSkinBackColor()
        {
            pnlRequisites.BackColor = WinFormsUtils.GetSkinBackColor();
            textEditDocType.BackColor = WinFormsUtils.GetSkinBackColor();
            textEditJournal.BackColor = WinFormsUtils.GetSkinBackColor();
            textEditRegDate.BackColor = WinFormsUtils.GetSkinBackColor();
            textEditRegNum.BackColor = WinFormsUtils.GetSkinBackColor();

            lblDocType.ForeColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.ControlText);
            lblJournal.ForeColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.ControlText);
            lblRegDate.ForeColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.ControlText);
            lblRegNum.ForeColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.ControlText);

            btnBusinessObject.ForeColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.ControlText);
            btnInstructions.ForeColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.ControlText);
            this.BackColor = WinFormsUtils.GetSkinBackColor();
        }


        #region AppMethods
        /// <summary>
        /// Must run before the menu logic works: it fills InstructionsMenu, FilesMenu and every bar
        /// item field, looked up by name under PetitionerID. Each call attaches the item click
        /// handlers again.
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
            InstructionsMenu = Manager.GetBar(PetitionerID, "DocPreviewInstrsCategory");
            Manager.GetBarItem(PetitionerID, "barButtonPreviewDocInstrOpen").ItemClick += barButtonPreviewDocInstrOpen_ItemClick;
            Manager.GetBarItem(PetitionerID, "barButtonPreviewDocInstrProps").ItemClick += barButtonPreviewDocInstrProps_ItemClick;
            Manager.GetBarItem(PetitionerID, "barButtonPreviewDocInstrHistory").ItemClick += barButtonPreviewDocInstrHistory_ItemClick;
            FilesMenu = Manager.GetBar(PetitionerID, "DocPreviewFilesCategory");
            Manager.GetBarItem(PetitionerID, "barButtonPreviewDocFilesView").ItemClick += barButtonPreviewFilesView_ItemClick;
            barButtonPreviewDocFilesEdit = Manager.GetBarItem(PetitionerID, "barButtonPreviewDocFilesEdit");
            barButtonPreviewDocFilesEdit.ItemClick += barButtonPreviewFilesEdit_ItemClick;
            barButtonPreviewInstrFileSaveAs = Manager.GetBarItem(PetitionerID, "barButtonPreviewDocFilesSaveAs");
            barButtonPreviewInstrFileSaveAs.ItemClick += barButtonPreviewFilesSaveAs_ItemClick;
            Manager.GetBarItem(PetitionerID, "barButtonPreviewDocFilesProperties").ItemClick += barButtonPreviewFilesProperties_ItemClick;
            Manager.GetBarItem(PetitionerID, "barButtonPreviewDocFilesRights").ItemClick += barButtonPreviewFilesRights_ItemClick;
            barButtonPreviewDocFilesEds = Manager.GetBarItem(PetitionerID, "barButtonPreviewDocFilesEds");
            barButtonPreviewDocFilesEds.ItemClick += barButtonPreviewFilesEds_ItemClick;
            var popupMenuPreviewDocFiles = Manager.GetBarPopupMenu(PetitionerID, "popupMenuPreviewDocFiles");
            // Attaches the file context menu to the file list and the resolution context menu to
            // the grid, through the manager passed in.
            manager.SetBarPopupMenu(filesList, popupMenuPreviewDocFiles);
            var popupMenuPreviewDocInstrs = Manager.GetBarPopupMenu(PetitionerID, "popupMenuPreviewDocInstrs");
            manager.SetBarPopupMenuToGrid(instructionGrid1, popupMenuPreviewDocInstrs);
            // These lookups feed DocBarSubscribeEvents and EnableDisableDocBarMenu. Grid_GotFocus
            // only reaches them when InstructionsMenu is non-null, and InstructionsMenu is set in
            // this same method.
            _barButtonInstructionBaseDocument = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocument");
            _barButtonInstructionBaseDocumentOpen = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentOpen");
            _barButtonInstructionBaseDocumentLinkedDocs = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentLinkedDocs");
            _barButtonInstructionBaseDocumentFiles = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentFiles");
            _barButtonInstrBaseDocumentFilesList = Manager.GetBarItem(PetitionerID, "barButtonInstrBaseDocumentFilesList");
            _barButtonInstrBaseDocumentOpenAllFiles = Manager.GetBarItem(PetitionerID, "barButtonInstrBaseDocumentOpenAllFiles");
            _barButtonInstructionBaseDocumentMail = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentMail");
            _barButtonInstructionBaseDocumentLists = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentLists");
            _barButtonInstructionBaseDocumentHistory = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentHistory");
            _barButtonInstructionBaseDocumentEDS = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentEDS");
            _barButtonInstructionBaseDocumentAccess = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentAccess");
            _barButtonInstructionBaseDocumentProperties = Manager.GetBarItem(PetitionerID, "barButtonInstructionBaseDocumentProperties");
            _barButtonReportResponseDocument = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocument");
            _barButtonReportResponseDocumentOpen = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentOpen");
            _barButtonReportResponseDocumentFiles = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentFiles");
            _barButtonReportResponseDocumentLinkedDocs = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentLinkedDocs");
            _barButtonReportResponseDocumentFilesList = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentFilesList");
            _barButtonReportResponseDocumentOpenAllFiles = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentOpenAllFiles");
            _barButtonReportResponseDocumentMail = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentMail");
            _barButtonReportResponseDocumentLists = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentLists");
            _barButtonReportResponseDocumentHistory = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentHistory");
            _barButtonReportResponseDocumentEDS = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentEDS");
            _barButtonReportResponseDocumentAccess = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentAccess");
            _barButtonReportResponseDocumentProperties = Manager.GetBarItem(PetitionerID, "barButtonReportResponseDocumentProperties");
        }

        /// <summary>
        /// Points the file list at the resolved document. Instruction is set to null so the list
        /// shows the document's own files rather than a resolution's files.
        /// </summary>
        protected override void Connect(IDocumentViewDocument displayedObject)
        {
            log.DebugFormat("Connect. hash={0}, id={1}", StringUtils.LogHashCode(displayedObject), CommonHelpers.LogID(displayedObject));
            filesList.DisplayedObject = DisplayedObject;
            filesList.DocumentFilesOwner = DisplayedDocument;
            filesList.Instruction = null;
            base.Connect(displayedObject);
        }

        protected override void Disconnect(IDocumentViewDocument displayedObject)
        {
            log.DebugFormat("Disconnect. hash={0}, id={1}", StringUtils.LogHashCode(displayedObject), CommonHelpers.LogID(displayedObject));
            base.Disconnect(displayedObject);
        }

        /// <summary>
        /// After an edit ends, the preview is redrawn unless the loading stub is still showing.
        /// _needApplyDefaultSettings is set to false around the call so the user's current view is
        /// kept.
        /// </summary>
        protected override void EndChanging()
        {
            base.EndChanging();
            if (!LoadStub.Visible)
            {
                _needApplyDefaultSettings = false;
                DisplayData();
                _needApplyDefaultSettings = true;
            }
        }

        /// <summary>
        /// Does nothing without a document. Otherwise it sets the file and resolution menu items
        /// from the current selections.
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            base.UpdateBarItemsStatusUnsafe();
            if (DisplayedDocument == null)
            {
                return;
            }
            if (FilesMenu != null)
            {
                // All file items first follow the exactly-one rule. For example, with two files
                // selected every item is disabled, and then Save As is enabled again further down.
                bool canWork = filesList.SelectedFilesCount == 1;
                foreach (BarButtonItemLink b in FilesMenu.ItemLinks)
                {
                    b.Item.Enabled = canWork;
                }

                if (canWork)
                {
                    // The EDS item is overridden after the blanket pass: it is disabled for a
                    // logically deleted document even when one file is selected.
                    barButtonPreviewDocFilesEds.Enabled = !DisplayedDocument.IsLogicalDeleted;

                    IFileSource fileSource = filesList.GetSelectedFiles().First();
                    IDocumentFile documentFile = fileSource as IDocumentFile;
                    // When the selection is a file version, editing is judged by its parent file.
                    // Edit is enabled only when a document file is found and is not in read-only
                    // mode.
                    if (documentFile == null && fileSource is IFileVersion)
                    {
                        documentFile = ((IFileVersion)fileSource).GetParentFile();
                    }
                    barButtonPreviewDocFilesEdit.Enabled = documentFile != null && !DocumentFile.CheckReadOnlyFileMode(documentFile);
                }
                // Save As works on any non-empty selection, unlike the other file items.
                barButtonPreviewInstrFileSaveAs.Enabled = filesList.SelectedFilesCount > 0;
            }
            if (InstructionsMenu != null)
            {
                foreach (BarItemLink b in InstructionsMenu.ItemLinks)
                {
                    // Resolution items need exactly one selected row; the document bar is then
                    // updated for that row.
                    b.Item.Enabled = instructionGrid1.SelectedCount == 1;
                }
                EnableDisableDocBarMenu();
            }
        }

        private void filesList_ItemSelectionChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatus();
            // Status is updated before the preview so the menu matches the new selection even when
            // the preview returns early.
            PreviewFile();
        }

        /// <summary>
        /// Вывести файл в области просмотра
        /// </summary>
        private void PreviewFile()
        {
            // Only the first selected file is shown. With nothing selected the current preview
            // stays as it is.
            var file = filesList.GetSelectedFiles().FirstOrDefault();
            if (file == null)
            {
                return;
            }
            if (ReferenceEquals(_previewFile, file))
            {
                // сейчас выделен тот же файл, не загружаем по новой
                return;
            }
            _previewFile = file;
            // GroupIndex -1 takes both check buttons out of their group so they can both be
            // unchecked while the file viewer is in front. ClearFilePreview puts them back into
            // group 0.
            btnBusinessObject.GroupIndex = -1;
            btnInstructions.GroupIndex = -1;

            btnBusinessObject.Checked = false;
            btnInstructions.Checked = false;
            filesPreview1.BringToFront();
            filesPreview1.PreviewFile(file);
        }

        private void instructionGrid1_SelectionChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatus();
        }

        #region filesGot&LostFocus
        /// <summary>
        /// Скрываем меню файлов
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void filesList_FileLostFocus(object sender, EventArgs e)
        {
            OnFilesFocusChanged(sender, e);
            // Losing focus also tries to show the selected file, so a file selected while focus
            // moves away still gets previewed.
            PreviewFile();
            if (FilesMenu != null)
            {
                FilesMenu.Visible = false;
            }
        }
        
        /// <summary>
        /// Показываем меню файлов
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void filesList_FileGotFocus(object sender, EventArgs e)
        {
            OnFilesFocusChanged(sender, e);
            if (FilesMenu != null)
            {
                FilesMenu.Visible = true;
            }
        }
        /// <summary>
        /// Когда полотно резолюций становится неактивным, скрываем меню резолюций
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Grid_LostFocus(object sender, EventArgs e)
        {
            // Hides the resolution menu and detaches the document bar handlers, so the bar items
            // do not act for this grid while it is unfocused.
            if (InstructionsMenu != null)
            {
                InstructionsMenu.Visible = false;
                DocBarUnsubscribeEvents();
            }

        }

        /// <summary>
        /// Когда полотно резолюций становится активным, показываем меню резолюций
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Grid_GotFocus(object sender, EventArgs e)
        {
            if (InstructionsMenu != null)
            {
                // The handlers are detached first and attached again, so each focus leaves exactly
                // one subscription. The item states are then refreshed for the current row.
                InstructionsMenu.Visible = true;
                DocBarUnsubscribeEvents();
                DocBarSubscribeEvents();
                EnableDisableDocBarMenu();
            }
            else DocBarUnsubscribeEvents();

        }

        /// <summary>
        /// Вызывает событие FileFocusChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFilesFocusChanged(object sender, EventArgs e)
        {
            // The null check avoids a call when no one is subscribed.
            if (FileFocusChanged != null)
                FileFocusChanged(sender, e);
        }

        #endregion

        /// <summary>
        /// Resets the file preview state first so the check buttons regain their group, then shows
        /// the annotation.
        /// </summary>
        private void btnBusinessObject_Click(object sender, EventArgs e)
        {
            ClearFilePreview();
            pnlAnnotation.BringToFront();
        }

        private void btnInstructions_Click(object sender, EventArgs e)
        {
            // Resetting first restores the button group, so checking this button unchecks the
            // other.
            ClearFilePreview();
            PreviewInstructions();
        }

        /// <summary>
        /// Вывести резолюции в область просмотра
        /// </summary>
        private void PreviewInstructions()
        {
            instructionGrid1.BringToFront();
            // Focusing the grid raises Grid_GotFocus, which shows the resolution menu and wires
            // the document bar.
            instructionGrid1.Focus();
        }

        /// <summary>
        /// Сбрасывает окно предпросмотра файлов
        /// </summary>
        private void ClearFilePreview()
        {
            // Puts both buttons back into group 0 if PreviewFile had taken them out.
            if (btnInstructions.GroupIndex == -1 || btnBusinessObject.GroupIndex == -1)
            {
                btnInstructions.GroupIndex = 0;
                btnBusinessObject.GroupIndex = 0;
            }

            _previewFile = null;
            // The focused list item is deselected and unfocused. Together with the null
            // _previewFile, selecting the same file again reloads it.
            if (filesList.ListViewFiles.FocusedItem != null)
            {
                filesList.ListViewFiles.FocusedItem.Selected = false;
                filesList.ListViewFiles.FocusedItem.Focused = false;
            }
        }

        private void barButtonPreviewFilesEds_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Opens the focused file's properties on the EDS tab; the Rights handler below does
            // the same with the rights tab.
            filesList.OpenFocusedProperties("tabPageEDS");
        }

        private void barButtonPreviewFilesRights_ItemClick(object sender, ItemClickEventArgs e)
        {
            filesList.OpenFocusedProperties("tabPageRights");
        }

        private void barButtonPreviewFilesProperties_ItemClick(object sender, ItemClickEventArgs e)
        {
            filesList.OpenFocusedProperties();
        }

        private void barButtonPreviewFilesSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            filesList.SaveSelectedFilesAs();
        }

        private void barButtonPreviewFilesView_ItemClick(object sender, ItemClickEventArgs e)
        {
            // false opens the focused files for viewing; the Edit handler passes true to open them
            // for editing.
            filesList.OpenFocusedFiles(false);
        }

        private void barButtonPreviewFilesEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            filesList.OpenFocusedFiles(true);
        }

        private void barButtonPreviewDocInstrProps_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Assumes a single selected row that implements IIdentifiableBusinessObject; the
            // resolution items are enabled only when exactly one row is selected.
            BaseView.WindowManager.OpenProperties((IIdentifiableBusinessObject) instructionGrid1.SelectedObject);
        }

        private void barButtonPreviewDocInstrHistory_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The as-cast yields null when the selection is not an Instruction, and that null is
            // passed to OpenHistory.
            var ins = instructionGrid1.SelectedObject as Instruction;
            BaseView.WindowManager.OpenHistory(ins);
        }

        private void barButtonPreviewDocInstrOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenInstruction();
        }
        private void OnInstructionActivate(object sender, EventArgs e)
        {
            OpenInstruction();
        }
        /// <summary>
        /// Shared by the menu item and by row activation in the grid.
        /// </summary>
        private void OpenInstruction()
        {
            var ins = instructionGrid1.SelectedObject as Instruction;
            // An instruction still on the Default binding is switched to Regnum before its card
            // opens. The change is made on the selected instruction object itself.
            if (ins.DocumentBinding == Instruction.DocumentBindingMode.Default)
                ins.DocumentBinding = Instruction.DocumentBindingMode.Regnum;
            BaseView.WindowManager.OpenCard(ins);
        }   

        #region DocumentBar

        #region BaseDocument
        /// <summary>
        /// Rebuilds the files and linked-documents submenus of the base document each time the menu
        /// opens. Their items get the click handlers passed here, which read ids back from each
        /// item's Tag.
        /// </summary>
        private void barButtonInstructionBaseDocument_Popup(object sender, EventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            DocumentBarLogic.BaseDocumentPopup(
                curInstruction,
                _barButtonInstructionBaseDocumentFiles,
                _barButtonInstructionBaseDocumentLinkedDocs,
                BaseDocumentOpenFile,
                BaseDocumentOpenLinkedDoc);
        }

        private void BaseDocumentOpenFile(object sender, ItemClickEventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            // The Tag of a generated file item carries the file id, converted to Int64 here.
            var fileId = CommonUtils.CastValue<Int64>(e.Item.Tag);
            DocumentBarLogic.BaseDocumentOpenFile(curInstruction, fileId);
        }

        private void BaseDocumentOpenAllFiles(object sender, ItemClickEventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            DocumentBarLogic.BaseDocumentOpenAllFiles(curInstruction);
        }

        private void BaseDocumentOpenLinkedDoc(object sender, ItemClickEventArgs e)
        {
            // Needs no selected resolution: the linked document's id in the Tag is enough to open
            // it.
            var docId = CommonUtils.CastValue<Int64>(e.Item.Tag);
            DocumentBarLogic.OpenDocument(docId);
        }

        private void OnOpenBaseDocument(object sender, ItemClickEventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            // A missing Tag gives a null tab, which is passed on as is.
            string tab = e.Item.Tag == null ? null : e.Item.Tag.ToString();
            DocumentBarLogic.OpenBaseDocument(curInstruction, tab);
        }

        private void OpenBaseDocumentProperties(object sender, ItemClickEventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            // These items are expected to carry a tab name in Tag; unlike OnOpenBaseDocument,
            // there is no null branch here.
            DocumentBarLogic.OpenBaseDocumentProperties(curInstruction, e.Item.Tag.ToString());
        }
        #endregion

        /// <summary>
        /// The response-document handlers mirror the base-document ones, each calling the matching
        /// Response method of DocumentBarLogic.
        /// </summary>
        private void ResponseDocumentOpenFile(object sender, ItemClickEventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            var fileId = CommonUtils.CastValue<Int64>(e.Item.Tag); 
            DocumentBarLogic.ResponseDocumentOpenFile(curInstruction, fileId);
        }

        private void ResponseDocumentOpenLinkedDoc(object sender, ItemClickEventArgs e)
        {
            var docId = CommonUtils.CastValue<Int64>(e.Item.Tag);
            DocumentBarLogic.OpenDocument(docId);
        }

        /// <summary>
        /// Rebuilds the response document's files and linked-documents submenus on each opening, in
        /// the same way as the base-document popup.
        /// </summary>
        private void barButtonReportResponseDocument_Popup(object sender, EventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            DocumentBarLogic.ResponseDocumentPopup(
                curInstruction,
                _barButtonReportResponseDocumentFiles,
                _barButtonReportResponseDocumentLinkedDocs,
                ResponseDocumentOpenFile,
                ResponseDocumentOpenLinkedDoc);
        }

        private void OnOpenResponseDocument(object sender, ItemClickEventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            // A missing Tag gives a null tab, the same as for the base document.
            string tab = e.Item.Tag == null ? null : e.Item.Tag.ToString();
            DocumentBarLogic.OpenResponseDocument(curInstruction, tab);
        }

        private void ResponseDocumentOpenAllFiles(object sender, ItemClickEventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            DocumentBarLogic.ResponseDocumentOpenAllFiles(curInstruction);
        }

        private void OpenResponseDocumentProperties(object sender, ItemClickEventArgs e)
        {
            var curInstruction = CommonUtils.Cast<Instruction>(instructionGrid1.SelectedObject);
            if (curInstruction == null)
                return;
            // Like the base-document properties handler, this needs a Tag on the clicked item.
            DocumentBarLogic.OpenResponseDocumentProperties(curInstruction, e.Item.Tag.ToString());
        }
        #endregion
        #endregion

        #endregion
    }
}
