/*
 * A WinForms tab that shows a document's general properties and writes the name, comment and
 * registration number back to its attributes. Connect loads the JournalName attribute and then
 * hands over to the base class. DisplayData fills read-only fields from the Document's attributes,
 * reloads the journal's RIGHTS list and attaches a spell checker to the comment box. BeginEdit
 * unlocks the registration number and comment only where the journal grants the matching right,
 * and EndEdit locks them again. ValidateControl reloads the rights and checks them before
 * ApplyChanges stores the three values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;
using DevExpress.XtraSpellChecker;
using TalbeVia.Repository;
using System.Drawing;
using DevExpress.XtraEditors.Controls;
using TalbeVia.GuiBase.Fields;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Вкладочка "Общее".
    /// </summary>
    public class DocPropGeneralTab : ProcessorView
    {
        #region Поля

        /// <summary>
        /// One logger for the whole class, named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Right code passed to Journal.CheckRight to allow editing the registration number.
        /// </summary>
        private const long RightDocumentChangeNumber = 549;
        /// <summary>
        /// Right code passed to Journal.CheckRight to allow editing the comment (Annotation) of
        /// documents in the journal.
        /// </summary>
        private const long RightDocumentChangeCommentsInJournalCards = 514;
		private DevExpress.XtraEditors.TextEdit txtContainsData;
		private System.Windows.Forms.Label lblContainFiles;
		private DevExpress.XtraEditors.TextEdit txtType;
		private System.Windows.Forms.Label lblFlexibleCard;
		private System.Windows.Forms.Label lblTopSeparator;
		private DevExpress.XtraEditors.TextEdit txtName;
		private System.Windows.Forms.Label lblBottomSeparator;
		private DevExpress.XtraEditors.TextEdit txtCreationDate;
		private DevExpress.XtraEditors.TextEdit txtJournal;
		private System.Windows.Forms.Label lblJournal;
		private System.Windows.Forms.Label lblJournalSepararor;
		private System.Windows.Forms.Label lblRegNum;
		private DevExpress.XtraEditors.TextEdit txtRegNum;
		private System.Windows.Forms.Label lblRegDate;
		private DevExpress.XtraEditors.TextEdit txtRegDate;
		private System.Windows.Forms.Label lbTypelSeparator;
		private System.Windows.Forms.Panel pnlHolder;
		private System.Windows.Forms.Label lblCreationDate;
		private DevExpress.XtraEditors.TextEdit txtCreated;
		private System.Windows.Forms.Label lblChanged;
        private DevExpress.XtraEditors.TextEdit txtChangeDate;
		private System.Windows.Forms.Label lblChangeDate;
		private System.Windows.Forms.Label lblType;
		private DevExpress.XtraEditors.TextEdit txtDocType;
		private System.Windows.Forms.Label lblContainsSeparator;
		private System.Windows.Forms.PictureBox imgType;
		private System.Windows.Forms.Label lblObjectType;
		private System.Windows.Forms.Label lblChangeSeparator;
        private System.Windows.Forms.Label lblComment;
        private DevExpress.XtraEditors.MemoEdit txtComment;
        private System.Windows.Forms.Label lblSepLife;
        private System.Windows.Forms.Label lblDocumentState;
        private System.Windows.Forms.ComboBox cboLifeCycle;
        private DevExpress.XtraEditors.TextEdit txtChanged;
        private System.Windows.Forms.Label lblDelSeparator;
        private DevExpress.XtraEditors.TextEdit txtDeletedBy;
        private System.Windows.Forms.Label lblDeletedBy;
        private DevExpress.XtraEditors.TextEdit txtDeleteDate;
        private System.Windows.Forms.Label lblDeleteDate;
        private System.Windows.Forms.Panel pnlComment;
        private System.Windows.Forms.Panel pnlDeletedProps;
        private System.Windows.Forms.Panel pnlCommonProps;
        private System.Windows.Forms.Label lblCreated;
        private System.Windows.Forms.Panel pnlIdentifier;
        private System.Windows.Forms.Label lblIdentifier;
        private System.Windows.Forms.Label lblIdentifierSeparator;
        private DevExpress.XtraEditors.TextEdit txtIdentifier;
        private TalbeVia.SmartControls.Url.UrlBox ubUrl;
        private Label lblUrl;

		#endregion

        /// <summary>
        /// Загружает информацию.
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                log.Debug("Свойство LoadMode, get");
                return "AllAttributes";
            }
        }

        protected override LoadSchema LoadSchema
        {
            get
            {
                // A common-class instruction folder also needs its SUBFOLDERS, CreateDateTime and
                // Creator; any other object gets only the base attribute group.
                return (InstructionFolder.IsFolderOfClass(DisplayedObject, InstructionConstants.FolderClass.Common)) ?
                    new LoadSchema("INSTRUCTIONFOLDER", GroupAttributes.Base,
                                    new string[] {"SUBFOLDERS", "CreateDateTime", "Creator" }, null, null, null)
                                    :
                                    new LoadSchema(GroupAttributes.Base);
            }
        }

        protected override Control DataControl
        {
            get
            {
                // pnlHolder contains all four sub-panels, so this one panel stands for the whole
                // data area.
                return pnlHolder;
            }
        }


        #region КОНСТРУКТОР

        /// <summary>
        /// КОНСТРУКТОР.
        /// </summary>
        public DocPropGeneralTab()
        {
            log.Debug("Конструктор, вход");
            // InitializeComponent must run first so the fields used below exist. The lines after
            // it move every control in the registration, creation and change rows up 37 pixels,
            // closing the row taken by the hidden life-cycle controls (cboLifeCycle,
            // lblDocumentState, lblSepLife). For example, lblRegNum moves from Y 223 to 186, just
            // under lblContainsSeparator at 179.
            InitializeComponent();
            //
            // MOVED
            //
            lblRegNum.Location=new Point(lblRegNum.Location.X,lblRegNum.Location.Y-37);
            txtRegNum.Location=new Point(txtRegNum.Location.X,txtRegNum.Location.Y-37);
            lblRegDate.Location=new Point(lblRegDate.Location.X,lblRegDate.Location.Y-37);
            txtRegDate.Location=new Point(txtRegDate.Location.X,txtRegDate.Location.Y-37);
            lbTypelSeparator.Location=new Point(lbTypelSeparator.Location.X,lbTypelSeparator.Location.Y-37);
            lblCreationDate.Location=new Point(lblCreationDate.Location.X,lblCreationDate.Location.Y-37);
            txtCreationDate.Location=new Point(txtCreationDate.Location.X,txtCreationDate.Location.Y-37);
            lblCreated.Location=new Point(lblCreated.Location.X,lblCreated.Location.Y-37);
            txtCreated.Location=new Point(txtCreated.Location.X,txtCreated.Location.Y-37);
            lblBottomSeparator.Location=new Point(lblBottomSeparator.Location.X,lblBottomSeparator.Location.Y-37);
            lblChangeDate.Location=new Point(lblChangeDate.Location.X,lblChangeDate.Location.Y-37);
            txtChangeDate.Location=new Point(txtChangeDate.Location.X,txtChangeDate.Location.Y-37);
            lblChanged.Location=new Point(lblChanged.Location.X,lblChanged.Location.Y-37);
            txtChanged.Location=new Point(txtChanged.Location.X,txtChanged.Location.Y-37);
            lblChangeSeparator.Location=new Point(lblChangeSeparator.Location.X,lblChangeSeparator.Location.Y-37);

            // The common panel shrinks by the same 37 pixels (393 to 356), and the panels below it
            // are moved up to match.
            pnlCommonProps.Size=new Size(pnlCommonProps.Size.Width,pnlCommonProps.Size.Height-37);
            pnlDeletedProps.Location=new Point(pnlDeletedProps.Location.X,pnlDeletedProps.Location.Y - 37);
            pnlIdentifier.Location = new Point(pnlIdentifier.Location.X, pnlIdentifier.Location.Y - 37);
            pnlComment.Location=new Point(pnlComment.Location.X,pnlComment.Location.Y - 37);

            // The tab starts with no object, so nothing is shown until one is connected.
            DisplayedObject = null;
 
            log.Debug("Конструктор, выход");
        }

        #endregion

        /// <summary>
        /// JournalName is not part of the base group, so it is loaded into the current object
        /// before the base connect; DisplayData reads it for txtJournal.
        /// </summary>
        protected override void Connect(IDocumentViewDocument displayedObject)
        {
            ((ILoadable)DisplayedObject).LoadGeneric(GroupAttributes.Base, new[] { "JournalName" });

            base.Connect(displayedObject);
        }

        #region Методы

        /// <summary>
        /// Отображает данные.
        /// </summary>
        protected override void DisplayData()
        {
            log.Debug("Метод DisplayData, вход");
            // A null object or one that is not a Document leaves every field as it was.
            if (!(DisplayedObject is Document))
                return;
            Document displayedDocument = (Document)DisplayedObject;

            lblObjectType.Text = GetDocumentType(displayedDocument);
            imgType.Image = GetDocumentTypeImage(displayedDocument);

            //Атрибуты
            txtName.Text=displayedDocument.Attributes.GetString("Name");
            // The type text shown in the header is reused, so the header and this field always
            // match.
            txtDocType.Text = lblObjectType.Text;
            txtType.Text = displayedDocument.Attributes.GetString("CardType");
            txtJournal.Text = displayedDocument.Attributes.GetString("JournalName");
            // Shows the number of attached files, not their names.
            txtContainsData.Text = displayedDocument.Files.Count.ToString();
            txtRegNum.Text = displayedDocument.RegistrationNumber;
            // The short date format follows the current culture.
            txtRegDate.Text = displayedDocument.RegistrationDate.ToShortDateString();
            //Даты создания изменения удаления
            txtCreationDate.Text = displayedDocument.Attributes.GetShortDateTimeString("CreateDateTime");
            txtCreated.Text = displayedDocument.Attributes.GetString("Creator");
            txtChangeDate.Text = displayedDocument.Attributes.GetShortDateTimeString("LastEditDate");
            txtChanged.Text = displayedDocument.Attributes.GetString("LastEditor");
            txtDeleteDate.Text = displayedDocument.Attributes.GetShortDateTimeString("DeleteDate");
            txtDeletedBy.Text = displayedDocument.Attributes.GetString("DeletedByUser");

            ubUrl.InitializeByBusinessObject(displayedDocument);
            // The numeric ID is read with GetLong and shown as plain digits.
            txtIdentifier.Text = displayedDocument.Attributes.GetLong("ID").ToString();

            txtComment.Text = displayedDocument.Attributes.GetString("Annotation");
            // Looks up the repository definition of Annotation for this entity to get its declared
            // length.
            IAttribute attr =
            TalbeVia.Repository.IRepositoryManagerExtender.GetAttribute(SessionContext.CurrentContext.RepositoryManager, displayedDocument.EntityName, "Annotation");
            // Only a positive length replaces the designer's MaxLength of 4000. For example, a
            // length of 2000 limits the comment to 2000 characters, while 0 keeps the limit at
            // 4000.
            if (attr.Length>0)
                ((DevExpress.XtraEditors.Repository.RepositoryItemTextEdit)txtComment.Properties).MaxLength=attr.Length;
            
            ((ILoadable)((IObjectListContainer)displayedDocument.Journal)["RIGHTS"]).Load("RIGHTS");

            // The RIGHTS list loaded just above is what CheckRight reads when BeginEdit later
            // decides which fields to unlock.
            FillLifeCycle();
            
            // The deletion date and user are shown only for documents marked as logically deleted.
            pnlDeletedProps.Visible = displayedDocument.IsLogicalDeleted;

            // The base display runs only after every field has been filled.
            base.DisplayData();

            SpellCheckerHelper.Instance.RegisterType(typeof(DevExpress.XtraEditors.MemoEdit), SpellCheckerHelper.SpellCheckerControlType.MemoEdit);
            // DisplayData runs again on each ObjectChanged, so every call creates a new list of
            // checkers. Each checker goes into ToDispose and is released with the control.
            spellCheckers = SpellCheckerHelper.Instance.InitSpellCheckingForControls(new List<Control>() { txtComment } );
            if (spellCheckers != null && spellCheckers.Count > 0)
            {
                spellCheckers.ForEach(p => ToDispose.Add(p));
            }
            log.Debug("Метод DisplayData, выход");
        }

        /// <summary>
        /// Формиует строку, отображающую тип документа - проекта, курьерки и т.д.
        /// </summary>
        /// <returns></returns>
        private static string GetDocumentType(IDocument document)
        {
            // Projects and ordinary documents use different resource keys in BusinessObjectsGroup.
            string stringConstant = (document.IsProject) ? "DocumentProject" : "Document";
            return TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", stringConstant);

        }

        /// <summary>
        /// Возвращает изображение в овисимостри от типа объекта - проекта, курьерки и т.д.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private static Image GetDocumentTypeImage(IDocument document)
        {
            // The icon is requested at 32x32, the size of imgType.
            string stringIconName = (document.IsProject) ? "icon_proj_doc" : "icon_doc";
            return TalbeViaResourceManager.Instance.GetImage(
                                                           "FormsGroup",
                                                           stringIconName, new System.Drawing.Size(32, 32));
            
        }

        private void FillLifeCycle()
        {
        }

        /// <summary>
        /// Обработка уведомления.
        /// </summary>
        /// <param name="members">Коллекция измененных атрибутов.</param>
        protected override void ObjectChanged(IList<IDataMember> members)
        {
            // The base class must handle the notification first.
            base.ObjectChanged(members);        //необходимо вызывать методы предка
            // IsDisplaying stops a change raised during DisplayData from starting a second, nested
            // display.
            if (!IsDisplaying)
            {
                DisplayData();
            }
        }

        #endregion

        #region IDocumentPropView implementattion

        /// <summary>
        /// Переводит представление в состояние "Режим редактирования".
        /// </summary>
        public override void BeginEdit()
        {
            // The comment is first made writable so the spell checker can check it. SetReadOnly
            // below may lock it again if the user lacks the comment right.
            txtComment.Properties.ReadOnly = false;
            if (spellCheckers != null)
                if(spellCheckers.Count>0)
                    spellCheckers[0].Check(txtComment);
            //выключаем-включаем регистрационные данные, на основании прав пользователя в журнале
            bool acessRegNum = IsUserHasRightToChangeNumber();
            // The registration number is editable only with right 549; SetReadOnly also shows a
            // border when the field is editable.
            this.SetReadOnly(this.txtRegNum, !acessRegNum);
            //выключаем-включаем комментарий, на основании прав пользователя в журнале
            bool acessComment = IsUserHasRightToJournalEditing();
            this.SetReadOnly(this.txtComment, !acessComment);
        }
        
        /// <summary>
        /// Помещает представление в состояние "Просмотр".
        /// </summary>
        public override void EndEdit()
        {
            // Only the ReadOnly flag of the comment is reset, so its border stays as BeginEdit
            // left it. The registration number goes through SetReadOnly, which removes its border
            // again.
            txtComment.Properties.ReadOnly = true;
            //Только регистрационные данные надо отключить в конце редактирования
            this.SetReadOnly(this.txtRegNum, true);            
        }

        /// <summary>
        /// Read-only editors lose their border and, if they are button edits, their buttons, so
        /// locked fields look like plain text.
        /// </summary>
        private void SetReadOnly(DevExpress.XtraEditors.BaseEdit edit, bool isReadOnly)
        {
            edit.Properties.ReadOnly = isReadOnly;
            edit.Properties.BorderStyle = isReadOnly ? BorderStyles.NoBorder : BorderStyles.Default;

            var buttonEdit = edit.Properties as DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit;
            if (buttonEdit != null)
            {
                foreach (EditorButton btn in buttonEdit.Buttons)
                {
                    btn.Visible = !isReadOnly;  // если поле "только для чтения" - убираем кнопочку у этого поля
                }
            }

        }

        /// <summary>
        /// Выполняет проверку данных, отображенных в контроле.
        /// </summary>
        /// <returns>true, если данные корректны.</returns>
        public override bool ValidateControl()
        {
            // A name made only of spaces counts as empty. The warning comes from resources and
            // focus moves to the name box.
            if (txtName.Text.Trim() == string.Empty)    //пустое имя недопустимо
            {
                ResourceMessageBox.Show(this, "errNoDocName", "captionWarning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtName.Focus();                        //делаем фокус на поле ввода имени
                return false;
            }

            //Если изменили регистерный номер или комментарий - проверяем права. Если нет прав - возвращаем изначальные значения.
            bool isCahngeRegNum = ((IBusinessObject)DisplayedObject).Attributes.GetString("RegistrationNumber") != txtRegNum.Text;
            bool isCahngeComment = ((IBusinessObject)DisplayedObject).Attributes.GetString("Annotation") != txtComment.Text;

            //Если изменили значения регистерного номер или комментарий - перезачитаем права, что бы проверить их не грохнул ли кто-то на сервере)
            if (isCahngeComment || isCahngeRegNum)
                ((ILoadable)((IObjectListContainer)((Document)DisplayedObject).Journal)["RIGHTS"]).Load("RIGHTS");

            // Rights are reloaded from the server just above, and only when one of the two fields
            // differs from the stored attribute, so a right removed since BeginEdit is still
            // caught. A refused change puts the stored value back in the box, locks it and fails
            // validation. The registration number is checked first, so if both changes are refused
            // only its error is shown and the comment keeps its edited text.
            if (isCahngeRegNum && !IsUserHasRightToChangeNumber())
            {
                txtRegNum.Text = ((IBusinessObject)DisplayedObject).Attributes.GetString("RegistrationNumber");
                SetReadOnly(txtRegNum, true);
                ResourceMessageBox.ShowError(this, "errDocumentChangeNumber");
                return false;
            }
            if (isCahngeComment && !IsUserHasRightToJournalEditing())
            {
                txtComment.Text = ((IBusinessObject)DisplayedObject).Attributes.GetString("Annotation");
                SetReadOnly(txtComment, true);
                ResourceMessageBox.ShowError(this, "errDocumentChangeComment");
                return false;
            }
            
            // Valid when the name is non-blank and every changed restricted field is backed by a
            // current right.
            return true;
        }

        /// <summary>
        /// Проверяет изменения, внесенные пользователем.
        /// </summary>
        /// <returns>true, если были изменения.</returns>
        public override bool HasChanges()
        {
            // Reports a change when any of the three fields that ApplyChanges writes differs from
            // its stored attribute.
            return ((IBusinessObject)DisplayedObject).Attributes.GetString("Name") != txtName.Text || 
                   ((IBusinessObject)DisplayedObject).Attributes.GetString("Annotation") != txtComment.Text || 
                   ((IBusinessObject)DisplayedObject).Attributes.GetString("RegistrationNumber") != txtRegNum.Text;
        }

        /// <summary>
        /// Сохраняет данные в БД.
        /// </summary>
        public override void ApplyChanges()
        {
            
            ((IBusinessObject)DisplayedObject).Attributes["Name"] = txtName.Text;
            ((IBusinessObject)DisplayedObject).Attributes["Annotation"] = txtComment.Text;
            ((IBusinessObject)DisplayedObject).Attributes["RegistrationNumber"] = txtRegNum.Text;
        }

        #endregion

        /// <summary>
        /// Есть ли у текущего пользователя право менять телом карточки регистрационный номер документа/преккта (через "Иное")
        /// </summary>
        /// <returns>bool</returns>
        private bool IsUserHasRightToChangeNumber()
        {
            // Any object that is not a Document is treated as having no right.
            bool result = false;
            Document doc = DisplayedObject as Document;
            if (doc != null)
            {
                // CheckRight reads the RIGHTS list of the journal loaded in DisplayData or
                // ValidateControl.
                result = doc.Journal.CheckRight(RightDocumentChangeNumber);
            }
            return result;
        }

        /// <summary>
        /// Есть ли у текущего пользователя право менять комментарии в картрочка документов этого журнала (через "Иное")
        /// </summary>
        /// <returns>bool</returns>
        private bool IsUserHasRightToJournalEditing()
        {
            bool result = false;
            Document doc = DisplayedObject as Document;
            // A missing journal also yields false.
            if (doc != null && doc.Journal != null)
            {
                result = doc.Journal.CheckRight(RightDocumentChangeCommentsInJournalCards);
            }
            return result;
        }

        #region InitializeComponent

        /// <summary>
        /// Designer layout: pnlHolder fills the tab and holds four panels. pnlComment is added
        /// first and pnlCommonProps last, so WinForms docks the common, deleted and identifier
        /// panels at the top in that order, and the comment panel fills the remaining space.
        /// pnlHolder starts hidden and is brought in front of the base class's lblNoElements.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtContainsData = new DevExpress.XtraEditors.TextEdit();
            this.lblContainFiles = new System.Windows.Forms.Label();
            this.txtType = new DevExpress.XtraEditors.TextEdit();
            this.lblFlexibleCard = new System.Windows.Forms.Label();
            this.lblTopSeparator = new System.Windows.Forms.Label();
            this.txtName = new DevExpress.XtraEditors.TextEdit();
            this.lblBottomSeparator = new System.Windows.Forms.Label();
            this.txtCreationDate = new DevExpress.XtraEditors.TextEdit();
            this.txtJournal = new DevExpress.XtraEditors.TextEdit();
            this.lblJournal = new System.Windows.Forms.Label();
            this.lblJournalSepararor = new System.Windows.Forms.Label();
            this.lblRegNum = new System.Windows.Forms.Label();
            this.txtRegNum = new DevExpress.XtraEditors.TextEdit();
            this.lblRegDate = new System.Windows.Forms.Label();
            this.txtRegDate = new DevExpress.XtraEditors.TextEdit();
            this.lbTypelSeparator = new System.Windows.Forms.Label();
            this.pnlHolder = new System.Windows.Forms.Panel();
            this.pnlComment = new System.Windows.Forms.Panel();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtComment = new DevExpress.XtraEditors.MemoEdit();
            this.pnlIdentifier = new System.Windows.Forms.Panel();
            this.ubUrl = new TalbeVia.SmartControls.Url.UrlBox();
            this.lblUrl = new System.Windows.Forms.Label();
            this.lblIdentifier = new System.Windows.Forms.Label();
            this.lblIdentifierSeparator = new System.Windows.Forms.Label();
            this.txtIdentifier = new DevExpress.XtraEditors.TextEdit();
            this.pnlDeletedProps = new System.Windows.Forms.Panel();
            this.lblDeleteDate = new System.Windows.Forms.Label();
            this.lblDelSeparator = new System.Windows.Forms.Label();
            this.txtDeleteDate = new DevExpress.XtraEditors.TextEdit();
            this.txtDeletedBy = new DevExpress.XtraEditors.TextEdit();
            this.lblDeletedBy = new System.Windows.Forms.Label();
            this.pnlCommonProps = new System.Windows.Forms.Panel();
            this.lblCreated = new System.Windows.Forms.Label();
            this.txtChanged = new DevExpress.XtraEditors.TextEdit();
            this.txtCreated = new DevExpress.XtraEditors.TextEdit();
            this.cboLifeCycle = new System.Windows.Forms.ComboBox();
            this.lblSepLife = new System.Windows.Forms.Label();
            this.lblDocumentState = new System.Windows.Forms.Label();
            this.lblChangeSeparator = new System.Windows.Forms.Label();
            this.lblObjectType = new System.Windows.Forms.Label();
            this.imgType = new System.Windows.Forms.PictureBox();
            this.lblType = new System.Windows.Forms.Label();
            this.txtDocType = new DevExpress.XtraEditors.TextEdit();
            this.lblContainsSeparator = new System.Windows.Forms.Label();
            this.lblCreationDate = new System.Windows.Forms.Label();
            this.lblChanged = new System.Windows.Forms.Label();
            this.txtChangeDate = new DevExpress.XtraEditors.TextEdit();
            this.lblChangeDate = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.txtContainsData.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtJournal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRegNum.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRegDate.Properties)).BeginInit();
            this.pnlHolder.SuspendLayout();
            this.pnlComment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).BeginInit();
            this.pnlIdentifier.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).BeginInit();
            this.pnlDeletedProps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeleteDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeletedBy.Properties)).BeginInit();
            this.pnlCommonProps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtChanged.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreated.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChangeDate.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(479, 676);
            // 
            // txtContainsData
            // 
            this.txtContainsData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtContainsData.Location = new System.Drawing.Point(129, 156);
            this.txtContainsData.Name = "txtContainsData";
            this.txtContainsData.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtContainsData.Properties.ReadOnly = true;
            this.txtContainsData.Size = new System.Drawing.Size(337, 18);
            this.txtContainsData.TabIndex = 4;
            // 
            // lblContainFiles
            // 
            this.lblContainFiles.Location = new System.Drawing.Point(3, 158);
            this.lblContainFiles.Name = "lblContainFiles";
            this.lblContainFiles.Size = new System.Drawing.Size(120, 18);
            this.lblContainFiles.TabIndex = 19;
            this.lblContainFiles.Text = "lblContainFiles";
            // 
            // txtType
            // 
            this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtType.Location = new System.Drawing.Point(129, 98);
            this.txtType.Name = "txtType";
            this.txtType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtType.Properties.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(337, 18);
            this.txtType.TabIndex = 2;
            this.txtType.TabStop = false;
            // 
            // lblFlexibleCard
            // 
            this.lblFlexibleCard.Location = new System.Drawing.Point(3, 100);
            this.lblFlexibleCard.Name = "lblFlexibleCard";
            this.lblFlexibleCard.Size = new System.Drawing.Size(120, 18);
            this.lblFlexibleCard.TabIndex = 16;
            this.lblFlexibleCard.Text = "lblFlexibleCard";
            // 
            // lblTopSeparator
            // 
            this.lblTopSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTopSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTopSeparator.Enabled = false;
            this.lblTopSeparator.Location = new System.Drawing.Point(4, 86);
            this.lblTopSeparator.Name = "lblTopSeparator";
            this.lblTopSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblTopSeparator.TabIndex = 15;
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(38, 22);
            this.txtName.Name = "txtName";
            this.txtName.Properties.ReadOnly = true;
            this.txtName.Size = new System.Drawing.Size(428, 20);
            this.txtName.TabIndex = 0;
            // 
            // lblBottomSeparator
            // 
            this.lblBottomSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBottomSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblBottomSeparator.Enabled = false;
            this.lblBottomSeparator.Location = new System.Drawing.Point(4, 325);
            this.lblBottomSeparator.Name = "lblBottomSeparator";
            this.lblBottomSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblBottomSeparator.TabIndex = 26;
            // 
            // txtCreationDate
            // 
            this.txtCreationDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreationDate.Location = new System.Drawing.Point(129, 279);
            this.txtCreationDate.Name = "txtCreationDate";
            this.txtCreationDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreationDate.Properties.ReadOnly = true;
            this.txtCreationDate.Size = new System.Drawing.Size(337, 18);
            this.txtCreationDate.TabIndex = 9;
            this.txtCreationDate.TabStop = false;
            // 
            // txtJournal
            // 
            this.txtJournal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtJournal.Location = new System.Drawing.Point(129, 121);
            this.txtJournal.Name = "txtJournal";
            this.txtJournal.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtJournal.Properties.ReadOnly = true;
            this.txtJournal.Size = new System.Drawing.Size(337, 18);
            this.txtJournal.TabIndex = 3;
            this.txtJournal.TabStop = false;
            // 
            // lblJournal
            // 
            this.lblJournal.Location = new System.Drawing.Point(3, 123);
            this.lblJournal.Name = "lblJournal";
            this.lblJournal.Size = new System.Drawing.Size(120, 18);
            this.lblJournal.TabIndex = 17;
            this.lblJournal.Text = "lblJournal";
            // 
            // lblJournalSepararor
            // 
            this.lblJournalSepararor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblJournalSepararor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblJournalSepararor.Enabled = false;
            this.lblJournalSepararor.Location = new System.Drawing.Point(4, 144);
            this.lblJournalSepararor.Name = "lblJournalSepararor";
            this.lblJournalSepararor.Size = new System.Drawing.Size(472, 2);
            this.lblJournalSepararor.TabIndex = 18;
            // 
            // lblRegNum
            // 
            this.lblRegNum.Location = new System.Drawing.Point(3, 223);
            this.lblRegNum.Name = "lblRegNum";
            this.lblRegNum.Size = new System.Drawing.Size(120, 18);
            this.lblRegNum.TabIndex = 21;
            this.lblRegNum.Text = "lblRegNum";
            // 
            // txtRegNum
            // 
            this.txtRegNum.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRegNum.Location = new System.Drawing.Point(129, 221);
            this.txtRegNum.Name = "txtRegNum";
            this.txtRegNum.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtRegNum.Properties.MaxLength = 32;
            this.txtRegNum.Properties.ReadOnly = true;
            this.txtRegNum.Size = new System.Drawing.Size(337, 18);
            this.txtRegNum.TabIndex = 7;
            this.txtRegNum.TabStop = false;
            // 
            // lblRegDate
            // 
            this.lblRegDate.Location = new System.Drawing.Point(3, 246);
            this.lblRegDate.Name = "lblRegDate";
            this.lblRegDate.Size = new System.Drawing.Size(120, 18);
            this.lblRegDate.TabIndex = 22;
            this.lblRegDate.Text = "lblRegDate";
            // 
            // txtRegDate
            // 
            this.txtRegDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRegDate.Location = new System.Drawing.Point(129, 244);
            this.txtRegDate.Name = "txtRegDate";
            this.txtRegDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtRegDate.Properties.ReadOnly = true;
            this.txtRegDate.Size = new System.Drawing.Size(337, 18);
            this.txtRegDate.TabIndex = 8;
            this.txtRegDate.TabStop = false;
            // 
            // lbTypelSeparator
            // 
            this.lbTypelSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbTypelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbTypelSeparator.Enabled = false;
            this.lbTypelSeparator.Location = new System.Drawing.Point(4, 267);
            this.lbTypelSeparator.Name = "lbTypelSeparator";
            this.lbTypelSeparator.Size = new System.Drawing.Size(472, 2);
            this.lbTypelSeparator.TabIndex = 23;
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.pnlComment);
            this.pnlHolder.Controls.Add(this.pnlIdentifier);
            this.pnlHolder.Controls.Add(this.pnlDeletedProps);
            this.pnlHolder.Controls.Add(this.pnlCommonProps);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Margin = new System.Windows.Forms.Padding(0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(479, 676);
            this.pnlHolder.TabIndex = 0;
            this.pnlHolder.Visible = false;
            // 
            // pnlComment
            // 
            this.pnlComment.Controls.Add(this.lblComment);
            this.pnlComment.Controls.Add(this.txtComment);
            this.pnlComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlComment.Location = new System.Drawing.Point(0, 497);
            this.pnlComment.Margin = new System.Windows.Forms.Padding(0);
            this.pnlComment.Name = "pnlComment";
            this.pnlComment.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlComment.Size = new System.Drawing.Size(479, 179);
            this.pnlComment.TabIndex = 2;
            // 
            // lblComment
            // 
            this.lblComment.Location = new System.Drawing.Point(3, 3);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(120, 18);
            this.lblComment.TabIndex = 0;
            this.lblComment.Text = "lblComment";
            // 
            // txtComment
            // 
            this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComment.Location = new System.Drawing.Point(6, 24);
            this.txtComment.Margin = new System.Windows.Forms.Padding(0);
            this.txtComment.Name = "txtComment";
            this.txtComment.Properties.MaxLength = 4000;
            this.txtComment.Properties.ReadOnly = true;
            this.txtComment.Size = new System.Drawing.Size(460, 145);
            this.txtComment.TabIndex = 0;
            // 
            // pnlIdentifier
            // 
            this.pnlIdentifier.Controls.Add(this.ubUrl);
            this.pnlIdentifier.Controls.Add(this.lblUrl);
            this.pnlIdentifier.Controls.Add(this.lblIdentifier);
            this.pnlIdentifier.Controls.Add(this.lblIdentifierSeparator);
            this.pnlIdentifier.Controls.Add(this.txtIdentifier);
            this.pnlIdentifier.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlIdentifier.Location = new System.Drawing.Point(0, 445);
            this.pnlIdentifier.Name = "pnlIdentifier";
            this.pnlIdentifier.Size = new System.Drawing.Size(479, 52);
            this.pnlIdentifier.TabIndex = 38;
            // 
            // ubUrl
            // 
            this.ubUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ubUrl.Location = new System.Drawing.Point(129, 3);
            this.ubUrl.Name = "ubUrl";
            this.ubUrl.Size = new System.Drawing.Size(337, 18);
            this.ubUrl.TabIndex = 1;
            this.ubUrl.TabStop = false;
            // 
            // lblUrl
            // 
            this.lblUrl.Location = new System.Drawing.Point(3, 3);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(120, 18);
            this.lblUrl.TabIndex = 0;
            this.lblUrl.Text = "lblUrl";
            // 
            // lblIdentifier
            // 
            this.lblIdentifier.Location = new System.Drawing.Point(3, 27);
            this.lblIdentifier.Name = "lblIdentifier";
            this.lblIdentifier.Size = new System.Drawing.Size(120, 18);
            this.lblIdentifier.TabIndex = 2;
            this.lblIdentifier.Text = "lblIdentifier";
            // 
            // lblIdentifierSeparator
            // 
            this.lblIdentifierSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIdentifierSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIdentifierSeparator.Enabled = false;
            this.lblIdentifierSeparator.Location = new System.Drawing.Point(4, 50);
            this.lblIdentifierSeparator.Name = "lblIdentifierSeparator";
            this.lblIdentifierSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblIdentifierSeparator.TabIndex = 37;
            // 
            // txtIdentifier
            // 
            this.txtIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIdentifier.Location = new System.Drawing.Point(129, 27);
            this.txtIdentifier.Name = "txtIdentifier";
            this.txtIdentifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIdentifier.Properties.ReadOnly = true;
            this.txtIdentifier.Size = new System.Drawing.Size(337, 18);
            this.txtIdentifier.TabIndex = 3;
            this.txtIdentifier.TabStop = false;
            // 
            // pnlDeletedProps
            // 
            this.pnlDeletedProps.Controls.Add(this.lblDeleteDate);
            this.pnlDeletedProps.Controls.Add(this.lblDelSeparator);
            this.pnlDeletedProps.Controls.Add(this.txtDeleteDate);
            this.pnlDeletedProps.Controls.Add(this.txtDeletedBy);
            this.pnlDeletedProps.Controls.Add(this.lblDeletedBy);
            this.pnlDeletedProps.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlDeletedProps.Location = new System.Drawing.Point(0, 393);
            this.pnlDeletedProps.Name = "pnlDeletedProps";
            this.pnlDeletedProps.Size = new System.Drawing.Size(479, 52);
            this.pnlDeletedProps.TabIndex = 1;
            // 
            // lblDeleteDate
            // 
            this.lblDeleteDate.Location = new System.Drawing.Point(3, 3);
            this.lblDeleteDate.Name = "lblDeleteDate";
            this.lblDeleteDate.Size = new System.Drawing.Size(120, 18);
            this.lblDeleteDate.TabIndex = 35;
            this.lblDeleteDate.Text = "lblDeleteDate";
            // 
            // lblDelSeparator
            // 
            this.lblDelSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblDelSeparator.Enabled = false;
            this.lblDelSeparator.Location = new System.Drawing.Point(4, 50);
            this.lblDelSeparator.Name = "lblDelSeparator";
            this.lblDelSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblDelSeparator.TabIndex = 37;
            // 
            // txtDeleteDate
            // 
            this.txtDeleteDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDeleteDate.Location = new System.Drawing.Point(129, 3);
            this.txtDeleteDate.Name = "txtDeleteDate";
            this.txtDeleteDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDeleteDate.Properties.ReadOnly = true;
            this.txtDeleteDate.Size = new System.Drawing.Size(337, 18);
            this.txtDeleteDate.TabIndex = 0;
            this.txtDeleteDate.TabStop = false;
            // 
            // txtDeletedBy
            // 
            this.txtDeletedBy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDeletedBy.Location = new System.Drawing.Point(129, 27);
            this.txtDeletedBy.Name = "txtDeletedBy";
            this.txtDeletedBy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDeletedBy.Properties.ReadOnly = true;
            this.txtDeletedBy.Size = new System.Drawing.Size(337, 18);
            this.txtDeletedBy.TabIndex = 1;
            this.txtDeletedBy.TabStop = false;
            // 
            // lblDeletedBy
            // 
            this.lblDeletedBy.Location = new System.Drawing.Point(3, 27);
            this.lblDeletedBy.Name = "lblDeletedBy";
            this.lblDeletedBy.Size = new System.Drawing.Size(120, 18);
            this.lblDeletedBy.TabIndex = 36;
            this.lblDeletedBy.Text = "lblDeletedBy";
            // 
            // pnlCommonProps
            // 
            this.pnlCommonProps.Controls.Add(this.lblCreated);
            this.pnlCommonProps.Controls.Add(this.txtChanged);
            this.pnlCommonProps.Controls.Add(this.txtCreated);
            this.pnlCommonProps.Controls.Add(this.cboLifeCycle);
            this.pnlCommonProps.Controls.Add(this.lblSepLife);
            this.pnlCommonProps.Controls.Add(this.txtContainsData);
            this.pnlCommonProps.Controls.Add(this.lblDocumentState);
            this.pnlCommonProps.Controls.Add(this.lblContainFiles);
            this.pnlCommonProps.Controls.Add(this.lblChangeSeparator);
            this.pnlCommonProps.Controls.Add(this.txtType);
            this.pnlCommonProps.Controls.Add(this.lblObjectType);
            this.pnlCommonProps.Controls.Add(this.lblFlexibleCard);
            this.pnlCommonProps.Controls.Add(this.imgType);
            this.pnlCommonProps.Controls.Add(this.lblTopSeparator);
            this.pnlCommonProps.Controls.Add(this.lblType);
            this.pnlCommonProps.Controls.Add(this.txtName);
            this.pnlCommonProps.Controls.Add(this.txtDocType);
            this.pnlCommonProps.Controls.Add(this.lblBottomSeparator);
            this.pnlCommonProps.Controls.Add(this.lblContainsSeparator);
            this.pnlCommonProps.Controls.Add(this.lblCreationDate);
            this.pnlCommonProps.Controls.Add(this.txtCreationDate);
            this.pnlCommonProps.Controls.Add(this.lblChanged);
            this.pnlCommonProps.Controls.Add(this.txtJournal);
            this.pnlCommonProps.Controls.Add(this.txtChangeDate);
            this.pnlCommonProps.Controls.Add(this.lblJournal);
            this.pnlCommonProps.Controls.Add(this.lblChangeDate);
            this.pnlCommonProps.Controls.Add(this.lblJournalSepararor);
            this.pnlCommonProps.Controls.Add(this.lbTypelSeparator);
            this.pnlCommonProps.Controls.Add(this.lblRegNum);
            this.pnlCommonProps.Controls.Add(this.txtRegDate);
            this.pnlCommonProps.Controls.Add(this.txtRegNum);
            this.pnlCommonProps.Controls.Add(this.lblRegDate);
            this.pnlCommonProps.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCommonProps.Location = new System.Drawing.Point(0, 0);
            this.pnlCommonProps.Name = "pnlCommonProps";
            this.pnlCommonProps.Size = new System.Drawing.Size(479, 393);
            this.pnlCommonProps.TabIndex = 0;
            // 
            // lblCreated
            // 
            this.lblCreated.Location = new System.Drawing.Point(3, 302);
            this.lblCreated.Name = "lblCreated";
            this.lblCreated.Size = new System.Drawing.Size(120, 18);
            this.lblCreated.TabIndex = 33;
            this.lblCreated.Text = "lblCreated";
            // 
            // txtChanged
            // 
            this.txtChanged.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChanged.Location = new System.Drawing.Point(129, 362);
            this.txtChanged.Name = "txtChanged";
            this.txtChanged.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChanged.Properties.ReadOnly = true;
            this.txtChanged.Size = new System.Drawing.Size(337, 18);
            this.txtChanged.TabIndex = 12;
            this.txtChanged.TabStop = false;
            // 
            // txtCreated
            // 
            this.txtCreated.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreated.Location = new System.Drawing.Point(129, 302);
            this.txtCreated.Name = "txtCreated";
            this.txtCreated.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreated.Properties.ReadOnly = true;
            this.txtCreated.Size = new System.Drawing.Size(337, 18);
            this.txtCreated.TabIndex = 10;
            this.txtCreated.TabStop = false;
            // 
            // cboLifeCycle
            // 
            this.cboLifeCycle.FormattingEnabled = true;
            this.cboLifeCycle.Location = new System.Drawing.Point(129, 188);
            this.cboLifeCycle.Name = "cboLifeCycle";
            this.cboLifeCycle.Size = new System.Drawing.Size(337, 21);
            this.cboLifeCycle.TabIndex = 5;
            this.cboLifeCycle.Visible = false;
            // 
            // lblSepLife
            // 
            this.lblSepLife.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSepLife.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSepLife.Enabled = false;
            this.lblSepLife.Location = new System.Drawing.Point(4, 212);
            this.lblSepLife.Name = "lblSepLife";
            this.lblSepLife.Size = new System.Drawing.Size(472, 2);
            this.lblSepLife.TabIndex = 31;
            this.lblSepLife.Visible = false;
            // 
            // lblDocumentState
            // 
            this.lblDocumentState.Location = new System.Drawing.Point(3, 191);
            this.lblDocumentState.Name = "lblDocumentState";
            this.lblDocumentState.Size = new System.Drawing.Size(120, 18);
            this.lblDocumentState.TabIndex = 30;
            this.lblDocumentState.Text = "lblDocumentState";
            this.lblDocumentState.Visible = false;
            // 
            // lblChangeSeparator
            // 
            this.lblChangeSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblChangeSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblChangeSeparator.Enabled = false;
            this.lblChangeSeparator.Location = new System.Drawing.Point(4, 385);
            this.lblChangeSeparator.Name = "lblChangeSeparator";
            this.lblChangeSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblChangeSeparator.TabIndex = 29;
            // 
            // lblObjectType
            // 
            this.lblObjectType.AutoSize = true;
            this.lblObjectType.Location = new System.Drawing.Point(38, 6);
            this.lblObjectType.Name = "lblObjectType";
            this.lblObjectType.Size = new System.Drawing.Size(72, 13);
            this.lblObjectType.TabIndex = 13;
            this.lblObjectType.Text = "lblObjectType";
            // 
            // imgType
            // 
            this.imgType.Location = new System.Drawing.Point(2, 8);
            this.imgType.Name = "imgType";
            this.imgType.Size = new System.Drawing.Size(32, 32);
            this.imgType.TabIndex = 20;
            this.imgType.TabStop = false;
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(3, 65);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(120, 18);
            this.lblType.TabIndex = 14;
            this.lblType.Text = "lblType";
            this.lblType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtDocType
            // 
            this.txtDocType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDocType.Location = new System.Drawing.Point(129, 63);
            this.txtDocType.Name = "txtDocType";
            this.txtDocType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDocType.Properties.ReadOnly = true;
            this.txtDocType.Size = new System.Drawing.Size(337, 18);
            this.txtDocType.TabIndex = 1;
            this.txtDocType.TabStop = false;
            // 
            // lblContainsSeparator
            // 
            this.lblContainsSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblContainsSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblContainsSeparator.Enabled = false;
            this.lblContainsSeparator.Location = new System.Drawing.Point(4, 179);
            this.lblContainsSeparator.Name = "lblContainsSeparator";
            this.lblContainsSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblContainsSeparator.TabIndex = 20;
            // 
            // lblCreationDate
            // 
            this.lblCreationDate.Location = new System.Drawing.Point(3, 281);
            this.lblCreationDate.Name = "lblCreationDate";
            this.lblCreationDate.Size = new System.Drawing.Size(120, 18);
            this.lblCreationDate.TabIndex = 24;
            this.lblCreationDate.Text = "lblCreationDate";
            // 
            // lblChanged
            // 
            this.lblChanged.Location = new System.Drawing.Point(3, 362);
            this.lblChanged.Name = "lblChanged";
            this.lblChanged.Size = new System.Drawing.Size(120, 18);
            this.lblChanged.TabIndex = 28;
            this.lblChanged.Text = "lblChanged";
            // 
            // txtChangeDate
            // 
            this.txtChangeDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChangeDate.Location = new System.Drawing.Point(129, 337);
            this.txtChangeDate.Name = "txtChangeDate";
            this.txtChangeDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChangeDate.Properties.ReadOnly = true;
            this.txtChangeDate.Size = new System.Drawing.Size(337, 18);
            this.txtChangeDate.TabIndex = 11;
            this.txtChangeDate.TabStop = false;
            // 
            // lblChangeDate
            // 
            this.lblChangeDate.Location = new System.Drawing.Point(3, 337);
            this.lblChangeDate.Name = "lblChangeDate";
            this.lblChangeDate.Size = new System.Drawing.Size(120, 18);
            this.lblChangeDate.TabIndex = 27;
            this.lblChangeDate.Text = "lblChangeDate";
            // 
            // DocPropGeneralTab
            // 
            this.AutoSize = true;
            this.Controls.Add(this.pnlHolder);
            this.Name = "DocPropGeneralTab";
            this.Size = new System.Drawing.Size(479, 676);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtContainsData.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtJournal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRegNum.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRegDate.Properties)).EndInit();
            this.pnlHolder.ResumeLayout(false);
            this.pnlComment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).EndInit();
            this.pnlIdentifier.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).EndInit();
            this.pnlDeletedProps.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtDeleteDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDeletedBy.Properties)).EndInit();
            this.pnlCommonProps.ResumeLayout(false);
            this.pnlCommonProps.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtChanged.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreated.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChangeDate.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Освобождает память.
        /// </summary>
        /// <param name="disposing">Во время сборки мусора? Если false, то - в ручную.</param>
        protected override void Dispose(bool disposing)
        {
            // The base control is disposed first; only an explicit dispose then clears the
            // displayed object reference.
            base.Dispose(disposing);
            if (disposing)
            {
                log.Debug("Dispose");
                DisplayedObject = null;
                log.Debug("Dispose, return");
            }      

        }
    }
}
