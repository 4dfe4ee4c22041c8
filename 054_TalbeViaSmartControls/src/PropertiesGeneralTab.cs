/*
 * Shows the general properties of a business object in a property tab and lets the user edit its
 * name, its comment and, for a journal, the next number. The caller sets TypeOfObject and
 * CollectionAttribute. DisplayData then branches on that kind and fills the controls from the
 * attribute collection. BeginEdit and EndEdit switch the editors between editable and read-only
 * according to the user's rights. ValidateControl, HasChanges and ApplyChanges check the edited
 * values and write them back to DisplayedObject. The journal number is shown as the stored
 * current-year Number plus one, and it is stored back as the spin value minus one.
 */
namespace TalbeVia.SmartControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using DevExpress.XtraEditors.Controls;
    using DevExpress.Utils;

    using log4net;

    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Interfaces;
    using static TalbeVia.CommonConstants.InstructionConstants;
    using TalbeVia.CommonTypes;
    
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.GuiBase;
    using TalbeVia.Repository;

    /// <summary>
    /// Содержит информацию об общих свойствах
    /// объектов, типы которых не требуют особой реализации этого представления.
    /// </summary>
    public class PropertiesGeneralTab : ProcessorView, INewArchitecture
    {
        private DevExpress.XtraEditors.PanelControl pnlHolder;
        private DevExpress.XtraEditors.TextEdit txtName;
        private System.Windows.Forms.Label lblType;
        private DevExpress.XtraEditors.TextEdit txtType;
        private System.Windows.Forms.Label lblComment;
        private DevExpress.XtraEditors.MemoEdit txtComment;
        private System.Windows.Forms.Label lblContains;
        private DevExpress.XtraEditors.TextEdit txtContainsData;
        private System.Windows.Forms.Label lblCreationDate;
        private DevExpress.XtraEditors.TextEdit txtCreationDate;
        private System.Windows.Forms.Label lblCreated;
        private System.Windows.Forms.Label lblIndex;
        private DevExpress.XtraEditors.TextEdit txtIndex;
        private System.Windows.Forms.Label lblDepartment;
        private DevExpress.XtraEditors.TextEdit txtDepartment;
        private System.Windows.Forms.Label lblNumberTemplate;
        private DevExpress.XtraEditors.TextEdit txtNumbertemplate;
        private System.Windows.Forms.PictureBox imgType;
        private System.Windows.Forms.Label lblTopSeparator;
        private System.Windows.Forms.Label lblIndexSeparator;
        private System.Windows.Forms.Label lblContainsSeparator;
        private DevExpress.XtraEditors.TextEdit txtChanged;
        private System.Windows.Forms.Label lblChanged;
        private DevExpress.XtraEditors.TextEdit txtChangeDate;
        private System.Windows.Forms.Label lblChangeDate;
        private System.Windows.Forms.Label lblBottomSeparator;
        private System.Windows.Forms.SplitContainer splitData;
        private System.Windows.Forms.Label lblCreatedSeparator;
        private System.Windows.Forms.Label lblObjectType;
        private DevExpress.XtraEditors.TextEdit txtCreated;
        private DevExpress.XtraEditors.PanelControl pnlHeader;
        private DevExpress.XtraEditors.PanelControl pnlType;
        private DevExpress.XtraEditors.PanelControl pnlContains;
        private DevExpress.XtraEditors.PanelControl panelControl5;
        private DevExpress.XtraEditors.PanelControl pnlFolderTypes;
        private DevExpress.XtraEditors.MemoEdit meFolderTypesData;
        private System.Windows.Forms.Label lblFolderTypes;
        private System.Windows.Forms.Label lblFolderTypesSeparator;
        private DevExpress.XtraEditors.TextEdit txtIdentifier;
        private System.Windows.Forms.Label lblIdentifier;
        private System.Windows.Forms.Label lblIdentifierSeparator;
        private System.Windows.Forms.Panel pnlBottom;
        private DevExpress.XtraEditors.PanelControl pnlNumber;
        private DevExpress.XtraEditors.SpinEdit nudNumber;
        private System.Windows.Forms.Label lblNumber;
        private System.Windows.Forms.Panel pnlComment;

        /// <summary>
        /// Kind of object chosen through TypeOfObject. DisplayData picks its branch by this value
        /// and shows the number panel only for a plain journal.
        /// </summary>
        private ViewConstants.PropertiesObject objectType;

        /// <summary>
        /// Attribute collection that DisplayData reads field by field. While it is null,
        /// DisplayData only calls base.DisplayData and leaves every field of this tab untouched.
        /// </summary>
        private IAttributeCollection data;

        private const string docContent = "txtDocuments";
        /// <summary>
        /// Resource keys in FormsGroup for format strings that take three arguments, in this order:
        /// item count, subfolder count and shortcut count.
        /// </summary>
        private const string docFolderContent = "txtDocContent";
        private const string instrFolderContent = "txtInstrContent";

        /// <summary>
        /// Resource group names passed to TalbeViaResourceManager for both strings and images.
        /// </summary>
        private const string BusinessObjectsGroup = "BusinessObjectsGroup";
        private const string FormsGroup = "FormsGroup";

        /// <summary>
        /// Right codes passed to CheckRight. The int code goes to the static
        /// BusinessObject.CheckRight in IsUserHasRightToEdit, and the long code goes to
        /// Journal.CheckRight in IsUserHasRightToChangeNumber.
        /// </summary>
        private const int ModifyJournalRight = 706;
        private const long ModifyNumberRight = 549L;

        /// <summary>
        /// The _instruction info provider.
        /// </summary>
        private static readonly InstructionNodeInfoProvider _instructionInfoProvider = new InstructionNodeInfoProvider();

        /// <summary>
        /// Основа для отладки проекта.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Установка типа объекта, свойства которого
        /// отображаются.
        /// Необходимо для правильного отображения контейнера 
        /// номеров экземпляра журнала.
        /// </summary>
        public ViewConstants.PropertiesObject TypeOfObject
        {
            // Write-only. It must be set before DisplayData runs, because every branch there
            // depends on it.
            set
            {
                this.objectType = value;
            }
        }

        /// <summary>
        /// Установка коллекции атрибутов для вывода
        /// конкретных атрибутов в случае, если отображаемый
        /// экземпляр не относится ни к одному из ожидаемых типов.
        /// </summary>
        public IAttributeCollection CollectionAttribute
        {
            // Write-only. It must be set before DisplayData, or nothing beyond base.DisplayData is
            // shown.
            set
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Возвращает параметры загрузки элемента.
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                log.Debug("Свойство LoadMode, get");
                // Constant mode that does not depend on the displayed object.
                return "AllAttributes";
            }
        }

        /// <summary>
        /// Возвращает графическую схему отображаемого элемента.
        /// </summary>
        protected override LoadSchema LoadSchema
        {
            get
            {
                LoadSchema result;
                // Folders of class CommonUser load with the INSTRUCTIONFOLDER schema, which also
                // requests SUBFOLDERS, CreateDateTime and Creator. DisplayData reads those for the
                // subfolder count and the creation fields. Every other object gets only the
                // inherited attribute group.
                if (InstructionFolder.IsFolderOfClass(this.DisplayedObject, FolderClass.CommonUser))
                {
                    result = new LoadSchema(
                        "INSTRUCTIONFOLDER",
                        GroupAttributes.AttributesWithInheritedViaGetData,
                        new[] { "SUBFOLDERS", "CreateDateTime", "Creator" },
                        null,
                        null,
                        null);
                }
                else
                {
                    result = new LoadSchema(GroupAttributes.AttributesWithInheritedViaGetData, null, null);
                }

                return result;
            }
        }

        /// <summary>
        /// Возвращает панель данных.
        /// </summary>
        protected override System.Windows.Forms.Control DataControl
        {
            get
            {
                // pnlHolder is created with Visible set to false in InitializeComponent.
                return this.pnlHolder;
            }
        }

        /// <summary>
        /// Set for the duration of ApplyChanges. Attribute writes made there can reach
        /// ObjectChanged, and this flag stops it from calling DisplayData and overwriting the
        /// editors halfway through.
        /// </summary>
        private bool _locked;

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public PropertiesGeneralTab()
        {
            log.Debug("Конструктор, вход");

            this.InitializeComponent();

            // Starts with no object, so DisplayData returns at its first check until a business
            // object is assigned.
            this.DisplayedObject = null;
            log.Debug("Конструктор, выход");
            _locked = false;
        }

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        /// <param name="disposing">
        /// Признак освобождения управляемых ресурсов.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first. The displayed object is released only on managed
            // disposal.
            base.Dispose(disposing);
            if (disposing)
            {
                log.Debug("Dispose");
                this.DisplayedObject = null;
                log.Debug("Dispose, return");
            }
        }

        /// <summary>
        /// Реализация отображения данных.
        /// </summary>
        protected override void DisplayData()
        {
            log.Debug("Метод DisplayData, вход");
            // Anything that is not an IBusinessObject is ignored, and the controls keep their
            // current contents.
            if (!(DisplayedObject is IBusinessObject))
            {
                return;
            }

            IDocumentViewDocument document = this.DisplayedObject;

            // Without an attribute collection only the base display runs, and the panels keep
            // their designer defaults.
            if (this.data == null)
            {
                base.DisplayData();
                return;
            }
            else
            {
                // The folder-types panel is hidden unless the object is an instruction or
                // consolidated instruction folder that is also a user folder. Nothing in this
                // class makes the panel visible again.
                if ((this.objectType != ViewConstants.PropertiesObject.instructionFolder && this.objectType != ViewConstants.PropertiesObject.consolidatedInstructionFolder) || !((InstructionFolder)this.DisplayedObject).IsUserFolder)
                {
                    this.pnlFolderTypes.Visible = false;
                }
                // The number row is shown only for a plain journal. Consolidated journals and
                // folders never show it.
                this.pnlNumber.Visible = this.objectType == ViewConstants.PropertiesObject.journal;
            }

            this.txtName.Text = this.data.GetString("Name");

            if (this.objectType == ViewConstants.PropertiesObject.documentFolder)
            {
                this.lblObjectType.Text = TalbeViaResourceManager.Instance.GetString(BusinessObjectsGroup, "DocFolder");
                this.imgType.Image = TalbeViaResourceManager.Instance.GetImage(FormsGroup, "icon_folder", new System.Drawing.Size(32, 32));
                // A folder with an empty OwnerID is labelled as common, and any other folder as
                // private.
                this.txtType.Text = string.IsNullOrEmpty(this.data.GetString("OwnerID")) ? TalbeViaResourceManager.Instance.GetString(BusinessObjectsGroup, "CommonFolder") : TalbeViaResourceManager.Instance.GetString(BusinessObjectsGroup, "PrivateFolder");
                this.lblType.Visible = true;

                // The DOCUMENTPROJECTS and SHORTCUTS lists may be absent, and their counts then
                // default to "0". For example, 5 documents, no shortcuts list and 2 subfolders
                // give the format arguments "5", "2" and "0".
                string documents = "0";
                if (((DocumentProjectFolder)document)["DOCUMENTPROJECTS"] != null)
                {
                    documents = ((DocumentProjectFolder)document)["DOCUMENTPROJECTS"].Count.ToString();    
                }
                
                string shortcuts = "0";
                if (((DocumentProjectFolder)document)["SHORTCUTS"] != null)
                {   
                    shortcuts = ((DocumentProjectFolder)document)["SHORTCUTS"].Count.ToString();    
                }
                
                string folders = ((DocumentProjectFolder)document)["SUBFOLDERS"].Count.ToString();
                this.txtContainsData.Text = string.Format(TalbeViaResourceManager.Instance.GetString(FormsGroup, docFolderContent), documents, folders, shortcuts);
                // The upper split panel holds the number template, department and index fields. It
                // is collapsed for folders because those fields are filled only in the journal
                // branch.
                this.splitData.Panel1Collapsed = true;
            }
            else if (this.objectType == ViewConstants.PropertiesObject.instructionFolder || this.objectType == ViewConstants.PropertiesObject.consolidatedInstructionFolder)
            {
                var folder = DisplayedObject as InstructionFolder;
                // For a user folder, the operation names from FolderTypeList are mapped to
                // InstructionType values. They are then joined into one display string by
                // FormatUserInstructionFolderTypeList.
                if (folder.IsUserFolder)
                {
                    var types = folder.GetOperationNames(folder.FolderTypeList, true).Select(InstructionFolderTypesHelper.ViewOperationType2InstructionType).ToList();
                    this.meFolderTypesData.Text = this.FormatUserInstructionFolderTypeList(types);
                }
                if (this.objectType == ViewConstants.PropertiesObject.consolidatedInstructionFolder)
                {
                    this.lblObjectType.Text = TalbeViaResourceManager.Instance.GetString(BusinessObjectsGroup, "CONSOLIDATEDINSTRUCTIONFOLDER");
                    this.imgType.Image = TalbeViaResourceManager.Instance.GetImage(BusinessObjectsGroup, "icoConsolidatedInstructionFolder", new System.Drawing.Size(32, 32));
                    // For a consolidated folder, the contains row is relabelled to show the
                    // filter. The row shows the filter's DisplayedName, or its Name attribute when
                    // DisplayedName is empty. If there is no filter, a warning is logged and the
                    // row text is left as it was.
                    this.lblContains.Text = TalbeViaResourceManager.Instance.GetString(FormsGroup, "lblFilter");
                    var filter = (document as InstructionFolder).Filter;
                    if (filter != null)
                    {
                        this.txtContainsData.Text = !string.IsNullOrEmpty(filter.DisplayedName) ? filter.DisplayedName : filter.Attributes.GetString("Name");
                    }
                    else
                    {
                        log.Warn("Не удалось получить фильтр консолидированной папки почты!");
                    }
                }
                else
                {
                    this.lblObjectType.Text = TalbeViaResourceManager.Instance.GetString(
                        BusinessObjectsGroup, "InstrFolder");
                    this.imgType.Image =
                        TalbeViaResourceManager.Instance.GetImage(
                            FormsGroup, "icon_folder", new System.Drawing.Size(32, 32));

                    // The instruction count is the folder's own Count, and the subfolder count
                    // comes from SUBFOLDERS. The shortcut argument is the literal "0".
                    var instructions = (document as InstructionFolder).Count.ToString();
                    var folders = ((document as InstructionFolder)["SUBFOLDERS"]).Count.ToString();
                    var shortcuts = "0";
                    this.txtContainsData.Text = string.Format(
                        TalbeViaResourceManager.Instance.GetString(FormsGroup, instrFolderContent),
                        instructions,
                        folders,
                        shortcuts);
                }

                this.splitData.Panel1Collapsed = true;

                // The type row stays hidden for both instruction folder kinds.
                this.lblType.Visible = this.txtType.Visible = false;
            }
            else if (this.objectType == ViewConstants.PropertiesObject.journal || this.objectType == ViewConstants.PropertiesObject.consolidatedJournal)
            {
                string type;
                string icon;
                // Chooses the resource keys for the caption and the 32-pixel icon by journal kind.
                if (this.objectType == ViewConstants.PropertiesObject.journal)
                {
                    type = "Journal";
                    icon = "icoJournal";
                }
                else
                {
                    type = "ConsolidatedJournal";
                    icon = "icoConsolidatedJournal";
                }

                this.lblObjectType.Text = TalbeViaResourceManager.Instance.GetString(BusinessObjectsGroup, type);
                this.imgType.Image = TalbeViaResourceManager.Instance.GetImage(BusinessObjectsGroup, icon, 32);

                // Cast with as, so an object that is not an AbstractJournal shows a count of 0.
                var journal = document as AbstractJournal;
                var instructions = (journal == null) ? 0 : journal.Count;
                this.lblContains.Text = TalbeViaResourceManager.Instance.GetString(FormsGroup, "lblContainsDocuments");
                this.txtContainsData.Text = instructions.ToString();
                this.txtType.Text = this.data.GetString("JournalType");
                this.lblType.Visible = true;
                this.txtNumbertemplate.Text = this.data.GetString("NumberTemplate");
                this.lblNumberTemplate.Visible = true;
                this.txtDepartment.Text = this.data.GetString("Department");
                this.lblDepartment.Visible = true;
                this.txtIndex.Text = this.data.GetString("Index");
                this.lblIndex.Visible = true;
                this.lblIndexSeparator.Visible = true;

                // For a plain journal, the NUMBERS list and RIGHTS are loaded before
                // GetCurrentNumber runs and before any later rights check.
                if (this.objectType == ViewConstants.PropertiesObject.journal)
                {
                    if (journal is Journal)
                    {
                        ((Journal)journal)["NUMBERS"].LoadGeneric(GroupAttributes.Basic);
                    }

                    journal["RIGHTS"].Load("RIGHTS");

                    this.lblNumber.Text = TalbeViaResourceManager.Instance.GetString(FormsGroup, "lblJournalNumberFrom");
                    var currentNumber = this.GetCurrentNumber();

                    // A current-year record that is only partly loaded is fully loaded before its
                    // Number is read. The spin shows the stored Number plus one. For example,
                    // stored 41 gives 42, and no current-year record gives 1.
                    if (currentNumber != null && currentNumber.State == ObjectState.Uncomplete)
                    {
                        currentNumber.LoadGeneric(GroupAttributes.Default);
                    }
                    this.nudNumber.Value = (currentNumber == null) ? 1 : currentNumber.Attributes.GetInt("Number") + 1;
                }
            }

            this.txtComment.Text = this.data.GetString("Comments");
            DateTime creationDateTime = this.data.GetDateTime("CreateDateTime");
            // DateTime.MinValue is treated as "no date" and shown as an empty string. The same
            // rule applies to the last edit date below.
            this.txtCreationDate.Text = creationDateTime.Equals(DateTime.MinValue) ? string.Empty : creationDateTime.ToString();
            this.txtCreated.Text = this.data.GetString("Creator");
            this.txtChanged.Text = this.data.GetString("LastEditor");
            DateTime changeDateTime = this.data.GetDateTime("LastEditDateTime");
            this.txtChangeDate.Text = changeDateTime.Equals(DateTime.MinValue) ? string.Empty : changeDateTime.ToString();
            this.txtIdentifier.Text = this.data.GetLong("ID").ToString();

            // The base display runs after all the fields are filled. The comment memo is then
            // registered for spell checking, and that registration goes into ToDispose.
            // IsDisplaying is set to true, which makes ObjectChanged skip re-display.
            base.DisplayData();

            SpellCheckerHelper.Instance.RegisterType(typeof(DevExpress.XtraEditors.MemoEdit), SpellCheckerHelper.SpellCheckerControlType.MemoEdit);
            ToDispose.Add(SpellCheckerHelper.Instance.InitSpellCheckingForControl(this.txtComment));
            IsDisplaying = true;
            log.Debug("Метод DisplayData, выход");
        }

        #region [ INewArchitecture implementation ]

        /// <summary>
        /// The object changed.
        /// </summary>
        /// <param name="members">
        /// The members.
        /// </param>
        protected override void ObjectChanged(IList<IDataMember> members)
        {
            // Re-displays on an object change only when no display is marked current and
            // ApplyChanges is not running.
            base.ObjectChanged(members);
            if (!IsDisplaying && !this._locked)
            {
                this.DisplayData();
            }
        }

        #endregion

        /// <summary>
        /// Разрешает редактирование названия и комментария при наличии прав.
        /// У журналов название и комментарий остаются только для чтения.
        /// </summary>
        public override void BeginEdit()
        {
            // A journal's name and comment are always read-only, and its number is editable only
            // with the number right. Other objects get name and comment editing from
            // IsUserHasRightToEdit. Their number stays read-only because
            // IsUserHasRightToChangeNumber returns false for anything that is not a journal.
            if (DisplayedObject is Journal)
            {
                this.SetReadOnly(this.txtName, true);
                this.SetReadOnly(this.txtComment, true);
                this.SetReadOnly(this.nudNumber, !this.IsUserHasRightToChangeNumber());
            }
            else
            {
                bool allowEdit = this.IsUserHasRightToEdit();
                this.SetReadOnly(this.txtName, !allowEdit);
                this.SetReadOnly(this.txtComment, !allowEdit);
                
                bool allowChangeNumber = this.IsUserHasRightToChangeNumber();
                this.SetReadOnly(this.nudNumber, !allowChangeNumber);
            }
        }

        /// <summary>
        /// Блокирует редактирование значений всех меток.
        /// </summary>
        public override void EndEdit()
        {
            // Makes all three editable controls read-only, whatever the user's rights.
            this.SetReadOnly(this.txtName, true);
            this.SetReadOnly(this.txtComment, true);
            this.SetReadOnly(this.nudNumber, true);
        }
        
        /// <summary>
        /// A read-only editor loses its border so that it looks like plain text. On button editors
        /// such as the spin, the buttons are hidden while read-only and shown again when editable.
        /// </summary>
        private void SetReadOnly(DevExpress.XtraEditors.BaseEdit edit, bool isReadOnly)
        {
            edit.Properties.ReadOnly = isReadOnly;
            edit.Properties.BorderStyle = isReadOnly ? BorderStyles.NoBorder : BorderStyles.Default;
            var editButton = edit.Properties as DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit;
            if (editButton != null)
            {
                foreach (EditorButton button in editButton.Buttons)
                {
                    button.Visible = !isReadOnly;
                }
            }
        }

        /// <summary>
        /// Проверка корректности данных, введенных пользователем.
        /// </summary>
        /// <returns>
        /// Возвращает флаг корректности данных.
        /// </returns>
        public override bool ValidateControl()
        {
            // An empty or whitespace-only name is rejected first. Document folders then pass
            // without any further checks.
            if (this.txtName.Text.Trim() == string.Empty)
            {
                ResourceMessageBox.Show(this, "errNoFolderName", "captionWarning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                this.txtName.Focus();
                return false;
            }

            if (this.DisplayedObject is DocumentProjectFolder)
            {
                return true;
            }

            // A consolidated folder name may not contain any of the listed characters. For
            // example, "Mail/2" is rejected.
            if (InstructionFolder.IsFolderOfClass(this.DisplayedObject, FolderClass.Consolidated) &&
               !new[] { "\\", "/", ":", "*", "?", "\"", "<", ">", "|" }.All((symbol) => !this.txtName.Text.Contains(symbol)))
            {
                ResourceMessageBox.ShowError(this, "errConsolidatedFolderName");
                this.txtName.Focus();
                return false;
            }

            // Name uniqueness is checked against the INSTRUCTIONFOLDERS list. The first loop finds
            // the displayed object by reference to learn its parent and old name. If the object is
            // not in the list, parentId stays Guid.Empty. The second loop rejects the name if
            // another folder with the same parent has exactly the entered name, compared untrimmed
            // and with the case that ==, so case-sensitive.
            IObjectList allFolders = VocabulariesLists.Instance["INSTRUCTIONFOLDERS"];

            Guid parentId = Guid.Empty;
            string folderName = string.Empty;
            foreach (IBusinessObject folder in allFolders)
            {
                if (folder == this.DisplayedObject)
                {
                    parentId = GuidHelper.GetGuid(folder.Attributes["ParentID"]);
                    folderName = folder.Attributes.GetString("Name");
                    break;
                }
            }

            foreach (IBusinessObject folder in allFolders)
            {
                Guid currentParentId = GuidHelper.GetGuid(folder.Attributes["ParentID"]);
                if (currentParentId == parentId && folder != this.DisplayedObject && folder.Attributes.GetString("Name") == this.txtName.Text)
                {
                    object[] messageParameters = new object[] { folderName, this.txtName.Text };
                    ResourceMessageBox.ShowErrorFormat(this, "errFolderRename", messageParameters);
                    this.txtName.Focus();
                    return false;
                }
            }

            // When a journal's number was edited, RIGHTS is reloaded before the check. Without the
            // right, the spin is reset to the stored number plus one and validation fails.
            if (this.DisplayedObject is Journal && this.IsNumberHasChanges())
            {
                ((Journal)this.DisplayedObject)["RIGHTS"].Load("RIGHTS");
                if (!this.IsUserHasRightToChangeNumber())
                {
                    IBusinessObject currentNumber = this.GetCurrentNumber();
                    this.nudNumber.Value = (currentNumber == null) ? 1 : currentNumber.Attributes.GetInt("Number") + 1;
                    ResourceMessageBox.ShowError(this, "errJournalChangeNumber");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Проверка наличия в данных не сохраненных на сервер изменений.
        /// </summary>
        /// <returns>
        /// Флаг наличия изменений. Может быть «<see langword="true"/>», 
        /// если есть не сохраненные на сервер изменения, иначе «<see langword="false"/>».
        /// </returns>
        public override bool HasChanges()
        {
            // Name and comment are compared with the object's attributes. The number is compared
            // only for a journal, and only when name and comment are unchanged.
            bool hasChanges = ((IBusinessObject)this.DisplayedObject).Attributes.GetString("Name") != this.txtName.Text ||
                        ((IBusinessObject)this.DisplayedObject).Attributes.GetString("Comments") != this.txtComment.Text;
            if (!hasChanges && this.DisplayedObject is Journal)
            {
                hasChanges = this.IsNumberHasChanges(); 
            }
            
            return hasChanges;
        }

        /// <summary>
        /// Перенос введенных изменений в данные отображаемого объекта.
        /// </summary>
        public override void ApplyChanges()
        {
            // Writes name and comment while _locked suppresses re-display from ObjectChanged.
            this._locked = true;
            ((IBusinessObject)this.DisplayedObject).Attributes["Name"] = this.txtName.Text;
            ((IBusinessObject)this.DisplayedObject).Attributes["Comments"] = this.txtComment.Text;

            Journal journal = this.DisplayedObject as Journal;
            if (journal != null)
            {
                IBusinessObject number = this.GetCurrentNumber();
                if (number == null)
                {
                    // If there is no record for the current year, a new one is created in NUMBERS
                    // with today's year and a reference to the journal.
                    number = ((IModifiableList)journal["NUMBERS"]).CreateNewObject();
                    number.Attributes["Year"] = DateTime.Today.Year;
                    number.SetReference("JournalRef", journal);
                }
                else if (number.State == ObjectState.Uncomplete)
                {
                    number.LoadGeneric(GroupAttributes.Default);
                }

                // Stores the spin value minus one, matching the plus one used on display. For
                // example, a spin of 42 is stored as 41.
                number.Attributes["Number"] = (int)this.nudNumber.Value - 1;
            }

            // With IsDisplaying false, the next ObjectChanged re-displays the object. The lock is
            // released last.
            this.IsDisplaying = false;
            this._locked = false;
        }

        /// <summary>
        /// Формирует строку с перечнем типов поручений пользовательской папки.
        /// </summary>
        /// <param name="types">
        /// Типы поручений папки.
        /// </param>
        /// <returns>
        /// Названия типов через «; ».
        /// </returns>
        private string FormatUserInstructionFolderTypeList(List<InstructionType> types)
        {
            // An empty list gives "", and a single type gives just its name. Several types give
            // names joined by "; ", for example "A; B; C".
            if (types.Count == 0)
            {
                return "";
            }

            if (types.Count == 1)
            {
                return _instructionInfoProvider.GetInstructionTypeName(types.First());
            }

            // The null seed lets the first name start the string without a leading separator.
            return types.Aggregate<InstructionType, string>(null, (x, y) => {
                var name = _instructionInfoProvider.GetInstructionTypeName(y);
                return x != null ? x + "; " + name : name;
            });
        }

        /// <summary>
        /// Статус действий контрола
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            // Each bar status update calls BeginEdit again, so the read-only state follows the
            // current rights.
            base.UpdateBarItemsStatusUnsafe();

            this.BeginEdit();
        }

        private bool IsUserHasRightToEdit()
        {
            // Objects that are neither document folders nor journals are editable by default.
            bool result = true;
            
            DocumentProjectFolder folder = DisplayedObject as DocumentProjectFolder;
            if (folder != null)
            {
                result = folder.CheckModifyDocFolderRights();
            }
            else if (this.DisplayedObject is Journal)
            {
                result = TalbeVia.BusinessObjects.Base.BusinessObject.CheckRight(ModifyJournalRight);
            }

            return result;
        }

        private bool IsNumberHasChanges()
        {
            // A missing current-year record always counts as a change, even when the spin shows 1.
            // Otherwise the stored Number is compared with the spin value minus one. For example,
            // stored 41 and spin 42 means no change.
            IBusinessObject currentNumber = this.GetCurrentNumber();
            return currentNumber == null ||  (decimal)currentNumber.Attributes.GetInt("Number") != (this.nudNumber.Value - 1);
        }

        private bool IsUserHasRightToChangeNumber()
        {
            // Always false when the object is not a Journal.
            bool result = false;
            if (this.DisplayedObject is Journal)
            {
                result = ((Journal)this.DisplayedObject).CheckRight(ModifyNumberRight);
            }

            return result;
        }

        private IBusinessObject GetCurrentNumber()
        {
            // Returns the first NUMBERS entry whose Year equals today's year. A record from an
            // earlier year is therefore not found, so the display falls back to 1. Returns null
            // for anything that is not a journal.
            Journal journal = DisplayedObject as Journal;
            if (journal == null)
            {
                return null;
            }

            return journal["NUMBERS"].Eq("Year", DateTime.Today.Year).FirstOrDefault();
        }

        /// <summary>
        /// Builds the layout. The hidden pnlHolder holds three parts. The first is a top strip with
        /// the icon, caption and name. The second is a header with the type, folder-types and
        /// contains rows. The third is splitData: its upper panel holds the journal fields, and its
        /// lower panel holds the dates, authors, identifier, number and comment. The spin accepts 1
        /// to 999999999 through a regex mask. The name is limited to 128 characters and the comment
        /// to 1024.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHolder = new DevExpress.XtraEditors.PanelControl();
            this.splitData = new System.Windows.Forms.SplitContainer();
            this.lblIndexSeparator = new System.Windows.Forms.Label();
            this.lblIndex = new System.Windows.Forms.Label();
            this.txtIndex = new DevExpress.XtraEditors.TextEdit();
            this.lblDepartment = new System.Windows.Forms.Label();
            this.txtDepartment = new DevExpress.XtraEditors.TextEdit();
            this.lblNumberTemplate = new System.Windows.Forms.Label();
            this.txtNumbertemplate = new DevExpress.XtraEditors.TextEdit();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlComment = new System.Windows.Forms.Panel();
            this.txtComment = new DevExpress.XtraEditors.MemoEdit();
            this.lblComment = new System.Windows.Forms.Label();
            this.pnlNumber = new DevExpress.XtraEditors.PanelControl();
            this.nudNumber = new DevExpress.XtraEditors.SpinEdit();
            this.lblNumber = new System.Windows.Forms.Label();
            this.txtIdentifier = new DevExpress.XtraEditors.TextEdit();
            this.lblIdentifier = new System.Windows.Forms.Label();
            this.lblIdentifierSeparator = new System.Windows.Forms.Label();
            this.lblCreatedSeparator = new System.Windows.Forms.Label();
            this.lblBottomSeparator = new System.Windows.Forms.Label();
            this.txtChanged = new DevExpress.XtraEditors.TextEdit();
            this.lblChanged = new System.Windows.Forms.Label();
            this.lblCreated = new System.Windows.Forms.Label();
            this.txtCreated = new DevExpress.XtraEditors.TextEdit();
            this.txtChangeDate = new DevExpress.XtraEditors.TextEdit();
            this.lblChangeDate = new System.Windows.Forms.Label();
            this.txtCreationDate = new DevExpress.XtraEditors.TextEdit();
            this.lblCreationDate = new System.Windows.Forms.Label();
            this.pnlHeader = new DevExpress.XtraEditors.PanelControl();
            this.pnlContains = new DevExpress.XtraEditors.PanelControl();
            this.lblContains = new System.Windows.Forms.Label();
            this.lblContainsSeparator = new System.Windows.Forms.Label();
            this.txtContainsData = new DevExpress.XtraEditors.TextEdit();
            this.pnlFolderTypes = new DevExpress.XtraEditors.PanelControl();
            this.meFolderTypesData = new DevExpress.XtraEditors.MemoEdit();
            this.lblFolderTypes = new System.Windows.Forms.Label();
            this.lblFolderTypesSeparator = new System.Windows.Forms.Label();
            this.pnlType = new DevExpress.XtraEditors.PanelControl();
            this.txtType = new DevExpress.XtraEditors.TextEdit();
            this.lblTopSeparator = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.panelControl5 = new DevExpress.XtraEditors.PanelControl();
            this.imgType = new System.Windows.Forms.PictureBox();
            this.txtName = new DevExpress.XtraEditors.TextEdit();
            this.lblObjectType = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).BeginInit();
            this.pnlHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitData)).BeginInit();
            this.splitData.Panel1.SuspendLayout();
            this.splitData.Panel2.SuspendLayout();
            this.splitData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtIndex.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDepartment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumbertemplate.Properties)).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.pnlComment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlNumber)).BeginInit();
            this.pnlNumber.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChanged.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreated.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChangeDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHeader)).BeginInit();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlContains)).BeginInit();
            this.pnlContains.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtContainsData.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFolderTypes)).BeginInit();
            this.pnlFolderTypes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.meFolderTypesData.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlType)).BeginInit();
            this.pnlType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl5)).BeginInit();
            this.panelControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(491, 641);
            // 
            // pnlHolder
            // 
            this.pnlHolder.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlHolder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlHolder.Controls.Add(this.splitData);
            this.pnlHolder.Controls.Add(this.pnlHeader);
            this.pnlHolder.Controls.Add(this.panelControl5);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(491, 641);
            this.pnlHolder.TabIndex = 1;
            this.pnlHolder.Visible = false;
            // 
            // splitData
            // 
            this.splitData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitData.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitData.IsSplitterFixed = true;
            this.splitData.Location = new System.Drawing.Point(0, 138);
            this.splitData.Margin = new System.Windows.Forms.Padding(0);
            this.splitData.Name = "splitData";
            this.splitData.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitData.Panel1
            // 
            this.splitData.Panel1.BackColor = System.Drawing.Color.Transparent;
            this.splitData.Panel1.Controls.Add(this.lblIndexSeparator);
            this.splitData.Panel1.Controls.Add(this.lblIndex);
            this.splitData.Panel1.Controls.Add(this.txtIndex);
            this.splitData.Panel1.Controls.Add(this.lblDepartment);
            this.splitData.Panel1.Controls.Add(this.txtDepartment);
            this.splitData.Panel1.Controls.Add(this.lblNumberTemplate);
            this.splitData.Panel1.Controls.Add(this.txtNumbertemplate);
            this.splitData.Panel1MinSize = 0;
            // 
            // splitData.Panel2
            // 
            this.splitData.Panel2.Controls.Add(this.pnlBottom);
            this.splitData.Panel2.Controls.Add(this.txtIdentifier);
            this.splitData.Panel2.Controls.Add(this.lblIdentifier);
            this.splitData.Panel2.Controls.Add(this.lblIdentifierSeparator);
            this.splitData.Panel2.Controls.Add(this.lblCreatedSeparator);
            this.splitData.Panel2.Controls.Add(this.lblBottomSeparator);
            this.splitData.Panel2.Controls.Add(this.txtChanged);
            this.splitData.Panel2.Controls.Add(this.lblChanged);
            this.splitData.Panel2.Controls.Add(this.lblCreated);
            this.splitData.Panel2.Controls.Add(this.txtCreated);
            this.splitData.Panel2.Controls.Add(this.txtChangeDate);
            this.splitData.Panel2.Controls.Add(this.lblChangeDate);
            this.splitData.Panel2.Controls.Add(this.txtCreationDate);
            this.splitData.Panel2.Controls.Add(this.lblCreationDate);
            this.splitData.Panel2MinSize = 0;
            this.splitData.Size = new System.Drawing.Size(491, 503);
            this.splitData.SplitterDistance = 76;
            this.splitData.SplitterWidth = 1;
            this.splitData.TabIndex = 1;
            // 
            // lblIndexSeparator
            // 
            this.lblIndexSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIndexSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIndexSeparator.Enabled = false;
            this.lblIndexSeparator.Location = new System.Drawing.Point(6, 76);
            this.lblIndexSeparator.Name = "lblIndexSeparator";
            this.lblIndexSeparator.Size = new System.Drawing.Size(477, 2);
            this.lblIndexSeparator.TabIndex = 18;
            this.lblIndexSeparator.Visible = false;
            // 
            // lblIndex
            // 
            this.lblIndex.Location = new System.Drawing.Point(6, 54);
            this.lblIndex.Name = "lblIndex";
            this.lblIndex.Size = new System.Drawing.Size(140, 18);
            this.lblIndex.TabIndex = 15;
            this.lblIndex.Text = "lblIndex";
            this.lblIndex.Visible = false;
            // 
            // txtIndex
            // 
            this.txtIndex.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIndex.Location = new System.Drawing.Point(152, 54);
            this.txtIndex.Name = "txtIndex";
            this.txtIndex.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIndex.Properties.ReadOnly = true;
            this.txtIndex.Size = new System.Drawing.Size(333, 18);
            this.txtIndex.TabIndex = 2;
            this.txtIndex.TabStop = false;
            // 
            // lblDepartment
            // 
            this.lblDepartment.Location = new System.Drawing.Point(6, 28);
            this.lblDepartment.Name = "lblDepartment";
            this.lblDepartment.Size = new System.Drawing.Size(140, 18);
            this.lblDepartment.TabIndex = 13;
            this.lblDepartment.Text = "lblDepartment";
            this.lblDepartment.Visible = false;
            // 
            // txtDepartment
            // 
            this.txtDepartment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDepartment.Location = new System.Drawing.Point(152, 28);
            this.txtDepartment.Name = "txtDepartment";
            this.txtDepartment.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDepartment.Properties.ReadOnly = true;
            this.txtDepartment.Size = new System.Drawing.Size(333, 18);
            this.txtDepartment.TabIndex = 1;
            this.txtDepartment.TabStop = false;
            // 
            // lblNumberTemplate
            // 
            this.lblNumberTemplate.Location = new System.Drawing.Point(6, 4);
            this.lblNumberTemplate.Name = "lblNumberTemplate";
            this.lblNumberTemplate.Size = new System.Drawing.Size(140, 18);
            this.lblNumberTemplate.TabIndex = 11;
            this.lblNumberTemplate.Text = "lblNumberTemplate";
            this.lblNumberTemplate.Visible = false;
            // 
            // txtNumbertemplate
            // 
            this.txtNumbertemplate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNumbertemplate.Location = new System.Drawing.Point(152, 4);
            this.txtNumbertemplate.Name = "txtNumbertemplate";
            this.txtNumbertemplate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtNumbertemplate.Properties.ReadOnly = true;
            this.txtNumbertemplate.Size = new System.Drawing.Size(333, 18);
            this.txtNumbertemplate.TabIndex = 0;
            this.txtNumbertemplate.TabStop = false;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlBottom.Controls.Add(this.pnlComment);
            this.pnlBottom.Controls.Add(this.pnlNumber);
            this.pnlBottom.Location = new System.Drawing.Point(0, 167);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(488, 262);
            this.pnlBottom.TabIndex = 29;
            // 
            // pnlComment
            // 
            this.pnlComment.Controls.Add(this.txtComment);
            this.pnlComment.Controls.Add(this.lblComment);
            this.pnlComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlComment.Location = new System.Drawing.Point(0, 28);
            this.pnlComment.Name = "pnlComment";
            this.pnlComment.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlComment.Size = new System.Drawing.Size(488, 234);
            this.pnlComment.TabIndex = 29;
            // 
            // txtComment
            // 
            this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComment.Location = new System.Drawing.Point(9, 24);
            this.txtComment.Name = "txtComment";
            this.txtComment.Properties.MaxLength = 1024;
            this.txtComment.Size = new System.Drawing.Size(473, 197);
            this.txtComment.TabIndex = 4;
            this.txtComment.UseOptimizedRendering = true;
            // 
            // lblComment
            // 
            this.lblComment.Location = new System.Drawing.Point(6, 3);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(479, 18);
            this.lblComment.TabIndex = 0;
            this.lblComment.Text = "lblComment";
            // 
            // pnlNumber
            // 
            this.pnlNumber.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlNumber.Controls.Add(this.nudNumber);
            this.pnlNumber.Controls.Add(this.lblNumber);
            this.pnlNumber.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlNumber.Location = new System.Drawing.Point(0, 0);
            this.pnlNumber.MinimumSize = new System.Drawing.Size(0, 28);
            this.pnlNumber.Name = "pnlNumber";
            this.pnlNumber.Size = new System.Drawing.Size(488, 28);
            this.pnlNumber.TabIndex = 28;
            // 
            // nudNumber
            // 
            this.nudNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.nudNumber.EditValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudNumber.Location = new System.Drawing.Point(270, 5);
            this.nudNumber.Name = "nudNumber";
            this.nudNumber.Properties.Appearance.Options.UseTextOptions = true;
            this.nudNumber.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.nudNumber.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            this.nudNumber.Properties.Mask.EditMask = "[1-9][0-9]{0,8}";
            this.nudNumber.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.nudNumber.Properties.Mask.ShowPlaceHolders = false;
            this.nudNumber.Properties.MaxLength = 9;
            this.nudNumber.Properties.MaxValue = new decimal(new int[] { 999999999, 0, 0, 0 });
            this.nudNumber.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudNumber.Size = new System.Drawing.Size(212, 20);
            this.nudNumber.TabIndex = 0;
            // 
            // lblNumber
            // 
            this.lblNumber.Location = new System.Drawing.Point(6, 7);
            this.lblNumber.Name = "lblNumber";
            this.lblNumber.Size = new System.Drawing.Size(248, 18);
            this.lblNumber.TabIndex = 0;
            this.lblNumber.Text = "lblNumber";
            // 
            // txtIdentifier
            // 
            this.txtIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIdentifier.Location = new System.Drawing.Point(150, 132);
            this.txtIdentifier.Name = "txtIdentifier";
            this.txtIdentifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIdentifier.Properties.ReadOnly = true;
            this.txtIdentifier.Size = new System.Drawing.Size(333, 18);
            this.txtIdentifier.TabIndex = 26;
            this.txtIdentifier.TabStop = false;
            // 
            // lblIdentifier
            // 
            this.lblIdentifier.Location = new System.Drawing.Point(6, 134);
            this.lblIdentifier.Name = "lblIdentifier";
            this.lblIdentifier.Size = new System.Drawing.Size(140, 18);
            this.lblIdentifier.TabIndex = 27;
            this.lblIdentifier.Text = "lblIdentifier";
            // 
            // lblIdentifierSeparator
            // 
            this.lblIdentifierSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIdentifierSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIdentifierSeparator.Enabled = false;
            this.lblIdentifierSeparator.Location = new System.Drawing.Point(6, 120);
            this.lblIdentifierSeparator.Name = "lblIdentifierSeparator";
            this.lblIdentifierSeparator.Size = new System.Drawing.Size(477, 2);
            this.lblIdentifierSeparator.TabIndex = 25;
            // 
            // lblCreatedSeparator
            // 
            this.lblCreatedSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCreatedSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCreatedSeparator.Enabled = false;
            this.lblCreatedSeparator.Location = new System.Drawing.Point(7, 53);
            this.lblCreatedSeparator.Name = "lblCreatedSeparator";
            this.lblCreatedSeparator.Size = new System.Drawing.Size(477, 2);
            this.lblCreatedSeparator.TabIndex = 24;
            // 
            // lblBottomSeparator
            // 
            this.lblBottomSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBottomSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblBottomSeparator.Enabled = false;
            this.lblBottomSeparator.Location = new System.Drawing.Point(5, 162);
            this.lblBottomSeparator.Name = "lblBottomSeparator";
            this.lblBottomSeparator.Size = new System.Drawing.Size(477, 2);
            this.lblBottomSeparator.TabIndex = 23;
            // 
            // txtChanged
            // 
            this.txtChanged.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChanged.Location = new System.Drawing.Point(152, 90);
            this.txtChanged.Name = "txtChanged";
            this.txtChanged.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChanged.Properties.ReadOnly = true;
            this.txtChanged.Size = new System.Drawing.Size(333, 18);
            this.txtChanged.TabIndex = 3;
            this.txtChanged.TabStop = false;
            // 
            // lblChanged
            // 
            this.lblChanged.Location = new System.Drawing.Point(6, 90);
            this.lblChanged.Name = "lblChanged";
            this.lblChanged.Size = new System.Drawing.Size(140, 18);
            this.lblChanged.TabIndex = 21;
            this.lblChanged.Text = "lblChanged";
            // 
            // lblCreated
            // 
            this.lblCreated.Location = new System.Drawing.Point(6, 28);
            this.lblCreated.Name = "lblCreated";
            this.lblCreated.Size = new System.Drawing.Size(140, 18);
            this.lblCreated.TabIndex = 0;
            this.lblCreated.Text = "lblCreated";
            // 
            // txtCreated
            // 
            this.txtCreated.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreated.Location = new System.Drawing.Point(152, 28);
            this.txtCreated.Name = "txtCreated";
            this.txtCreated.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreated.Properties.ReadOnly = true;
            this.txtCreated.Size = new System.Drawing.Size(333, 18);
            this.txtCreated.TabIndex = 1;
            this.txtCreated.TabStop = false;
            // 
            // txtChangeDate
            // 
            this.txtChangeDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChangeDate.Location = new System.Drawing.Point(152, 65);
            this.txtChangeDate.Name = "txtChangeDate";
            this.txtChangeDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChangeDate.Properties.ReadOnly = true;
            this.txtChangeDate.Size = new System.Drawing.Size(333, 18);
            this.txtChangeDate.TabIndex = 2;
            this.txtChangeDate.TabStop = false;
            // 
            // lblChangeDate
            // 
            this.lblChangeDate.Location = new System.Drawing.Point(6, 65);
            this.lblChangeDate.Name = "lblChangeDate";
            this.lblChangeDate.Size = new System.Drawing.Size(140, 18);
            this.lblChangeDate.TabIndex = 19;
            this.lblChangeDate.Text = "lblChangeDate";
            // 
            // txtCreationDate
            // 
            this.txtCreationDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreationDate.Location = new System.Drawing.Point(152, 4);
            this.txtCreationDate.Name = "txtCreationDate";
            this.txtCreationDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreationDate.Properties.ReadOnly = true;
            this.txtCreationDate.Size = new System.Drawing.Size(333, 18);
            this.txtCreationDate.TabIndex = 0;
            this.txtCreationDate.TabStop = false;
            // 
            // lblCreationDate
            // 
            this.lblCreationDate.Location = new System.Drawing.Point(6, 4);
            this.lblCreationDate.Name = "lblCreationDate";
            this.lblCreationDate.Size = new System.Drawing.Size(140, 18);
            this.lblCreationDate.TabIndex = 0;
            this.lblCreationDate.Text = "lblCreationDate";
            // 
            // pnlHeader
            // 
            this.pnlHeader.AutoSize = true;
            this.pnlHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlHeader.Controls.Add(this.pnlContains);
            this.pnlHeader.Controls.Add(this.pnlFolderTypes);
            this.pnlHeader.Controls.Add(this.pnlType);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 44);
            this.pnlHeader.Margin = new System.Windows.Forms.Padding(0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(491, 94);
            this.pnlHeader.TabIndex = 1;
            // 
            // pnlContains
            // 
            this.pnlContains.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlContains.Controls.Add(this.lblContains);
            this.pnlContains.Controls.Add(this.lblContainsSeparator);
            this.pnlContains.Controls.Add(this.txtContainsData);
            this.pnlContains.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlContains.Location = new System.Drawing.Point(0, 66);
            this.pnlContains.MinimumSize = new System.Drawing.Size(0, 28);
            this.pnlContains.Name = "pnlContains";
            this.pnlContains.Size = new System.Drawing.Size(491, 28);
            this.pnlContains.TabIndex = 2;
            // 
            // lblContains
            // 
            this.lblContains.Location = new System.Drawing.Point(6, 7);
            this.lblContains.Name = "lblContains";
            this.lblContains.Size = new System.Drawing.Size(140, 18);
            this.lblContains.TabIndex = 0;
            this.lblContains.Text = "lblContains";
            // 
            // lblContainsSeparator
            // 
            this.lblContainsSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblContainsSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblContainsSeparator.Enabled = false;
            this.lblContainsSeparator.Location = new System.Drawing.Point(6, 25);
            this.lblContainsSeparator.Name = "lblContainsSeparator";
            this.lblContainsSeparator.Size = new System.Drawing.Size(477, 2);
            this.lblContainsSeparator.TabIndex = 17;
            // 
            // txtContainsData
            // 
            this.txtContainsData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtContainsData.Location = new System.Drawing.Point(152, 5);
            this.txtContainsData.Name = "txtContainsData";
            this.txtContainsData.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtContainsData.Properties.ReadOnly = true;
            this.txtContainsData.Size = new System.Drawing.Size(333, 18);
            this.txtContainsData.TabIndex = 0;
            this.txtContainsData.TabStop = false;
            // 
            // pnlFolderTypes
            // 
            this.pnlFolderTypes.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFolderTypes.Controls.Add(this.meFolderTypesData);
            this.pnlFolderTypes.Controls.Add(this.lblFolderTypes);
            this.pnlFolderTypes.Controls.Add(this.lblFolderTypesSeparator);
            this.pnlFolderTypes.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFolderTypes.Location = new System.Drawing.Point(0, 31);
            this.pnlFolderTypes.MinimumSize = new System.Drawing.Size(0, 35);
            this.pnlFolderTypes.Name = "pnlFolderTypes";
            this.pnlFolderTypes.Size = new System.Drawing.Size(491, 35);
            this.pnlFolderTypes.TabIndex = 1;
            // 
            // meFolderTypesData
            // 
            this.meFolderTypesData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.meFolderTypesData.Location = new System.Drawing.Point(152, 4);
            this.meFolderTypesData.Name = "meFolderTypesData";
            this.meFolderTypesData.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.meFolderTypesData.Properties.ReadOnly = true;
            this.meFolderTypesData.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.meFolderTypesData.Size = new System.Drawing.Size(333, 26);
            this.meFolderTypesData.TabIndex = 0;
            this.meFolderTypesData.UseOptimizedRendering = true;
            // 
            // lblFolderTypes
            // 
            this.lblFolderTypes.BackColor = System.Drawing.Color.Transparent;
            this.lblFolderTypes.Location = new System.Drawing.Point(6, 3);
            this.lblFolderTypes.Name = "lblFolderTypes";
            this.lblFolderTypes.Size = new System.Drawing.Size(79, 18);
            this.lblFolderTypes.TabIndex = 27;
            this.lblFolderTypes.Text = "lblFolderTypes";
            // 
            // lblFolderTypesSeparator
            // 
            this.lblFolderTypesSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFolderTypesSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblFolderTypesSeparator.Enabled = false;
            this.lblFolderTypesSeparator.Location = new System.Drawing.Point(6, 32);
            this.lblFolderTypesSeparator.Name = "lblFolderTypesSeparator";
            this.lblFolderTypesSeparator.Size = new System.Drawing.Size(477, 2);
            this.lblFolderTypesSeparator.TabIndex = 28;
            // 
            // pnlType
            // 
            this.pnlType.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlType.Controls.Add(this.txtType);
            this.pnlType.Controls.Add(this.lblTopSeparator);
            this.pnlType.Controls.Add(this.lblType);
            this.pnlType.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlType.Location = new System.Drawing.Point(0, 0);
            this.pnlType.MinimumSize = new System.Drawing.Size(0, 31);
            this.pnlType.Name = "pnlType";
            this.pnlType.Size = new System.Drawing.Size(491, 31);
            this.pnlType.TabIndex = 0;
            // 
            // txtType
            // 
            this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtType.Location = new System.Drawing.Point(152, 3);
            this.txtType.Name = "txtType";
            this.txtType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtType.Properties.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(333, 18);
            this.txtType.TabIndex = 2;
            this.txtType.TabStop = false;
            // 
            // lblTopSeparator
            // 
            this.lblTopSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTopSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTopSeparator.Enabled = false;
            this.lblTopSeparator.Location = new System.Drawing.Point(6, 28);
            this.lblTopSeparator.Name = "lblTopSeparator";
            this.lblTopSeparator.Size = new System.Drawing.Size(477, 2);
            this.lblTopSeparator.TabIndex = 0;
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(6, 3);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(119, 18);
            this.lblType.TabIndex = 0;
            this.lblType.Text = "lblType";
            this.lblType.Visible = false;
            // 
            // panelControl5
            // 
            this.panelControl5.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl5.Controls.Add(this.imgType);
            this.panelControl5.Controls.Add(this.txtName);
            this.panelControl5.Controls.Add(this.lblObjectType);
            this.panelControl5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl5.Location = new System.Drawing.Point(0, 0);
            this.panelControl5.Name = "panelControl5";
            this.panelControl5.Size = new System.Drawing.Size(491, 44);
            this.panelControl5.TabIndex = 0;
            // 
            // imgType
            // 
            this.imgType.Location = new System.Drawing.Point(5, 7);
            this.imgType.Name = "imgType";
            this.imgType.Size = new System.Drawing.Size(32, 32);
            this.imgType.TabIndex = 16;
            this.imgType.TabStop = false;
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(43, 19);
            this.txtName.Name = "txtName";
            this.txtName.Properties.MaxLength = 128;
            this.txtName.Size = new System.Drawing.Size(442, 20);
            this.txtName.TabIndex = 0;
            // 
            // lblObjectType
            // 
            this.lblObjectType.Location = new System.Drawing.Point(43, 5);
            this.lblObjectType.Name = "lblObjectType";
            this.lblObjectType.Size = new System.Drawing.Size(403, 13);
            this.lblObjectType.TabIndex = 25;
            this.lblObjectType.Text = "lblObjectType";
            // 
            // PropertiesGeneralTab
            // 
            this.Controls.Add(this.pnlHolder);
            this.Name = "PropertiesGeneralTab";
            this.Size = new System.Drawing.Size(491, 641);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).EndInit();
            this.pnlHolder.ResumeLayout(false);
            this.pnlHolder.PerformLayout();
            this.splitData.Panel1.ResumeLayout(false);
            this.splitData.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitData)).EndInit();
            this.splitData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtIndex.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDepartment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumbertemplate.Properties)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            this.pnlComment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlNumber)).EndInit();
            this.pnlNumber.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudNumber.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChanged.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreated.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChangeDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHeader)).EndInit();
            this.pnlHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlContains)).EndInit();
            this.pnlContains.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtContainsData.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFolderTypes)).EndInit();
            this.pnlFolderTypes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.meFolderTypesData.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlType)).EndInit();
            this.pnlType.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl5)).EndInit();
            this.panelControl5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
