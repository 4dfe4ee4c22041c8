/*
 * Shows the general properties of a document file or a file version in a panel, and lets the user
 * edit a few of them. DisplayData fills read-only boxes from the attribute collection given
 * through CollectionAttribute. For a new DocumentFile, the size, path and extension come from the
 * object itself. BeginEdit unlocks the comment, order and status controls according to the
 * object's rights checks, and EndEdit locks them again. HasChanges compares the object's own
 * attributes with the controls, and ApplyChanges writes the comment, order number and status back.
 * The data collection must be assigned before DisplayData, or only the base display runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Verifiers;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;
using TalbeVia.Repository;

using TalbeVia.SmartControls.Url;
using DevExpress.XtraEditors.Repository;

namespace TalbeVia.SmartControls
{

    public class FilePropGeneral : ProcessorView
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Resource key of the size format string; the size value is passed to String.Format as its
        /// only argument.
        /// </summary>
        private const string SizeInBytes = "SizeInBytes";

        private ViewConstants.PropertiesObject objectType;
        /// <summary>
        /// All displayed values are read from here, not from DisplayedObject.Attributes, while
        /// HasChanges and ApplyChanges work on DisplayedObject.Attributes.
        /// </summary>
        private IAttributeCollection data;
        /// <summary>
        /// Overwritten on every read of NewFile.
        /// </summary>
        private DocumentFile _newLocalFile;
        /// <summary>
        /// Holds the last value given to StatusTextBox; BeginEdit and EndEdit set the status
        /// controls' visibility directly without consulting it.
        /// </summary>
        private bool statusTextBox;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblCreated;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblSeparatorChangingInfo;
        private DevExpress.XtraEditors.TextEdit txtCreationDate;
        private System.Windows.Forms.Label lblSeparatorPath;
        private DevExpress.XtraEditors.PanelControl pnlHolder;
        private System.Windows.Forms.Label lblCreationDate;
        private DevExpress.XtraEditors.TextEdit txtCreated;
        private System.Windows.Forms.Label lblChanged;
        private DevExpress.XtraEditors.TextEdit txtChangeDate;
        private System.Windows.Forms.Label lblChangeDate;
        private System.Windows.Forms.Label lblType;
        private DevExpress.XtraEditors.TextEdit txtType;
        private DevExpress.XtraEditors.TextEdit txtOrder;
        private System.Windows.Forms.Label lblOrder;
        private DevExpress.XtraEditors.TextEdit txtCurrentEditor;
        private System.Windows.Forms.Label lblCurrentEditor;
        private System.Windows.Forms.Label lblSeparatorSize;
        private System.Windows.Forms.Label lblSeparatorCurrentEditor;
        private System.Windows.Forms.Label lblComment;
        private DevExpress.XtraEditors.MemoEdit txtComment;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxStatus;
        private DevExpress.XtraEditors.TextEdit txtChanged;
        private System.Windows.Forms.Label lblSeparatorStatus;
        private DevExpress.XtraEditors.TextEdit txtPath;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.Label lblSeparatorCreationInfo;
        private DevExpress.XtraEditors.TextEdit txtVersion;
        private System.Windows.Forms.Label lblVersion;
        private DevExpress.XtraEditors.TextEdit txtSize;
        private System.Windows.Forms.Label lblSize;
        private DevExpress.XtraEditors.TextEdit txtStatus;
        private DevExpress.XtraEditors.PanelControl pnlTypeContent;
        private DevExpress.XtraEditors.PanelControl pnlCommentContent;
        private DevExpress.XtraEditors.PanelControl pnlStatusAndOrder;
        private DevExpress.XtraEditors.PanelControl pnlPathContent;
        private DevExpress.XtraEditors.PanelControl pnlFileInfoContent;
        private DevExpress.XtraEditors.PanelControl pnlCurrentEditorContent;
        private System.Windows.Forms.Label lblSeparatorComment;
        private DevExpress.XtraEditors.PanelControl pnlIdentifierContent;
        private System.Windows.Forms.Label lblIdentifier;
        private DevExpress.XtraEditors.TextEdit txtIdentifier;
        private System.Windows.Forms.Label lblIdentifierSeparator;
        private TalbeVia.SmartControls.Url.UrlBox ubUrl;
        private System.Windows.Forms.Label lblUrl;

        /// <summary>
        /// Write-only; while it is null, DisplayData skips every field and runs only the base
        /// display.
        /// </summary>
        public IAttributeCollection CollectionAttribute
        {
            set
            {
                data = value;
            }
        }

        /// <summary>
        /// Each read also writes a debug log line.
        /// </summary>
        protected override string LoadMode
        {
            get 
            {
                log.Debug("Свойство LoadMode, get");
                return "AllAttributes"; 
            }
        }

        /// <summary>
        /// Requests every attribute group, in line with the "AllAttributes" load mode.
        /// </summary>
        protected override LoadSchema LoadSchema
        {
            get { return new LoadSchema(GroupAttributes.All, null, null); }
        }

        /// <summary>
        /// pnlHolder starts invisible in the designer setup and is the container handed to the base
        /// view.
        /// </summary>
        protected override Control DataControl
        {
            get
            {
                return pnlHolder;
            }
        }


        /// <summary>
        /// Taken from the displayed object each time it is read. Stays null
        /// while the object is not new or is not a DocumentFile.
        /// </summary>
        private DocumentFile NewFile
        {
            get
            {
                // DisplayData dereferences this only inside its DocumentFile branch with State
                // New, where the cast succeeds and the result is non-null.
                _newLocalFile = DisplayedObject.State == ObjectState.New ? DisplayedObject as DocumentFile : null;
                return _newLocalFile;
            }
        }

        public bool StatusTextBox
        {
            set
            {
                statusTextBox = value;

                // Exactly one of the two status controls is visible after this setter: true shows
                // the read-only text, false shows the combo.
                txtStatus.Visible = statusTextBox;
                comboBoxStatus.Visible = !statusTextBox;

            }
        }

        /// <summary>
        /// Конструктор панели свойств файла
        /// </summary>
        public FilePropGeneral()
        {
            log.Debug("Конструктор, вход");
            // Must run before TuneForm, which subscribes to the controls created here.
            InitializeComponent();

            DisplayedObject = null;
            log.Debug("Конструктор, выход");
            TuneForm();
        }

        private void TuneForm()
        {
            // Attaches the shared transparent paint handler to the thirteen read-only text and
            // memo boxes; comboBoxStatus and ubUrl are left out.
            txtComment.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtType.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtStatus.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtOrder.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtPath.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtSize.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtVersion.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtCurrentEditor.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtCreationDate.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtChanged.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtIdentifier.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtCreated.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
            txtChangeDate.Paint += TalbeVia.GuiBase.WinFormsUtils.TransparentTextEditPaint;
        }

        /// <summary>
        /// Отобразить свойства выделенного объекта
        /// </summary>
        protected override void DisplayData()
        {
            log.Debug("Метод DisplayData, вход");

            // A null object also fails this test, so nothing is redrawn and the base display is
            // not called.
            if (!(DisplayedObject is IBusinessObject))
            {
                return;
            }

            if (data == null)
            {
                // Controls keep whatever values they showed before.
                base.DisplayData();
                return;
            }

            if (DisplayedObject is DocumentFile)
            {
                txtType.Text = data.GetString("Extension");
                txtOrder.Text = data.GetString("OrdNum");
                // Refills and selects the status list on every display of a file.
                FillFileStatuses();
                txtCurrentEditor.Text = data.GetString("CurEditorName");

                if (DisplayedObject.State != ObjectState.New)
                {
                    // A saved file hides the path panel and takes its size, dates and editors from
                    // data.
                    pnlPathContent.Visible = false;
                    lblVersion.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblLastVersion");
                    txtVersion.Text = data.GetString("VerN");
                    txtSize.Text = String.Format(TalbeViaResourceManager.Instance.GetString("FormsGroup", SizeInBytes), data.GetString("Size"));

                    DateTime dtCreationDate = data.GetDateTime("CreateData");
                    // DateTime.MinValue stands for a missing date and is shown as empty text.
                    txtCreationDate.Text = dtCreationDate.Equals(DateTime.MinValue) ? String.Empty : dtCreationDate.ToString();

                    txtCreated.Text = data.GetString("FileCreatorName");

                    DateTime dtEditDate = data.GetDateTime("LastEditDateTime");
                    txtChangeDate.Text = dtEditDate.Equals(DateTime.MinValue) ? String.Empty : dtEditDate.ToString();

                    txtChanged.Text = data.GetString("LastEditor");

                }
                else
                {
                    // A new file takes size, local path and extension from the DocumentFile; the
                    // extension overwrites the "Extension" value set above.
                    txtSize.Text = String.Format(TalbeViaResourceManager.Instance.GetString("FormsGroup", SizeInBytes), NewFile.Size);
                    txtPath.Text = NewFile.LocalPath;
                    txtType.Text = NewFile.Extension;
                }

                ubUrl.InitializeByBusinessObject(DisplayedObject as DocumentFile);
            }

            if (DisplayedObject is FileVersion)
            {
                // A version has no current editor, status, order or path, so those panels are
                // hidden.
                pnlCurrentEditorContent.Visible = false;
                pnlStatusAndOrder.Visible = false;
                
                pnlPathContent.Visible = false;
                txtType.Text = data.GetString("FileExtension");
                txtSize.Text = String.Format(TalbeViaResourceManager.Instance.GetString("FormsGroup", SizeInBytes), data.GetString("Size"));
                // A new version keeps VerN here; a saved version overwrites it below with
                // MajorVersion and switches the label.
                txtVersion.Text = data.GetString("VerN");


                if (DisplayedObject.State != ObjectState.New)
                {

                    // Versions read the creation date under "CreateDateTime", while files use
                    // "CreateData".
                    DateTime dtCreationDate = data.GetDateTime("CreateDateTime");
                    txtCreationDate.Text = dtCreationDate.Equals(DateTime.MinValue) ? String.Empty : dtCreationDate.ToString();

                    txtCreated.Text = data.GetString("FileCreatorName");

                    DateTime dtEditDate = data.GetDateTime("LastEditDateTime");
                    txtChangeDate.Text = dtEditDate.Equals(DateTime.MinValue) ? String.Empty : dtEditDate.ToString();

                    txtChanged.Text = data.GetString("LastEditor");
                   
                    lblVersion.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup","lblVersion");
                    txtVersion.Text = data.GetString("MajorVersion");
                }
                ubUrl.InitializeByBusinessObject(DisplayedObject as FileVersion);
            }

            // Identifier and comment are filled for both object kinds, and the base display then
            // runs last.
            txtIdentifier.Text = data.GetLong("ID").ToString();
            txtComment.Text = data.GetString("Comments");

            base.DisplayData();
            log.Debug("Метод DisplayData, выход");
        }

        private void FillFileStatuses()
        {
            // Each row of the FILESTATUSES vocabulary becomes one combo item keyed by its "ID"
            // column and showing its "Name" column.
            DataTable dataTable = ((IObjectList)VocabulariesLists.Instance["FILESTATUSES"])._GetContent();
            // BeginUpdate/EndUpdate batch the clear and the adds into a single list update.
            comboBoxStatus.Properties.Items.BeginUpdate();
            comboBoxStatus.Properties.Items.Clear();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                comboBoxStatus.Properties.Items.Add(new DictionaryEntryEx(dataRow["ID"], dataRow["Name"]));
            }

            comboBoxStatus.Properties.Items.EndUpdate();

            // выбор первого элемента, так как иначе первый отсутствует
            comboBoxStatus.SelectedIndex = 0;
            // The boxed long matches a key only when the key is also a boxed long with the same
            // value, since Equals on boxed values checks the type too. For example, key 3L equals
            // statusId 3L, but a boxed int 3 does not. With no match, the first item stays
            // selected.
            object statusId = data.GetLong("StatusID");
            foreach (DictionaryEntryEx dict in comboBoxStatus.Properties.Items)
            {
                if (dict.Key.Equals(statusId))
                {
                    comboBoxStatus.SelectedItem = dict;
                    break;
                }
            }
            // The read-only status text comes from "NameStatus" independently of the combo
            // selection.
            txtStatus.Text = data.GetString("NameStatus");
        }

        /// <summary>
        /// Очистить панель отображения данных
        /// </summary>
        public void ClearProperties()
        {
            HideData();
        }



        public void ShowProperties()
        {
            // Redisplays using the data collection currently assigned.
            DisplayData();
        }

        protected override void ObjectChanged(IList<IDataMember> members)
        {
            base.ObjectChanged(members);
            // Skips the redisplay while IsDisplaying is set, so a change raised during DisplayData
            // does not start a nested DisplayData.
            if (!IsDisplaying)
            {
                DisplayData();
            }
        }

        protected override bool HasData
        {
            // Reports data present for any object, including null.
            get { return true; }
        }

        public override void BeginEdit()
        {
            // For a file, the comment is gated by the name right, the status combo by the status
            // right, and the order by either right. Example: name denied and status allowed gives
            // a read-only comment, an enabled combo and an editable order.
            DocumentFile doc = DisplayedObject as DocumentFile;
            if (doc != null)
            {
                bool canChangeName = doc.CheckChangeNameRight();
                bool canChangeStatus = doc.CheckChangeStatusRight();
                    
                // The combo is shown for editing regardless of the StatusTextBox setting.
                txtStatus.Visible = false;
                comboBoxStatus.Visible = true;
                comboBoxStatus.Enabled = canChangeStatus;
                txtComment.Properties.ReadOnly = canChangeName == false;
                // data may still be null if CollectionAttribute was never set.
                if (data != null)
                {
                    txtCurrentEditor.Text = data.GetString("CurEditorName");
                }

                txtOrder.Properties.ReadOnly = canChangeName == false && canChangeStatus == false;
                txtOrder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            }
            else
            {
                FileVersion fv = DisplayedObject as FileVersion;
                if (fv != null)
                {
                    // A version only allows its comment to be edited, and only with the name
                    // right.
                    bool canEdit = fv.CheckChangeNameRight();

                    txtComment.Properties.ReadOnly = canEdit == false;
                }
            }

            // Runs on every BeginEdit; a returned spell checker is added to ToDispose so it is
            // released with the view.
            SpellCheckerHelper.Instance.RegisterType(typeof(MemoEdit), SpellCheckerHelper.SpellCheckerControlType.MemoEdit);
            DevExpress.XtraSpellChecker.SpellChecker spellChecker = SpellCheckerHelper.Instance.InitSpellCheckingForControl(txtComment);
            if (spellChecker != null)
            {
                ToDispose.Add(spellChecker);
            }
        }

        public override void EndEdit()
        {
            // Restores the read-only layout: the combo is disabled and hidden and the status text
            // is shown, whatever StatusTextBox was set to.
            if (DisplayedObject is DocumentFile)
            {
                comboBoxStatus.Visible = false;
                comboBoxStatus.Enabled = false;
                txtStatus.Visible = true;
                txtComment.Properties.ReadOnly = true;
                txtOrder.Properties.ReadOnly = true;
                // Puts back the borderless look that BeginEdit removed for editing.
                txtOrder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
                if (data != null)
                {
                    txtCurrentEditor.Text = data.GetString("CurEditorName");
                }
            }
            else if (DisplayedObject is FileVersion)
            {
                txtComment.Properties.ReadOnly = true;
            }
        }

        public override bool HasChanges()
        {
            if (DisplayedObject is DocumentFile)
            {
                // Compares as strings, so the status key goes through ToString. For example, a
                // "StatusID" of "3" and a combo key of 3 compare equal.
                return ((DisplayedObject as IBusinessObject).Attributes.GetString("Comments") != txtComment.Text)
                    || ((DisplayedObject as IBusinessObject).Attributes.GetString("OrdNum") != txtOrder.Text)
                    || ((DisplayedObject as IBusinessObject).Attributes.GetString("StatusID") != ((DictionaryEntryEx)comboBoxStatus.SelectedItem).Key.ToString());
            }
            else
            {
                // A FileVersion and any other object are checked on the comment alone.
                return (DisplayedObject as IBusinessObject).Attributes.GetString("Comments") != txtComment.Text;
            }
        }

        public override void ApplyChanges()
        {
            (DisplayedObject as IBusinessObject).Attributes["Comments"] = txtComment.Text;
            (DisplayedObject as IBusinessObject).Attributes["DocumentID"] = (DisplayedObject as IBusinessObject).Attributes["DocumentID"];
            // Order and status are written only for files; StatusID receives the key object
            // itself, not its string form.
            if (DisplayedObject is DocumentFile)
            {
                (DisplayedObject as IBusinessObject).Attributes["OrdNum"] = txtOrder.Text;
                (DisplayedObject as IBusinessObject).Attributes["StatusID"] = ((DictionaryEntryEx)comboBoxStatus.SelectedItem).Key;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCreated = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblSeparatorChangingInfo = new System.Windows.Forms.Label();
            this.txtCreationDate = new DevExpress.XtraEditors.TextEdit();
            this.lblSeparatorPath = new System.Windows.Forms.Label();
            this.pnlHolder = new DevExpress.XtraEditors.PanelControl();
            this.pnlCommentContent = new DevExpress.XtraEditors.PanelControl();
            this.lblSeparatorComment = new System.Windows.Forms.Label();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtComment = new DevExpress.XtraEditors.MemoEdit();
            this.pnlIdentifierContent = new DevExpress.XtraEditors.PanelControl();
            this.lblIdentifier = new System.Windows.Forms.Label();
            this.txtIdentifier = new DevExpress.XtraEditors.TextEdit();
            this.lblIdentifierSeparator = new System.Windows.Forms.Label();
            this.pnlCurrentEditorContent = new DevExpress.XtraEditors.PanelControl();
            this.lblCurrentEditor = new System.Windows.Forms.Label();
            this.txtCurrentEditor = new DevExpress.XtraEditors.TextEdit();
            this.lblSeparatorCurrentEditor = new System.Windows.Forms.Label();
            this.pnlFileInfoContent = new DevExpress.XtraEditors.PanelControl();
            this.lblSeparatorCreationInfo = new System.Windows.Forms.Label();
            this.lblSeparatorSize = new System.Windows.Forms.Label();
            this.txtChangeDate = new DevExpress.XtraEditors.TextEdit();
            this.txtVersion = new DevExpress.XtraEditors.TextEdit();
            this.lblVersion = new System.Windows.Forms.Label();
            this.txtChanged = new DevExpress.XtraEditors.TextEdit();
            this.txtSize = new DevExpress.XtraEditors.TextEdit();
            this.lblChanged = new System.Windows.Forms.Label();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblChangeDate = new System.Windows.Forms.Label();
            this.txtCreated = new DevExpress.XtraEditors.TextEdit();
            this.lblCreationDate = new System.Windows.Forms.Label();
            this.pnlPathContent = new DevExpress.XtraEditors.PanelControl();
            this.txtPath = new DevExpress.XtraEditors.TextEdit();
            this.lblPath = new System.Windows.Forms.Label();
            this.pnlStatusAndOrder = new DevExpress.XtraEditors.PanelControl();
            this.txtOrder = new DevExpress.XtraEditors.TextEdit();
            this.lblSeparatorStatus = new System.Windows.Forms.Label();
            this.txtStatus = new DevExpress.XtraEditors.TextEdit();
            this.comboBoxStatus = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblOrder = new System.Windows.Forms.Label();
            this.pnlTypeContent = new DevExpress.XtraEditors.PanelControl();
            this.lblType = new System.Windows.Forms.Label();
            this.txtType = new DevExpress.XtraEditors.TextEdit();
            this.lblUrl = new System.Windows.Forms.Label();
            this.ubUrl = new TalbeVia.SmartControls.Url.UrlBox();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).BeginInit();
            this.pnlHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCommentContent)).BeginInit();
            this.pnlCommentContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlIdentifierContent)).BeginInit();
            this.pnlIdentifierContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCurrentEditorContent)).BeginInit();
            this.pnlCurrentEditorContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCurrentEditor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFileInfoContent)).BeginInit();
            this.pnlFileInfoContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtChangeDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVersion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChanged.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreated.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPathContent)).BeginInit();
            this.pnlPathContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlStatusAndOrder)).BeginInit();
            this.pnlStatusAndOrder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtOrder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTypeContent)).BeginInit();
            this.pnlTypeContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(308, 524);
            // 
            // lblCreated
            // 
            this.lblCreated.Location = new System.Drawing.Point(6, 99);
            this.lblCreated.Name = "lblCreated";
            this.lblCreated.Size = new System.Drawing.Size(120, 13);
            this.lblCreated.TabIndex = 0;
            this.lblCreated.Text = "lblCreated";
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(6, 15);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(120, 13);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "lblStatus";
            // 
            // lblSeparatorChangingInfo
            // 
            this.lblSeparatorChangingInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparatorChangingInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparatorChangingInfo.Enabled = false;
            this.lblSeparatorChangingInfo.Location = new System.Drawing.Point(6, 121);
            this.lblSeparatorChangingInfo.Name = "lblSeparatorChangingInfo";
            this.lblSeparatorChangingInfo.Size = new System.Drawing.Size(296, 2);
            this.lblSeparatorChangingInfo.TabIndex = 0;
            // 
            // txtCreationDate
            // 
            this.txtCreationDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreationDate.Location = new System.Drawing.Point(130, 71);
            this.txtCreationDate.Name = "txtCreationDate";
            this.txtCreationDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreationDate.Properties.ReadOnly = true;
            this.txtCreationDate.Size = new System.Drawing.Size(172, 18);
            this.txtCreationDate.TabIndex = 0;
            this.txtCreationDate.TabStop = false;
            // 
            // lblSeparatorPath
            // 
            this.lblSeparatorPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparatorPath.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparatorPath.Enabled = false;
            this.lblSeparatorPath.Location = new System.Drawing.Point(6, 4);
            this.lblSeparatorPath.Name = "lblSeparatorPath";
            this.lblSeparatorPath.Size = new System.Drawing.Size(296, 2);
            this.lblSeparatorPath.TabIndex = 5;
            // 
            // pnlHolder
            // 
            this.pnlHolder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlHolder.Controls.Add(this.pnlCommentContent);
            this.pnlHolder.Controls.Add(this.pnlIdentifierContent);
            this.pnlHolder.Controls.Add(this.pnlCurrentEditorContent);
            this.pnlHolder.Controls.Add(this.pnlFileInfoContent);
            this.pnlHolder.Controls.Add(this.pnlPathContent);
            this.pnlHolder.Controls.Add(this.pnlStatusAndOrder);
            this.pnlHolder.Controls.Add(this.pnlTypeContent);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Margin = new System.Windows.Forms.Padding(0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(308, 524);
            this.pnlHolder.TabIndex = 1;
            this.pnlHolder.Visible = false;
            // 
            // pnlCommentContent
            // 
            this.pnlCommentContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlCommentContent.Controls.Add(this.lblSeparatorComment);
            this.pnlCommentContent.Controls.Add(this.lblComment);
            this.pnlCommentContent.Controls.Add(this.txtComment);
            this.pnlCommentContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCommentContent.Location = new System.Drawing.Point(0, 368);
            this.pnlCommentContent.Margin = new System.Windows.Forms.Padding(0);
            this.pnlCommentContent.Name = "pnlCommentContent";
            this.pnlCommentContent.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlCommentContent.Size = new System.Drawing.Size(308, 156);
            this.pnlCommentContent.TabIndex = 38;
            // 
            // lblSeparatorComment
            // 
            this.lblSeparatorComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparatorComment.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparatorComment.Enabled = false;
            this.lblSeparatorComment.Location = new System.Drawing.Point(6, 6);
            this.lblSeparatorComment.Name = "lblSeparatorComment";
            this.lblSeparatorComment.Size = new System.Drawing.Size(296, 2);
            this.lblSeparatorComment.TabIndex = 35;
            // 
            // lblComment
            // 
            this.lblComment.Location = new System.Drawing.Point(6, 14);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(120, 13);
            this.lblComment.TabIndex = 32;
            this.lblComment.Text = "lblComment";
            // 
            // txtComment
            // 
            this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComment.Location = new System.Drawing.Point(6, 30);
            this.txtComment.Margin = new System.Windows.Forms.Padding(0);
            this.txtComment.Name = "txtComment";
            this.txtComment.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtComment.Properties.MaxLength = 4000;
            this.txtComment.Properties.ReadOnly = true;
            this.txtComment.Size = new System.Drawing.Size(296, 116);
            this.txtComment.TabIndex = 33;
            this.txtComment.TabStop = false;
            // 
            // pnlIdentifierContent
            // 
            this.pnlIdentifierContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlIdentifierContent.Controls.Add(this.ubUrl);
            this.pnlIdentifierContent.Controls.Add(this.lblUrl);
            this.pnlIdentifierContent.Controls.Add(this.lblIdentifier);
            this.pnlIdentifierContent.Controls.Add(this.txtIdentifier);
            this.pnlIdentifierContent.Controls.Add(this.lblIdentifierSeparator);
            this.pnlIdentifierContent.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlIdentifierContent.Location = new System.Drawing.Point(0, 311);
            this.pnlIdentifierContent.Name = "pnlIdentifierContent";
            this.pnlIdentifierContent.Size = new System.Drawing.Size(308, 57);
            this.pnlIdentifierContent.TabIndex = 40;
            // 
            // lblIdentifier
            // 
            this.lblIdentifier.Location = new System.Drawing.Point(6, 40);
            this.lblIdentifier.Name = "lblIdentifier";
            this.lblIdentifier.Size = new System.Drawing.Size(120, 13);
            this.lblIdentifier.TabIndex = 30;
            this.lblIdentifier.Text = "lblIdentifier";
            // 
            // txtIdentifier
            // 
            this.txtIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIdentifier.Location = new System.Drawing.Point(130, 37);
            this.txtIdentifier.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.txtIdentifier.Name = "txtIdentifier";
            this.txtIdentifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIdentifier.Properties.ReadOnly = true;
            this.txtIdentifier.Size = new System.Drawing.Size(172, 18);
            this.txtIdentifier.TabIndex = 1;
            this.txtIdentifier.TabStop = false;
            // 
            // lblIdentifierSeparator
            // 
            this.lblIdentifierSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIdentifierSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIdentifierSeparator.Enabled = false;
            this.lblIdentifierSeparator.Location = new System.Drawing.Point(6, 6);
            this.lblIdentifierSeparator.Name = "lblIdentifierSeparator";
            this.lblIdentifierSeparator.Size = new System.Drawing.Size(296, 2);
            this.lblIdentifierSeparator.TabIndex = 34;
            // 
            // pnlCurrentEditorContent
            // 
            this.pnlCurrentEditorContent.AutoSize = true;
            this.pnlCurrentEditorContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlCurrentEditorContent.Controls.Add(this.lblCurrentEditor);
            this.pnlCurrentEditorContent.Controls.Add(this.txtCurrentEditor);
            this.pnlCurrentEditorContent.Controls.Add(this.lblSeparatorCurrentEditor);
            this.pnlCurrentEditorContent.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCurrentEditorContent.Location = new System.Drawing.Point(0, 280);
            this.pnlCurrentEditorContent.Name = "pnlCurrentEditorContent";
            this.pnlCurrentEditorContent.Size = new System.Drawing.Size(308, 31);
            this.pnlCurrentEditorContent.TabIndex = 39;
            // 
            // lblCurrentEditor
            // 
            this.lblCurrentEditor.Location = new System.Drawing.Point(6, 16);
            this.lblCurrentEditor.Name = "lblCurrentEditor";
            this.lblCurrentEditor.Size = new System.Drawing.Size(120, 13);
            this.lblCurrentEditor.TabIndex = 30;
            this.lblCurrentEditor.Text = "lblCurrentEditor";
            // 
            // txtCurrentEditor
            // 
            this.txtCurrentEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCurrentEditor.Location = new System.Drawing.Point(130, 13);
            this.txtCurrentEditor.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.txtCurrentEditor.Name = "txtCurrentEditor";
            this.txtCurrentEditor.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCurrentEditor.Properties.ReadOnly = true;
            this.txtCurrentEditor.Size = new System.Drawing.Size(172, 18);
            this.txtCurrentEditor.TabIndex = 31;
            this.txtCurrentEditor.TabStop = false;
            // 
            // lblSeparatorCurrentEditor
            // 
            this.lblSeparatorCurrentEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparatorCurrentEditor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparatorCurrentEditor.Enabled = false;
            this.lblSeparatorCurrentEditor.Location = new System.Drawing.Point(6, 6);
            this.lblSeparatorCurrentEditor.Name = "lblSeparatorCurrentEditor";
            this.lblSeparatorCurrentEditor.Size = new System.Drawing.Size(296, 2);
            this.lblSeparatorCurrentEditor.TabIndex = 34;
            // 
            // pnlFileInfoContent
            // 
            this.pnlFileInfoContent.AutoSize = true;
            this.pnlFileInfoContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFileInfoContent.Controls.Add(this.lblSeparatorCreationInfo);
            this.pnlFileInfoContent.Controls.Add(this.lblSeparatorSize);
            this.pnlFileInfoContent.Controls.Add(this.txtChangeDate);
            this.pnlFileInfoContent.Controls.Add(this.txtVersion);
            this.pnlFileInfoContent.Controls.Add(this.lblVersion);
            this.pnlFileInfoContent.Controls.Add(this.txtChanged);
            this.pnlFileInfoContent.Controls.Add(this.txtSize);
            this.pnlFileInfoContent.Controls.Add(this.lblChanged);
            this.pnlFileInfoContent.Controls.Add(this.lblSize);
            this.pnlFileInfoContent.Controls.Add(this.lblCreated);
            this.pnlFileInfoContent.Controls.Add(this.lblChangeDate);
            this.pnlFileInfoContent.Controls.Add(this.txtCreated);
            this.pnlFileInfoContent.Controls.Add(this.txtCreationDate);
            this.pnlFileInfoContent.Controls.Add(this.lblSeparatorChangingInfo);
            this.pnlFileInfoContent.Controls.Add(this.lblCreationDate);
            this.pnlFileInfoContent.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFileInfoContent.Location = new System.Drawing.Point(0, 109);
            this.pnlFileInfoContent.Name = "pnlFileInfoContent";
            this.pnlFileInfoContent.Size = new System.Drawing.Size(308, 171);
            this.pnlFileInfoContent.TabIndex = 39;
            // 
            // lblSeparatorCreationInfo
            // 
            this.lblSeparatorCreationInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparatorCreationInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparatorCreationInfo.Enabled = false;
            this.lblSeparatorCreationInfo.Location = new System.Drawing.Point(6, 64);
            this.lblSeparatorCreationInfo.Name = "lblSeparatorCreationInfo";
            this.lblSeparatorCreationInfo.Size = new System.Drawing.Size(296, 2);
            this.lblSeparatorCreationInfo.TabIndex = 29;
            // 
            // lblSeparatorSize
            // 
            this.lblSeparatorSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparatorSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparatorSize.Enabled = false;
            this.lblSeparatorSize.Location = new System.Drawing.Point(6, 6);
            this.lblSeparatorSize.Name = "lblSeparatorSize";
            this.lblSeparatorSize.Size = new System.Drawing.Size(296, 2);
            this.lblSeparatorSize.TabIndex = 29;
            // 
            // txtChangeDate
            // 
            this.txtChangeDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChangeDate.Location = new System.Drawing.Point(130, 128);
            this.txtChangeDate.Name = "txtChangeDate";
            this.txtChangeDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChangeDate.Properties.ReadOnly = true;
            this.txtChangeDate.Size = new System.Drawing.Size(172, 18);
            this.txtChangeDate.TabIndex = 13;
            this.txtChangeDate.TabStop = false;
            // 
            // txtVersion
            // 
            this.txtVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtVersion.Location = new System.Drawing.Point(130, 39);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtVersion.Properties.ReadOnly = true;
            this.txtVersion.Size = new System.Drawing.Size(172, 18);
            this.txtVersion.TabIndex = 33;
            this.txtVersion.TabStop = false;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(6, 42);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(120, 13);
            this.lblVersion.TabIndex = 32;
            this.lblVersion.Text = "lblVersion";
            // 
            // txtChanged
            // 
            this.txtChanged.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChanged.Location = new System.Drawing.Point(130, 153);
            this.txtChanged.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.txtChanged.Name = "txtChanged";
            this.txtChanged.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChanged.Properties.ReadOnly = true;
            this.txtChanged.Size = new System.Drawing.Size(172, 18);
            this.txtChanged.TabIndex = 16;
            this.txtChanged.TabStop = false;
            // 
            // txtSize
            // 
            this.txtSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSize.Location = new System.Drawing.Point(130, 13);
            this.txtSize.Name = "txtSize";
            this.txtSize.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtSize.Properties.ReadOnly = true;
            this.txtSize.Size = new System.Drawing.Size(172, 18);
            this.txtSize.TabIndex = 31;
            this.txtSize.TabStop = false;
            // 
            // lblChanged
            // 
            this.lblChanged.Location = new System.Drawing.Point(6, 156);
            this.lblChanged.Name = "lblChanged";
            this.lblChanged.Size = new System.Drawing.Size(120, 13);
            this.lblChanged.TabIndex = 14;
            this.lblChanged.Text = "lblChanged";
            // 
            // lblSize
            // 
            this.lblSize.Location = new System.Drawing.Point(6, 16);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(120, 13);
            this.lblSize.TabIndex = 30;
            this.lblSize.Text = "lblSize";
            // 
            // lblChangeDate
            // 
            this.lblChangeDate.Location = new System.Drawing.Point(6, 131);
            this.lblChangeDate.Name = "lblChangeDate";
            this.lblChangeDate.Size = new System.Drawing.Size(120, 13);
            this.lblChangeDate.TabIndex = 12;
            this.lblChangeDate.Text = "lblChangeDate";
            // 
            // txtCreated
            // 
            this.txtCreated.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreated.Location = new System.Drawing.Point(130, 96);
            this.txtCreated.Name = "txtCreated";
            this.txtCreated.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreated.Properties.ReadOnly = true;
            this.txtCreated.Size = new System.Drawing.Size(172, 18);
            this.txtCreated.TabIndex = 0;
            this.txtCreated.TabStop = false;
            // 
            // lblCreationDate
            // 
            this.lblCreationDate.Location = new System.Drawing.Point(6, 74);
            this.lblCreationDate.Name = "lblCreationDate";
            this.lblCreationDate.Size = new System.Drawing.Size(120, 13);
            this.lblCreationDate.TabIndex = 0;
            this.lblCreationDate.Text = "lblCreationDate";
            // 
            // pnlPathContent
            // 
            this.pnlPathContent.AutoSize = true;
            this.pnlPathContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlPathContent.Controls.Add(this.txtPath);
            this.pnlPathContent.Controls.Add(this.lblPath);
            this.pnlPathContent.Controls.Add(this.lblSeparatorPath);
            this.pnlPathContent.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPathContent.Location = new System.Drawing.Point(0, 80);
            this.pnlPathContent.Name = "pnlPathContent";
            this.pnlPathContent.Size = new System.Drawing.Size(308, 29);
            this.pnlPathContent.TabIndex = 39;
            // 
            // txtPath
            // 
            this.txtPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPath.Location = new System.Drawing.Point(130, 11);
            this.txtPath.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.txtPath.Name = "txtPath";
            this.txtPath.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtPath.Properties.ReadOnly = true;
            this.txtPath.Size = new System.Drawing.Size(172, 18);
            this.txtPath.TabIndex = 38;
            this.txtPath.TabStop = false;
            // 
            // lblPath
            // 
            this.lblPath.Location = new System.Drawing.Point(6, 16);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(120, 13);
            this.lblPath.TabIndex = 37;
            this.lblPath.Text = "lblPath";
            // 
            // pnlStatusAndOrder
            // 
            this.pnlStatusAndOrder.AutoSize = true;
            this.pnlStatusAndOrder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlStatusAndOrder.Controls.Add(this.txtOrder);
            this.pnlStatusAndOrder.Controls.Add(this.lblSeparatorStatus);
            this.pnlStatusAndOrder.Controls.Add(this.txtStatus);
            this.pnlStatusAndOrder.Controls.Add(this.comboBoxStatus);
            this.pnlStatusAndOrder.Controls.Add(this.lblOrder);
            this.pnlStatusAndOrder.Controls.Add(this.lblStatus);
            this.pnlStatusAndOrder.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlStatusAndOrder.Location = new System.Drawing.Point(0, 24);
            this.pnlStatusAndOrder.Name = "pnlStatusAndOrder";
            this.pnlStatusAndOrder.Size = new System.Drawing.Size(308, 56);
            this.pnlStatusAndOrder.TabIndex = 39;
            // 
            // txtOrder
            // 
            this.txtOrder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOrder.Location = new System.Drawing.Point(130, 38);
            this.txtOrder.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.txtOrder.Name = "txtOrder";
            this.txtOrder.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtOrder.Properties.Mask.EditMask = "n0";
            this.txtOrder.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtOrder.Properties.MaxLength = 6;
            this.txtOrder.Properties.ReadOnly = true;
            this.txtOrder.Size = new System.Drawing.Size(172, 18);
            this.txtOrder.TabIndex = 39;
            // 
            // lblSeparatorStatus
            // 
            this.lblSeparatorStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSeparatorStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparatorStatus.Enabled = false;
            this.lblSeparatorStatus.Location = new System.Drawing.Point(4, 4);
            this.lblSeparatorStatus.Name = "lblSeparatorStatus";
            this.lblSeparatorStatus.Size = new System.Drawing.Size(300, 2);
            this.lblSeparatorStatus.TabIndex = 36;
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStatus.Location = new System.Drawing.Point(130, 10);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtStatus.Properties.ReadOnly = true;
            this.txtStatus.Size = new System.Drawing.Size(172, 18);
            this.txtStatus.TabIndex = 38;
            this.txtStatus.TabStop = false;
            this.txtStatus.Visible = false;
            // 
            // comboBoxStatus
            // 
            this.comboBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxStatus.Enabled = false;
            this.comboBoxStatus.Location = new System.Drawing.Point(130, 10);
            this.comboBoxStatus.Name = "comboBoxStatus";
            this.comboBoxStatus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxStatus.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboBoxStatus.Size = new System.Drawing.Size(172, 20);
            this.comboBoxStatus.TabIndex = 37;
            this.comboBoxStatus.TabStop = false;
            // 
            // lblOrder
            // 
            this.lblOrder.Location = new System.Drawing.Point(6, 41);
            this.lblOrder.Name = "lblOrder";
            this.lblOrder.Size = new System.Drawing.Size(120, 13);
            this.lblOrder.TabIndex = 22;
            this.lblOrder.Text = "lblOrder";
            // 
            // pnlTypeContent
            // 
            this.pnlTypeContent.AutoSize = true;
            this.pnlTypeContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlTypeContent.Controls.Add(this.lblType);
            this.pnlTypeContent.Controls.Add(this.txtType);
            this.pnlTypeContent.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTypeContent.Location = new System.Drawing.Point(0, 0);
            this.pnlTypeContent.Name = "pnlTypeContent";
            this.pnlTypeContent.Size = new System.Drawing.Size(308, 24);
            this.pnlTypeContent.TabIndex = 37;
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(6, 9);
            this.lblType.MaximumSize = new System.Drawing.Size(120, 0);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(120, 13);
            this.lblType.TabIndex = 19;
            this.lblType.Text = "lblType";
            // 
            // txtType
            // 
            this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtType.Location = new System.Drawing.Point(130, 6);
            this.txtType.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.txtType.Name = "txtType";
            this.txtType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtType.Properties.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(172, 18);
            this.txtType.TabIndex = 18;
            this.txtType.TabStop = false;
            // 
            // lblUrl
            // 
            this.lblUrl.Location = new System.Drawing.Point(6, 16);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(120, 13);
            this.lblUrl.TabIndex = 35;
            this.lblUrl.Text = "lblUrl";
            // 
            // ubUrl
            // 
            this.ubUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ubUrl.Location = new System.Drawing.Point(130, 13);
            this.ubUrl.Name = "ubUrl";
            this.ubUrl.Size = new System.Drawing.Size(172, 18);
            this.ubUrl.TabIndex = 0;
            this.ubUrl.TabStop = false;
            // 
            // FilePropGeneral
            // 
            this.Controls.Add(this.pnlHolder);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "FilePropGeneral";
            this.Size = new System.Drawing.Size(308, 524);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).EndInit();
            this.pnlHolder.ResumeLayout(false);
            this.pnlHolder.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCommentContent)).EndInit();
            this.pnlCommentContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlIdentifierContent)).EndInit();
            this.pnlIdentifierContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlCurrentEditorContent)).EndInit();
            this.pnlCurrentEditorContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtCurrentEditor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFileInfoContent)).EndInit();
            this.pnlFileInfoContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtChangeDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVersion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChanged.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreated.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlPathContent)).EndInit();
            this.pnlPathContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlStatusAndOrder)).EndInit();
            this.pnlStatusAndOrder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtOrder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTypeContent)).EndInit();
            this.pnlTypeContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
