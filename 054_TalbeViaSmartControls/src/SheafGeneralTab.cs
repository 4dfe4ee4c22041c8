using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.BusinessObjects;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using log4net;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraSpellChecker;
using System.Linq;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Основные реквизиты
    /// </summary>
    public partial class SheafGeneralTab : ProcessorView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Поля

        /// <summary>
        /// Set by InitParentDocument. DisplayData and CheckSheaf read it without a null check.
        /// </summary>
        private Document _parDocument = null;
        /// <summary>
        /// Optional. When it is set before a new link is displayed, it is put into the child side.
        /// </summary>
        private Document _childDocument = null;

        private Guid _selectedDocumentId;  // Id выбранного документа, не сохраняется в базе

        private bool _hasChanges = false;

        /// <summary>
        /// Строка формата "Роль"
        /// </summary>
        private static readonly string SomeRoleFormatString = ResourceLoader.GetFormString("lblSomeRole");

        /// <summary>
        /// Строка формата "Тип связи №1"
        /// </summary>
        private static readonly string SheafType1FormatString = ResourceLoader.GetFormString("templateSheafType1");

        /// <summary>
        /// Строка формата "Тип связи №2"
        /// </summary>
        private static readonly string SheafType2FormatString = ResourceLoader.GetFormString("templateSheafType2");

        /// <summary>
        /// True means the edited document is the parent side. CheckIsTextReverse and Reverse change
        /// it; UpdateRoles and SetTargetDocument read it.
        /// </summary>
        private bool _isParentMain = true;

        #endregion

        #region Свойства

        /// <summary>
        /// Идентификатор выбранного документа (для активации карточек) - Правая часть связи.
        /// </summary>
        public Guid SelectedDocumentID
        {
            get
            {
                return _selectedDocumentId;
            }
        }

        /// <summary>
        /// Выбран ли чекбокс "Длы всех версий" или нет.
        /// </summary>
        public bool IsCheckedApplyToAny
        {
            get
            {
                return chkEditApplyToAny.Checked;
            }
        }

        /// <summary>
        /// Режим подгрузки атрибутов (чтобы врейнер, при перераспределении карточек на отдельные сервера не ломался
        /// - т.к. необходимо знание о клиентском коде)
        /// </summary>
        protected override string LoadMode
        {
            get { return "AllAttributes"; }
        }

        /// <summary>
        /// Если true - основной документ связи является главным, иначе родственным.
        /// </summary>
        public bool IsParentMain
        {
            get
            {
                return _isParentMain;
            }
        }

        /// <summary>
        /// Displayed object casted to DocumentSheaf
        /// </summary>
        protected DocumentSheaf DisplayedSheaf
        {
            get
            {
                DocumentSheaf docProp = DisplayedObject as DocumentSheaf;
                if (docProp == null)
                {
                    // This is also thrown when DisplayedObject is null, since the as-cast yields
                    // null then.
                    throw new InvalidCastException("Отображаемый объект не приводится к типу DocumentSheaf");
                }

                return docProp;
            }
        }

        #endregion

        #region Инициализация

        public SheafGeneralTab()
        {
            InitializeComponent();
            // In the designer the constructor stops here, so no image is loaded and
            // DisplayedObject is left as it is.
            if (WinFormsUtils.DesignModeRight) return;

            DisplayedObject = null;

            btnReverce.Image = TalbeViaResourceManager.Instance.GetImage("FormsGroup", "arrow-left-right", new Size(16, 16));
            btnReverce.Text = string.Empty;
        }

        /// <summary>
        /// Инициализирует родительский документ
        /// </summary>
        public void InitParentDocument(Document doc)
        {
            _parDocument = doc;
        }

        /// <summary>
        /// Инициализирует дочерний документ
        /// </summary>
        public void InitChildDocument(Document doc)
        {
            _childDocument = doc;
        }

        /// <summary>
        /// Отображает или скрывает чекбокс "Для всех версий"
        /// </summary>
        public void ShowCheckBoxApplyToAny(bool fl)
        {
            chkEditApplyToAny.Visible = fl;
        }

        /// <summary>
        /// Дочерний документ
        /// </summary>
        public Document ChildDocument
        {
            get
            {
                return (Document)DisplayedSheaf.ChildDocument;
            }
        }

        /// <summary>
        /// Родительский документ
        /// </summary>
        public Document ParentDocument
        {
            get
            {
                return (Document)DisplayedSheaf.ParentDocument;
            }
        }

        #endregion

        #region Работа с данными

        /// <summary>
        /// Отображает данные объекта в правой части вкладки
        /// </summary>
        protected override void DisplayData()
        {
            this.lblSourceDocRole.Text = string.Empty;
            this.lblTargetRole.Text = string.Empty;
            _isParentMain = true;

            // Заполняем список типов связи по умолчанию
            this.FillSheafType();

            this.btnReverce.Text = string.Empty;

            // The type list is filled before this point because CheckIsTextReverse below works on
            // the selected item that FillSheafType leaves.
            var sheaf = DisplayedObject as DocumentSheaf;
            // _parDocument must be set through InitParentDocument before display. DisplayedObject
            // must be a DocumentSheaf, since sheaf is dereferenced without a check.
            Guid parentDocID = this._parDocument.UID;

            if (DisplayedObject.State == ObjectState.Creating)
            {
                this.txtSourceDocName.Text = _parDocument.Title;
                sheaf.ParentDocument = this._parDocument;

                // Если выбрали две связи и нажали в комбике "создать связь" то после создания первой, в поле правой части ничего не будет записыватся. (Здесь идет передача этого документа в представление) [HOTFIX]
                if (_childDocument != null)
                {
                    this.btnEditTargetRoleName.Text = _childDocument.Title;
                    this._selectedDocumentId = _childDocument.UID;
                    sheaf.ChildDocument = _childDocument;
                }
            }
            else
            {
                string sourceDocRole = sheaf.GetSourceRole(parentDocID);
                string targetDocRole = sheaf.GetTargetRole(parentDocID);

                // Если обычный связанный - берем оттуда название связанного документа. Если родительский - то из родительского наоборот.
                Document sourceDoc = sheaf.GetSourceDocument(parentDocID);
                // The name comes from the sheaf's own ParentName or ChildName attribute, picked by
                // which side sourceDoc is on, not from the document object.
                this.txtSourceDocName.Text = sheaf.Attributes.GetString((sourceDoc == sheaf.ParentDocument) ? "ParentName" : "ChildName");
                this.lblSourceDocRole.Text = string.Format(SomeRoleFormatString, sourceDocRole);

                Document targetDoc = sheaf.GetTargetDocument(parentDocID);
                targetDoc.EnsureMode(GroupAttributes.Files);

                // Если обычный связанный - берем оттуда название связанного документа. Если родительский - то из родительского наоборот.
                this.btnEditTargetRoleName.Text = sheaf.Attributes.GetString((targetDoc == sheaf.ParentDocument) ? "ParentName" : "ChildName");
                this._selectedDocumentId = targetDoc.UID;

                this.lblTargetRole.Text = string.Format(SomeRoleFormatString, targetDocRole);

                this.memoEditComment.Text = sheaf.Attributes.GetString("Comments");

                string selectedText = string.Format(SheafType1FormatString, sourceDocRole, targetDocRole);

                //проверяем, не перевернули ли тип связи
                this.CheckIsTextReverse(selectedText);
            }

            base.DisplayData();

            // Setting btnEditTargetRoleName.Text above raises TextChanged, which sets both flags.
            // They are cleared only after every field is filled, so freshly displayed data does
            // not count as an edit.
            BtnEditTargetRoleNameChanged = false;
            _hasChanges = false;

            SpellCheckerHelper.Instance.RegisterType(typeof(MemoEdit), SpellCheckerHelper.SpellCheckerControlType.MemoEdit);

            SpellChecker sp = SpellCheckerHelper.Instance.InitSpellCheckingForControl(this.memoEditComment);
            if (sp != null)
            {
                ToDispose.Add(sp);
            }
        }

        /// <summary>
        /// Проверка, перевернули ли шторку
        /// </summary>
        private void CheckIsTextReverse(string selectedText)
        {
            // Only the selected item is rewritten; the other items keep the "parent - child" text
            // from FillSheafType.
            var dt = ((IObjectList)VocabulariesLists.Instance["DOCUMENTSHEAFTYPES"])._GetContent();
            DataRow[] coincidedRows = dt.SelectEqual("ID", CommonUtils.Cast<DictionaryEntryEx>(this.cboSheafType.SelectedItem).Key);
            if (coincidedRows.Length > 0)
            {
                //текст перевёрнутой связи для сравнения
                string mustbeText = coincidedRows[0]["ParentRoleName"] + " - " + coincidedRows[0]["ChildRoleName"];

                int index = this.cboSheafType.SelectedIndex;

                //и нажата кнопка "перевернуть"
                if (selectedText != mustbeText)
                {
                    this.cboSheafType.Properties.Items.RemoveAt(index);
                    this.cboSheafType.Properties.Items.Insert(index, new DictionaryEntryEx(coincidedRows[0]["ID"], coincidedRows[0]["ChildRoleName"] + " - " + coincidedRows[0]["ParentRoleName"]));

                    //Инвертируем выбранный элемент
                    this.lblSourceDocRole.Text = string.Format(SomeRoleFormatString, coincidedRows[0]["ChildRoleName"]);
                    this.lblTargetRole.Text = string.Format(SomeRoleFormatString, coincidedRows[0]["ParentRoleName"]);

                    _isParentMain = false;
                    // Removing the item drops the selection, so the index is restored here.
                    // _isParentMain is set first because SelectedIndexChanged runs UpdateRoles,
                    // which picks the label order from it.
                    cboSheafType.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Заполняем список типов связи по умолчанию
        /// </summary>
        private void FillSheafType()
        {
            cboSheafType.Properties.BeginUpdate();
            cboSheafType.Properties.Items.Clear();

            string reqType = string.Format("{0},{1},{2},{3}", "ID",
                                                               "ChildRoleName",
                                                               "ParentRoleName",
                                                               "ID2");

            var sheaftypesValues = VocabulariesLists.Instance["DOCUMENTSHEAFTYPES"].SelectMembers(reqType, "State <> @1 AND State <> @2",
                                                                                                                (int) VocabularyState.Invalid,
                                                                                                                (int) VocabularyState.Hidden);

            // Item text here is always "parent - child". A reversed direction appears only after
            // CheckIsTextReverse or Reverse rewrites the selected item.
            foreach (var r in sheaftypesValues.OrderBy(x => x.GetString("ParentRoleName")).ThenBy(x => x.GetString("ChildRoleName")))
            {
                cboSheafType.Properties.Items.Add(new DictionaryEntryEx(
                            r.GetObject("ID"),
                            r.GetString("ParentRoleName") + " - " + r.GetString("ChildRoleName")));
            }

            cboSheafType.Properties.EndUpdate();
            // When a link is being created, the first item is the default type.
            cboSheafType.SelectedIndex = 0;

            var sheaf = DisplayedObject as DocumentSheaf;

            if (sheaf != null && sheaf.State != ObjectState.Creating)
            {
                object selectedKey = sheaf.Attributes["SheafTypeID"];
                // Equals on boxed values also compares their types, so the stored SheafTypeID must
                // be boxed as the same type as the ID column to match. With no match, the first
                // item stays selected.
                var selectedItem = cboSheafType.Properties.Items.Cast<DictionaryEntryEx>().FirstOrDefault(item => item.Key.Equals(selectedKey));
                if (selectedItem != null)
                {
                    cboSheafType.SelectedItem = selectedItem;
                }
            }
        }

        /// <summary>
        /// Разрешает или запрещает редактирование всех контролов
        /// </summary>
        public void EnableDisableEdit(bool fl)
        {
            this.cboSheafType.Enabled = fl;
            this.memoEditComment.Enabled = fl;
            this.btnEditTargetRoleName.Enabled = fl;
        }

        /// <summary>
        /// Возвращает признак изменений
        /// </summary>
        public override bool HasChanges()
        {
            bool hasSelectedType = cboSheafType.SelectedItem != null;
            bool typeChanged = (DisplayedSheaf.Attributes.GetLong("SheafTypeID") != CommonTools.ConvertToLong(CommonTools.Cast<DictionaryEntryEx>(cboSheafType.SelectedItem).Key));
            bool commentChanged = (DisplayedSheaf.Attributes.GetString("Comments") != memoEditComment.Text);

            // A change is reported when a selected type differs from the stored SheafTypeID or the
            // comment differs from the stored one. For example, stored type 3 with selected key 5
            // gives true even when _hasChanges is false. Otherwise only the flag set by document
            // choice, text edits or Reverse counts.
            if ((hasSelectedType && typeChanged) || commentChanged)
                return true;

            return _hasChanges;
        }

        /// <summary>
        /// Запись данных в объект
        /// </summary>
        public override void ApplyChanges()
        {
            // A type must be selected; with no selection the as-cast yields null and reading Key
            // throws.
            DisplayedSheaf.Attributes["SheafTypeID"] = (cboSheafType.SelectedItem as DictionaryEntryEx).Key;
            DisplayedSheaf.Attributes["Comments"] = memoEditComment.Text;

            _hasChanges = false;
        }

        /// <summary>
        /// Проверяет возможность сохранения шторки в зависимости от условий 
        /// null - нельзя сохранить, false - можно сохранить, true - окно просто нужно закрыть
        /// </summary>
        public bool? CheckSheaf()
        {
            // Checks run in this order: duplicate link, rights, then a link of a document to
            // itself. A duplicate or a self-link returns null and blocks saving. A failed rights
            // check shows a warning and returns false. Otherwise the result is HasChanges().
            DocumentSheaf sheaf = DisplayedObject as DocumentSheaf;

            if (sheaf != null)
            {
                // This is a direct cast, so a selected type is required here too.
                DictionaryEntryEx key = (DictionaryEntryEx)cboSheafType.SelectedItem;
                long selShID = CommonUtils.ConvertToLong(key.Key);

                //проверяем не выбрана ли на данный момент уже существующая связь
                if (sheaf.IsSameSheaf(_parDocument, selShID))
                {
                    ResourceMessageBox.ShowWarningFormat(this, MessageBoxButtons.OK, "errSameSheaf", btnEditTargetRoleName.Text, key.Value);
                    return null;
                }
                else
                {
                    // Проверяет соответствие выбранного типа связи правам
                    if (!sheaf.CheckSheafRight(_parDocument == sheaf.ParentDocument))
                    {
                        ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, (sheaf.State == ObjectState.Creating) ? "errSheafNoRightCreate" : "errSheafNoRightEdit");
                        return false;
                    }
                    // Проверяем, что внутри одной версии создается не родственная связь
                    else if (sheaf.IsSameDoc())
                    {
                        ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "errSheafCoincide");
                        return null;
                    }
                }
            }

            //если еще нету такой связи - сохраняем всю информацию на форме
            return HasChanges();
        }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Открываем модальное окно выбора документа
        /// </summary>
        private void btnEditTargetRoleName_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            Document targetDoc = this.ChooseDocument();
            if (targetDoc == null)
                return;

            this.SetTargetDocument(targetDoc);
        }

        /// <summary>
        /// Выбор карточки из справочника карточек
        /// </summary>
        /// <returns>Документ из справочника</returns>
        public Document ChooseDocument()
        {
            Document targetDoc = BaseView.WindowManager.OpenSelectDocument(this, true, "Sheafs");
            return targetDoc;
        }

        /// <summary>
        /// Задает документ в специальное поле
        /// </summary>
        /// <param name="targetDoc">Документ</param>
        /// <returns>результат операции</returns>
        public bool SetTargetDocument(Document targetDoc)
        {
            if (targetDoc != null)
            {
                targetDoc.EnsureMode(GroupAttributes.Files);

                this.btnEditTargetRoleName.Text = targetDoc.Attributes.GetString("Name");
                this._selectedDocumentId = targetDoc.UID;
            }
            else
            {
                this._selectedDocumentId = Guid.Empty;
            }

            // The chosen document fills the side opposite the edited one: the child side when the
            // parent is main, the parent side otherwise. A null target clears that side, and the
            // selected Id becomes Guid.Empty.
            if (this.IsParentMain)
            {
                DisplayedSheaf.ChildDocument = targetDoc;
            }
            else
            {
                DisplayedSheaf.ParentDocument = targetDoc;
            }

            this._hasChanges = true;
            // Setting the text above raised TextChanged and set this flag. It is cleared because
            // the text now comes from a chosen document, not from typing. _hasChanges stays true.
            BtnEditTargetRoleNameChanged = false;

            // The result is always true and carries no failure.
            return true;
        }

        /// <summary>
        /// Очищает документ в специальном поле
        /// </summary>
        public void ClearTargetDocument()
        {
            this.SetTargetDocument(null);
        }

        /// <summary>
        /// СОбытие, возбуждаемое основной формой... (нажатие клавиш находиться на основной форме SheafView)
        /// </summary>
        public event KeyEventHandler btnEditTargetRoleNameKeyDown;

        /// <summary>
        /// Перехватывает нажатие клавиш контрола и передает на основную форму.
        /// </summary>
        private void btnEditTargetRoleName_KeyDown(object sender, KeyEventArgs e)
        {
            if (btnEditTargetRoleNameKeyDown != null)
            {
                btnEditTargetRoleNameKeyDown(sender, e);
            }
        }

        /// <summary>
        /// Свойство Text контрола выбора документа на основной форме
        /// </summary>
        public string btnEditTargetRoleNameText
        {
            get
            {
                return btnEditTargetRoleName.Text;
            }
        }

        /// <summary>
        /// Выделить весь текст в контроле выбора документа (на основной форме)
        /// </summary>
        public void btnEditTargetRoleNameSelectAllText()
        {
            this.btnEditTargetRoleName.SelectAll();
            this.btnEditTargetRoleName.Focus();
        }

        /// <summary>
        /// Перевернуть шторку
        /// </summary>
        private void Reverse()
        {
            DictionaryEntryEx newKey = (DictionaryEntryEx)cboSheafType.SelectedItem;

            var dt = ((IObjectList)VocabulariesLists.Instance["DOCUMENTSHEAFTYPES"])._GetContent();
            DataRow[] coincidedRows = dt.SelectEqual("ID", newKey.Key);
            // A type missing from the vocabulary leaves the combo, the labels and the sheaf
            // untouched.
            if (coincidedRows.Length == 0)
                return;

            var sheafRow = coincidedRows[0];

            //текст связи для проверки
            string selectedText = sheafRow["ParentRoleName"] + " - " + sheafRow["ChildRoleName"];

            int index = this.cboSheafType.SelectedIndex;
            string chosenText = newKey.Value.ToString();

            this.cboSheafType.Properties.Items.RemoveAt(index);

            // Item text equal to "parent - child" means the current direction is normal, so this
            // branch switches to reversed and the else branch switches back. Both branches call
            // InvertDirection, so each click inverts the sheaf once.
            if (chosenText == selectedText)
            {
                string reversedText = sheafRow["ChildRoleName"] + " - " + sheafRow["ParentRoleName"];
                this.cboSheafType.Properties.Items.Insert(index, new DictionaryEntryEx(sheafRow["ID"], reversedText));

                //Инвертируем выбранный элемент
                this.lblSourceDocRole.Text = string.Format(SomeRoleFormatString, sheafRow["ChildRoleName"]);
                this.lblTargetRole.Text = string.Format(SomeRoleFormatString, sheafRow["ParentRoleName"]);

                DisplayedSheaf.InvertDirection();
                _isParentMain = false;
            }
            else
            {
                this.cboSheafType.Properties.Items.Insert(index, new DictionaryEntryEx(sheafRow["ID"], selectedText));

                //Инвертируем выбранный элемент
                this.lblSourceDocRole.Text = string.Format(SomeRoleFormatString, sheafRow["ParentRoleName"]);
                this.lblTargetRole.Text = string.Format(SomeRoleFormatString, sheafRow["ChildRoleName"]);

                DisplayedSheaf.InvertDirection();
                _isParentMain = true;
            }

            _hasChanges = true;
            // As in CheckIsTextReverse, _isParentMain must already hold the new direction when
            // SelectedIndexChanged calls UpdateRoles, or the labels would be written in the old
            // order.
            cboSheafType.SelectedIndex = index;
        }

        private void btnReverce_Click(object sender, EventArgs e)
        {
            Reverse();
        }

        private void cboSheafType_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateRoles();
        }
        /// <summary>
        /// Обновляет роли (когда сменили тип связи).
        /// </summary>
        private void UpdateRoles()
        {
            var dt = ((IObjectList)VocabulariesLists.Instance["DOCUMENTSHEAFTYPES"])._GetContent();
            DataRow[] coincidedRows = dt.SelectEqual("ID", CommonTools.Cast<DictionaryEntryEx>(cboSheafType.SelectedItem).Key);
            if (coincidedRows.Length > 0)
            {
                object parentRole = coincidedRows[0]["ParentRoleName"];
                object childRole = coincidedRows[0]["ChildRoleName"];
                if (_isParentMain)
                {
                    this.lblSourceDocRole.Text = string.Format(SomeRoleFormatString, parentRole);
                    this.lblTargetRole.Text = string.Format(SomeRoleFormatString, childRole);
                }
                else
                {
                    this.lblSourceDocRole.Text = string.Format(SomeRoleFormatString, childRole);
                    this.lblTargetRole.Text = string.Format(SomeRoleFormatString, parentRole);
                }
            }
        }

        public event System.ComponentModel.CancelEventHandler btnEditTargetRoleNameValidating;
        private void btnEditTargetRoleName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (btnEditTargetRoleNameValidating != null)
            {
                btnEditTargetRoleNameValidating(sender, e);
            }
        }

        private void btnEditTargetRoleName_TextChanged(object sender, EventArgs e)
        {
            // This also fires on programmatic text changes, so code that sets the text must reset
            // these flags itself when the change should not count as an edit.
            _hasChanges = true;
            BtnEditTargetRoleNameChanged = true;
        }

        /// <summary>
        /// Буливая определяет, был ли изменен исходящий документ.
        /// </summary>
        public bool BtnEditTargetRoleNameChanged
        {
            get;
            private set;
        }

        #endregion
    }
}
