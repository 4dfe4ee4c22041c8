/*
 * Binds a linked, reference or many-to-many attribute to objects the user picks by typing names,
 * through auto-search, or in a modal selection form opened by the ellipsis button or Ctrl+Space.
 * The available-values list maps IDs to display texts: it turns selected IDs into the editor text
 * and resolves typed text back to IDs. A single selection lives in _selectedValue and a multiple
 * selection in the _selectedValues set, and the SetSelected* helpers raise Changed when what they
 * store differs. Programmatic writes run inside an ExplicitSetOnly scope, so the text-changed
 * handler does not rebuild the selection from text it has just been given. The selection form is
 * built for each opening, loaded with the enabled values and the current selection, and disposed
 * when the dialog returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Controllers;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.VDOShell;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.Repository.AdvancedDataTypes;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.TypeConverters;
using TalbeVia.VisualControls.Utils;
using TalbeVia.VisualControls.TypeConverters;
using TalbeVia.VisualControls.TypeEditors;
using Talbevia.Client.CommonTypes;
using log4net;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Элемент управления для выбора объекта из спсика объектов со сложным механизмом расчета
    /// </summary>
    [TypeConverter(typeof(ControlConverter))]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    [TalbeViaCategory("Редактирование атрибутов")]
    [TalbeViaDisplayName("Текстовое поле с выбором из списка")]
    [TalbeViaDescription("Элемент для ввода названия элемента с возможностью выбора из списка")]
    [TalbeViaVisualControl("TextBoxWithSelectedList")]
    [DefaultEvent("TextChanged")]
    public class TalbeViaSelectListTextBox : TalbeViaBaseAttributeInput, IComplexAttribute
    {
        #region variables

        /// <summary>
        /// One logger shared by all instances. The GetText overloads and FindElementByText report
        /// failed lookups here, with the control name, instead of throwing.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Обеспечивает правильную загрузку визуального элемента
        /// </summary>
        protected LoadModeStruct _loadMode;
        /// <summary>
        /// Обеспечивает правильную загрузку визуального элемента
        /// </summary>
        internal readonly SelectionFormState _frmState = new SelectionFormState();

        /// <summary>
        /// Selection form. InitSelectObjectsForm creates it just before the dialog opens, and
        /// OpenFormAndSelectObjects disposes it and sets it back to null when the dialog returns.
        /// </summary>
        private ISelectionForm _frm;
        /// <summary>
        /// Values the user can choose from. FillValues and ClearAvailableValues replace the whole
        /// object. SetValues adds entries to it when it implements IEditableControlValueList and
        /// otherwise swaps in a new ControlValueList first.
        /// </summary>
        private IControlValueList _availableValues = new ControlValueList();
        /// <summary>
        /// Single-selection state. A physical value that converts to an empty Guid means nothing is
        /// selected, and the Value getter checks this before returning the stored value.
        /// </summary>
        private AttributeValue _selectedValue;
        /// <summary>
        /// Multi-selection IDs. Because this is a set, a duplicate ID collapses into one entry.
        /// SetSelectedIDs makes it null when given null, and GetText(IEnumerable&lt;long&gt;)
        /// returns an empty string in that case.
        /// </summary>
        private HashSet<long> _selectedValues;
        /// <summary>
        /// Set by both FillValues overloads. InitSelectObjectsForm reads it once, copies
        /// _enabledValues into the form state and then clears it.
        /// </summary>
        private bool _needApplyEnabledValues;
        /// <summary>
        /// False while an ExplicitSetOnly scope is open. OnTextChanged then skips rebuilding the
        /// selection from the editor text.
        /// </summary>
        private bool _implicitSetEnabled = true;
        /// <summary>
        /// Values waiting to be handed to the selection form state the next time
        /// InitSelectObjectsForm runs with _needApplyEnabledValues set.
        /// </summary>
        private IEnumerable<AttributeValue> _enabledValues;
        /// <summary>
        /// Backing field for TextEditable. While it is false, UpdateReadOnlyMode keeps the editor
        /// read-only even in edit mode.
        /// </summary>
        private bool _textEditable;
        private string _selectedType;
        protected TalbeViaButtonEdit textBox;
        /// <summary>
        /// Extra attributes of the parent object. OpenFormAndSelectObjects2 passes a copy to
        /// specific selection forms as ParentObjectAttributes, and an OK result can replace the
        /// dictionary with the one the form returns.
        /// </summary>
        private IDictionary<string, object> _specialData = new Dictionary<string, object>();
        /// <summary>
        /// Keys into the component Events list for the Changed, TextChanged and SelectButtonClicked
        /// events.
        /// </summary>
        private static readonly object EventChanged = new object();
        private static readonly object EventTextChanged = new object();
        private static readonly object EventSelectButtonClicked = new object();

        /// <summary>
        /// Starts with no selection: a single value with Guid.Empty, an empty ID set, and
        /// tree-view, multiselect and type-selection modes all off. Mask auto-complete is switched
        /// off on the inner editor.
        /// </summary>
        public TalbeViaSelectListTextBox()
        {
            InitializeComponent();
            _selectedValue = new AttributeValue(Guid.Empty, null);
            _selectedValues = new HashSet<long>();
            _loadMode = new LoadModeStruct { TreeViewMode = false, MultiSelectMode = false, SelectTypeMode = false };
            textBox.Properties.Mask.AutoComplete = AutoCompleteType.None;
        }
        
		/// <summary>
		/// ММетод обработки события AutoSearchEngine.StartSearching
		/// </summary>
        void AutoSearchEngine_StartSearching(object sender, EventArgs e)
        {
            UpdateAutoSerchExeptItems();
        }

        /// <summary>
        /// Applies only to multiselect mode with an IEntityAutoSearch engine. The current selection
        /// is written to ExceptItems as ID/text pairs, which leaves the already chosen objects out
        /// of the search. It runs at the start of every search, so the exclusions follow the
        /// current set.
        /// </summary>
        private void UpdateAutoSerchExeptItems()
        {
            var selectedEntityAutoSearch = AutoSearchEngine as IEntityAutoSearch;
            if (Multiselect && selectedEntityAutoSearch != null)
            {
                selectedEntityAutoSearch.ExceptItems = GetRecognizedItems(_selectedValues).ToList();
            }
        }

        /// <summary>
        /// Pairs each ID with its text from the available values. The sequence is evaluated lazily,
        /// which is why the caller copies it with ToList. An ID missing from the list gets whatever
        /// FindText returns, and an error is logged.
        /// </summary>
        private IEnumerable<KeyValuePair<Guid, string>> GetRecognizedItems(IEnumerable<long> list)
        {
            return list.Select(id => new KeyValuePair<Guid, string>(id.GetGuid(), GetText(id)));
        }

		public override ISite Site
		{
			get
			{
				return base.Site;
			}
			// When the control is placed on a site whose designer host also implements
			// ILoaderOwner, the "AutoSearchRecordCount" option becomes FoundListMaxItems. A
			// missing or non-integer option leaves the current limit. Exceptions are logged and
			// swallowed, so the site assignment itself still completes.
			set
			{
				base.Site = value;

				// A null site means the control is being removed from its container, so there are
				// no options to read.
				if (value == null)
					return;

                try
                {
                    var ownerOpts = value.GetService(typeof (IDesignerHost)) as ILoaderOwner;

                    if (ownerOpts != null)
                    {
                        int tempSearchCount;
                        if(OptionUtils.TryGetInt(ownerOpts.OptionManager, "AutoSearchRecordCount", out tempSearchCount))
                        {
                            FoundListMaxItems = tempSearchCount;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Site.set", ex);
                }
			}
		}

        public override void Initialize(bool editMode)
        {
            // Card events are subscribed before the base initialization runs.
            SubscribeCardEvents();

            base.Initialize(editMode);
        }

        private void SubscribeCardEvents()
        {
        }

        /// <summary>
        /// Multiselect mode reports recognition as successful without calling the base class.
        /// Single mode defers to the base recognition.
        /// </summary>
        internal protected override bool RecognizeNames()
        {
            if (Multiselect) return true;
            return base.RecognizeNames();
        }

        /// <summary>
        /// Обработчик выбора
        /// </summary>
        protected override void _autoSearchEngine_ItemSelected(object sender, AutoSearchSelectionEventArgs e)
        {
            // Multiselect mode rebuilds the text from SelectedIDs. If the text changes, it is
            // replaced, the running search is stopped and the caret is moved to the end of the
            // text.
            if (Multiselect)
            {
                var str = GetText(SelectedIDs);
                string current = textBox.Text;
                log.DebugFormat("autoSearchEngine_ItemSelected. before=[{0}], after=[{1}]", current, str);
                if (str != current)
                {
                    textBox.Text = str;
                    if (AutoSearchEngine != null) AutoSearchEngine.StopSearch();
                    textBox.SelectionStart = textBox.Text.Length;
                }
            }
            else if (e.SelectedValue != null  && !e.SelectedValue.Id.IsEmpty && ! CommonUtils.ObjectsEqual(_selectedValue.PhysicalValue, e.SelectedValue.Id))
            {

                // In single mode only a non-empty ID that differs from the current selection
                // replaces it, and SetSelectedID then raises Changed. The log keeps both ID/text
                // pairs because two entries with the same text can map to different IDs. Picking
                // the already selected ID leaves the state unchanged.
                log.InfoFormat("_autoSearchEngine_ItemSelected. Possible duplicated text detected: " +
                               "current_id={0}, current_text=[{1}], " +
                               "selected_id={2}, selected_text=[{3}]", 
                               _selectedValue.PhysicalValue, _selectedValue.DisplayableValue,
                               e.SelectedValue.Id, e.SelectedValue.DisplayText);

                SetSelectedID((Guid)e.SelectedValue.Id, e.SelectedValue.DisplayText, e.SelectedValue.AdvancedText);
            }

            // The base handler runs after the local selection has been updated.
            base._autoSearchEngine_ItemSelected(sender, e);
        }

        protected override IInputControl InputControl
        {
            get { return textBox; }
        }

        /// <summary>
        /// Keyboard input follows the TextEditable property.
        /// </summary>
        protected override bool InputEnabled
        {
            get { return TextEditable; }
        }

        /// <summary>
        /// Returns the raw editor text, not an ID.
        /// </summary>
        protected override string GetValue()
        {
            return TextLD;
        }

        /// <summary>
        /// Multiselect mode adds the ID to the set, which raises Changed even if the ID was already
        /// there, and then shows the texts of all selected IDs. Single mode shows the ID's text and
        /// selects it. If the ID is not in the available list, that text serves as both display and
        /// advanced text.
        /// </summary>
        protected override void SetValue(long value)
        {
            if (Multiselect)
            {
                AddSelectedID(value);
                textBox.Text = GetText(_selectedValues);
            }
            else
            {
                textBox.Text = GetText(value);
                var element = _availableValues.FindElement(value);
                if (element != null)
                {
                    SetSelectedID(element.ID, element.Name, element.AdvancedText);
                }
                else
                {
                    SetSelectedID(value.GetGuid(), textBox.Text, textBox.Text);
                }
            }
        }

        protected override void SelectAllText()
        {
            textBox.SelectAll();
        }

        /// <summary>
        /// Инициализация формы выбора объектов
        /// </summary>
        protected virtual void InitSelectObjectsForm()
        {
            // In design mode no form is created.
            if (WinFormsUtils.DesignModeRight)
                return;

            // Any form left from an earlier call is disposed before a new one is built.
            if (_frm != null)
            {
                _frm.Dispose();
                _frm = null;
            }

            _frm = CreateSelectObjectsFormOld();

            // Enabled values from the latest FillValues reach the form state only once. Later
            // openings reuse _frmState.Variants until values are filled again or
            // ClearAvailableValues sets them to null.
            if (_needApplyEnabledValues)
            {
                _frm.LoadTreeViewMode = _loadMode.TreeViewMode;
                _frmState.TreeViewMode = _loadMode.TreeViewMode;
                
                _frmState.Variants = _enabledValues;
                _needApplyEnabledValues = false;
            }
        }

        /// <summary>
        /// Asks the card container for a selection form registered under the source entity's name.
        /// A SelectedListForm built from the load mode and list options is used instead when there
        /// is no card, no container or no source entity, or when the container returns null. In
        /// both cases the form state is then synced with the current multiselect and tree-view
        /// modes.
        /// </summary>
        private ISelectionForm CreateSelectObjectsFormOld()
        {
            var parentEntity = (SourceChild == null ? null : SourceChild.Entity);
            var result = ParentFlexibleCard == null || ParentFlexibleCard.CardContainer == null ||
                         parentEntity == null
                             ? new SelectedListForm(_loadMode, CreateNewObjectInList, ObjectListIsReadOnly,
                                                    OpenObjectInList, parentEntity)
                             : CommonUtils.Cast<IViewContainerInternal>(ParentFlexibleCard.CardContainer).
                                 GetSelectionForm(parentEntity.Name);
            if (result == null) result = new SelectedListForm(_loadMode, CreateNewObjectInList,
                ObjectListIsReadOnly, OpenObjectInList, parentEntity);

            _frmState.MultiSelectMode = _loadMode.MultiSelectMode;
            _frmState.TreeViewMode = _loadMode.TreeViewMode;

            return result;
        }

        #endregion
        
        #region Presentation

        [TypeConverter(typeof(ListVisualTypeConverter))]
        [Description("Отображать список согласно типу в репозитории или принудительно в виде списка")]
        [DisplayName("Тип отображения списка")]
        [Category("Основные свойства")]
        public override ListDisplayingType ListVisualType
        {
            get { return base.ListVisualType; }
            // A new display type can change whether multiselect is allowed, so that rule is
            // checked again for the current attribute.
            set
            {
                base.ListVisualType = value;
                DisableMultiSelect(this.Attribute as IChild);
            }
        }

        /// <summary>
        /// Редактируемый атрибут
        /// </summary>
        [AttributeEditorParameters(new Type[] { typeof(LinkedAttribute), typeof(ReferenceAttribute), typeof(Many2ManyChild) }, null, null, null)]
        [DisplayName("Реквизит")]
        [Category("Основные свойства")]
        public override IDataMember Attribute
        {
            get { return base.Attribute; }
            // An attribute that is not many-to-many cannot keep multiselect on: the user sees an
            // error and both copies of the mode are reset. DisableMultiSelect then applies the
            // lookup and display-type rules, and it can switch multiselect on for a many-to-many
            // child.
            set
            {
                base.Attribute = value;
                if (!(value is IMany2ManyChild) && _loadMode.MultiSelectMode )
                {
                    ResourceMessageBox.ShowError(this, "Нельзя задавать множественный выбор для единичного атрибута.");
                    _frmState.MultiSelectMode = false;
                    _loadMode.MultiSelectMode = false;
                }
                DisableMultiSelect(value as IChild);
            }
        }

        [DisplayName("Фильтр")]
        [Category("Основные свойства")]
        [ReadOnly(true)]
        [Description("Фильтр списка реквизита")]
        [Editor(typeof(CustomFilterPropertyEditor), typeof(UITypeEditor))]
        public string FilterProperty
        {
            // Shown read-only in the designer. It holds a fixed marker text when a filter is set
            // and null otherwise, and the filter itself is edited through
            // CustomFilterPropertyEditor.
            get
            {
                if (Filter == null) 
                    return null;

                return "Фильтр установлен";
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        
        public override AttributeValue Value
        {
            get
            {
                // Multiselect mode with a non-empty set serializes the IDs with
                // XmlLoader.GetManyChildString and joins their texts for display.
                if (_loadMode.MultiSelectMode)
                {
                    if (_selectedValues != null && _selectedValues.Count > 0)
                    {
                        string val = XmlLoader.GetManyChildString(_selectedValues);
                        string disp = GetText(_selectedValues);
                        return new AttributeValue(val, disp);
                    }
                    // With an empty set, the IDs are rebuilt from the text elements instead. The
                    // IDs matched so far are passed to each lookup as the ignore list, so the same
                    // name typed twice can resolve to two different entries.
                    List<long> selectedIdForManyObject = new List<long>();
                    foreach (var item in StringElementsHelper.GetElements(textBox.Text))
                    {
                        var ctrlElem = FindElementByText(item,selectedIdForManyObject);
                        if (ctrlElem != null)
                        {
                            selectedIdForManyObject.Add(ctrlElem.ID.ConvertToLong());
                        }
                    }
                    var val2 = XmlLoader.GetManyChildString(selectedIdForManyObject);
                    var disp2 = GetText(_selectedValues);
                    return new AttributeValue(val2, disp2);
                }
                // Single mode returns the stored value only when its Guid is not empty. Otherwise
                // it returns a new empty value, so the display text of an unresolved selection
                // does not leak out.
                if(!_selectedValue.PhysicalValue.GetGuid().IsEmpty())
                {
                    return _selectedValue;
                }

                return new AttributeValue(Guid.Empty, null);
            }
            set
            {
                this.SetValue(value);
            }
        }

        /// <summary>
        /// Treated as a one-element list that is resolved through the available list.
        /// </summary>
        protected override void SetValue(AttributeValue value)
        {
            SetValue(new List<AttributeValue>(new[]{value}), false);
        }

        /// <summary>
        /// An empty list, or a first value with a null physical value, changes nothing. The whole
        /// update runs inside ExplicitSetOnly, so the text writes do not rebuild the selection.
        /// ChangedByUserInput is cleared last, because each text write sets it through
        /// textBox_TextChanged.
        /// </summary>
        protected override void SetValue(IList<AttributeValue> value, bool ignoreAvailableList)
        {
            if (value.Count == 0)
                return;

            var queryFromFirst = value.First();
            if (queryFromFirst.PhysicalValue == null) return;

            using (new ExplicitSetOnly(this))
            {
                if (_loadMode.MultiSelectMode)
                {
                    // Multiselect mode converts every physical value to a long ID and replaces the
                    // set with them.
                    List<long> ids = value.Select(x => CommonUtils.ConvertTo<long>(x.PhysicalValue)).ToList();
                    SetSelectedIDs(ids);
                    if (ignoreAvailableList)
                    {
                        // With ignoreAvailableList, the text comes from the values themselves:
                        // their advanced text when UseAutoSearchAttributes is on, otherwise their
                        // displayable value.
                        textBox.Text = GetText(value.Select(x => UseAutoSearchAttributes ? x.AdvancedText : x.DisplayableValue.ToString()));
                    }
                    else
                    {
                        textBox.Text = GetText(_selectedValues);
                    }
                }
                else
                {
                    if (ignoreAvailableList)
                    {
                        textBox.Text = UseAutoSearchAttributes ? queryFromFirst.AdvancedText : queryFromFirst.DisplayableValue.ToString();                        
                    }
                    else if (Attribute is IMany2ManyChild)
                    {
                        // A many-to-many attribute in single mode stores a serialized ID list.
                        // Only the text of its first ID is shown.
                        if (queryFromFirst.PhysicalValue != null)
                        {
                            List<long> val = XmlLoader.GetManyGuidChildList(queryFromFirst.PhysicalValue.ToString());
                            if (val != null && val.Count > 0)
                            {
                                textBox.Text = GetText(val[0]);
                            }
                        }
                    }
                    else
                    {
                        textBox.Text = GetText(queryFromFirst.PhysicalValue.ConvertTo<long>());
                    }
                    // The selection comes from the first value in every single-mode branch,
                    // whichever way the text above was produced.
                    SetSelectedID(queryFromFirst.PhysicalValue.GetGuid(), queryFromFirst.DisplayableValue.ToString(), queryFromFirst.AdvancedText);
                }
                ChangedByUserInput = false;
            }
        }

        /// <summary>
        /// Scope guard. It saves ImplicitSetEnabled and turns it off, then restores the saved value
        /// on Dispose, so nested scopes unwind correctly. Disposing also stops any running auto
        /// search.
        /// </summary>
        private class ExplicitSetOnly : IDisposable
        {
            private readonly TalbeViaSelectListTextBox _owner;
            private readonly bool _prev;

            public ExplicitSetOnly(TalbeViaSelectListTextBox owner)
            {
                _owner = owner;
                _prev = _owner.ImplicitSetEnabled;
                _owner._implicitSetEnabled = false;
            }

            public void Dispose()
            {
                _owner._implicitSetEnabled = _prev;

                if (_owner.AutoSearchEngine != null)
                {
                    _owner.AutoSearchEngine.StopSearch();
                }
            }
        }

        /// <summary>
        /// Puts ';' after each text and a space between texts, so ["A", "B"] becomes "A; B;": "A"
        /// gives "A;", then the second item adds " B;". An empty sequence gives an empty string.
        /// </summary>
        protected string GetText(IEnumerable<string> values)
        {
            StringBuilder result = new StringBuilder();
            foreach (var s in values)
            {
                if (result.Length>0) result.Append(' ');

                result.Append(s);
                result.Append(';');
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns null for text with no matching entry. The logged error names the control and its
        /// dictionary, or notes that there is no dictionary when values were set directly.
        /// </summary>
        private ControlValueElement FindElementByText(string text, IList<long> ignoreIdList)
        {
            var entry = _availableValues.FindText(text, true, ignoreIdList);
            if (entry == null)
            {
                log.ErrorFormat("В поле {1} не найдено значение по text = {0}. В поле задан словарь: {2}", text, Name, ObjectListValues != null ? ObjectListValues.Name : string.Format("null. Возможно установили значения через SetAvailibleValues. {0}", "См. документ http://docs.example/SDK/Описание TalbeVia API версии 3.0.docx"));
            }
            return entry;
        }

        /// <summary>
        /// Can return null or an empty string when the ID is not in the available list. Callers
        /// then show that result as the text.
        /// </summary>
        protected string GetText(long id)
        {
            string name = _availableValues.FindText(id.GetGuid());
            if (string.IsNullOrEmpty(name))
            {
                log.ErrorFormat("В поле {1} не найдено значение по id = {0}. В поле задан словарь: {2}", id, Name, ObjectListValues != null ? ObjectListValues.Name : string.Format("null. Возможно установили значения через SetAvailibleValues. {0}", "См. документ http://docs.example/SDK/Описание TalbeVia API версии 3.0.docx"));
            }
            return name;
        }

        /// <summary>
        /// A null list gives an empty string. IDs that cannot be resolved are skipped and logged,
        /// so the text can hold fewer elements than there are IDs.
        /// </summary>
        protected string GetText(IEnumerable<long> list)
        {
            if (list == null) return string.Empty;
            List<string> texts = new List<string>();
            foreach (var val in list)
            {
                string str = _availableValues.FindText(val.GetGuid());
                if (!string.IsNullOrEmpty(str))
                {
                    texts.Add(str);
                }
                else
                {
                    log.ErrorFormat("В поле {1} не найдено значение по id = {0}. В поле задан словарь: {2}", val, Name, ObjectListValues != null ? ObjectListValues.Name : string.Format("null. Возможно установили значения через SetAvailibleValues. {0}", "См. документ http://docs.example/SDK/Описание TalbeVia API версии 3.0.docx"));
                }
            }
            return GetText(texts);
        }
        
        [DefaultValue(true)]
        public bool TabStop
        {
            // Hides the base TabStop. The setter keeps the inner editor and the control in step.
            get { return textBox.TabStop; }
            set
            {
                textBox.TabStop = value;
                base.TabStop = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override IAttributeControllerFactory ControllerType
		{
            // Always returns the attribute-choice view controller. The setter ignores what it is
            // given, so the designer cannot change it.
            get { return ControllerFactory.Current.AttributeChoiceViewController; }
            set { }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowFullPath { get; set; }

        #endregion
        
        #region Interfaces' implementation

        #region ITextAttribute Members

        [DisplayName("Текст")]
        [Category("Основные свойства")]
        public string TextLD
        {
            get { return textBox.Text; }
            set 
            { 
                // Writing the editor text fires textBox_TextChanged, which marks the change as
                // user input. Clearing ChangedByUserInput afterwards marks this write as
                // programmatic.
                textBox.Text = value;
                ChangedByUserInput = false;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            // Unlike TextLD, the setter leaves ChangedByUserInput as textBox_TextChanged set it.
            get { return textBox.Text; }
            set
            {
                textBox.Text = value;
            }
        }
        #endregion

        #region ISelectListAttribute Members

        /// <summary>
        /// For a non-lookup entity, or when List display is forced, multiselect becomes editable in
        /// the property grid and is switched on for many-to-many children. For a lookup entity
        /// shown according to the repository, multiselect is forced off and its ReadOnly attribute
        /// is set. Other combinations leave the mode unchanged. A null child is ignored.
        /// </summary>
        private void DisableMultiSelect(IChild sourceChild)
        {
            if (sourceChild == null) return;
            if (sourceChild.Entity.Category != ObjectCategory.Lookup || ListVisualType == ListDisplayingType.List)
            {
                if (sourceChild is IMany2ManyChild)
                {
                    _frmState.MultiSelectMode = true;
                    _loadMode.MultiSelectMode = true;
                }
                SetAttributeFieldValue("Multiselect", typeof(ReadOnlyAttribute), "isReadOnly", false);
            }
            else
            {
                if(ListVisualType == ListDisplayingType.UsingRepository)
                {
                    _frmState.MultiSelectMode = false;
                    _loadMode.MultiSelectMode = false;
                    SetAttributeFieldValue("Multiselect", typeof(ReadOnlyAttribute), "isReadOnly", true);
                }
            }
        }

		[DisplayName("Множественный выбор")]
		[Category("Основные свойства")]
		[ReadOnly(false)]
		public virtual bool Multiselect
		{
			get 
            {
                return _loadMode.MultiSelectMode;
            }
			set
			{
                // Refuses true for an attribute that is not many-to-many and shows an error. With
                // no attribute yet, any value is accepted and checked again when Attribute is set.
                if (Attribute != null && !(Attribute is IMany2ManyChild))
                {
                    if (value)
                    {
                        ResourceMessageBox.ShowError(this, "Нельзя задавать множественный выбор для единичного атрибута.");
                        value = false;
                    }
                }

                // The load mode and the form state hold separate copies of the flag, and they are
                // always written together.
                _loadMode.MultiSelectMode = value;
                _frmState.MultiSelectMode = value;
            }
        }

        /// <summary>
        /// The search engine splits text into several elements only in multiselect mode.
        /// </summary>
        protected override bool SearchTextMultiSelect
        {
            get
            {
                return Multiselect;
            }
        }

        /// <summary>
        /// Shows the given text and selects the ID inside ExplicitSetOnly, so the text is not
        /// parsed back into a selection. The entry's name and advanced text are used when the ID is
        /// in the list; otherwise the given text fills both.
        /// </summary>
        public void ChangeSelectedId(long value, string text)
        {
            using (new ExplicitSetOnly(this))
            {
                textBox.Text = text;
                ChangedByUserInput = false;
                var element = _availableValues.FindElement(value);
                if (element != null)
                {
                    SetSelectedID(element.ID, element.Name, element.AdvancedText);
                }
                else
                {
                    SetSelectedID(value.GetGuid(), textBox.Text, textBox.Text);
                }
            }
        }

        /// <summary>
        ///  Идентификатор выбранного из списка объекта
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public long SelectedID
		{
			get
			{
				// The stored Guid is converted back to a long ID, so an empty selection reads as
				// the long that Guid.Empty converts to.
				return (_selectedValue.PhysicalValue.GetGuid().ConvertToLong());
			}
			set
			{
                // The text comes from the available list, which can be null or empty for an
                // unknown ID.
                ChangeSelectedId(value, GetText(value));
			}
		}

        /// <summary>
        ///  Список значений
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<AttributeValue> SelectedList
        {
            // The selected set takes priority. IDs with no entry in the available list are left
            // out of the result, which can make it shorter than the set.
            get
            {
                List<AttributeValue> result = new List<AttributeValue>();
                if (_selectedValues != null && _selectedValues.Count > 0)
                {
                    foreach (var val in _selectedValues)
                    {
                        GetText(val);
                        var element = _availableValues.FindElement(val);
                        if (element != null)
                        {
                            result.Add(new AttributeValue(element.ID, element.Name, element.AdvancedText));
                        }
                    }
                    return (result);
                }
                // With an empty set, the entries are recovered by matching text elements, using
                // the same ignore-list rule as the Value getter.
                List<long> selectedIdForManyObject = new List<long>();
                foreach (var item in StringElementsHelper.GetElements(textBox.Text))
                {
                    var ctrlElem = FindElementByText(item,selectedIdForManyObject);
                    if (ctrlElem != null)
                    {
                        selectedIdForManyObject.Add(ctrlElem.ID.ConvertToLong());
                        result.Add(new AttributeValue(ctrlElem.ID, ctrlElem.Name));
                    }
                }
                return (result);
            }
            set
            {
                // Single mode rejects more than one value with a logged exception. Exactly one
                // value goes through Value. Zero or several values replace the ID set, so an empty
                // list clears the set and the text.
                using (new ExplicitSetOnly(this))
                {
                    if (!Multiselect && value.Count > 1)
                    {
                        string msg =
                            string.Format("В поле '{0}' с выключенным множественным выбором присваивается более одного значения",
                                          this.Name);
                        log.Error(msg);
                        throw new Exception(msg);
                    }
                    if (value.Count == 1)
                    {
                        Value = value[0];
                        return;
                    }
                    List<long> list = new List<long>();
                    foreach (var val in value)
                    {
                        list.Add(val.PhysicalValue.GetGuid().ConvertToLong());
                    }
                    SetSelectedIDs(list);
                    textBox.Text = GetText(list);
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public long[] SelectedIDs
        {
            // Returns a copy of the set as an array, in the set's own enumeration order.
            get
            {
                return _selectedValues.ToArray();
            }
            set
            {
                using (new ExplicitSetOnly(this))
                {
                    // Null is treated as an empty selection, which clears both the set and the
                    // text.
                    SetSelectedIDs((value ?? new long[] { }).ToList());
                    textBox.Text = GetText(_selectedValues);
                }
            }
        }

        [Description("Разрешать ли ввод текста вручную или только выбирать из списка")]
        [DisplayName("Ввод с клавиатуры")]
        [Category("Основные свойства")]
        public bool TextEditable
        {
            get
            { 
                return _textEditable;
            }
            set
            {
                // The read-only state is updated at once, so the change shows without waiting for
                // an edit-mode switch.
                _textEditable = value;
                UpdateReadOnlyMode();
            }
        }
        #endregion

        [DisplayName("Шрифт")]
        public Font Font
        {
            get { return textBox.Font; }
            set { textBox.Font = value;}
        }

        [Category("Основные свойства")]
        [DisplayName("Тип выбираемого объекта")]
        [Browsable(false)]
        public string SelectedType
        {
            get { return _selectedType; }
            set
            {
                this._selectedType = value;
            }
        }

        /// <summary>
        /// False inside ExplicitSetOnly scopes. Derived controls can use it to tell programmatic
        /// text writes from typed ones.
        /// </summary>
        protected bool ImplicitSetEnabled
        {
            get { return _implicitSetEnabled; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]

        public IDictionary<string, object> AdditionalObjectAttributes
        {
            get
            {                
                // For the "NOMENCLATUREARTICLES" attribute of a "NOMENCLATURE" object, the
                // object's "MainArticleID" attribute is added to the dictionary when present. It
                // is added once: an existing entry is not refreshed. A null dictionary is
                // recreated first.
                if (BusinessObject != null 
                    && BusinessObject.Entity.Name == "NOMENCLATURE" 
                    && Attribute != null && Attribute.Name == "NOMENCLATUREARTICLES")
                {
                    if (_specialData == null)
                    {
                        _specialData = new Dictionary<string, object>();
                    }
                    const string mainArticleId = "MainArticleID";
                    if (BusinessObject.Attributes.Contains(mainArticleId) && !_specialData.ContainsKey("MainArticleID"))
                    {
                        _specialData.Add(mainArticleId, BusinessObject.Attributes[mainArticleId]);
                    }
                } 
                return _specialData;
            }
            internal set
            {
                // Goes through SetSelectedSpecialData, so replacing the dictionary raises Changed
                // when the contents differ.
                SetSelectedSpecialData(value);
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Отображение дополнительных атрибутов")]
        public override bool UseAutoSearchAttributes
        {
            get
            {
                return base.UseAutoSearchAttributes;
            }
            set
            {
                base.UseAutoSearchAttributes = value;

                // The flag is copied to the current available list, which then gives advanced
                // texts when matching and rendering.
                _availableValues.UseAdvancedText = base.UseAutoSearchAttributes;
            }
        }
        #region TalbeViaBaseAtributeInput
        /// <summary>
        /// Raised before the default selection form opens. A handler that sets Handled stops the
        /// form from opening.
        /// </summary>
        [Browsable(true)]
        public event HandledEventHandler SelectButtonClicked
        {
            add { base.Events.AddHandler(EventSelectButtonClicked, value); }
            remove { base.Events.RemoveHandler(EventSelectButtonClicked, value); }
        }

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        protected virtual void OnSelectButtonClicked(HandledEventArgs e)
        {
            HandledEventHandler eh = (HandledEventHandler)Events[EventSelectButtonClicked];
            if(eh != null)
                eh(this, e);
        }

        /// <summary>
        /// Событие изменения контрола - изменилось значение, отобранное из списка
        /// </summary>
        [Browsable(true)]
        public event EventHandler Changed
        {
            add { base.Events.AddHandler(EventChanged, value); }
            remove { base.Events.RemoveHandler(EventChanged, value); }
        }

        /// <summary>
        /// Обработчик события Changed.
        /// Вызывается при выборе нового значения - генерирует событие Changed.
        /// </summary>
        /// <param name="e">Аргументы события EventArgs.</param>
        protected virtual void OnChanged(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[EventChanged];
            if(eh != null)
                eh(this, e);
        }
        #endregion
        
        /// <summary>
        /// Replaces the base TextChanged. OnTextChanged raises it only after the selection has been
        /// updated from the new text.
        /// </summary>
        [Browsable(true)]
        public event EventHandler TextChanged
        {
            add { Events.AddHandler(EventTextChanged, value); }
            remove { Events.RemoveHandler(EventTextChanged, value); }
        }
		
        /// <summary>
        /// Outside ExplicitSetOnly scopes, the typed text is split into elements and each one is
        /// matched to the available list, skipping IDs already matched. Multiselect mode replaces
        /// the set with every match. Single mode takes the first match, or clears the selection to
        /// Guid.Empty with empty texts when nothing matches, which raises Changed if something was
        /// selected. Subscribers are notified in every case.
        /// </summary>
        protected void OnTextChanged(EventArgs e)
		{
            List<ControlValueElement> foundList = new List<ControlValueElement>();
            if (ImplicitSetEnabled)
            {
                List<long> selectedIdForManyObject = new List<long>();
                foreach (var item in StringElementsHelper.GetElements(textBox.Text))
                {
                    var ctrlElem = FindElementByText(item, selectedIdForManyObject);
                    if (ctrlElem != null)
                    {
                        selectedIdForManyObject.Add(ctrlElem.ID.ConvertToLong());
                        foundList.Add(ctrlElem);
                    }
                }

                
                if(Multiselect)
                {
                    SetSelectedIDs(foundList.Select(element => element.ID.ConvertToLong()).ToList());
                }
                else
                {
                    var id = Guid.Empty;
                    var name = string.Empty;
                    var secondaryText = string.Empty;
                    var ctrlElem = foundList.FirstOrDefault();
                    if(ctrlElem != null)
                    {
                        id = ctrlElem.ID;
                        name = ctrlElem.Name;
                        secondaryText = ctrlElem.AdvancedText;
                    }

                    SetSelectedID(id, name, secondaryText);
                }
            }
            EventHandler eh = (EventHandler)Events[EventTextChanged];
            if (eh != null)
                eh(this, e);
		}
        #endregion
        

        #region	protected override

        /// <summary>
        /// Disposes the designer components container before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <remarks>Данный метод сначала очищает список доступных значений для выбора у данного элемента управления, а далее
        /// уничтожает объекты его структур и классов (грид, сторонний класс для работы с данными).</remarks>
        public override void ClearAvailableValues()
        {
            _frmState.Variants = null;
            _availableValues = new ControlValueList();
        }

        /// <summary>
        /// ММетод обработки события NewObjectCreated
        /// </summary>
        protected override void NewObjectCreated(object sender, ViewableEventArgs e)
        {
            log.InfoFormat("NewObjectCreated: {0}", e.SourceID);
            var id = CommonUtils.ConvertTo<long>(e.SourceID);
            if (id < 0) return;
            if (_frm != null && CommonUtils.ObjectsEqual(id, _frm.GetSelectedID())) return;
            var o = ObjectListValues[e.SourceID];
            if (o == null) return;
            if (_frm != null)
            {
                _frm.SetSelection(e.SourceID.ToString(), null);
                _newObjectGuidChangedSubscription.Dispose();
                _newObjectGuidChangedSubscription = null;
            }
        }
        #endregion protected override

        #region Available Values List
        /// <summary>
        /// Delegates to FillValues, which builds a filtered list when applyFilter is set.
        /// </summary>
        protected override void SetAvailableValues(IObjectList objectListValues, string infoField, bool applyFilter)
		{
			FillValues(objectListValues, infoField, applyFilter);
		}

        /// <summary>
        /// The control's filter is used only when applyFilter is set. The controller must implement
        /// IValuesConverter, which also decides the tree-view mode. The built list becomes both the
        /// available values and the enabled values, and _needApplyEnabledValues passes them to the
        /// next form that opens.
        /// </summary>
        private void FillValues(IObjectList objectList, string infoField, bool applyFilter)
        {
            ICustomFilter filter = null;
            if (applyFilter)
            {
                filter = Filter;
            }
            var valuesConverter = CommonTools.Cast<IValuesConverter>(Controller);
            var result = new ControlObjectListValues(objectList, infoField, valuesConverter, filter);
            _availableValues = result;
            _needApplyEnabledValues = true;
            _enabledValues = result;


            _loadMode.TreeViewMode = valuesConverter.IsTreeView();
        }

        /// <summary>
        /// A null sequence keeps the current values. Otherwise the list is cleared and refilled.
        /// </summary>
        private void FillValues(IEnumerable<AttributeValue> values)
        {
            if (values == null)
            {
                return;
            }
            ClearAvailableValues();
            SetValues(values);

            if(values.Any())
            {
                // Tree-view mode follows the first value with non-blank display text: it is on
                // when that value's DisplayableValue is a TreeViewValue. If no value qualifies,
                // FirstOrDefault returns the default and the mode is left as it was.
                var anyValue = values.FirstOrDefault(x => x.DisplayableValue != null && !string.IsNullOrWhiteSpace(x.DisplayableValue.ToString()));
                if (!anyValue.Equals(default(AttributeValue)))
                {
                    _loadMode.TreeViewMode = anyValue.DisplayableValue is TreeViewValue;
                }
            }

            _needApplyEnabledValues = true;
            _enabledValues = values;
        }

        /// <remarks>Данный метод добавляет список доступных значений для выбора из тех, что пришли в параметре, игнорируя
        /// фильтры, которые условия выбора менять бы могли.</remarks>
        public override void SetAvailableValues(IEnumerable<AttributeValue> values)
        {
            // The base class gets the values first. Any exception is logged with the control name
            // and rethrown unchanged.
            try
            {
                base.SetAvailableValues(values);
                FillValues(values);
            }
            catch (Exception)
            {
                log.ErrorFormat("SetAvailableValues. this.Name=[{0}]", Name);
                throw;
            }
        }
		
        public override void SetAvailableValues(IObjectList objectList, string infoField)
		{
            base.SetAvailableValues(objectList, infoField);

            // The handler is removed before it is added, so repeated calls leave exactly one
            // subscription on the engine.
            if (AutoSearchEngine != null)
            {
                AutoSearchEngine.StartSearching -= AutoSearchEngine_StartSearching;
                AutoSearchEngine.StartSearching += AutoSearchEngine_StartSearching;
            }
        }

        public override void SetAvailableValuesForCustomVocabulary(IObjectList objectList)
        {
            base.SetAvailableValuesForCustomVocabulary(objectList);

            if (AutoSearchEngine != null)
            {
                AutoSearchEngine.StartSearching -= AutoSearchEngine_StartSearching;
                AutoSearchEngine.StartSearching += AutoSearchEngine_StartSearching;
            }
        }

        /// <summary>
        /// The result always carries the dialog result. Selected IDs are added only for OK: all of
        /// them in multiselect mode, the single SelectedID otherwise.
        /// </summary>
        public override ISelectDialogResult OpenSelectDialog()
        {
            var result = new SelectDialogResult {Result = OpenFormAndSelectObjects()};
            if (result.Result != DialogResult.OK)
            {
                return result;
            }

            if (Multiselect)
            {
                result.SelectedObjectsIds.AddAll(SelectedIDs);
            }
            else
            {
                result.SelectedObjectsIds.Add(SelectedID);
            }

            return result;
        }
        #endregion

        #region group methods 

        #region Presentation & Behavior
        
		/// <summary>
		/// Both editor buttons follow the edit flag. The second button is optional, so its
		/// existence is checked first.
		/// </summary>
		protected override void ChangeEditMode(bool edit)
		{
		    UpdateReadOnlyMode();

		    textBox.Properties.Buttons[0].Enabled = edit;
            if (textBox.Properties.Buttons.Count > 1)
            {
                textBox.Properties.Buttons[1].Enabled = edit;
            }
        }

        /// <summary>
        /// The editor accepts typing only in edit mode with TextEditable set. The select button
        /// depends on edit mode alone, so a non-editable field can still be filled from the form.
        /// </summary>
        private void UpdateReadOnlyMode()
        {
            textBox.Properties.ReadOnly = !EditMode || !TextEditable;
            textBox.Properties.Buttons[0].Enabled = EditMode;
        }
        #endregion

        #region Some Values Set
        /// <summary>
        /// Установить список доступных объектов
        /// </summary>
        private void SetValues(IEnumerable<AttributeValue> values)
        {
            var availableValuesSetter = _availableValues as IEditableControlValueList;
            if (availableValuesSetter == null)
            {
                var newValues = new ControlValueList();
                availableValuesSetter = newValues;
                _availableValues = newValues;
            }

            if (values == null) return;
            try
            {
                foreach (AttributeValue value in values)
                {
                    if (value.DisplayableValue != null && value.PhysicalValue != null)
                    {
                        availableValuesSetter.Add(StringElementsHelper.ToAutoSearch(value));
                    }
                    else
                    {
                        log.WarnFormat("SetValues(). Skipped ph={0}, disp={1}", value.PhysicalValue, value.DisplayableValue);
                    }
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("SetValues(). this.Name={0}. Error={1}", Name, ex);
            }
        }

        /// <summary>
        /// Changed is raised only when the physical ID changes. Changing only the display or
        /// advanced text replaces the stored value without an event.
        /// </summary>
        private void SetSelectedID(Guid value, string displayValue, string advancedText)
        {
            object prevVal = _selectedValue.PhysicalValue;
            _selectedValue = new AttributeValue(value, displayValue, advancedText);
            if (!CommonUtils.ObjectsEqual(_selectedValue.PhysicalValue, prevVal))
            {
                OnChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies the list into a new set, so duplicates collapse, and raises Changed when
        /// CommonUtils.ListsEqual finds a difference. A null list gives a null set.
        /// </summary>
        private void SetSelectedIDs(List<long> list)
        {
            HashSet<long> prevVal = _selectedValues;
            _selectedValues = list == null ? null : new HashSet<long>(list);
            if (!CommonUtils.ListsEqual(prevVal, _selectedValues))
            {
                OnChanged(EventArgs.Empty);
            }
        }

        private void SetSelectedIDsAndSpecialData(List<long> list, IDictionary<string, object> data)
        {
            HashSet<long> prevVal = _selectedValues;
            _selectedValues = list == null ? null : new HashSet<long>(list);
            // The difference is measured before the assignment replaces the dictionary.
            // SequenceEqual compares the key/value pairs in enumeration order, and the getter may
            // add "MainArticleID" first.
            var specialDataChanged = !AdditionalObjectAttributes.SequenceEqual(data);
            AdditionalObjectAttributes = data;
            if (!CommonUtils.ListsEqual(prevVal, _selectedValues) || specialDataChanged)
            {
                OnChanged(EventArgs.Empty);
            }
        }

        private void SetSelectedSpecialData(IDictionary<string, object> data)
        {
            // Compared before replacing, so the event reflects whether the old and new contents
            // differ.
            var specialDataChanged = !_specialData.SequenceEqual(data);
            _specialData = data;
            if (specialDataChanged)
            {
                OnChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises Changed even when the ID was already in the set.
        /// </summary>
        private void AddSelectedID(long id)
        {
            _selectedValues.Add(id);
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// A null attribute is rejected silently. Any attribute that is not linked, reference or
        /// many-to-many is rejected with an error message.
        /// </summary>
        protected override bool CanDisplayAttribute(IDataMember attr)
        {
            if (attr == null) return false;
            var canDisplayAttribute = attr is ILinkedAttribute || attr is IReferenceAttribute || attr is IMany2ManyChild;
            if (!canDisplayAttribute)
            {
                ResourceMessageBox.ShowError(this, "Неверно задано значение свойства Attribute" + Environment.NewLine + "Элемент управления 'Текстовое поле с выбором из списка' предназначен для работы со Ссылочными, Связанными и Множественными реквизитами");
            }
            return canDisplayAttribute;
        }

        /// <summary>
        /// Unlike CanDisplayAttribute, also accepts plain text attributes.
        /// </summary>
        protected override bool CanEditAttribute(IDataMember attr)
        {
            return ((attr is IAttribute) && (((IAttribute) attr).Type == DataTypes.Text)) ||
                   (attr is ILinkedAttribute) || (attr is IReferenceAttribute) || (attr is IMany2ManyChild);
        }

        #endregion

        #region Events

        /// <summary>
        /// Keeps the control exactly as tall as the inner editor whenever it is resized.
        /// </summary>
        private void TalbeViaSelectListTextBox_Resize(object sender, EventArgs e)
        {
            ((Control)sender).Height = textBox.Height;
        }

        /// <summary>
        /// Every change is first marked as user input. Programmatic setters clear the flag after
        /// writing.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            ChangedByUserInput = true;
			this.OnTextChanged(e);
        }

        /// <summary>
        /// Null arguments come from the Ctrl+Space handler and count as the select button. The
        /// first button selects and the second clears. All buttons are disabled and input is locked
        /// while the action runs, and finally restores them even after a logged exception.
        /// </summary>
        void textBox_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            try
            {
                EnableDisableButtons(false);
                InputLocked = true;
                if (e == null || textBox.Properties.Buttons[0] == e.Button)
                {
                    textBox_SelectButtonClicked(e);
                }
                else if (textBox.Properties.Buttons.Count > 1 && textBox.Properties.Buttons[1] == e.Button)
                {
                    textBox_ClearButtonClicked();
                }
            }
            catch (Exception ex)
            {
                log.Error("textBox_ButtonClick", ex);
            }
            finally
            {
                InputLocked = false;
                EnableDisableButtons(true);
            }
        }

        internal void textBox_ClearButtonClicked()
        {
            ClearValues();
        }

        /// <summary>
        /// Multiselect mode clears the ID set and the text through SelectedIDs. Single mode empties
        /// the text and then assigns an empty value.
        /// </summary>
        public void ClearValues()
        {
            if (Multiselect)
            {
                SelectedIDs = null;
            }
            else
            {
                textBox.Text = string.Empty;
                Value = new AttributeValue(string.Empty);
            }
        }

        /// <summary>
        /// Subscribers to SelectButtonClicked can take over the click. The form opens only when no
        /// one marks it handled.
        /// </summary>
        internal void textBox_SelectButtonClicked(ButtonPressedEventArgs e)
        {
            HandledEventArgs he = new HandledEventArgs();
            OnSelectButtonClicked(he);
            if (he.Handled)
                return;

            OpenFormAndSelectObjects();
        }
        /// <summary>
        /// Hides every editor button, including the select button, so the form cannot be opened by
        /// clicking.
        /// </summary>
        public void HideButtons()
        {
            foreach (EditorButton btn in textBox.Properties.Buttons)
            {
                btn.Visible = false;
            }
        }
        protected void EnableDisableButtons(bool enabled)
        {
            foreach (EditorButton btn in textBox.Properties.Buttons)
            {
                btn.Enabled = enabled;
            }    
        }

        /// <summary>
        /// Converts a selection form ID to the long used in the ID set.
        /// </summary>
        private long ConvertValueForInputOutput_MultiselectMode(object value)
        {
            return CommonUtils.ConvertTo<long>(value);           
        }

        /// <summary>
        /// Подвыбор
        /// </summary>
        protected virtual DialogResult OpenFormAndSelectObjects()
        {
            InitSelectObjectsForm();
            //Введено для избавления от утечки памяти
            DialogResult dr;
            using (_frm)
            {
                dr = OpenFormAndSelectObjects2();
            }
            _frm = null;
            return dr;
        }

        private DialogResult OpenFormAndSelectObjects2()
        {
            // Specific forms get a copy of the extra attributes, so edits made in the form do not
            // touch the control's dictionary unless the dialog ends with OK.
            if (_frm is ISpecificSelectionForm)
            {
                ((ISpecificSelectionForm) _frm).ParentObjectAttributes =
                    new Dictionary<string, object>(AdditionalObjectAttributes);
            }
            // The modes are pushed from the form state, which Multiselect, Attribute and
            // InitSelectObjectsForm keep up to date.
            _frm.LoadMultiSelectMode = _frmState.MultiSelectMode;
            _frm.LoadTreeViewMode = _frmState.TreeViewMode;
            
            if (_frmState.Variants != null)
            {
                // Variants with a null physical value are dropped before they reach the form.
                var tmpFullAvailableValues = _frmState.Variants.Where(el => el.PhysicalValue != null).ToList();
                _frm.SetEnabledObjects(tmpFullAvailableValues);
                _frm.RefreshForm();
                // В "Ремонтные работы" при редактировании имеющихся, необходимо выставлять все значения (не только текущее).
                var qryifdsf = tmpFullAvailableValues;
                // The form gets the current single ID as text and, for multiselect, the variants
                // whose IDs are in the selected set. For example, variants 5, 7 and 9 with
                // selected set {7, 9} pass the entries 7 and 9.
                var vals = qryifdsf.Where(
                    el => _selectedValues.Any(selItem => selItem.Equals(ConvertValueForInputOutput_MultiselectMode(el.PhysicalValue)))).ToList();

                _frm.SetSelection(SelectedID.ToString(), vals);
            }

            // Shown modally with this control as owner. The selection is applied only for OK, and
            // Cancel leaves everything unchanged.
            DialogResult dr = ((Form)_frm).ShowDialog(this);
            if (dr == DialogResult.OK)
            {
                using (new ExplicitSetOnly(this))
                {
                    // Multiselect mode converts the form's chosen indexes to IDs. A specific form
                    // also returns parent attributes, which are stored together with the IDs.
                    if (_loadMode.MultiSelectMode)
                    {
                        List<long> list = new List<long>();
                        foreach (var obj in _frm.GetSelectedObjectsIndexes())
                        {
                            list.Add(ConvertValueForInputOutput_MultiselectMode(obj));
                        }
                        var _frmnotnull = _frm as ISpecificSelectionForm;
                        if (_frmnotnull != null)
                        {
                            SetSelectedIDsAndSpecialData(list, _frmnotnull.ParentObjectAttributes);
                        }
                        else
                        {
                            SetSelectedIDs(list);
                        }
                        textBox.Text = GetText(list);
                    }
                    else
                    {
                        // Single mode selects the form's ID. When that ID is not in the available
                        // list, its text serves as both display and advanced text.
                        long selectedObj = CommonUtils.ConvertToLong(_frm.GetSelectedID());
                        textBox.Text = GetText(selectedObj);
                        var element = _availableValues.FindElement(selectedObj);
                        if (element != null)
                        {
                            SetSelectedID(element.ID, element.Name, element.AdvancedText);
                        }
                        else
                        {
                            SetSelectedID(selectedObj.GetGuid(), textBox.Text, textBox.Text);
                        }
                    }
                }
                // Cleared after the scope ends, because the text writes above marked the change as
                // user input.
                ChangedByUserInput = false;
            }
            return (dr);
        }

        /// <summary>
        /// Ctrl+Space acts like a click on the select button, with null arguments. Every key is
        /// then passed on to the control's own KeyDown handling.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && e.Modifiers == Keys.Control)
            {
                e.Handled = true;
                textBox_ButtonClick(null, null);
            }
            OnKeyDown(e);
        }
        #endregion
        #endregion group methods

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalbeViaSelectListTextBox));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            this.textBox = new TalbeViaButtonEdit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.IgnoreValidationOnButtonsClick = true;
            this.textBox.Location = new System.Drawing.Point(0, 0);
            this.textBox.Name = "textBox";
            this.textBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis, "", 12, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space)), serializableAppearanceObject1, "Открыть список (Ctrl+пробел)", null, null, false),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("textBox.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", null, null, true)});
            this.textBox.Properties.ValidateOnEnterKey = true;
            this.textBox.Size = new System.Drawing.Size(150, 22);
            this.textBox.TabIndex = 0;
            this.textBox.Tag = "";
            this.textBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.textBox_ButtonClick);
            this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBox.GotFocus += new System.EventHandler(this.textBox_GotFocus);
            this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
            // 
            // TalbeViaSelectListTextBox
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.textBox);
            this.Name = "TalbeViaSelectListTextBox";
            this.Size = new System.Drawing.Size(150, 22);
            this.Resize += new System.EventHandler(this.TalbeViaSelectListTextBox_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Passes focus received by the inner editor on to the control's own GotFocus handling.
        /// </summary>
        private void textBox_GotFocus(object sender, EventArgs e)
        {
            this.OnGotFocus(new EventArgs());
        }
    }
}
