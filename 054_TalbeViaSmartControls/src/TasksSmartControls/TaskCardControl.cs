/*
 * Task card control that shows a TaskInfo business object in editors and sends the card's edit
 * lifecycle calls to one attached controller per bound editor. Initialize is the entry point and
 * needs the business object assigned first, because InitUiElements reads its entity name to bind
 * each editor to an attribute. CreateControllers then walks the control tree and creates a
 * controller for every bound editor. The stored business object, user and vocabularies are then
 * pushed into those new controllers. From then on BeginEdit, ApplyChanges, EndEdit, RefreshCard,
 * HasChanges and CheckRequiredAttribute loop over the shared _controllersColl. ValidateData checks
 * the name, the task type and how current the chosen members are. Which editors are read-only
 * depends on Editable and on the task's state, and Dispose tears down the controllers, the
 * auto-searches and the ObjectSaved subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.AutoSearch;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.AutoSearch;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Base;
using ICustomFilter = TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.ICustomFilter;
using Log4NetHelper = TalbeVia.CommonTypes.Utils.LogHelper;

namespace TalbeVia.SmartControls.TasksSmartControls
{
    /// <summary>
    /// Карточка задания
    /// </summary>
    [Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
    public class TaskCardControl : XtraUserControl, IFlexibleCardView, IViewContainer
    {
        #region Константы

        /// <summary>
        /// Flexible card form provider app.config setting key
        /// </summary>
        private const string FlexibleCardFormProvider = "FlexibleCardFormProvider";

        #endregion


        #region Переменные класса

        /// <summary>
        /// Журнал событий
        /// </summary>	
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Контролы адресатов и отправителей
        /// </summary>
        private TalbeViaAddresseeBox[] _addresseControls;

        /// <summary>
        /// Фильтр автопоиска пользователей.
        /// </summary>
        private BasicUserAutoSearchFilter _basicUserAutoSearchFilter;

        /// <summary>
        /// Список объектов, требующих освобождения ресурсов.
        /// </summary>
        private readonly List<IDisposable> _disposableList = new List<IDisposable>();
        /// <summary>
        /// Maps each bound editor to the controller made for it; it is cleared and refilled by
        /// CreateControllers, and Controllers exposes its live Values collection, so every fan-out
        /// loop sees the current set.
        /// </summary>
        private readonly Dictionary<IControlledView, IAttachedController> _controllersColl = new Dictionary<IControlledView, IAttachedController>();
        /// <summary>
        /// Left null until first read; the MessageBoxProxy getter then falls back to
        /// ResourceMessageBox.Default.
        /// </summary>
        private IResourceMessageBox _messageBoxProxy;
        /// <summary>
        /// Kept so Initialize can re-assign it through the property setter once controllers exist;
        /// the setter pushes it into each controller.
        /// </summary>
        private ICurrentUser _currentUser;
        private IObjectListContainer _vocabulariesList;
        /// <summary>
        /// Holds only a TaskInfo; the BusinessObject setter stores null here when handed any other
        /// IViewableObject.
        /// </summary>
        private TaskInfo _businessObject;

        /// <summary>
        /// Провайдер форм открытия конкретных экземпляров
        /// </summary>
        private IFlexibleCardFormProvider _formProvider;

        /// <summary>
        /// Событие, возникающее при выборе в таблице файлов нового экземпляра.
        /// </summary>
        public EventHandler<FilesTableSelectionChangedEventArgs> FilesTableSelectionChanged;

        /// <summary>
        /// Состояние карточки - в режиме редактирования или без
        /// Для того, чтобы переключить карточку в режим редактирования, необходимо вызвать метод BeginEdit
        /// Метод EndEdit выводит карточку из режима редактирвания
        /// </summary>
        private bool _inEditMode;
        /// <summary>
        /// Set first thing in ReleaseAll so an ObjectSaved event arriving after teardown does not
        /// refresh released controllers.
        /// </summary>
        private bool _dataReleased;
        /// <summary>
        /// Set while FixTimeValues writes the period, so the period handler keeps the due date.
        /// </summary>
        private bool _updatingPeriod;

        #endregion

        #region Элементы управления

        private System.ComponentModel.IContainer components;
        private TalbeViaTextBox ldtbComments;
        private TalbeViaDocumentControl lddcTaskDocument;
        private TalbeViaCheckBox ldExecutorsAutoFill;
        private TalbeViaIntegerBox ldtbTaskExecPeriod;
        private Label lblTaskPersentage;
        private TalbeViaTextBox ldtbText;
        private TalbeViaIntegerBox ldtbTaskPersentage;
        private TalbeViaComboBox ldtbPriority;
        private Label lblTaskExecPeriod;
        private LabelControl lblTaskPriority;
        private LabelControl lblTaskExecTime;
        private LabelControl lblTaskStartTime;
        private TalbeViaDateTimeBox ldtbTaskExecTime;
        private TalbeViaDateTimeBox ldtbTaskStartTime;
        private LabelControl line2;
        private LabelControl lblTaskType;
        private TalbeViaComboBox ldtbTaskType;
        private TalbeViaButton bExecAuditor;
        private TalbeViaButton bExecutor;
        private TalbeViaButton bTaskInitiator;
        private TalbeViaAddresseeBox ldtbExecutor;
        private TalbeViaAddresseeBox ldtbExecAuditor;
        private LabelControl lblTaskName;
        private TalbeViaTextBox ldtbTaskName;
        private TalbeViaAddresseeBox ldtbTaskInitiator;
        /// <summary>
        /// An ExecutorsControl despite its label-like name; its recognized boxes feed ApplyChanges,
        /// CheckActualValues and RefreshExecutors, and its HasChanges and Validate take part in
        /// NeedStoring and ValidateData.
        /// </summary>
        private ExecutorsControl lblExecuters;
        private SplitContainerControl splitContainerControl2;
        private SplitContainerControl splitContainerControl1;
        private LabelControl lblComments;
        private LabelControl line1;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public TaskCardControl()
        {
            // Must run before the subscriptions below, since the designer code creates every
            // control they reference.
            InitializeComponent();

            // The Load handler picks the first task type for an object in the Created state.
            Load += TaskCardControl_Load;
            bExecAuditor.Click += bExecAuditor_Click;
            bTaskInitiator.Click += bTaskInitiator_Click;
            bExecutor.Click += bExecutor_Click;
            // Forwards a selection change in the document's files table to the public
            // FilesTableSelectionChanged event.
            lddcTaskDocument.filesTable1.DisplayedObjectChanged += filesTable1_DisplayedObjectChanged;
        }

        #endregion

        #region IFlexibleCardView Members

        #region IFlexibleCardView Properties Members

        /// <summary>
        /// BarManager
        /// </summary>
        public IBarManagerSafe BarManager { get; set; }

        #endregion

        #region IFlexibleCardView Methods Members

        /// <summary>
        /// Проверка на заполненность обязательных атрибутов
        /// </summary>
        /// <returns>Сообщение об ошибке</returns>
        public string CheckRequiredAttribute()
        {
            // Joins every non-empty controller message in quotes, separated by comma and space;
            // for messages Name and Type the result is "Name", "Type", and it is an empty string
            // when nothing is missing.
            StringBuilder result = new StringBuilder();
            foreach (IAttachedController attachedControl in Controllers)
            {
                string s = attachedControl.CheckRequiredAttribute();
                if (!string.IsNullOrEmpty(s))
                {
                    if (result.Length != 0)
                    {
                        result.Append(", ");
                    }

                    result.Append("\"");
                    result.Append(s);
                    result.Append("\"");
                }
            }

            return result.ToString();
        }

        #endregion

        #endregion

        #region IView Members

        #region IView Properties Members

        /// <summary>
        /// Провайдер диалоговых сообщений
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IResourceMessageBox MessageBoxProxy
        {
            // Lazy default: a null set later makes the next read fall back to
            // ResourceMessageBox.Default again.
            get { return _messageBoxProxy ?? (_messageBoxProxy = ResourceMessageBox.Default); }
            set { _messageBoxProxy = value; }
        }
        #endregion

        #region IView Methods Members

        /// <summary>
        /// Применить изменения, внесённые в view, к бизнес-объекту
        /// </summary>
        /// <returns>True, если изменения применены успешно; false, если изменения не могут быть применены</returns>
        public bool ApplyChanges()
        {
            // Records attributes already seen so that two editors bound to the same attribute are
            // reported in the log; both are still applied.
            HashSet<IDataMember> controlsAttributes = new HashSet<IDataMember>();

            if (_businessObject.State == TalbeVia.BusinessObjects.Interfaces.ObjectState.New)
            {
                //Загружаем объект только если он создается.
                //Если загружать объект всегда, то теряются изменения при дважды нажатии на кнопку сохранить 
                //(например, в потоке или т/з)
                _businessObject.LoadGeneric(TalbeVia.CommonTypes.ServerTypes.GroupAttributes.ALL);
            }

            // Controllers that are not editable are skipped entirely. The first controller whose
            // ApplyChanges fails stops the loop with false, and the controllers before it have
            // already written their values.
            foreach (IAttachedController controller in _controllersColl.Values)
            {
                if (controller.Editable)
                {
                    IAttributeView controlledView = controller.ControlledView as IAttributeView;
                    if (controlledView != null)
                    {
                        IDataMember attribute = controlledView.Attribute;
                        if (attribute != null && !controlsAttributes.Add(attribute))
                        {
                            Log.WarnFormat(
                                "ApplyChanges. 2 controls attached to the same attribute [{0}]",
                                attribute);
                        }
                    }
                    if (!controller.ApplyChanges())
                    {
                        Log.DebugFormat("ApplyChanges. Stopped by a controller");
                        return false;
                    }
                }
            }
            // Runs only after every controller succeeded, copying the recognized executors from
            // the executors control into the task.
            _businessObject.UpdateExecutorsBySubjectInfo(lblExecuters.GetRecognizedBoxes());

            return true;
        }

        /// <summary>
        /// Перевести View в режим редактирования
        /// </summary>
        public void BeginEdit()
        {
            // The flag is set before the controllers switch, so InEditMode already reads true
            // while they enter edit mode.
            _inEditMode = true;
            foreach (IAttachedController attachedControl in Controllers)
            {
                attachedControl.BeginEdit();
            }
        }

        /// <summary>
        /// Завершить режим редактирования
        /// </summary>
        /// <param name="applyChanges">true, чтобы сохранить изменения; false - в противном случае</param>
        /// <returns>Результат завершения редактирования (true - успешное завершения, false - в противном случае)</returns>
        public bool EndEdit(bool applyChanges)
        {
            _inEditMode = false;
            bool retVal = true;

            foreach (IAttachedController attachedControl in Controllers)
            {
                // retVal sits on the right of && so every controller's EndEdit is still called
                // after one returns false; with the operands swapped, the later controllers would
                // be skipped.
                retVal = (attachedControl.EndEdit(applyChanges)) && retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Инициализация View
        /// </summary>
        /// <param name="editMode">true, чтобы перевести в режим "Редактирование"; false, для просмотра</param>
        public void Initialize(bool editMode)
        {
            // Set before InitUiElements because its final UpdateUiAvailability call reads
            // Editable.
            Editable = editMode;

            // Binding attributes first matters: CreateControllers only creates controllers for
            // editors whose Attribute is non-null.
            InitUiElements();
            CreateControllers(Controls);
            // Assigning the stored values back through their setters hands them to the controllers
            // just created; the BusinessObject setter unsubscribes and resubscribes ObjectSaved,
            // leaving one subscription.
            BusinessObject = _businessObject;
            CurrentUser = _currentUser;
            VocabulariesList = _vocabulariesList;
            // Controllers are initialized last, once each already knows its business object, user
            // and vocabularies.
            InitializeControllers(Editable);
        }
        #endregion

        #endregion    

        #region IControlledView Members

        #region IControlledView Properties Members

        /// <summary>
        /// Контрол
        /// </summary>
        public System.Windows.Forms.Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Фабрика контроллера
        /// </summary>
        public IAttributeControllerFactory ControllerType
        {
            // The card itself gets no controller factory; the getter is always null and the setter
            // ignores its value.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Контроллер, дополняющий контрол
        /// </summary>
        public IController Controller
        {
            // Likewise no controller of its own: always null, and assignments are discarded.
            get { return null; }
            set { }
        }

        #endregion

        #region IControlledView Methods Members

        /// <summary>
        /// Обновить состояние контрола
        /// </summary>
        public void RefreshCard()
        {
            // Sends the refresh to each controller; ObjectSaved also calls this after a save.
            foreach (IAttachedController attachedControl in Controllers)
            {
                attachedControl.RefreshCard();
            }
        }

        /// <summary>
        /// Возвращает значение атрибута по его наименованию
        /// </summary>
        /// <param name="name">Наименование атрибута</param>
        /// <returns>Значение атрибута</returns>
        public object GetControllerValueByName(string name)
        {
            // Asks controllers in dictionary order and returns the first non-null answer, or null
            // when none knows the name.
            return Controllers
                .Select(c => c.GetControllerValueByName(name))
                .FirstOrDefault(val => val != null);
        }

        #endregion

        #endregion

        /// <summary>
        /// Проверка, что заполнены все необходимые поля в карточке документа.
        /// </summary>
        /// <returns></returns>
        public bool ValidateData()
        {
            // Read before the actuality check, but only used for the empty-name and
            // restricted-character tests below.
            String values = ldtbTaskName.Value.ToString();
            // Runs first because it may show a dialog and change the addressee and executor
            // fields; when any member is not current, validation stops here with false.
            if (!CheckActualValues())
            {
                return false;
            }
            var emptyFields = new StringBuilder();
            if (string.IsNullOrEmpty(values))
            {
                emptyFields.Append(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgEmptyFieldsInTaskName"));
            }
            // Messages for an empty name and a missing type are gathered into one error; with both
            // empty, the type text is joined to the name text with a comma and space and inserted
            // into the msgEmptyFieldsInTask format.
            if (ldtbTaskType.Value.PhysicalValue == null)
            {
                emptyFields.AppendFormat("{0}{1}", string.IsNullOrEmpty(emptyFields.ToString()) ? "" : ", ", TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgEmptyFieldsInTaskType"));
            }
            if (!string.IsNullOrEmpty(emptyFields.ToString()))
            {
                ResourceMessageBox.ShowError(this, string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgEmptyFieldsInTask"), emptyFields));
                return false;
            }

            // The forbidden characters come from TaskInfo, and the error message lists them all
            // joined together.
            var noSymbols = new HashSet<char>(TaskInfo.GetNameRestrictedChars());
            if (values.Any(noSymbols.Contains))
            {
                ResourceMessageBox.ShowErrorFormat(this, "msgIncorrectSymbolsInTaskNameFormat", new[] { string.Concat(noSymbols) });
                return false;
            }

            // Form validation runs first; because && short-circuits, the executors control is
            // validated only if the form's Validate(false) passes.
            return Validate(false) && lblExecuters.Validate();
        }

        /// <summary>
        /// Проверка введенных пользователем актуальностей.
        /// Вынесена отдельно от Validate, т.к. при ее выполнении возможен переход в другую карточку в случае обнаружения неактуальных
        /// </summary>
        /// <returns></returns>
        private bool CheckActualValues()
        {
            // Ids of the three addressee boxes and of all recognized executors are collected so
            // the MEMBERS vocabulary can be refreshed in one call before their state is read.
            List<CompoundKey> memberIds = new List<CompoundKey>();
            // собираем id ответственных
            TalbeViaAddresseeBox[] addresseeBoxes = new TalbeViaAddresseeBox[] { 
                ldtbExecAuditor, 
                ldtbExecutor, 
                ldtbTaskInitiator
            };

            foreach (TalbeViaAddresseeBox box in addresseeBoxes)
            {
                if (box.Value.PhysicalValue != null)
                {
                    memberIds.Add(new CompoundKey(box.Value.PhysicalValue));
                }
            }
            // и исполнителей
            memberIds.AddAll(lblExecuters.GetRecognizedBoxes().Select(x => new CompoundKey(x.ID))); 

            IObjectList vocabulariesObjectList = SessionContext.ObjectManager.Vocabularies["MEMBERS"];
            try
            {
                // Reloads only the collected members, so CheckMemberActual sees their current
                // state rather than cached entries.
                vocabulariesObjectList.RefreshObjects(memberIds.ToArray());
            }
            catch (Exception e)
            {
                // A refresh failure is only logged and blocks validation by returning false.
                Log.Warn("CheckActualValues. Ошибка при обновлении списка", e);
                return false;
            }

            List<TalbeViaAddresseeBox> nonActualAddressee = new List<TalbeViaAddresseeBox>();
            foreach (TalbeViaAddresseeBox addresseeBox in addresseeBoxes)
            {
                if (addresseeBox.Value.PhysicalValue != null)
                {
                    // Addressee values that do not convert to a positive id are not checked;
                    // recognized executors are always checked.
                    long memberId = addresseeBox.Value.PhysicalValue.ConvertToLong();
                    if (memberId > 0 && !CheckMemberActual((CompoundKey)memberId))
                    {
                        nonActualAddressee.Add(addresseeBox);
                    }
                }
            }

            var nonActualExecutors = lblExecuters.GetRecognizedBoxes().Where(x => !CheckMemberActual(new CompoundKey(x.ID))).ToList();

            // If anyone is not current the user is asked. Yes clears those addressee boxes and
            // keeps only current executors. Either answer returns false, so the save stops and the
            // corrected card can be reviewed.
            if (nonActualAddressee.Any() || nonActualExecutors.Any())
            {
                var dialogResult = ResourceMessageBox.ShowWarning(this, MessageBoxButtons.YesNo, "wrnTaskHasNonActualMembers");
                if (dialogResult == DialogResult.Yes)
                {
                    foreach (var addresseeBox in nonActualAddressee)
                    {
                        addresseeBox.ClearValues();
                    }
                    
                    var recognizedExecutorBoxes = lblExecuters.GetRecognizedBoxes();
                    // Except compares box instances, so the boxes collected above are removed from
                    // a fresh list from the same control.
                    var actualExecutors = recognizedExecutorBoxes.ToList().Except(nonActualExecutors).ToList();
                    lblExecuters.UpdateValues(actualExecutors);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Проверка актуальности участника
        /// </summary>
        /// <param name="memberId">Id участника</param>
        /// <returns></returns>
        private bool CheckMemberActual(CompoundKey memberId)
        {
            // A member missing from the MEMBERS vocabulary counts as not current.
            var vocabularyMember = SessionContext.ObjectManager.Vocabularies["MEMBERS"][memberId];
            if (vocabularyMember == null)
            {
                return false;
            }
            bool actual = vocabularyMember.Attr<bool>("VocabularyActual", true);
            long stateId = vocabularyMember.Attr<long>("StateID", true);
            // A member also counts as not current when its VocabularyActual flag is false or its
            // StateID equals the Closed or Removed object state.
            if (!actual || stateId == (long)ObjectState.Closed || stateId == (long)ObjectState.Removed)
            {
                return false;
            }
            return true;
        }

        #region Свойства

        #region IObjectView Member

        /// <summary>
        /// Объект, который необходимо отобразить
        /// </summary>
        public IViewableObject BusinessObject
        {
            get { return _businessObject; }
            set
            {
                // Unhooks the previous object first so a replaced task no longer refreshes this
                // card when it is saved.
                if (_businessObject != null)
                {
                    _businessObject.ObjectSaved -= _displayedObject_ObjectSaved;
                }

                // Controllers get the value as passed, even when it is not a TaskInfo and the
                // card's own field becomes null.
                foreach (IAttachedController attachedControl in Controllers)
                {
                    attachedControl.BusinessObject = value;
                }

                _businessObject = value as TaskInfo;

                if (_businessObject != null)
                {
                    _businessObject.ObjectSaved += _displayedObject_ObjectSaved;                    
                }
            }
        }

        /// <summary>
        /// Текущий пользователь
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICurrentUser CurrentUser
        {
            get { return _currentUser; }
            set
            {
                // Pushed to every existing controller before being stored; controllers created
                // later get it when Initialize re-assigns it.
                foreach (IAttachedController attachedControl in Controllers)
                {
                    attachedControl.CurrentUser = value;
                }

                _currentUser = value;
            }
        }

        /// <summary>
        /// Признак, что представление может быть переведено в режим редактирования
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Editable { get; private set; }

        /// <summary>
        /// Признак наличия изменений, внесенных в контрол
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool HasChanges
        {
            get
            {
                // ForceSaving reports changes without asking any controller.
                if (ForceSaving)
                {
                    Log.Debug("HasChanges. Force saving");
                    return true;
                }
                bool hasChanges = false;
                foreach (IAttachedController attachedControl in Controllers)
                {
                    // Only editable controllers with changes count; the changed attribute or,
                    // failing that, the control name is logged.
                    if (attachedControl.Editable && attachedControl.HasChanges)
                    {
                        IAttributeView attributeView = attachedControl.ControlledView as IAttributeView;
                        if (attributeView != null)
                        {
                            Log.DebugFormat("HasChanges. Changed attribute: {0}", attributeView.Attribute);
                        }
                        else if (attachedControl.ControlledView != null && attachedControl.ControlledView.Control != null)
                        {
                            Log.DebugFormat("HasChanges. Changed control: {0}", attachedControl.ControlledView.Control.Name);
                        }
                        // With debug logging on, the loop goes on to log every changed field;
                        // otherwise it returns at the first one, and the result is the same either
                        // way.
                        if (Log.IsDebugEnabled)
                            hasChanges = true;//когда включен дебаг, то нужно пройтись на все атрибуты                            
                        else
                            return true;//если дебага нет, то проход сразу через все атрибуты прекращается
                    }
                }
                
                return hasChanges;
            }
        }

        /// <summary>
        /// Признак, указывающий, что контрол в режиме редактирования
        /// </summary>
        public bool InEditMode
        {
            get { return _inEditMode; }
        }

        /// <summary>
        /// Справочники системы
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IObjectListContainer VocabulariesList
        {
            get
            {
                return _vocabulariesList;
            }
            set
            {
                // Same propagation as CurrentUser: controllers first, then the stored field.
                foreach (IAttachedController attachedControl in Controllers)
                {
                    attachedControl.VocabulariesList = value;
                }

                _vocabulariesList = value;
            }
        }

        #endregion

        /// <summary>
        /// Операция, выполняемая с карточкой.
        /// Нужна для того, чтобы корректно обработать удаление аттачментов.
        /// </summary>
        public DocumentMode CurrentOperation { get; set; }

        /// <summary>
        /// Показ окна ошибок.
        /// </summary>
        /// <param name="message">Сообщение</param>
        public void ShowError(string message)
        {
            // The host form, which may be null, is passed as owner of the error box.
            var form = FindForm();
            this.MessageBoxProxy.ShowError(form, message);
        }

        /// <summary>
        /// Принудительное сохранение, без проверок HasChanges
        /// </summary>
        public bool ForceSaving { get; set; }

        public ICollection<IAttachedController> Controllers
        {
            get
            {
                // A live view over the controller dictionary: CreateControllers changes what it
                // yields without a new collection being returned.
                return _controllersColl.Values;
            }
        }

        public IFormContainer FormContainer
        {
            get
            {
                // Null when the control is not yet on a form or its form does not implement
                // IFormContainer.
                return FindForm() as IFormContainer;
            }
        }

        /// <summary>
        /// Контейнер карточек
        /// </summary>
        public IViewContainer CardContainer { get { return this; } }

        /// <summary>
        /// Интерфейс провайдера форм для открытия карточек
        /// </summary>
        IFlexibleCardFormProvider FormProvider
        {
            get
            {
                // The provider is built once from the FlexibleCardFormProvider app setting and
                // cached; a null result means the next access tries again.
                if (_formProvider != null)
                    return _formProvider;

                _formProvider = AppSettingsHelper.CreateInstanceFromSettings<IFlexibleCardFormProvider>(FlexibleCardFormProvider);

                return _formProvider;
            }
        }

        #endregion


        #region ISessionContext Member

        /// <summary>
        /// Карта объектов
        /// </summary>
        private IBusinessLayerContext SessionContext
        {
            get
            {
                // Read from the provider on every access, with no local caching.
                return BusinessLayerContextProvider.BusinessContext;
            }
        }
        #endregion

        #region IViewContainer Members

        /// <summary>
        /// Найти селекшн-форму по объекту
        /// </summary>
        /// <param name="objectType">Объект</param>
        /// <returns>Селекшн-форма</returns>
        public ISelectionForm GetSelectionForm(string objectType)
        {
            return FormProvider.GetSelectionForm(objectType);
        }

        /// <summary>
        /// Получает селекшн-форму для множественности типов объектов.
        /// Оставнлено для совместимости. 
        /// </summary>
        /// <param name="objectTypes"></param>
        /// <param name="multiSelect"></param>
        /// <returns></returns>
        public ISelectObjectsForm GetSelectObjectsForm(string[] objectTypes, bool multiSelect)
        {
            // Passes empty strings, an empty row dictionary and Guid.Empty for the provider's
            // extra parameters, so only the type names and multiSelect vary.
            return FormProvider.GetSelectObjectsForm(objectTypes, String.Empty, String.Empty, String.Empty, new Dictionary<System.Data.DataRow, string>(), multiSelect, Guid.Empty);
        }
        /// <summary>
        /// Получает селекшн-форму для множественности типов объектов и объекта, по которомуу начинать показывать результаты.
        /// </summary>
        /// <param name="objectTypes"></param>
        /// <param name="multiSelect"></param>
        /// <returns></returns>
        public ISelectObjectsForm GetSelectObjectsForm(IDictionary<string, IConstraint> objectTypes, bool multiSelect)
        {
            // Same defaults as the string-array overload, with constrained object types instead.
            return FormProvider.GetSelectObjectsForm(objectTypes, String.Empty, String.Empty, String.Empty, new Dictionary<System.Data.DataRow, string>(), multiSelect,Guid.Empty);
        }

        /// <summary>
        /// Создание Автопоиска.
        /// </summary>
        /// <param name="control">Контрол, к которому будет прикреплён автопоиск</param>
        /// <param name="entityNames">Список сущностей</param>
        /// <param name="maxItemsCount">Максимальное количество элементов, отображаемых в форме автопоиска</param>
        /// <returns></returns>
        public IAutoSearch CreateAutoSearch(System.Windows.Forms.Control control, IList<string> entityNames, int maxItemsCount)
        {
            TalbeVia.BusinessObjects.Interfaces.AutoSearch.IPopupContainer popupContainer = new PopupContainer();
            // Controls that have no search adapter get no auto-search, and the caller receives
            // null.
            ISearchableControl searchableControl = SearchAdapterFactory.GetAdapter(control);
            if (searchableControl == null)
            {
                return null;
            }
            IAutoSearch autoSearch = new EntityAutoSearch(entityNames, searchableControl, popupContainer, maxItemsCount, null);
            // Registered for disposal so ReleaseAll disposes every auto-search created through
            // this card.
            _disposableList.Add(autoSearch);
            return autoSearch;
        }

        #endregion

        #region IFlexibleCardView Methods Members
        /// <summary>
		/// Есть ли в контроле измененные данные, которые необходимо сохранить.
		/// </summary>
		/// <returns></returns>
		public bool NeedStoring()
		{
			// Unlike HasChanges, this asks every controller regardless of Editable, ignores
			// ForceSaving and also asks the executors control.
			return Controllers.Any(c => c.HasChanges) || lblExecuters.HasChanges();
		}
        #endregion

        #region Методы

        /// <summary>
        /// Устанавливает режим проверок введенных полей. false - без проверок.
        /// </summary>
        /// <param name="value"></param>
        public void SetNeedValidate(bool value)
        {
            // _addresseControls is filled by InitUiElements, so this needs Initialize to have run
            // first; the executors control gets the same setting through NeedValidate.
            lblExecuters.NeedValidate = value;
            if (value)
            {
                foreach (var ctr in _addresseControls)
                {                    
                    ctr.ResumeValidation();
                }
            }
            else
            {
                foreach (var ctr in _addresseControls)
                {
                    ctr.SuspendValidation();
                }
            }
        }
        #endregion

        /// <summary>
        /// Вложенный документ.
        /// </summary>
        public IDocumentViewDocument BaseDocument
        {
            // The document currently shown in the files table of the attached-document control.
            get { return lddcTaskDocument.filesTable1.DisplayedObject; }
        }

        /// <summary>
        /// Обновление доступности (в зависимости от состояния задания и указателей ReadOnly у контролов).
        /// </summary>
        public void UpdateUiAvailability()
        {
            // A card opened for viewing makes every editor read-only and disables the executors;
            // otherwise the task state decides.
            if (!Editable )
            {
                SetReadOnly();
                return;
            }

            SetReadOnlyControls();
        }

        /// <summary>
        /// Обновить исполнителей
        /// </summary>
        public void RefreshExecutors()
        {
            // Reloads the executors control from the task's executor list, the reverse of the copy
            // made in ApplyChanges.
            lblExecuters.UpdateValues(_businessObject.GetExecutorsSubjectInfo());
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // ReleaseAll runs whatever the disposing flag, and before the base class disposes the
            // child controls.
            ReleaseAll();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Обработчики событий

        private void _displayedObject_ObjectSaved(object sender, ObjectSavedEventArgs e)
        {
            // Ignored once the card has released its controllers.
            if (_dataReleased)
            {
                return;
            }
            RefreshCard();
            // Reapplied after each save because the saved task state may change which fields are
            // read-only.
            UpdateUiAvailability();
        }

        /// <summary>
        /// Changing the due date recomputes the period, or resets the due date when it falls before
        /// the start.
        /// </summary>
        private void ldtbTaskExecTime_SelectedValueChanged(object sender, EventArgs e)
        {
            FixTimeValues();
        }

        /// <summary>
        /// Changing the start date runs the same reconciliation as the due date.
        /// </summary>
        private void ldtbTaskStartTime_SelectedValueChanged(object sender, EventArgs e)
        {
            FixTimeValues();
        }

        private void ldtbTaskExecPeriod_TextChanged(object sender, EventArgs e)
        {
            // When the user edits the period, the due date becomes start plus that many days:
            // start day D at 10:00 with period 5 gives day D+5 at 10:00. The _updatingPeriod flag
            // skips this when FixTimeValues writes the period itself.
            if (!_updatingPeriod && ldtbTaskStartTime.Value.PhysicalValue is DateTime)
            {
                DateTime newTaskExecTime = ((DateTime)ldtbTaskStartTime.Value.PhysicalValue).AddDays(ldtbTaskExecPeriod.ValueLD);
                ldtbTaskExecTime.Value = new AttributeValue(newTaskExecTime, newTaskExecTime);
            }
        }

        #region Кнопки выбора сотрудника из списка

        private void bTaskInitiator_Click(object sender, EventArgs e)
        {
            // Each selection button opens the pick dialog of its own addressee box.
            ldtbTaskInitiator.OpenSelectDialog();
        }

        private void bExecutor_Click(object sender, EventArgs e)
        {
            ldtbExecutor.OpenSelectDialog();
        }

        private void bExecAuditor_Click(object sender, EventArgs e)
        {
            ldtbExecAuditor.OpenSelectDialog();
        }

        #endregion

        private void filesTable1_DisplayedObjectChanged(object sender, EventArgs e)
        {
            // Raised through a helper that checks for subscribers.
            OnFilesTableSelectionChanged();
        }

        private void TaskCardControl_Load(object sender, EventArgs e)
        {
            // Preselects the first task type only for objects in the Created state and only when
            // the list has items.
            if (ldtbTaskType.Items.Length > 0 && _businessObject.State == ObjectState.Created)
                ldtbTaskType.SelectedIndex = 0;
        }

        #endregion

        #region Закрытые методы

        private void InitializeControllers(bool editMode)
        {
            Log.Debug("InitializeControllers. Вход");
            foreach (IAttachedController a in Controllers)
            {
                // Initialization is called through the IController interface with the card's edit
                // mode.
                IController c = a;
                c.Initialize(editMode);
            }
            Log.Debug("InitializeControllers. Выход");
        }

        /// <summary>
        /// Функция создания "привязанных контроллеров" для контролов с атрибутивными элементами данных
        /// </summary>
        /// <param name="controls">Дочерние контролы для проверки</param>
        private void CreateControllers(Control.ControlCollection controls)
        {
            // Clearing first drops controllers from an earlier Initialize before the tree is
            // walked again.
            _controllersColl.Clear();
            CreateControllersRecursive(controls);
        }

        private void CreateControllersRecursive(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                // Editors that carry an attribute get a controller and are not descended into.
                // Editors with a null attribute are skipped together with their children. Any
                // other control is searched recursively.
                IControlledView attributeView = control as IControlledView;
                if (attributeView is IAttributeView)
                {
                    if (((IAttributeView)control).Attribute != null)
                    {
                        if (attributeView.ControllerType == null)
                        {
                            // An editor bound to an attribute but lacking a controller factory
                            // stops initialization with a GuiException.
                            throw new GuiException(Log, "Отсутсвует фабрика контроллеров в {0}", attributeView.GetType());
                        }
                        IController newControlForAttribute = attributeView.ControllerType.Create(attributeView);
                        
                        var attachedController = CommonUtils.Cast<IAttachedController>(newControlForAttribute);
                        
                        // Editor and controller are linked both ways before the pair is stored.
                        attributeView.Controller = attachedController;
                        attachedController.ControlledView = attributeView;

                        // Dictionary.Add throws if the same editor is met twice, which cannot
                        // happen while the walk follows the control tree.
                        _controllersColl.Add(attributeView, attachedController);
                    }
                }
                else
                {
                    CreateControllersRecursive(control.Controls);
                }
            }
        }

        private void ReleaseAll()
        {
            // Marked first so that a save event raised during teardown is ignored.
            _dataReleased = true;
            foreach (IAttachedController attachedController in _controllersColl.Values)
            {
                // Every controller is deinitialized; the dictionary itself is not cleared.
                attachedController.Deinitialize();
            }

            foreach (IDisposable disposableObject in _disposableList)
            {
                disposableObject.Dispose();
            }

            if (_businessObject != null)
            {
                // Unhooks the save handler so the task no longer refers back to this disposed
                // card.
                _businessObject.ObjectSaved -= _displayedObject_ObjectSaved;
            }
        }

        private void FixTimeValues()
        {
            // Does nothing unless both the start and the due field hold DateTime values.
            if (ldtbTaskExecTime.Value.PhysicalValue is DateTime && ldtbTaskStartTime.Value.PhysicalValue is DateTime)
            {
                DateTime timeExec = (DateTime)ldtbTaskExecTime.Value.PhysicalValue;
                DateTime timeStart = (DateTime)ldtbTaskStartTime.Value.PhysicalValue;
                // A due date before the start is pulled to the start, and the period becomes 0.
                if (timeExec < timeStart)
                {
                    ldtbTaskExecPeriod.ValueLD = 0;
                    ldtbTaskExecTime.Value = new AttributeValue(timeStart,timeStart);
                }
                else
                {
                    // The flag keeps the period handler from recomputing the due date: start 09:00
                    // with due 2 days 15 hours later gives TotalDays 2.625, cast to period 2.
                    // Without the flag, the handler would move the due date to start plus 2 days
                    // and lose the 15 hours.
                    _updatingPeriod = true;
                    try
                    {
                        ldtbTaskExecPeriod.ValueLD = (int)(timeExec.Subtract(timeStart)).TotalDays;
                    }
                    finally
                    {
                        _updatingPeriod = false;
                    }
                }
            }
        }

        private void OnFilesTableSelectionChanged()
        {
            // The event args capture the files table's displayed document at the time the event is
            // raised.
            if (FilesTableSelectionChanged != null)
            {
                FilesTableSelectionChanged(this, new FilesTableSelectionChangedEventArgs(lddcTaskDocument.filesTable1.DisplayedObject));
            }
        }

        private void InitUiElements()
        {
             // The three addressee boxes are bound to the INITIATOR, EXECAUDITOR and EXECUTOR
             // members of the task entity, and the array is kept for SetNeedValidate.
             var controlComponentPairs = new[]
                    {
                        new KeyValuePair<TalbeViaAddresseeBox, string>(ldtbTaskInitiator, "INITIATOR"),
                        new KeyValuePair<TalbeViaAddresseeBox, string>(ldtbExecAuditor, "EXECAUDITOR"),
                        new KeyValuePair<TalbeViaAddresseeBox, string>(ldtbExecutor, "EXECUTOR")
                    };
            _addresseControls = controlComponentPairs.Select((el) => el.Key).ToArray();

            // Each addressee box starts with the Citizen receiver type, the USERS vocabulary as
            // source and hidden buttons.
            foreach (KeyValuePair<TalbeViaAddresseeBox, string> pair in controlComponentPairs)
            {                
                (pair.Key).Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, pair.Value);
                (pair.Key).AddresatVisibleTypeList = new List<string>
                    { 
                        Enum.GetName(typeof(TypesReceiver), TypesReceiver.Citizen) 
                    };
                (pair.Key).SourceChild = SessionContext.RepositoryManager.GetChild("VOCABULARIESLIST", "USERS");
                (pair.Key).HideButtons();
            }

            // The executor box widens this afterwards: it adds Citizen and Organization to its
            // visible types and switches its source to the MEMBERS vocabulary.
            ldtbExecutor.AddresatVisibleTypeList.AddRange(new[] { "Citizen", "Organization" });
            ldtbExecutor.SourceChild = SessionContext.RepositoryManager.GetChild("VOCABULARIESLIST", "MEMBERS");

            // Task type and priority both draw on vocabularies and hide their clear button.
            ldtbTaskType.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "TASKTYPE");
            ldtbTaskType.SourceChild = SessionContext.RepositoryManager.GetChild("VOCABULARIESLIST", "TASKTYPES");
            ldtbTaskType.IsSorted = true;
            ldtbTaskType.HideClearButton();

            ldtbTaskName.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "Name");
            // The name length limit comes from TaskInfo and replaces the designer's value of 512.
            ldtbTaskName.MaxLength = CommonTools.Cast<TaskInfo>(_businessObject).GetNameMaxLength();
            
            ldtbTaskStartTime.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "StartDateTime");
            // The date and period handlers are attached here rather than in the constructor, once
            // the fields are bound to their attributes.
            ldtbTaskStartTime.SelectedValueChanged += ldtbTaskStartTime_SelectedValueChanged;

            ldtbTaskExecTime.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "ExecDateTime");
            ldtbTaskExecTime.SelectedValueChanged += ldtbTaskExecTime_SelectedValueChanged;
            
            ldtbTaskExecPeriod.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "ExecInterval");
            ldtbTaskExecPeriod.TextChanged += ldtbTaskExecPeriod_TextChanged;
            ldtbTaskPersentage.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "ExecPercent");
            ldtbText.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "TaskText");
            ldtbComments.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "Comment");

            ldtbPriority.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "TASKPRIORITY");
            ldtbPriority.SourceChild = SessionContext.RepositoryManager.GetChild("VOCABULARIESLIST", "TASKPRIORITIES");
            ldtbPriority.HideClearButton();

            ldExecutorsAutoFill.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "AutoAddExecutors");
            ldExecutorsAutoFill.TextLD = TalbeViaResourceManager.Instance.GetString("FormsGroup", "ldExecutorsAutoFill");

            // The executors control gets the task, its executor vocabulary names and a user
            // auto-search filter.
            _basicUserAutoSearchFilter = new BasicUserAutoSearchFilter(VocabulariesLists.Instance);
            lblExecuters.InitControl(_businessObject, _businessObject.ExecuterVocabulariesNames().ToList(), _basicUserAutoSearchFilter);

            lddcTaskDocument.Attribute = SessionContext.RepositoryManager.GetMember(_businessObject.EntityName, "ERCID");
            // The document menu is built only if BarManager was set before Initialize.
            if (BarManager != null)
            {
                lddcTaskDocument.InitControlMenu(BarManager);
            }
            lddcTaskDocument.filesTable1.FilesGridAllowGrouping = false;
            
            // Runs last so the read-only rules apply to editors that are already bound.
            UpdateUiAvailability();
        }

        private void SetReadOnlyControls()
        {
            // Task states other than the four handled here leave the editors as they are.
            switch (_businessObject.TaskState)
            {
                case TaskState.Appointed:
                    // For an appointed task every editor becomes read-only while the executors
                    // control stays enabled, and the comments stay editable.
                    SetReadOnly(false);
                    ldtbComments.ReadOnly = false;
                    break;
                case TaskState.Executed:
                    //readonly только для 3 атрибутов:
                    //Наименование
                    //Вид задания
                    //Дата начала
                    ldtbTaskName.ReadOnly = true;
                    // In the Executed state only name, type and start date become read-only;
                    // nothing else is changed.
                    ldtbTaskType.ReadOnly = true;
                    ldtbTaskStartTime.ReadOnly = true;
                    break;
                case TaskState.Finished:
                case TaskState.Deleted:
                    // Finished and deleted tasks lock every editor and disable the executors, but
                    // comments can still be edited.
                    SetReadOnly();
                    ldtbComments.ReadOnly = false;
                    break;
            }
        }

        /// <summary>
        /// Установка атрибутов на ReadOnly.
        /// </summary>
        private void SetReadOnly(bool executorsReaonly = true)
        {
            // With no argument, the executors control is disabled as well.
            SetReadOnlyRecursively(this);
            lblExecuters.Enabled = !executorsReaonly;
        }

        /// <summary>
        /// Метод позволяет сделать атрибуты ReadOnly рекурсивно.
        /// </summary>
        /// <param name="control"></param>
        private void SetReadOnlyRecursively(Control control)
        {
            if (control == null)
            {
                return;
            }
            // Attribute editors become read-only, and their children are still visited.
            var attrView = control as TalbeViaBaseAttributeView;
            if (attrView != null)
            {
                attrView.ReadOnly = true;
            }
            
            //что бы не деактивировать кнопки выбора файлов и пользователя
            var button = control as TalbeViaButton;
            // Buttons whose DialogResult is not Cancel are disabled, and their children are not
            // visited; Cancel buttons stay enabled.
            if (button != null && button.DialogResult != DialogResult.Cancel)
            {
                button.Enabled = false;
                return;
            }
            foreach (Control childControl in control.Controls)
            {
                SetReadOnlyRecursively(childControl);
            }
        }
        
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer layout. Most editors start with a null Attribute and empty sources, which
        /// InitUiElements fills in at Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            this.ldtbComments = new TalbeViaTextBox();
            this.lddcTaskDocument = new TalbeViaDocumentControl();
            this.ldExecutorsAutoFill = new TalbeViaCheckBox();
            this.ldtbTaskExecPeriod = new TalbeViaIntegerBox();
            this.lblTaskPersentage = new Label();
            this.ldtbText = new TalbeViaTextBox();
            this.ldtbTaskPersentage = new TalbeViaIntegerBox();
            this.ldtbPriority = new TalbeViaComboBox();
            this.lblTaskExecPeriod = new Label();
            this.lblTaskPriority = new LabelControl();
            this.lblTaskExecTime = new LabelControl();
            this.lblTaskStartTime = new LabelControl();
            this.ldtbTaskExecTime = new TalbeViaDateTimeBox();
            this.ldtbTaskStartTime = new TalbeViaDateTimeBox();
            this.line2 = new LabelControl();
            this.lblTaskType = new LabelControl();
            this.ldtbTaskType = new TalbeViaComboBox();
            this.bExecAuditor = new TalbeViaButton();
            this.bExecutor = new TalbeViaButton();
            this.bTaskInitiator = new TalbeViaButton();
            this.ldtbExecutor = new TalbeViaAddresseeBox();
            this.ldtbExecAuditor = new TalbeViaAddresseeBox();
            this.lblTaskName = new LabelControl();
            this.ldtbTaskName = new TalbeViaTextBox();
            this.ldtbTaskInitiator = new TalbeViaAddresseeBox();
            this.lblExecuters = new ExecutorsControl();
            this.splitContainerControl2 = new SplitContainerControl();
            this.splitContainerControl1 = new SplitContainerControl();
            this.lblComments = new LabelControl();
            this.line1 = new LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2)).BeginInit();
            this.splitContainerControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ldtbComments
            // 
            this.ldtbComments.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ldtbComments.Appearance.BackColor = Color.Transparent;
            this.ldtbComments.Appearance.Options.UseBackColor = true;
            this.ldtbComments.Attribute = null;
            this.ldtbComments.Lines = new string[0];
            this.ldtbComments.Location = new Point(0, 19);
            this.ldtbComments.MaskEditValue = "";
            this.ldtbComments.MaskType = DevExpress.XtraEditors.Mask.MaskType.None;
            this.ldtbComments.MaxLength = 4000;
            this.ldtbComments.Name = "ldtbComments";
            this.ldtbComments.ReadOnly = false;
            this.ldtbComments.RequiredAttribute = false;
            this.ldtbComments.RequiredAttributeName = null;
            this.ldtbComments.SaveBackGroundImageString = null;
            this.ldtbComments.ScrollBars = ScrollBars.None;
            this.ldtbComments.Size = new Size(513, 158);
            this.ldtbComments.SpellCheckingEnabled = true;
            this.ldtbComments.TabIndex = 53;
            this.ldtbComments.TextLD = "";
            this.ldtbComments.WebVisibility = true;
            this.ldtbComments.WordWrap = true;
            // 
            // lddcTaskDocument
            // 
            this.lddcTaskDocument.Appearance.BackColor = Color.Transparent;
            this.lddcTaskDocument.Appearance.Options.UseBackColor = true;
            this.lddcTaskDocument.Attribute = null;
            this.lddcTaskDocument.Dock = DockStyle.Fill;
            this.lddcTaskDocument.Filter = null;
            this.lddcTaskDocument.ListVisualType = default(ListDisplayingType);
            this.lddcTaskDocument.Location = new Point(0, 0);
            this.lddcTaskDocument.MaxLength = 0;
            this.lddcTaskDocument.Name = "lddcTaskDocument";
            this.lddcTaskDocument.ReadOnly = false;
            this.lddcTaskDocument.RequiredAttribute = false;
            this.lddcTaskDocument.RequiredAttributeName = null;
            this.lddcTaskDocument.SaveBackGroundImageString = null;
            this.lddcTaskDocument.Size = new Size(517, 180);
            this.lddcTaskDocument.SourceChild = null;
            this.lddcTaskDocument.TabIndex = 33;
            this.lddcTaskDocument.WebVisibility = true;
            // 
            // ldExecutorsAutoFill
            // 
            this.ldExecutorsAutoFill.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ldExecutorsAutoFill.Appearance.BackColor = Color.Transparent;
            this.ldExecutorsAutoFill.Appearance.Options.UseBackColor = true;
            this.ldExecutorsAutoFill.Attribute = null;
            this.ldExecutorsAutoFill.Checked = false;
            this.ldExecutorsAutoFill.CheckedValue = "";
            this.ldExecutorsAutoFill.Location = new Point(191, 137);
            this.ldExecutorsAutoFill.MaxLength = 0;
            this.ldExecutorsAutoFill.Name = "ldExecutorsAutoFill";
            this.ldExecutorsAutoFill.ReadOnly = false;
            this.ldExecutorsAutoFill.RequiredAttribute = false;
            this.ldExecutorsAutoFill.RequiredAttributeName = null;
            this.ldExecutorsAutoFill.SaveBackGroundImageString = null;
            this.ldExecutorsAutoFill.Size = new Size(844, 19);
            this.ldExecutorsAutoFill.TabIndex = 58;
            this.ldExecutorsAutoFill.TextLD = "";
            this.ldExecutorsAutoFill.UnCheckedValue = "";
            this.ldExecutorsAutoFill.WebVisibility = true;
            // 
            // ldtbTaskExecPeriod
            // 
            this.ldtbTaskExecPeriod.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ldtbTaskExecPeriod.Appearance.BackColor = Color.Transparent;
            this.ldtbTaskExecPeriod.Appearance.Options.UseBackColor = true;
            this.ldtbTaskExecPeriod.Attribute = null;
            this.ldtbTaskExecPeriod.Location = new Point(596, 264);
            this.ldtbTaskExecPeriod.MaskEditValue = "d";
            this.ldtbTaskExecPeriod.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.ldtbTaskExecPeriod.MaxLength = 0;
            this.ldtbTaskExecPeriod.MaxValue = int.MaxValue;
            this.ldtbTaskExecPeriod.MinValue = 0;
            this.ldtbTaskExecPeriod.Name = "ldtbTaskExecPeriod";
            this.ldtbTaskExecPeriod.ReadOnly = false;
            this.ldtbTaskExecPeriod.RequiredAttribute = false;
            this.ldtbTaskExecPeriod.RequiredAttributeName = null;
            this.ldtbTaskExecPeriod.SaveBackGroundImageString = null;
            this.ldtbTaskExecPeriod.Size = new Size(439, 20);
            this.ldtbTaskExecPeriod.SpinVisible = false;
            this.ldtbTaskExecPeriod.TabIndex = 57;
            this.ldtbTaskExecPeriod.ValueLD = 0;
            this.ldtbTaskExecPeriod.WebVisibility = true;
            // 
            // lblTaskPersentage
            // 
            this.lblTaskPersentage.AutoSize = true;
            this.lblTaskPersentage.Location = new Point(472, 299);
            this.lblTaskPersentage.Name = "lblTaskPersentage";
            this.lblTaskPersentage.Size = new Size(94, 13);
            this.lblTaskPersentage.TabIndex = 52;
            this.lblTaskPersentage.Text = "lblTaskPersentage";
            // 
            // ldtbText
            // 
            this.ldtbText.Appearance.BackColor = Color.Transparent;
            this.ldtbText.Appearance.Options.UseBackColor = true;
            this.ldtbText.Attribute = null;
            this.ldtbText.Dock = DockStyle.Fill;
            this.ldtbText.Lines = new string[0];
            this.ldtbText.Location = new Point(0, 0);
            this.ldtbText.MaskEditValue = "";
            this.ldtbText.MaskType = DevExpress.XtraEditors.Mask.MaskType.None;
            this.ldtbText.MaxLength = 4000;
            this.ldtbText.Name = "ldtbText";
            this.ldtbText.ReadOnly = false;
            this.ldtbText.RequiredAttribute = false;
            this.ldtbText.RequiredAttributeName = null;
            this.ldtbText.SaveBackGroundImageString = null;
            this.ldtbText.ScrollBars = ScrollBars.None;
            this.ldtbText.Size = new Size(1032, 44);
            this.ldtbText.SpellCheckingEnabled = true;
            this.ldtbText.TabIndex = 34;
            this.ldtbText.TextLD = "";
            this.ldtbText.WebVisibility = true;
            this.ldtbText.WordWrap = true;
            // 
            // ldtbTaskPersentage
            // 
            this.ldtbTaskPersentage.Appearance.BackColor = Color.Transparent;
            this.ldtbTaskPersentage.Appearance.Options.UseBackColor = true;
            this.ldtbTaskPersentage.Attribute = null;
            this.ldtbTaskPersentage.Location = new Point(596, 292);
            this.ldtbTaskPersentage.MaskEditValue = "d";
            this.ldtbTaskPersentage.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.ldtbTaskPersentage.MaxLength = 0;
            this.ldtbTaskPersentage.MaxValue = 100;
            this.ldtbTaskPersentage.MinValue = 0;
            this.ldtbTaskPersentage.Name = "ldtbTaskPersentage";
            this.ldtbTaskPersentage.ReadOnly = false;
            this.ldtbTaskPersentage.RequiredAttribute = false;
            this.ldtbTaskPersentage.RequiredAttributeName = null;
            this.ldtbTaskPersentage.SaveBackGroundImageString = null;
            this.ldtbTaskPersentage.Size = new Size(73, 20);
            this.ldtbTaskPersentage.SpinVisible = false;
            this.ldtbTaskPersentage.TabIndex = 56;
            this.ldtbTaskPersentage.ValueLD = 0;
            this.ldtbTaskPersentage.WebVisibility = true;
            // 
            // ldtbPriority
            // 
            this.ldtbPriority.Appearance.BackColor = Color.Transparent;
            this.ldtbPriority.Appearance.Options.UseBackColor = true;
            this.ldtbPriority.Attribute = null;
            this.ldtbPriority.AutoComplete = true;
            this.ldtbPriority.Filter = null;
            this.ldtbPriority.IsSorted = false;
            this.ldtbPriority.Items = new string[0];
            this.ldtbPriority.ListVisualType = default(ListDisplayingType);
            this.ldtbPriority.Location = new Point(194, 317);
            this.ldtbPriority.MaxLength = 0;
            this.ldtbPriority.Name = "ldtbPriority";
            this.ldtbPriority.ReadOnly = false;
            this.ldtbPriority.RequiredAttribute = true;
            this.ldtbPriority.RequiredAttributeName = null;
            this.ldtbPriority.SaveBackGroundImageString = null;
            this.ldtbPriority.SelectedID = 0L;
            this.ldtbPriority.SelectedIndex = -1;
            this.ldtbPriority.Size = new Size(247, 22);
            this.ldtbPriority.SourceChild = null;
            this.ldtbPriority.TabIndex = 55;
            this.ldtbPriority.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.ldtbPriority.TextLD = "";
            this.ldtbPriority.WebVisibility = true;
            // 
            // lblTaskExecPeriod
            // 
            this.lblTaskExecPeriod.AutoSize = true;
            this.lblTaskExecPeriod.Location = new Point(474, 271);
            this.lblTaskExecPeriod.Name = "lblTaskExecPeriod";
            this.lblTaskExecPeriod.Size = new Size(92, 13);
            this.lblTaskExecPeriod.TabIndex = 54;
            this.lblTaskExecPeriod.Text = "lblTaskExecPeriod";
            // 
            // lblTaskPriority
            // 
            this.lblTaskPriority.Location = new Point(5, 326);
            this.lblTaskPriority.Name = "lblTaskPriority";
            this.lblTaskPriority.Size = new Size(66, 13);
            this.lblTaskPriority.TabIndex = 51;
            this.lblTaskPriority.Text = "lblTaskPriority";
            // 
            // lblTaskExecTime
            // 
            this.lblTaskExecTime.Location = new Point(5, 299);
            this.lblTaskExecTime.Name = "lblTaskExecTime";
            this.lblTaskExecTime.Size = new Size(77, 13);
            this.lblTaskExecTime.TabIndex = 50;
            this.lblTaskExecTime.Text = "lblTaskExecTime";
            // 
            // lblTaskStartTime
            // 
            this.lblTaskStartTime.Location = new Point(5, 271);
            this.lblTaskStartTime.Name = "lblTaskStartTime";
            this.lblTaskStartTime.Size = new Size(78, 13);
            this.lblTaskStartTime.TabIndex = 49;
            this.lblTaskStartTime.Text = "lblTaskStartTime";
            // 
            // ldtbTaskExecTime
            // 
            this.ldtbTaskExecTime.Appearance.BackColor = Color.Transparent;
            this.ldtbTaskExecTime.Appearance.Options.UseBackColor = true;
            this.ldtbTaskExecTime.Attribute = null;
            this.ldtbTaskExecTime.DateTime = new DateTime(0L);
            this.ldtbTaskExecTime.Location = new Point(194, 290);
            this.ldtbTaskExecTime.MaskEditValue = "t";
            this.ldtbTaskExecTime.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            this.ldtbTaskExecTime.MaxLength = 0;
            this.ldtbTaskExecTime.Name = "ldtbTaskExecTime";
            this.ldtbTaskExecTime.ReadOnly = false;
            this.ldtbTaskExecTime.RequiredAttribute = false;
            this.ldtbTaskExecTime.RequiredAttributeName = null;
            this.ldtbTaskExecTime.SaveBackGroundImageString = null;
            this.ldtbTaskExecTime.Size = new Size(247, 22);
            this.ldtbTaskExecTime.TabIndex = 48;
            this.ldtbTaskExecTime.TextLD = "";
            this.ldtbTaskExecTime.Time = new DateTime(0L);
            this.ldtbTaskExecTime.WebVisibility = true;
            // 
            // ldtbTaskStartTime
            // 
            this.ldtbTaskStartTime.Appearance.BackColor = Color.Transparent;
            this.ldtbTaskStartTime.Appearance.Options.UseBackColor = true;
            this.ldtbTaskStartTime.Attribute = null;
            this.ldtbTaskStartTime.DateTime = new DateTime(0L);
            this.ldtbTaskStartTime.Location = new Point(194, 262);
            this.ldtbTaskStartTime.MaskEditValue = "t";
            this.ldtbTaskStartTime.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            this.ldtbTaskStartTime.MaxLength = 0;
            this.ldtbTaskStartTime.Name = "ldtbTaskStartTime";
            this.ldtbTaskStartTime.ReadOnly = false;
            this.ldtbTaskStartTime.RequiredAttribute = false;
            this.ldtbTaskStartTime.RequiredAttributeName = null;
            this.ldtbTaskStartTime.SaveBackGroundImageString = null;
            this.ldtbTaskStartTime.Size = new Size(247, 22);
            this.ldtbTaskStartTime.TabIndex = 47;
            this.ldtbTaskStartTime.TextLD = "";
            this.ldtbTaskStartTime.Time = new DateTime(0L);
            this.ldtbTaskStartTime.WebVisibility = true;
            // 
            // line2
            // 
            this.line2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.line2.AutoSizeMode = LabelAutoSizeMode.None;
            this.line2.LineVisible = true;
            this.line2.Location = new Point(5, 68);
            this.line2.Name = "line2";
            this.line2.Size = new Size(1239, 10);
            this.line2.TabIndex = 46;
            // 
            // lblTaskType
            // 
            this.lblTaskType.Location = new Point(5, 42);
            this.lblTaskType.Name = "lblTaskType";
            this.lblTaskType.Size = new Size(56, 13);
            this.lblTaskType.TabIndex = 45;
            this.lblTaskType.Text = "lblTaskType";
            // 
            // ldtbTaskType
            // 
            this.ldtbTaskType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ldtbTaskType.Appearance.BackColor = Color.Transparent;
            this.ldtbTaskType.Appearance.Options.UseBackColor = true;
            this.ldtbTaskType.Attribute = null;
            this.ldtbTaskType.AutoComplete = true;
            this.ldtbTaskType.Filter = null;
            this.ldtbTaskType.IsSorted = true;
            this.ldtbTaskType.Items = new string[0];
            this.ldtbTaskType.ListVisualType = default(ListDisplayingType);
            this.ldtbTaskType.Location = new Point(194, 42);
            this.ldtbTaskType.MaxLength = 0;
            this.ldtbTaskType.Name = "ldtbTaskType";
            this.ldtbTaskType.ReadOnly = false;
            this.ldtbTaskType.RequiredAttribute = true;
            this.ldtbTaskType.RequiredAttributeName = null;
            this.ldtbTaskType.SaveBackGroundImageString = null;
            this.ldtbTaskType.SelectedID = 0L;
            this.ldtbTaskType.SelectedIndex = -1;
            this.ldtbTaskType.Size = new Size(841, 22);
            this.ldtbTaskType.SourceChild = null;
            this.ldtbTaskType.TabIndex = 44;
            this.ldtbTaskType.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.ldtbTaskType.TextLD = "";
            this.ldtbTaskType.WebVisibility = true;
            // 
            // bExecAuditor
            // 
            this.bExecAuditor.Action = null;
            this.bExecAuditor.ConfirmationQuestion = null;
            this.bExecAuditor.ControllerType = "";
            this.bExecAuditor.Location = new Point(5, 219);
            this.bExecAuditor.Name = "bExecAuditor";
            this.bExecAuditor.SaveBackGroundImageString = null;
            this.bExecAuditor.Size = new Size(183, 23);
            this.bExecAuditor.TabIndex = 43;
            this.bExecAuditor.Table = null;
            this.bExecAuditor.Text = "bExecAuditor";
            this.bExecAuditor.WebVisibility = true;
            // 
            // bExecutor
            // 
            this.bExecutor.Action = null;
            this.bExecutor.ConfirmationQuestion = null;
            this.bExecutor.ControllerType = "";
            this.bExecutor.Location = new Point(5, 191);
            this.bExecutor.Name = "bExecutor";
            this.bExecutor.SaveBackGroundImageString = null;
            this.bExecutor.Size = new Size(183, 23);
            this.bExecutor.TabIndex = 42;
            this.bExecutor.Table = null;
            this.bExecutor.Text = "bExecutor";
            this.bExecutor.WebVisibility = true;
            // 
            // bTaskInitiator
            // 
            this.bTaskInitiator.Action = null;
            this.bTaskInitiator.ConfirmationQuestion = null;
            this.bTaskInitiator.ControllerType = "";
            this.bTaskInitiator.Location = new Point(5, 162);
            this.bTaskInitiator.Name = "bTaskInitiator";
            this.bTaskInitiator.SaveBackGroundImageString = null;
            this.bTaskInitiator.Size = new Size(183, 23);
            this.bTaskInitiator.TabIndex = 41;
            this.bTaskInitiator.Table = null;
            this.bTaskInitiator.Text = "bTaskInitiator";
            this.bTaskInitiator.WebVisibility = true;
            // 
            // ldtbExecutor
            // 
            this.ldtbExecutor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ldtbExecutor.Appearance.BackColor = Color.Transparent;
            this.ldtbExecutor.Appearance.Options.UseBackColor = true;
            this.ldtbExecutor.Attribute = null;
            this.ldtbExecutor.Autosearch = true;
            this.ldtbExecutor.AutoSearchMode = default(AutoSearchMode);
            this.ldtbExecutor.Filter = null;
            this.ldtbExecutor.FoundListMaxItems = 3;
            this.ldtbExecutor.IsRecognizeNames = true;
            this.ldtbExecutor.ListVisualType = default(ListDisplayingType);
            this.ldtbExecutor.Location = new Point(194, 190);
            this.ldtbExecutor.MaxLength = 512;
            this.ldtbExecutor.Multiselect = false;
            this.ldtbExecutor.Name = "ldtbExecutor";
            this.ldtbExecutor.ReadOnly = false;
            this.ldtbExecutor.RequiredAttribute = false;
            this.ldtbExecutor.RequiredAttributeName = null;
            this.ldtbExecutor.SaveBackGroundImageString = null;
            this.ldtbExecutor.SelectedType = null;
            this.ldtbExecutor.Size = new Size(841, 22);
            this.ldtbExecutor.SourceChild = null;
            this.ldtbExecutor.TabIndex = 40;
            this.ldtbExecutor.TextEditable = true;
            this.ldtbExecutor.TextLD = "";
            this.ldtbExecutor.UseAutoSearchAttributes = false;
            this.ldtbExecutor.WebVisibility = true;
            // 
            // ldtbExecAuditor
            // 
            this.ldtbExecAuditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ldtbExecAuditor.Appearance.BackColor = Color.Transparent;
            this.ldtbExecAuditor.Appearance.Options.UseBackColor = true;
            this.ldtbExecAuditor.Attribute = null;
            this.ldtbExecAuditor.Autosearch = true;
            this.ldtbExecAuditor.AutoSearchMode = default(AutoSearchMode);
            this.ldtbExecAuditor.Filter = null;
            this.ldtbExecAuditor.FoundListMaxItems = 3;
            this.ldtbExecAuditor.IsRecognizeNames = true;
            this.ldtbExecAuditor.ListVisualType = default(ListDisplayingType);
            this.ldtbExecAuditor.Location = new Point(194, 218);
            this.ldtbExecAuditor.MaxLength = 512;
            this.ldtbExecAuditor.Multiselect = false;
            this.ldtbExecAuditor.Name = "ldtbExecAuditor";
            this.ldtbExecAuditor.ReadOnly = false;
            this.ldtbExecAuditor.RequiredAttribute = false;
            this.ldtbExecAuditor.RequiredAttributeName = null;
            this.ldtbExecAuditor.SaveBackGroundImageString = null;
            this.ldtbExecAuditor.SelectedType = null;
            this.ldtbExecAuditor.Size = new Size(841, 22);
            this.ldtbExecAuditor.SourceChild = null;
            this.ldtbExecAuditor.TabIndex = 39;
            this.ldtbExecAuditor.TextEditable = true;
            this.ldtbExecAuditor.TextLD = "";
            this.ldtbExecAuditor.UseAutoSearchAttributes = false;
            this.ldtbExecAuditor.WebVisibility = true;
            // 
            // lblTaskName
            // 
            this.lblTaskName.Location = new Point(4, 13);
            this.lblTaskName.Name = "lblTaskName";
            this.lblTaskName.Size = new Size(59, 13);
            this.lblTaskName.TabIndex = 38;
            this.lblTaskName.Text = "lblTaskName";
            // 
            // ldtbTaskName
            // 
            this.ldtbTaskName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ldtbTaskName.Appearance.BackColor = Color.Transparent;
            this.ldtbTaskName.Appearance.Options.UseBackColor = true;
            this.ldtbTaskName.Attribute = null;
            this.ldtbTaskName.Lines = new string[0];
            this.ldtbTaskName.Location = new Point(194, 13);
            this.ldtbTaskName.MaskEditValue = "[^\\\\\\/:\\*\\?”<>\\|]+";
            this.ldtbTaskName.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.ldtbTaskName.MaxLength = 512;
            this.ldtbTaskName.Name = "ldtbTaskName";
            this.ldtbTaskName.ReadOnly = false;
            this.ldtbTaskName.RequiredAttribute = false;
            this.ldtbTaskName.RequiredAttributeName = null;
            this.ldtbTaskName.SaveBackGroundImageString = null;
            this.ldtbTaskName.ScrollBars = ScrollBars.None;
            this.ldtbTaskName.Size = new Size(841, 22);
            this.ldtbTaskName.SpellCheckingEnabled = true;
            this.ldtbTaskName.TabIndex = 37;
            this.ldtbTaskName.TextLD = "";
            this.ldtbTaskName.WebVisibility = true;
            this.ldtbTaskName.WordWrap = true;
            // 
            // ldtbTaskInitiator
            // 
            this.ldtbTaskInitiator.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ldtbTaskInitiator.Appearance.BackColor = Color.Transparent;
            this.ldtbTaskInitiator.Appearance.Options.UseBackColor = true;
            this.ldtbTaskInitiator.Attribute = null;
            this.ldtbTaskInitiator.Autosearch = true;
            this.ldtbTaskInitiator.AutoSearchMode = default(AutoSearchMode);
            this.ldtbTaskInitiator.Filter = null;
            this.ldtbTaskInitiator.FoundListMaxItems = 3;
            this.ldtbTaskInitiator.IsRecognizeNames = true;
            this.ldtbTaskInitiator.ListVisualType = default(ListDisplayingType);
            this.ldtbTaskInitiator.Location = new Point(194, 162);
            this.ldtbTaskInitiator.MaxLength = 512;
            this.ldtbTaskInitiator.Multiselect = false;
            this.ldtbTaskInitiator.Name = "ldtbTaskInitiator";
            this.ldtbTaskInitiator.ReadOnly = false;
            this.ldtbTaskInitiator.RequiredAttribute = false;
            this.ldtbTaskInitiator.RequiredAttributeName = null;
            this.ldtbTaskInitiator.SaveBackGroundImageString = null;
            this.ldtbTaskInitiator.SelectedType = null;
            this.ldtbTaskInitiator.Size = new Size(841, 22);
            this.ldtbTaskInitiator.SourceChild = null;
            this.ldtbTaskInitiator.TabIndex = 35;
            this.ldtbTaskInitiator.TextEditable = true;
            this.ldtbTaskInitiator.TextLD = "";
            this.ldtbTaskInitiator.UseAutoSearchAttributes = false;
            this.ldtbTaskInitiator.WebVisibility = true;
            // 
            // lblExecuters
            // 
            this.lblExecuters.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblExecuters.AutoSearchEntityNames = null;
            this.lblExecuters.BackColor = Color.Transparent;
            this.lblExecuters.ForeColor = Color.Transparent;
            this.lblExecuters.Location = new Point(5, 81);
            this.lblExecuters.MinimumSize = new Size(0, 50);
            this.lblExecuters.Name = "lblExecuters";
            this.lblExecuters.NeedValidate = true;
            this.lblExecuters.RightText = "";
            this.lblExecuters.Size = new Size(1030, 50);
            this.lblExecuters.TabIndex = 36;
            // 
            // splitContainerControl2
            // 
            this.splitContainerControl2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainerControl2.Horizontal = false;
            this.splitContainerControl2.Location = new Point(3, 344);
            this.splitContainerControl2.Name = "splitContainerControl2";
            this.splitContainerControl2.Panel1.Controls.Add(this.ldtbText);
            this.splitContainerControl2.Panel1.Text = "Panel1";
            this.splitContainerControl2.Panel2.Controls.Add(this.splitContainerControl1);
            this.splitContainerControl2.Panel2.Text = "Panel2";
            this.splitContainerControl2.Size = new Size(1032, 229);
            this.splitContainerControl2.SplitterPosition = 44;
            this.splitContainerControl2.TabIndex = 59;
            this.splitContainerControl2.Text = "splitContainerControl2";
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = DockStyle.Fill;
            this.splitContainerControl1.Location = new Point(0, 0);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.lddcTaskDocument);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel2.Controls.Add(this.lblComments);
            this.splitContainerControl1.Panel2.Controls.Add(this.ldtbComments);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new Size(1032, 180);
            this.splitContainerControl1.SplitterPosition = 517;
            this.splitContainerControl1.TabIndex = 30;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // lblComments
            // 
            this.lblComments.Appearance.BackColor = Color.Transparent;
            this.lblComments.AutoSizeMode = LabelAutoSizeMode.None;
            this.lblComments.Dock = DockStyle.Top;
            this.lblComments.LineLocation = LineLocation.Center;
            this.lblComments.Location = new Point(0, 0);
            this.lblComments.Name = "lblComments";
            this.lblComments.Size = new Size(510, 13);
            this.lblComments.TabIndex = 20;
            this.lblComments.Text = "lblComments";
            // 
            // line1
            // 
            this.line1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.line1.AutoSizeMode = LabelAutoSizeMode.None;
            this.line1.LineVisible = true;
            this.line1.Location = new Point(4, 246);
            this.line1.Name = "line1";
            this.line1.Size = new Size(1030, 10);
            this.line1.TabIndex = 60;
            // 
            // TaskCardControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.line1);
            this.Controls.Add(this.splitContainerControl2);
            this.Controls.Add(this.ldExecutorsAutoFill);
            this.Controls.Add(this.ldtbTaskExecPeriod);
            this.Controls.Add(this.lblTaskPersentage);
            this.Controls.Add(this.ldtbTaskPersentage);
            this.Controls.Add(this.ldtbPriority);
            this.Controls.Add(this.lblTaskExecPeriod);
            this.Controls.Add(this.lblTaskPriority);
            this.Controls.Add(this.lblTaskExecTime);
            this.Controls.Add(this.lblTaskStartTime);
            this.Controls.Add(this.ldtbTaskExecTime);
            this.Controls.Add(this.ldtbTaskStartTime);
            this.Controls.Add(this.line2);
            this.Controls.Add(this.lblTaskType);
            this.Controls.Add(this.ldtbTaskType);
            this.Controls.Add(this.bExecAuditor);
            this.Controls.Add(this.bExecutor);
            this.Controls.Add(this.bTaskInitiator);
            this.Controls.Add(this.ldtbExecutor);
            this.Controls.Add(this.ldtbExecAuditor);
            this.Controls.Add(this.lblTaskName);
            this.Controls.Add(this.ldtbTaskName);
            this.Controls.Add(this.ldtbTaskInitiator);
            this.Controls.Add(this.lblExecuters);
            this.Name = "TaskCardControl";
            this.Size = new Size(1038, 576);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl2)).EndInit();
            this.splitContainerControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Event data for FilesTableSelectionChanged, carrying the document shown in the files
        /// table when the event was raised.
        /// </summary>
        public class FilesTableSelectionChangedEventArgs : EventArgs
        {
            public FilesTableSelectionChangedEventArgs(IDocumentViewDocument displayedObject)
            {
                DisplayedObject = displayedObject;
            }

            public IDocumentViewDocument DisplayedObject
            {
                get;
                // Set only by the constructor, so the captured document does not change after the
                // event is raised.
                private set;
            }
        }
    }
}
