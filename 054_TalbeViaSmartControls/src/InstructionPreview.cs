/*
 * Shows a preview of one instruction: a strip of quick approve and decline buttons, the
 * instruction type, a four-column grid of attribute captions and values, the attached document and
 * file list, and an annotation area that shows either the instruction text, a selected note, or a
 * preview of a selected file. DisplayData fills every control from DisplayedInstruction and is
 * rerun on refresh, visibility change and object change. The files list, the document list and the
 * notes list share one focus path, OnOrDocFocusChanged, which raises FileOrDocFocusChanged.
 * UpdateBarItemsStatusUnsafe then enables the menu items fetched in InitializeBars from the
 * current selection and the attached document's deleted flag. btnBusinessObject and btnNotes act
 * as a checked pair, and they are taken out of their group while a file preview is shown.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraRichEdit.Layout;
using DevExpress.XtraSpellChecker;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Interfaces;
using log4net;
using log4net.Appender;

#endregion

namespace TalbeVia.SmartControls
{
    public sealed partial class InstructionPreview : BasePreview, INewArchitecture
    {
        #region Static attributes
        /// <summary>
        /// Class-wide logger, named after the declaring type and shared by every instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Fields
        private const string PreviewPopupMenu = "popupMenuPreview";

        /// <summary>
        /// Created once per control; its delays are set on each DisplayData and its tool tips are
        /// cleared in Disconnect.
        /// </summary>
        private readonly ToolTip _toolTip1;

        /// <summary>
        /// Bar for actions on the attached document, fetched in InitializeBars; it stays null until
        /// then, so every user checks for null.
        /// </summary>
        private TalbeVia.GuiBase.IBar AttachedDocumentMenu { get; set; }

        /// <summary>
        /// Bar for actions on the instruction's files; shown or hidden as the files list gains or
        /// loses focus.
        /// </summary>
        private TalbeVia.GuiBase.IBar FilesMenu { get; set; }

        /// <summary>
        /// Bar shown or hidden with focus on the notes list; each use checks for null.
        /// </summary>
        private TalbeVia.GuiBase.IBar NotesMenu { get; set; }

        /// <summary>
        /// The file now shown in filesPreview1; used to skip re-previewing the same file, and reset
        /// to null by ClearFilePreview.
        /// </summary>
        private IFileSource _previewFile;

        /// <summary>
        /// Defaults to true; the setter only stores the value.
        /// </summary>
        private bool _showAttributes = true;
        /// <summary>
        /// Starts true while the designer leaves pnlAttributes with no border, so the first call
        /// with true does nothing.
        /// </summary>
        private bool _showBorder = true;

        // Пункты контекстного меню на временном файле
        private IBarItem _barButtonPreviewInstrDocInstrs;
        /// <summary>
        /// Items kept in fields so UpdateBarItemsStatusUnsafe can switch them on or off one by one;
        /// the other menu items are only wired to handlers.
        /// </summary>
        private IBarItem _barButtonPreviewInstrDocSheafs;
        private IBarItem _barButtonPreviewInstrDocOpers;
        private IBarItem _barButtonPreviewInstrDocEds;
        private IBarItem _barButtonPreviewInstrDocAccessLevel;
        private IBarItem _barButtonPreviewInstrFileEds;
        private IBarItem _barButtonPreviewInstrFileEdit;
        private IBarItem _barButtonPreviewInstrFileSaveAs;

        /// <summary>
        /// Read once from the ShowMsgComments option in InitializeNotes; when false, UpdateNotes
        /// always hides the notes button.
        /// </summary>
        private bool _notesEnabled;
        #endregion

        /// <summary>
        /// Only stores the flag; no code shown here reads it for layout.
        /// </summary>
        public bool ShowAttributes
        {
            get { return _showAttributes; }
            set
            {
                if (value == _showAttributes) return;
                _showAttributes = value;
            }
        }
        /// <summary>
        /// Switching the border on sets a flat border; switching it off also moves the panel to the
        /// top left corner and removes the border.
        /// </summary>
        public bool ShowBorder
        {
            get { return _showBorder; }
            set
            {
                if (value == _showBorder) return;
                _showBorder = value;
                if (_showBorder)
                    this.pnlAttributes.BorderStyle = BorderStyles.Flat;
                else
                {
                    this.pnlAttributes.Left = 0;
                    this.pnlAttributes.Top = 0;
                    this.pnlAttributes.BorderStyle = BorderStyles.NoBorder;
                }
            }
        }

        /// <summary>
        /// Null when nothing is displayed or the displayed object does not implement IInstruction.
        /// </summary>
        public IInstruction DisplayedInstruction
        {
            get { return DisplayedObject as IInstruction; }
        }

        #region Properties, overriden
        /// <summary>
        /// Asks for a full load; OnVisibleChanged compares the displayed object's mode with this
        /// value before redrawing.
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                log.Debug("Свойство LoadMode, get");
                return "Full";
            }
        }
        /// <summary>
        /// A new schema on each read: the instruction with base and property attributes plus its
        /// FILES relation, which InstructionFileVersions reads later.
        /// </summary>
        protected override TalbeVia.BusinessObjects.Base.LoadSchema LoadSchema
        {
            get
            {
                LoadSchema loadSchema = new LoadSchema(
                    "INSTRUCTION",
                    GroupAttributes.BaseAndProperties,
                    new[] { "FILES" },
                    null,
                    null,
                    null);
                return loadSchema;
            }
        }

        /// <summary>
        /// The loaded FILES relation of the instruction, or null when the displayed object is not
        /// an Instruction.
        /// </summary>
        private IObjectList InstructionFileVersions
        {
            get
            {
                Instruction instruction = DisplayedInstruction as Instruction;
                if (instruction == null) return null;
                IRuntimeObjectList relationObjectList = instruction["FILES"];
                return relationObjectList;
            }
        }

        /// <summary>
        /// Null: this preview has no single data control.
        /// </summary>
        protected override Control DataControl => null;

        /// <summary>
        /// ContainsFocus is true when any child of the files list has focus, not only the list
        /// itself.
        /// </summary>
        public bool FilesHaveFocus()
        {
            return filesList.ContainsFocus;
        }
        public bool DocumentHasFocus()
        {
            return listViewDocument.ContainsFocus;
        }

        /// <summary>
        /// The getter always returns the resource key, whatever the setter handed on to the base
        /// class.
        /// </summary>
        protected override string NoElementsText
        {
            get { return "lblEmptyPreview"; }
            set
            {
                base.NoElementsText = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Raised from OnOrDocFocusChanged whenever the files list, the document list or the notes
        /// list gains or loses focus.
        /// </summary>
        public event EventHandler FileOrDocFocusChanged;

        /// <summary>
        /// The order matters: the controls must exist before Subscribe attaches handlers, and
        /// design-time hosts stop after the image and tool tip setup, so no data, notes options or
        /// skin handler are touched in the designer.
        /// </summary>
        public InstructionPreview()
        {
            // This call is required by the designer.
            InitializeComponent();
            // Wires list handlers and the files list events; Dispose in the designer file removes
            // the files list handlers.
            Subscribe();
            filesList.ListViewFiles.HideSelection = true;
            Controls.Add(LoadStub);
            listViewDocument.SmallImageList = ImageManager.Instance.SmallImageList;
            listViewNotes.SmallImageList = ImageManager.Instance.SmallImages;
            btnInstrQuickApprove.Image = TalbeViaResourceManager.Instance.GetImage("ToolbarIconsGroup", "InstructionQuickApprove", 16);
            btnInstrQuickDecline.Image = TalbeViaResourceManager.Instance.GetImage("ToolbarIconsGroup", "InstructionQuickDecline", 16);

            _toolTip1 = new ToolTip();

            // At design time there is no data layer, so the rest of the set-up is skipped.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;

            InitializeNotes();

            filesList.ListViewFiles.Scrollable = true;
            StubsNoDocking = true; // Временное решение, которое уберет баг с границей между вкладками документа и вложениями
            DisplayData();
            btnBusinessObject.Checked = true;
            pnlDocumentAndFiles.BringToFront();
            // Skin colours are applied once here and again each time the default look and feel
            // changes; Dispose removes this static handler, which would otherwise keep the control
            // reachable.
            SetSkinBackColor();
            UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Обновить преждевременный просмотр поручения.
        /// </summary>
        public void Refresh()
        {

            // Only reruns DisplayData; nothing is reloaded from the server here.
            DisplayData();
        }
        /// <summary>
        /// Display Instruction details.
        /// </summary>
        protected override void DisplayData()
        {
            // Only a concrete Instruction has the IsReport, IsNotification and state checks used
            // below; for anything else only the base display runs.
            var instructionPrimitive = DisplayedInstruction as Instruction;
            if (instructionPrimitive == null)
            {
                log.DebugFormat("DisplayData, вход, DisplayedInstruction = null");
                base.DisplayData();
                log.DebugFormat("DisplayData, выход");
                return;
            }

            log.Info("DisplayData");
            log.DebugFormat("DisplayData, вход, DisplayedInstruction = {0}",
                Delayed.ToString(() => DisplayedInstruction.ModelKey));
            //Если переключились с документа на поручение или начали просмотр поручения, то обязательно на панели атрибутов
            pnlAnnotation.BringToFront();
            //Загрзуили значения атрибутов в лейблы
            lblInstructionType1.Text = DisplayedInstruction.Attributes.GetString("InstructionTypeName");

            // All receiver names joined by ", "; the tool tip gets the same names with line breaks
            // from GetWrappedReceivers.
            lblValueReceiver.Text = DisplayedInstruction.ReceiversInfo == null
                ? String.Empty
                : string.Join(", ", DisplayedInstruction.ReceiversInfo.Select(item => item.FullName));

            lblValueReceiver.ToolTip = GetWrappedReceivers();
            // Each caption label follows its value label, so a row with no value disappears from
            // its column as a whole.
            lblValueReceiver.Visible = lblValueReceiver.Text != string.Empty;
            lblReceiver.Visible = lblValueReceiver.Text != string.Empty;

            lblValueCreator.Text = DisplayedInstruction.Attributes.GetString("CreatorName");
            lblValueCreator.Visible = lblValueCreator.Text != string.Empty;
            lblSender.Visible = lblValueCreator.Text != string.Empty;

            lblValueReportReceiver.Text = DisplayedInstruction.Attributes.GetString("ReportReceiverName");
            // Report receiver rows are hidden for notifications even when the attribute has a
            // value.
            lblValueReportReceiver.Visible = lblValueReportReceiver.Text != string.Empty && !instructionPrimitive.IsNotification;
            lblReportReceiver.Visible = lblValueReportReceiver.Text != string.Empty && !instructionPrimitive.IsNotification;

            lblValueInitiator.Text = DisplayedInstruction.Attributes.GetString("InitiatorName");
            lblValueInitiator.Visible = lblValueInitiator.Text != string.Empty;
            lblInitiator.Visible = lblValueInitiator.Text != string.Empty;

            // The state row has no visibility rule here, so it stays as it was.
            lblValueState.Text = DisplayedInstruction.Attributes.GetString("StateName"); // Внутреннее состояние исполнения поручения для задания

            lblValueStartDate.Text = DisplayedInstruction.Attributes.GetString("StartDate");
            lblValueStartDate.Visible = lblValueStartDate.Text != string.Empty;
            lblPropStartDate.Visible = lblValueStartDate.Text != string.Empty;

            lblValueExecutionDate.Text = DisplayedInstruction.Attributes.GetString("ExecutionDate");
            // ExecutionDate fills two rows: this one for non-reports and the action date row below
            // for reports, so at most one of them shows.
            lblValueExecutionDate.Visible = lblValueExecutionDate.Text != string.Empty && !instructionPrimitive.IsReport;
            lblExecutionDate.Visible = lblValueExecutionDate.Text != string.Empty && !instructionPrimitive.IsReport;

            lblValueStopType.Text = DisplayedInstruction.Attributes.GetString("Result");
            lblValueStopType.Visible = lblValueStopType.Text != string.Empty;
            lblStopType.Visible = lblValueStopType.Visible;

            lblValueCreationDate.Text = DisplayedInstruction.Attributes.GetString("CreateDateTime");
            // Creation date shows for every non-report, even when the value is empty.
            lblValueCreationDate.Visible = !instructionPrimitive.IsReport;
            lblCreationDate.Visible = !instructionPrimitive.IsReport;

            lblValueActionDate.Text = DisplayedInstruction.Attributes.GetString("ExecutionDate");
            lblValueActionDate.Visible = lblValueActionDate.Text != string.Empty && instructionPrimitive.IsReport;
            lblActionDate.Visible = lblValueActionDate.Text != string.Empty && instructionPrimitive.IsReport;

            lblValueControl.Text = DisplayedInstruction.Attributes.GetString("Priority");
            // Two specific priority values are replaced by display texts; any other value,
            // including empty, is shown unchanged.
            lblValueControl.Text = lblValueControl.Text == "контроль" ? "На контроле" : lblValueControl.Text;
            lblValueControl.Text = lblValueControl.Text == "нормальная" ? "Нет" : lblValueControl.Text;

            lblValueControlInterpr.Text = DisplayedInstruction.Attributes.GetString("ExecAuditorName");
            lblValueControlInterpr.Visible = lblValueControlInterpr.Text != string.Empty;
            lblControlInterpr.Visible = lblValueControlInterpr.Visible;

            // RespReceiver names an image in FormsGroup; a negative index means no such image, and
            // then no icon is placed next to the receiver caption.
            var iconName = DisplayedInstruction.Attributes.GetString("RespReceiver");
            int iconIndex = ImageManager.Instance["FormsGroup", iconName];
            if (iconIndex >= 0)
            {
                lblReceiver.Appearance.Image = ImageManager.Instance.SmallImages.Images[iconIndex];
                lblReceiver.ImageAlignToText = ImageAlignToText.RightCenter;
            }
            else
                lblReceiver.BackgroundImage = null;

            // список присоединенных документов
            listViewDocument.BeginUpdate();
            // Cleared and refilled inside BeginUpdate and EndUpdate, so it holds at most the one
            // attached document.
            listViewDocument.Clear();
            var doc = DisplayedInstruction.Attachment;
            if (doc != null)
            {
                // The document may arrive with only basic attributes; loading base and properties
                // first makes Title and IsLogicalDeleted available.
                if (!doc.IsInMode(GroupAttributes.BaseAndProperties.ToString())) // Если расширенных атрибутов нет, то вытаскиваем их
                    doc.LoadGeneric(GroupAttributes.BaseAndProperties);

                ListViewItem item = listViewDocument.Items.Add(doc.Title, ImageManager.Instance["FormsGroup", "iconDocCard"]);
                // XOR flips the strikeout bit of the item font, so a logically deleted document is
                // drawn struck through.
                if (doc.IsLogicalDeleted)
                    item.Font = new Font(item.Font, item.Font.Style ^ FontStyle.Strikeout);
            }
            listViewDocument.EndUpdate();

            // Unless notes are being viewed, the instruction view is forced back on; so the text
            // below is refreshed only in that view and a notes view stays as it is.
            if (!btnNotes.Checked)
                btnBusinessObject.Checked = true;

            if (btnBusinessObject.Checked)
            {
                ClearFilePreview();
                pnlDocumentAndFiles.BringToFront();
                rtxtAnnotation.Text = DisplayedInstruction.Attributes.GetString("Text");
            }
            _toolTip1.AutoPopDelay = 5000;
            _toolTip1.InitialDelay = 100;
            _toolTip1.ReshowDelay = 100;
            _toolTip1.ShowAlways = true;


            // список вложенных файлов
            log.Debug("Заполняем список файлов");
            // Fills the files list from the FILES relation; InstructionFileVersions is not null
            // here because instructionPrimitive was checked above.
            filesList.FillListFiles(InstructionFileVersions._GetContent(), InstructionFileVersions.ItemObjectType);
            filesList.ResizeFilesList(filesList.Height);

            // Изменения высоты панели показа атрибутов
            var height = pnlAttributesCol1.Controls.Cast<Control>().Where(control => control.Visible).Sum(control => control.Height);

            // All four columns get the summed height of the visible rows of the first column,
            // which has the most rows; for example five visible rows of 17 pixels give 85, and
            // pnlAttributes gets 88.
            pnlAttributesCol1.Height = height;
            pnlAttributesCol2.Height = height;
            pnlAttributesCol3.Height = height;
            pnlAttributesCol4.Height = height;
            pnlAttributes.Height = height + 3;
            base.DisplayData();
            // Runs after the base display; false means notes are not reloaded from the server and
            // no note is opened.
            UpdateNotes(false);
            //Повторить текст на кнопках.
            btnBusinessObject.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "Instruction");
            btnBusinessObject.Image = ImageManager.Instance.SmallImages.Images[
                ImageManager.Instance["FormsGroup", "DocumentInstructionsTab"]];

            // The quick strip shows only for a task on a document operation that is in work or
            // active, and only when the RequestCOExecByDate state check is false.
            bool showQuickInstrData = instructionPrimitive.IsTask && instructionPrimitive.IsDocOperaion && (instructionPrimitive.IsInWork || instructionPrimitive.IsActive) &&
                                      !Instruction.GetInstructionState(instructionPrimitive, InstructionConstants.RadioButtonsMode.RequestCOExecByDate, false);
            pnlQuickActions.Visible = showQuickInstrData;

            if (showQuickInstrData)
            {
                string operationCaption = instructionPrimitive.Attributes.GetString("OperationMenuCaption");
                // Without an operation caption the approve button keeps its designer text and tool
                // tip.
                if (!string.IsNullOrEmpty(operationCaption))
                {
                    btnInstrQuickApprove.Text = operationCaption;
                    btnInstrQuickApprove.ToolTip = operationCaption;
                }

                btnInstrQuickDecline.ToolTip = btnInstrQuickDecline.Text;

                // Both buttons get the width of the wider best size and the approve button's
                // height; for example best widths of 90 and 120 give both buttons 120.
                var bestSizeApprove = btnInstrQuickApprove.CalcBestSize();
                var bestSizeDecline = btnInstrQuickDecline.CalcBestSize();

                btnInstrQuickApprove.Size = new Size(Math.Max(bestSizeApprove.Width, bestSizeDecline.Width), bestSizeApprove.Height);
                btnInstrQuickDecline.Size = btnInstrQuickApprove.Size;
                // && binds tighter than ||, so this is QuickReportAvailable, or
                // RequestCOReportByDate without CancelRequestCOReportByDate; both buttons share
                // the result.
                var quickInstrEnabled = Instruction.GetInstructionState(instructionPrimitive, InstructionConstants.RadioButtonsMode.QuickReportAvailable, false) ||
                                        Instruction.GetInstructionState(instructionPrimitive,InstructionConstants.RadioButtonsMode.RequestCOReportByDate, false) &&
                                         !Instruction.GetInstructionState(instructionPrimitive, InstructionConstants.RadioButtonsMode.CancelRequestCOReportByDate, false);
                btnInstrQuickApprove.Enabled = quickInstrEnabled;
                btnInstrQuickDecline.Enabled = quickInstrEnabled;

            }
            log.DebugFormat("DisplayData, выход");
        }

        /// <summary>
        /// Builds the receiver tool tip: names joined by ", " with a line break once the running
        /// count passes 100 characters.
        /// </summary>
        private string GetWrappedReceivers()
        {
            if (DisplayedInstruction == null || DisplayedInstruction.ReceiversInfo == null)
                return null;

            StringBuilder sb = new StringBuilder();

            // The count grows by the separator length before each name, the first included, and by
            // the name length after it; for three names of 50 characters the counts are 52 and
            // 104, then 106 exceeds 100, so the third name starts a new line and the count
            // restarts at 50.
            int length = 0;
            string separator = ", ";

            foreach (var item in DisplayedInstruction.ReceiversInfo)
            {
                if (sb.Length > 0)
                    sb.Append(separator);

                length += separator.Length;

                if (length > 100)
                {
                    sb.Append(Environment.NewLine);
                    length = 0;
                }

                sb.Append(item.FullName);
                length += item.FullName.Length;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Switches back to the instruction view: document and files panel to the front,
        /// instruction text in the annotation, file preview cleared.
        /// </summary>
        private void btnBusinessObject_Click(object sender, EventArgs e)
        {
            pnlDocumentAndFiles.BringToFront();
            rtxtAnnotation.Text = DisplayedInstruction == null ? String.Empty : DisplayedInstruction.Attributes.GetString("Text");
            ClearFilePreview();
            pnlAnnotation.BringToFront();
        }

        /// <summary>
        /// Leaves any file preview and shows the notes list, with the annotation emptied until a
        /// note is selected.
        /// </summary>
        private void btnNotes_Click(object sender, EventArgs e)
        {
            ClearFilePreview();
            PreviewNotes();
        }

        private void listViewDocument_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            UpdateBarItemsStatus();
        }
        /// <summary>
        /// A preview opens only when a file is selected and it is not already the one shown; an
        /// empty selection keeps the current view.
        /// </summary>
        private void filesList_ItemSelectionChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatus();
            // Если выделен один элемент, открываем превью в случае выделения файла
            var file = filesList.GetSelectedFiles().FirstOrDefault();
            if (file == null) return;
            if (_previewFile == file) return;

            // GroupIndex -1 takes both check buttons out of their group so they can both be
            // unchecked while a file is previewed; ClearFilePreview puts them back into group 0.
            _previewFile = file;
            // Устанавливаем признак того, что не выбраны заметки (заметки фиктивный тег)
            btnBusinessObject.GroupIndex = -1;
            btnNotes.GroupIndex = -1;
            btnBusinessObject.Checked = false;
            btnNotes.Checked = false;

            // Делаем превью передним планом 
            filesPreview1.BringToFront();
            filesPreview1.PreviewFile(file);

        }

        /// <summary>
        /// Each menu handler below opens the attached document's card or properties on a named tab,
        /// or acts on the selected files.
        /// </summary>
        private void barButtonPreviewInstrDocHistory_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocumentProperties("tabPageHistory");
        }
        private void barButtonPreviewInstrDocEds_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocumentProperties("tabPageEDS");
        }
        private void barButtonPreviewInstrDocAccessLevel_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocumentProperties("tabPageAccessLevel");
        }
        private void barButtonPreviewInstrDocProps_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocumentProperties();
        }
        private void barButtonPreviewInstrDocOpers_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocument("tabPageAgreementLists");
        }
        private void barButtonPreviewInstrDocSheafs_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocument("tabPageSheafs");
        }
        private void barButtonPreviewInstrDocInstrs_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocument("tabPageInstructions");
        }
        private void barButtonPreviewInstrDocFiles_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocument("tabPageFiles");
        }
        private void barButtonPreviewInstrDocOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedDocument();
        }
        private void barButtonPreviewInstrFileEds_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedFileProperties("tabPageEDS");
        }
        private void barButtonPreviewInstrFileProps_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedFileProperties();
        }
        private void barButtonPreviewInstrFileSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            filesList.SaveSelectedFilesAs();
        }
        private void barButtonPreviewInstrFileView_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedFiles(false);
        }
        private void barButtonPreviewInstrFileEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenFocusedFiles(true);
        }

        /// <summary>
        /// Hides the files menu when the files list loses focus and passes the change on through
        /// the shared focus path.
        /// </summary>
        private void filesList_FileLostFocus(object sender, EventArgs e)
        {
            if (FilesMenu != null)
                FilesMenu.Visible = false;
            OnOrDocFocusChanged(sender, e);
        }
        private void filesList_FileGotFocus(object sender, EventArgs e)
        {
            if (FilesMenu != null)
                FilesMenu.Visible = true;
            OnOrDocFocusChanged(sender, e);
        }

        private void listViewDocument_LostFocus(object sender, EventArgs e)
        {
            if (AttachedDocumentMenu != null)
                AttachedDocumentMenu.Visible = false;
            OnOrDocFocusChanged(sender, e);
        }
        /// <summary>
        /// An empty document list does not show its menu or raise the focus event.
        /// </summary>
        private void listViewDocument_GotFocus(object sender, EventArgs e)
        {
            if (listViewDocument.Items.Count > 0)
            {
                if (AttachedDocumentMenu != null)
                    AttachedDocumentMenu.Visible = true;
                OnOrDocFocusChanged(sender, e);
            }
        }
        private void listItemDocument_DoubleClick(object sender, EventArgs e)
        {
            OpenFocusedDocument();
        }

        /// <summary>
        /// Raises FileOrDocFocusChanged to outside listeners, then selects the first item of the
        /// document list and of the notes list when they have items.
        /// </summary>
        private void OnOrDocFocusChanged(object sender, EventArgs e)
        {
            if (FileOrDocFocusChanged != null)
                FileOrDocFocusChanged(sender, e);
            if (listViewDocument.Items.Count > 0)
                listViewDocument.Items[0].Selected = true;
            if (listViewNotes.Items.Count > 0)
                listViewNotes.Items[0].Selected = true;
        }

        /// <summary>
        /// Redraws on visibility change only when the object is already loaded in full mode, so no
        /// load is started from here.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (DisplayedObject != null && DisplayedObject.IsInMode(LoadMode))
                DisplayData();
        }
        /// <summary>
        /// Return on the document list opens the document, like a double click.
        /// </summary>
        private void OnDoumentKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                OpenFocusedDocument();
        }

        /// <summary>
        /// IsDisplaying guards against redrawing while a display is already running.
        /// </summary>
        protected override void ObjectChanged(IList<IDataMember> members)
        {
            base.ObjectChanged(members);
            if (!IsDisplaying)
                DisplayData();
        }

        #region Interface INewArchitecture

        /// <summary>
        /// Fetches bars and items by name for PetitionerID and attaches the click handlers; items
        /// kept in fields are the ones UpdateBarItemsStatusUnsafe toggles.
        /// </summary>
        public override void InitializeBars(TalbeVia.SmartControls.Interfaces.IBarManagerSafe manager)
        {
            base.InitializeBars(manager);
            AttachedDocumentMenu = Manager.GetBar(PetitionerID, "InstrPreviewDocCategory");
            Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocOpen").ItemClick += barButtonPreviewInstrDocOpen_ItemClick;
            Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocFiles").ItemClick += barButtonPreviewInstrDocFiles_ItemClick;
            _barButtonPreviewInstrDocInstrs = Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocInstrs");
            _barButtonPreviewInstrDocInstrs.ItemClick += barButtonPreviewInstrDocInstrs_ItemClick;
            _barButtonPreviewInstrDocSheafs = Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocSheafs");
            _barButtonPreviewInstrDocSheafs.ItemClick += barButtonPreviewInstrDocSheafs_ItemClick;
            _barButtonPreviewInstrDocOpers = Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocOpers");
            _barButtonPreviewInstrDocOpers.ItemClick += barButtonPreviewInstrDocOpers_ItemClick;
            Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocProps").ItemClick += barButtonPreviewInstrDocProps_ItemClick;
            _barButtonPreviewInstrDocEds = Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocEds");
            _barButtonPreviewInstrDocEds.ItemClick += barButtonPreviewInstrDocEds_ItemClick;
            Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocHistory").ItemClick += barButtonPreviewInstrDocHistory_ItemClick;
            _barButtonPreviewInstrDocAccessLevel = Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrDocAccessLevel");
            _barButtonPreviewInstrDocAccessLevel.ItemClick += barButtonPreviewInstrDocAccessLevel_ItemClick;


            // Работа с файлами
            FilesMenu = Manager.GetBar(PetitionerID, "InstPreviewFilesCategory");
            Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrFileView").ItemClick += barButtonPreviewInstrFileView_ItemClick;
            _barButtonPreviewInstrFileEdit = Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrFileEdit");
            _barButtonPreviewInstrFileEdit.ItemClick += barButtonPreviewInstrFileEdit_ItemClick;
            _barButtonPreviewInstrFileSaveAs = Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrFileSaveAs");
            _barButtonPreviewInstrFileSaveAs.ItemClick += barButtonPreviewInstrFileSaveAs_ItemClick;
            Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrFileProps").ItemClick += barButtonPreviewInstrFileProps_ItemClick;
            _barButtonPreviewInstrFileEds = Manager.GetBarItem(PetitionerID, "barButtonPreviewInstrFileEds");
            _barButtonPreviewInstrFileEds.ItemClick += barButtonPreviewInstrFileEds_ItemClick;



            // Привязка контекстных меню
            //Для файлов
            var popupMenuPreviewInstrFile = Manager.GetBarPopupMenu(PetitionerID, "popupMenuPreviewInstrFile");
            // Binds the popup menus to the files list and the document list and hands them to
            // ToDispose so they are released with this control.
            manager.SetBarPopupMenu(filesList, popupMenuPreviewInstrFile);
            ToDispose.Add(popupMenuPreviewInstrFile);
            //Для присоединенного документа
            var popupMenuPreviewInstrDoc = Manager.GetBarPopupMenu(PetitionerID, "popupMenuPreviewInstrDoc");
            manager.SetBarPopupMenu(listViewDocument, popupMenuPreviewInstrDoc);
            ToDispose.Add(popupMenuPreviewInstrDoc);
        }

        /// <summary>
        /// The files list is pointed at the new instruction before the base connect runs.
        /// </summary>
        protected override void Connect(IDocumentViewDocument displayedObject)
        {
            RefreshFilesList();
            base.Connect(displayedObject);
        }

        /// <summary>
        /// Gives the files list the instruction, its FILES relation and the attached document taken
        /// as IRuntimeDocument.
        /// </summary>
        private void RefreshFilesList()
        {
            log.Debug("RefreshFilesList");
            filesList.Instruction = DisplayedInstruction.Cast<Instruction>();
            filesList.DisplayedObject = InstructionFileVersions;
            filesList.DocumentFilesOwner = DisplayedInstruction.Attachment.Cast<IRuntimeDocument>(true);
        }

        protected override void ConnectObject(IDocumentViewDocument displayedObject)
        {
            RefreshFilesList();
            base.ConnectObject(displayedObject);
        }

        /// <summary>
        /// Removes the tool tips set for the previous instruction before the base disconnect.
        /// </summary>
        protected override void Disconnect(IDocumentViewDocument displayedObject)
        {
            _toolTip1.RemoveAll();
            base.Disconnect(displayedObject);
        }

        /// <summary>
        /// Does nothing beyond the base when no instruction is displayed; each menu part is skipped
        /// while its bar is still null.
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            base.UpdateBarItemsStatusUnsafe();
            if (DisplayedInstruction == null)
                return;

            if (FilesMenu != null)
            {
                // Every file action requires exactly one selected file; the checks after the loop
                // then narrow some items.
                bool fileActionsEnabled = filesList.SelectedFilesCount == 1;
                foreach (BarButtonItemLink item in FilesMenu.ItemLinks)
                    item.Item.Enabled = fileActionsEnabled;

                if (fileActionsEnabled)
                {
                    if (DisplayedInstruction.Attachment != null)
                        _barButtonPreviewInstrFileEds.Enabled = !DisplayedInstruction.Attachment.IsLogicalDeleted;

                    var selectedFile = filesList.GetSelectedFiles().First();
                    var file = selectedFile as IDocumentFile;
                    // A file version is traced to its parent file; if the selection resolves to
                    // neither, editing stays disabled.
                    if (file == null && selectedFile is IFileVersion)
                        file = ((IFileVersion)selectedFile).GetParentFile();

                    _barButtonPreviewInstrFileEdit.Enabled = file != null && !DocumentFile.CheckReadOnlyFileMode(file);
                }

                // Save As follows its own rule and overrides the loop: with two files selected
                // every file item is off except Save As.
                _barButtonPreviewInstrFileSaveAs.Enabled = filesList.SelectedFilesCount > 0;
            }

            if (AttachedDocumentMenu != null)
            {
                // Document actions start enabled only when exactly one item is selected in the
                // document list.
                foreach (BarButtonItemLink item in AttachedDocumentMenu.ItemLinks)
                    item.Item.Enabled = listViewDocument.SelectedItems.Count == 1;

                if (DisplayedInstruction.Attachment != null)
                {
                    // When a document is attached, these five items follow only its deleted flag
                    // and replace the value set by the loop above.
                    var docDeleted = DisplayedInstruction.Attachment.IsLogicalDeleted;
                    _barButtonPreviewInstrDocInstrs.Enabled = !docDeleted;
                    _barButtonPreviewInstrDocSheafs.Enabled = !docDeleted;
                    _barButtonPreviewInstrDocOpers.Enabled = !docDeleted;
                    _barButtonPreviewInstrDocEds.Enabled = !docDeleted;
                    _barButtonPreviewInstrDocAccessLevel.Enabled = !docDeleted;
                }
            }
        }

        #region Actions


        /// <summary>
        /// Open focused (selected) instruction files.
        /// </summary>
        /// <param name="editMode"> edit or readonly. </param>
        public void OpenFocusedFiles(bool editMode)
        {
            // Passes editMode on to the files list, which opens the selected files.
            filesList.OpenFocusedFiles(editMode);
        }
        /// <summary>
        /// Open properties of focused file.
        /// </summary>
        public void OpenFocusedFileProperties()
        {
            OpenFocusedFileProperties("tabPageGeneral");
        }
        public void OpenFocusedFileProperties(string tabName)
        {
            filesList.OpenFocusedProperties(tabName);
        }
        /// <summary>
        /// Open instruction document.
        /// </summary>
        public void OpenFocusedDocument()
        {
            OpenFocusedDocument("tabPageGeneral");
        }
        /// <summary>
        /// Open instruction document.
        /// </summary>
        public void OpenFocusedDocument(string tabName)
        {
            // Throws a logged exception when the instruction has no attached document.
            if (DisplayedInstruction.Attachment == null)
                throw new LoggedException("Нет документа по поручению", log);

            // Opens the card only when the access check passes; otherwise shows the access denied
            // message from resources.
            if (((Document)DisplayedInstruction.Attachment).CheckAccessLevel())
            {
                var docCard = BaseView.WindowManager.OpenCardOnTab(DisplayedInstruction.Attachment, tabName) as IDocCard;
                // On the instructions tab the card is also asked to select this instruction by its
                // ID.
                if (docCard != null && tabName == "tabPageInstructions")
                {
                    docCard.SelectInstructionsTab(DisplayedInstruction.ID);
                }
            }
            else
                ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
        }
        /// <summary>
        /// Open properties of instruction document.
        /// </summary>
        public void OpenFocusedDocumentProperties()
        {
            OpenFocusedDocumentProperties("tabPageGeneral");
        }
        /// <summary>
        /// Open properties of instruction document.
        /// </summary>
        public void OpenFocusedDocumentProperties(string tabName)
        {
            // Same checks as OpenFocusedDocument, but opens the properties window on the given
            // tab.
            if (DisplayedInstruction.Attachment == null)
                throw new LoggedException("Нет документа по поручению", log);

            if (((Document)DisplayedInstruction.Attachment).CheckAccessLevel())
                BaseView.WindowManager.OpenPropertiesOnTab(DisplayedInstruction.Attachment, tabName);
            else
                ResourceMessageBox.ShowError(this, "errBaseDocumentAccessDenied");
        }

        #endregion

        #endregion


        #region Еще таинственные заметки инструкции
        /// <summary>
        /// Each list subscription is added to ToDispose so it is released with the control; the
        /// files list events are removed in Dispose.
        /// </summary>
        private void Subscribe()
        {
            ToDispose.Add(new ItemSelectionChangedSubscription(listViewDocument, listViewDocument_ItemSelectionChanged));
            ToDispose.Add(new ControlDoubleClickSubscription(listViewDocument, listItemDocument_DoubleClick));
            ToDispose.Add(new ControlGotFocusSubscription(listViewDocument, listViewDocument_GotFocus));
            ToDispose.Add(new ControlLostFocusSubscription(listViewDocument, listViewDocument_LostFocus));
            ToDispose.Add(new ControlKeyDownSubscription(listViewDocument, OnDoumentKeyDown));

            ToDispose.Add(new ItemSelectionChangedSubscription(listViewNotes, listViewNotes_ItemSelectionChanged));
            ToDispose.Add(new ControlGotFocusSubscription(listViewNotes, listViewNotes_GotFocus));
            ToDispose.Add(new ControlLostFocusSubscription(listViewNotes, listViewNotes_LostFocus));

            filesList.FileGotFocus += filesList_FileGotFocus;
            filesList.FileLostFocus += filesList_FileLostFocus;
            filesList.ItemSelectionChanged += filesList_ItemSelectionChanged;

        }

        /// <summary>
        /// For a report, notes belong to its relation object, set on first use from the ParentID
        /// attribute; otherwise the instruction itself, or null when it is not an Instruction.
        /// </summary>
        private Instruction NotesInstruction
        {
            get
            {
                var instruction = DisplayedInstruction as Instruction;
                if (instruction != null && instruction.IsReport)
                {
                    if (instruction.RelationObject == null)
                        instruction.SetRelationObject(DisplayedInstruction.Attributes.GetLong("ParentID"));

                    return instruction.RelationObject;
                }
                return instruction;
            }
        }
        /// <summary>
        /// Clears the notes list, then shows the notes button only when notes are enabled and the
        /// NOTES relation has at least one note; in every other case it hides the button and checks
        /// the instruction button.
        /// </summary>
        public void UpdateNotes(bool forceUpdate)
        {
            listViewNotes.Clear();
            if (_notesEnabled && NotesInstruction != null)
            {
                IRuntimeObjectList noteList = NotesInstruction["NOTES"];
                if (noteList != null)
                {
                    // Loads notes with properties and attributes when forced or when Count reports
                    // below zero.
                    if (noteList.Count < 0 || forceUpdate)
                    {
                        noteList.LoadGeneric(GroupAttributes.PropertiesAndAttributes);
                    }
                    if (noteList.Count > 0)
                    {
                        btnNotes.Visible = true;
                        if (btnNotes.Checked)
                            ReloadNoteList();
                        // A forced update also shows the selected note in the annotation.
                        if (forceUpdate)
                            OpenFocusedNote();
                        return;
                    }

                }
            }
            btnNotes.Visible = false;
            btnBusinessObject.Checked = true;
        }

        /// <summary>
        /// Sets the notes button text and icon from resources and reads the option that turns notes
        /// on.
        /// </summary>
        private void InitializeNotes()
        {
            btnNotes.Text = TalbeViaResourceManager.Instance.GetString("ToolbarGroup",
                "barButtonInstructionNotes");
            btnNotes.Image = TalbeViaResourceManager.Instance.GetImage("ToolbarIconsGroup", "InstructionNote", 16);
            _notesEnabled = Options.GetBool("ShowMsgComments");
        }
        /// <summary>
        /// Rebuilds the notes list from NOTES; each item caption is a resource format filled with
        /// the note owner's name, and its Tag holds the note for OpenFocusedNote.
        /// </summary>
        private void ReloadNoteList()
        {
            int noteImageIndex = ImageManager.Instance["ToolbarIconsGroup", "InstructionNote"];
            listViewNotes.BeginUpdate();
            listViewNotes.Clear();
            foreach (NoteData note in NotesInstruction["NOTES"])
            {
                listViewNotes.Items.Add(
                    String.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup",
                        "msgInstructionNoteItemCaption"), note.OwnerName),
                    noteImageIndex).Tag = note;
            }
            listViewNotes.EndUpdate();
            // The first note is selected so one note is current after each reload.
            if (listViewNotes.Items.Count > 0)
                listViewNotes.Items[0].Selected = true;
        }
        //Показать заметки
        private void PreviewNotes()
        {
            // The annotation panel is brought forward and emptied before the list is rebuilt and
            // placed on top.
            pnlAnnotation.BringToFront();
            rtxtAnnotation.Text = String.Empty;
            ReloadNoteList();
            listViewNotes.BringToFront();
        }

        private void OpenFocusedNote()
        {
            // Shows the text of the single selected note; no selection or several selected notes
            // give empty text.
            var note = listViewNotes.SelectedItems.Count == 1 ? listViewNotes.SelectedItems[0].Tag as NoteData : null;
            rtxtAnnotation.Text = note == null ? String.Empty : note.Text;
        }

        private void ClearFilePreview()
        {
            // Puts both check buttons back into group 0 if a file preview took them out, so they
            // work as a pair again.
            if (btnNotes.GroupIndex == -1 || btnBusinessObject.GroupIndex == -1)
            {
                btnNotes.GroupIndex = 0;
                btnBusinessObject.GroupIndex = 0;
            }

            _previewFile = null;
            // Deselects and unfocuses the focused file so the next selection of it counts as a new
            // one.
            if (filesList.ListViewFiles.FocusedItem != null)
            {
                filesList.ListViewFiles.FocusedItem.Selected = false;
                filesList.ListViewFiles.FocusedItem.Focused = false;
            }
        }

        private void listViewNotes_LostFocus(object sender, EventArgs e)
        {
            if (NotesMenu != null)
                NotesMenu.Visible = false;
            OnOrDocFocusChanged(sender, e);
        }
        private void listViewNotes_GotFocus(object sender, EventArgs e)
        {
            if (NotesMenu != null)
                NotesMenu.Visible = true;
            OnOrDocFocusChanged(sender, e);
        }
        /// <summary>
        /// A new selection updates the menus and shows that note's text.
        /// </summary>
        private void listViewNotes_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            UpdateBarItemsStatus();
            OpenFocusedNote();
        }
        #endregion

        /// <summary>
        /// Sends a quick report for the displayed instruction; true approves, false declines.
        /// </summary>
        private void btnInstrQuickApprove_Click(object sender, EventArgs e)
        {
            log.Info("btnInstrQuickApprove_Click");
            var instruction = DisplayedInstruction as Instruction;
            if (instruction != null)
                BaseView.WindowManager.SendQuickReport(instruction, true);
        }

        private void btnInstrQuickDecline_Click(object sender, EventArgs e)
        {
            log.Info("btnInstrQuickDecline_Click");
            var instruction = DisplayedInstruction as Instruction;
            if (instruction != null)
                BaseView.WindowManager.SendQuickReport(instruction, false);
        }

        private void Default_StyleChanged(object sender, EventArgs e)
        {
            SetSkinBackColor();
        }

        /// <summary>
        /// Takes text and background colours from the current skin; called at start-up and on each
        /// look and feel change.
        /// </summary>
        private void SetSkinBackColor()
        {
            lblValueExecutionDate.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueStartDate.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueState.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueInitiator.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueReportReceiver.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueCreator.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueReceiver.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueStopType.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueControlInterpr.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueCreationDate.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueControl.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblControl.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblControlInterpr.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblCreationDate.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblExecutionDate.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblInitiator.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblInstructionType1.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblPropStartDate.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblReceiver.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblReportReceiver.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblSender.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblState.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblStopType.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            listViewNotes.BackColor = WinFormsUtils.GetSkinColor(CommonColors.Window);
            listViewNotes.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            listViewDocument.BackColor = WinFormsUtils.GetSkinColor(CommonColors.Window);
            listViewDocument.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            btnBusinessObject.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            btnNotes.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            pnlInstructionLabel.BackColor = WinFormsUtils.GetSkinPanelBackColor();
            pnlAttributes.BackColor = WinFormsUtils.GetSkinPanelBackColor();
            lblActionDate.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
            lblValueActionDate.ForeColor = WinFormsUtils.GetSkinColor(CommonColors.ControlText);
        }

        #endregion
    }
}
