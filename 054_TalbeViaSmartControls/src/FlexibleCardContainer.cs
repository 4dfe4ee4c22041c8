/*
 * Hosts a card control produced by a card loader inside a WinForms processor view, and links that
 * card to the surrounding document workflow. Connect asks the loader for a card, wires its OK and
 * Cancel buttons, and places it in a scrollable wrapper. DisplayData then passes the displayed
 * object, the current user and the vocabularies to the card, and Disconnect tears all of this down
 * again. A FlexibleCardState object tracks the method scopes that are open, such as display,
 * changing, saving, callback and disposing. Callbacks from the background operation service run at
 * once only while that state is idle and the queue is empty; otherwise they are queued and drained
 * when the state returns to idle. Save, save-and-close and close go to handler fields assigned
 * from outside, and services created on demand back the API the card uses.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraSpellChecker;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.LoadOptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Client.Interfaces.Security;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;
using TalbeVia.Common.Client.Interfaces.Workflow;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.FlexibleCard.Base;
using TalbeVia.FlexibleCard.Loader;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.AsyncLoad;
using TalbeVia.SmartControls.AutoSearch;
using TalbeVia.SmartControls.Background;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using log4net;

#endregion

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Derived classes supply only Entity and UseCase; loading, hosting, saving hooks and async
    /// event delivery are all handled here.
    /// </summary>
    public abstract class FlexibleCardContainer : ProcessorView, IFlexibleCardContainerInternal,
        IViewContainerInternal, IAsyncEventSink
    {
        /// <summary>
        /// Settings key passed to AppSettingsHelper when FormProvider creates its instance.
        /// </summary>
        private const string FlexibleCardFormProvider = "FlexibleCardFormProvider";

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The hosted card. It is null before Connect, after DetachCard, or when the loader
        /// returned nothing, and most members check it and log instead of throwing.
        /// </summary>
        private IFlexibleCard cardRef;

        /// <summary>
        /// Static, so it is shared by every container: it is created from settings on the first
        /// FormProvider access and cached from then on.
        /// </summary>
        private static Interfaces.IFlexibleCardFormProvider _formProvider;

        /// <summary>
        /// Mode passed to the loader in CreateCard. It is also kept when CurrentOperation is set
        /// with no card attached, so the next card is created in that mode.
        /// </summary>
        protected DocumentMode _documentMode;

        /// <summary>
        /// Comes from the constructor or the CardLoader setter; otherwise the getter creates a
        /// DefaultCardLoader on demand.
        /// </summary>
        private ICardLoader _cardLoader;

        /// <summary>
        /// Created by Async and discarded by AttachCard and DetachCard. Events whose sender is not
        /// this exact instance are never run, which filters out callbacks from the service of a
        /// previous card.
        /// </summary>
        private AsyncOperationService _asyncService;

        private IBusinessLayerContext _businessLayerContext;

        /// <summary>
        /// Created on the first access to Logger and reset in DetachCard, so a new card gets a
        /// logger built from the entity current at that time.
        /// </summary>
        private Common.Client.ApiInterfaces.ILog _cardLogger;

        /// <summary>
        /// Wraps the session application together with this container; it is created on the first
        /// access to Application and never reset.
        /// </summary>
        private ApplicationWrapper _runtimeApplication;

        /// <summary>
        /// Created by EnsureCustomContext, holds contexts per owner form, and is cleared in
        /// ReleaseAll.
        /// </summary>
        private CustomContext _customContext;

        private IResourceMessageBox _messageBoxProxy;
/// <summary>
        /// Реализация ICard
        /// </summary>
        private IController ccardRef => cardRef;

        /// <summary>
        /// Raised from DisplayData after the card has received the object and has been initialized
        /// or had its initialization deferred, and before base.DisplayData runs.
        /// </summary>
        public event ProcessingEventHandler DataDisplayed;

        /// <summary>
        ///     Логгер который открывает сборка FlexibleCard
        /// </summary>
        public Common.Client.ApiInterfaces.ILog Logger
        {
            get
            {
                // The logger name is built from Entity. For example, an entity named Contract
                // gives the name GRK.Contract. While Entity is null the getter returns null and
                // caches nothing, so a later call can still create the logger.
                if (_cardLogger == null && Entity != null)
                {
                    _cardLogger = new FlexibleCardLogger("GRK." + Entity.Name);
                }
                return _cardLogger;
            }
        }

        /// <summary>
        ///     Контейнер реализующий карточку документа
        /// </summary>
        public Control CardControl => cardRef as Control;

        /// <summary>
        ///     Кнопка OK
        /// </summary>
        public TalbeViaButton BtnOK { get; private set; }

        /// <summary>
        /// Set in CreateCard to a card button whose DialogResult is Cancel; clicking that button
        /// calls Close.
        /// </summary>
        public TalbeViaButton BtnCancel { get; private set; }

        /// <summary>
        ///     Возвращает значение True, если на объекте включено редактирование
        /// </summary>
        public bool InEditMode
        {
            get
            {
                // With no card there is nothing to edit, so the getter logs and reports false.
                if (cardRef == null)
                {
                    log.Error("InEditMode: cardRef==null");
                    return false;
                }
                return cardRef.InEditMode;
            }
        }

        /// <summary>
        /// Write-only switch read by EndChanging. When it is false, the card is not refreshed even
        /// when the state allows a refresh.
        /// </summary>
        public virtual bool RefreshCardControls
        {
            set { isRefreshCardControls = value; }
        }

        /// <summary>
        ///     Поставщик форм, для выбора объекта и выбора обобщенного объекта
        /// </summary>
        public static Interfaces.IFlexibleCardFormProvider FormProvider
        {
            get
            {
                // Returns the cached provider. The settings lookup runs only while the field is
                // null, so a null result from CreateInstanceFromSettings leads to another lookup
                // on the next call.
                if (_formProvider != null)
                    return _formProvider;
                _formProvider =
                    AppSettingsHelper.CreateInstanceFromSettings
                        <Interfaces.IFlexibleCardFormProvider>(FlexibleCardFormProvider);
                return _formProvider;
            }
        }


        /// <summary>
        ///     Режим документа
        ///     Get - возвращает текущий статус документа
        ///     Set - устанавливает текущий статус документа
        /// </summary>
        public DocumentMode CurrentOperation
        {
            // With no card attached, the getter reports DocActionsDelete, not the value stored in
            // _documentMode.
            get { return cardRef != null ? cardRef.CurrentOperation : DocumentMode.DocActionsDelete; }

            set
            {
                if (cardRef != null)
                {
                    cardRef.CurrentOperation = value;
                }

                // Stored even when a card exists, because CreateCard reads _documentMode when it
                // creates the next card.
                _documentMode = value;
            }
        }

        /// <summary>
        /// Tracks which method scopes are open. Its EnterIdle and LeavingIdle events drive the
        /// delay-blocker scope and the drain of the pending async queue.
        /// </summary>
        private readonly FlexibleCardState _state = new FlexibleCardState();
        private bool isRefreshCardControls = true;
        /// <summary>
        /// Owns the auto-search helpers made by CreateAutoSearch; all of them are disposed together
        /// in ReleaseAll.
        /// </summary>
        private readonly TalbeVia.CommonTypes.Utils.DisposableList _components = new TalbeVia.CommonTypes.Utils.DisposableList();
        /// <summary>
        /// First-in, first-out queue of async callbacks that arrived while the state was busy or
        /// while earlier callbacks were still waiting. Each entry is tagged with the service that
        /// produced it, so entries from a replaced service can be skipped.
        /// </summary>
        private readonly LinkedList<Tuple<IAsyncOperationService, Action>> _pendingEvents = new LinkedList<Tuple<IAsyncOperationService, Action>>();
        /// <summary>
        /// Holds NoBlocker until a card is attached. AttachCard swaps in a real ControlBlocker,
        /// which backs the Delayed method.
        /// </summary>
        private IControlBlocker _delayControlBlocker = ControlBlocker.NoBlocker;
        /// <summary>
        /// Scope opened on the delay blocker when the state leaves idle and disposed when the state
        /// enters idle again; it is non-null exactly while such a scope is held.
        /// </summary>
        private IDisposable _delayBlocker;
        protected FlexibleCardState State => (FlexibleCardState)_state;

        /// <summary>
        ///     Тип объекта карточки
        /// </summary>
        protected abstract TalbeVia.Repository.IEntity Entity { get; }

        /// <summary>
        ///     Вариант использования карточки документа
        /// </summary>
        protected abstract string UseCase { get; }

        /// <summary>
        /// Passes nulls, so the loader, the business context and the message box are all resolved
        /// later by their property getters.
        /// </summary>
        protected FlexibleCardContainer()
            : this(null, null, null)
        {
        }

        /// <summary>
        /// Subscribes to the idle transitions of the state first, so the blocker scope and the
        /// event queue follow the state from the very first method scope.
        /// </summary>
        protected FlexibleCardContainer(IBusinessLayerContext businessLayerContext, ICardLoader loader,
            IResourceMessageBox messageBox)
        {
            log.Debug("Конструктор FlexibleCardContainer");
            State.EnterIdle += State_EnterIdle;
            State.LeavingIdle += State_LeavingIdle;
            // Goes through the property setter. A null box is acceptable because the getter falls
            // back to ResourceMessageBox.Default.
            MessageBoxProxy = messageBox;
            _cardLoader = loader;

            _businessLayerContext = businessLayerContext;
        }

        /// <summary>
        ///     Были ли внесены изменения в карточку
        /// </summary>
        /// <returns>True, есть изменения</returns>
        public override bool HasChanges()
        {
            // No card means no tracked changes, so the method logs and returns false.
            if (cardRef == null)
            {
                log.Error("HasChanges: cardRef==null");
                return false;
            }
            return cardRef.HasChanges;
        }

        /// <summary>
        ///     Перевести на объекте карточку на редактирование
        /// </summary>
        public override void BeginEdit()
        {
            if (cardRef == null)
            {
                log.Error("BeginEdit: cardRef==null");
                return;
            }
            cardRef.BeginEdit();
        }

        /// <summary>
        ///     Применить внесенные изменения к объекту
        /// </summary>
        /// <returns>
        ///     True - если есть введенные данные требующие сохранения,
        ///     false - если введенные данные не требуют сохранения
        /// </returns>
        public bool ApplyChanges()
        {
            // Runs before anything else. It throws OperationDeniedException when background
            // operations block, or shows a waiting form until they finish.
            CheckAsyncOperations(false);
            IDocument doc = DisplayedObject as IDocument;
            // Re-entrancy guard: a nested call made while changes are already being accepted
            // reports true without running the checks again.
            if (State.Inside(FlexibleCardState.Methods.AcceptingChanges))
            {
                return true;
            }
            // The using block closes the AcceptingChanges scope on every return path, so the guard
            // above clears once this call ends.
            using (var scope = State.OpenScope(FlexibleCardState.Methods.AcceptingChanges))
            {
                // Required attributes are checked only for an IDocument whose IsProject is false.
                // A non-empty result names the missing attribute and aborts without showing a
                // message; CheckErrors is the method that shows one.
                if (doc != null && !doc.IsProject && cardRef != null)
                {
                    var attr = cardRef.CheckRequiredAttribute();
                    if (attr != "")
                    {
                        log.WarnFormat("ApplyChanges. failed CheckRequiredAttribute failed: [{0}]", attr);
                        return false;
                    }
                }
                if (cardRef == null)
                {
                    log.Warn("ApplyChanges. Skipped as CardRef is null");
                    return false;
                }
                // When the card reports that nothing was applied, Restore is called on the
                // business object and false tells the caller that there is nothing to save.
                if (!cardRef.ApplyChanges())
                {
                    log.Info("ApplyChanges. No Change. Skipped.");
                    ccardRef.BusinessObject.Restore();
                    return false;
                }
                log.Info("ApplyChanges. Success. Continue.");
            }
            return true;
        }

        /// <summary>
        ///     Проверяет условия сохранения объекта характеристики
        /// </summary>
        /// <returns>True - Успешно</returns>
        public bool CheckErrors()
        {
            // Objects that are an IDocument with IsProject set skip the check and pass.
            IDocument doc = DisplayedObject as IDocument;
            if (doc != null && doc.IsProject)
                return true;

            // Unlike the other guards, a missing card here is reported to the user, not only
            // logged.
            if (cardRef == null)
            {
                log.Error("CheckErrors: cardRef == null");
                MessageBoxProxy.ShowError(this, "errCardRequired");
                return false;
            }

            string checkRequiredControl = cardRef.CheckRequiredAttribute();
            if (checkRequiredControl != "")
            {
                // The message key depends on the object type: Document, VocabularyEntry, or any
                // other type. Each key gets the missing attribute name as its format argument.
                if (DisplayedObject is Document)
                {
                    MessageBoxProxy.ShowErrorFormat(this, "errRequiredAttributeDoc", new object[] { checkRequiredControl });
                }
                else if (DisplayedObject is VocabularyEntry)
                {
                    MessageBoxProxy.ShowErrorFormat(this, "errRequiredAttributeVoc", new object[] { checkRequiredControl });
                }
                else
                {
                    MessageBoxProxy.ShowErrorFormat(this, "errRequiredAttribute", new object[] { checkRequiredControl });
                }
                return false;
            }
            return true;
        }

        /// <summary>
        ///     Проверяет валидность данных
        /// </summary>
        /// <returns></returns>
        public bool ValidateData()
        {
            // Resumes validation first, undoing any earlier SuspendValidation, and then validates.
            // Cards that do not implement IFlexibleCardInternal count as valid.
            var card = cardRef as IFlexibleCardInternal;
            if (card != null)
            {
                card.ResumeValidation();
                return card.ValidateData();
            }
            return true;
        }

        /// <summary>
        /// Pairs with ValidateData, which resumes validation on its own. It has no effect when the
        /// card does not implement IFlexibleCardInternal.
        /// </summary>
        public void SuspendValidation()
        {
            var card = cardRef as IFlexibleCardInternal;
            if (card != null)
            {
                card.SuspendValidation();
            }
        }

        /// <summary>
        ///     Закончить редактировать объект
        /// </summary>
        /// <param name="applyChanges">
        ///     Параметр указывающий на необходимость применить введенные данные
        ///     В случае если false, внесенные изменения будут отменены
        /// </param>
        /// <returns>
        ///     True - если есть введенные данные требующие сохранения,
        ///     false - если введенные данные не требуют сохранения
        /// </returns>
        public bool EndEdit(bool applyChanges)
        {
            // With no card the method returns true, whereas HasChanges returns false in the same
            // situation.
            if (cardRef == null)
            {
                log.Error("EndEdit: cardRef==null");
                return true;
            }
            return cardRef.EndEdit(applyChanges);
        }

        private void CheckAsyncOperations(bool forClose)
        {
            AsyncOperationService asyncService = _asyncService;
            if (asyncService == null)
            {
                return;
            }
            // Block refuses the operation outright. Wait shows a waiting form that polls the
            // service until it reports None. Any other mode lets the caller continue at once.
            var mode = asyncService.GetBlockMode(forClose);
            if (mode == BlockMode.Block)
            {
                throw new OperationDeniedException("Не завершены еще все фоновые задачи", log);
            }
            if (mode == BlockMode.Wait)
            {
                // The function exists only to give WaitingForm something to run; its return value
                // is ignored.
                Func<int> blockForever = () =>
                {
                    WinFormsUtils.WaitFor(() => asyncService.GetBlockMode(forClose) == BlockMode.None);
                    return 0;
                };
                // The lambda captures the local asyncService, so polling continues on the same
                // instance even if the field is cleared in the meantime.
                WaitingForm.CallMethodAndShow(blockForever, this, (string)null, true);
            }
        }

        public object GetControllerValueByName(string Name)
        {
            if (cardRef == null)
            {
                log.Error("GetControllerValueByName: cardRef==null");
                return null;
            }
            return cardRef.GetControllerValueByName(Name);
        }

        protected virtual IFlexibleCard CreateCard()
        {
            // Sets RepositoryRegistrator.Current to the session repository before the loader
            // creates the card.
            RepositoryRegistrator.Current = RepositoryManager.CurrentRepository;
            var card = CardLoader.CreateCard(Entity, UseCase, _documentMode);
            if ((card != null) && (card.Control != null))
            {
                // Only direct children of the card control are scanned. The OK button becomes
                // BtnOK and triggers SaveAndClose; the Cancel button becomes BtnCancel and
                // triggers Close. If several buttons match, the last one is kept in the property,
                // but every one of them gets a handler.
                foreach (var button in card.Control.Controls.OfType<TalbeViaButton>())
                {
                    if (button.DialogResult == DialogResult.OK)
                    {
                        BtnOK = button;
                        button.Click += (sender, args) => SaveAndClose();
                    }

                    else if (button.DialogResult == DialogResult.Cancel)
                    {
                        button.Click += (sender, args) => Close();
                        BtnCancel = button;
                    }
                }

                // The container takes on the designed size of the card.
                Width = card.Control.Width;
                Height = card.Control.Height;
            }
            return card;
        }

        /// <summary>
        ///     Отображает данные в элементах формы
        /// </summary>
        protected sealed override void DisplayData()
        {
            // DisplayData is not re-entered: a call made while a display is already in progress
            // returns at once.
            if (State.Inside(FlexibleCardState.Methods.DisplayData))
            {
                return;
            }
            using (var action =
                State.OpenScope(FlexibleCardState.Methods.DisplayData))
            {
                // The UID is computed inside a function handed to the log formatting, not
                // evaluated up front.
                var id = new Delayed.Function(() => (DisplayedObject == null ? Guid.Empty : DisplayedObject.UID));
                log.InfoFormat("DisplayData. id={0}", TalbeVia.CommonTypes.Utils.Delayed.ToString(id));
                if (cardRef == null)
                {
                    log.Warn("DisplayData: cardRef==null");
                    return;
                }
                // Order matters here. The card receives the object, the user and the vocabularies
                // before Initialize runs.
                ccardRef.BusinessObject = DisplayedObject as IViewableObject;
                cardRef.CurrentUser = ObjectManager.Instance.CurrentUser;
                cardRef.VocabulariesList = VocabulariesLists.Instance;
                // When the state disables initialize events, the card is not initialized now.
                // InitializePending makes OnSaved perform the initialization later.
                if (State.IsInitializeEventEnabled)
                {
                    ccardRef.Initialize(InEditMode);
                }
                else
                {
                    State.InitializePending = true;
                }

                if (DataDisplayed != null)
                {
                    DataDisplayed(this, ProcessingEventArgs.Empty);
                }
                base.DisplayData();
            }
            // Runs after the scope has closed, and only when a card was present, because the early
            // return inside the using block skips it.
            InitSpellChecking();
        }

        /// <summary>
        ///     Инициализация проверки орфографии для контролов на карточке
        /// </summary>
        private void InitSpellChecking()
        {
            // Walks every control that GetAllControls returns under the card. Each spell checker
            // created is added to ToDispose, so it is released along with this control.
            var controls = WinFormsUtils.GetAllControls(CardControl).ToList();
            foreach (Control control in controls)
            {
                if (control is TalbeViaTextBox)
                {
                    var textBox = control as TalbeViaTextBox;
                    if (textBox.SpellCheckingEnabled)
                    {
                        // For plain text boxes, the MemoEdit type is registered with the helper
                        // before a checker is created for the inner memo editor.
                        SpellCheckerHelper.Instance.RegisterType(typeof(MemoEdit),SpellCheckerHelper.SpellCheckerControlType.MemoEdit); 
                        SpellChecker spellChecker = SpellCheckerHelper.Instance.InitSpellCheckingForControl(textBox.MemoEditControl);
                        if (spellChecker != null)
                        {
                            ToDispose.Add(spellChecker);
                        }
                    }
                }
                // For advanced text boxes, a checker is attached to the inner text editor without
                // any type registration.
                if (control is TalbeViaTextBoxAdvanced)
                {
                    var textBox = control as TalbeViaTextBoxAdvanced;
                    if (textBox.SpellCheckingEnabled)
                    {
                        SpellChecker spellChecker = SpellCheckerHelper.Instance.InitSpellCheckingForControl(textBox.TextEditControl);
                        if (spellChecker != null)
                        {
                            ToDispose.Add(spellChecker);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Обновление раздела характеристики
        ///     (используется, когда требуется перечитать данные объекта характеристики)
        /// </summary>
        protected override void EndChanging()
        {
            // The Changing scope covers both the card refresh and the base EndChanging call.
            using (State.OpenScope(FlexibleCardState.Methods.Changing))
            {
                bool enabled = State.IsCardRefreshEnabled;
                var id = new Delayed.Function(() => (DisplayedObject == null ? Guid.Empty : DisplayedObject.UID));
                log.InfoFormat("EndChanging. id={0}, enabled={1}", TalbeVia.CommonTypes.Utils.Delayed.ToString(id), enabled);
                if (cardRef == null)
                {
                    log.Warn("EndChanging: cardRef==null");
                    return;
                }
                // The card is refreshed only when the state allows it and RefreshCardControls has
                // not been set to false. base.EndChanging runs in either case, but it is skipped
                // when there is no card.
                if (enabled)
                {
                    if (isRefreshCardControls)
                        cardRef.RefreshCard();
                }
                base.EndChanging();
            }
        }

        /// <summary>
        ///     Отключение карточки от объектов
        /// </summary>
        protected override void Disconnect(IDocumentViewDocument displayedObject)
        {
            // All teardown is done in DetachCard, which is also reachable internally.
            DetachCard(displayedObject);
        }

        /// <summary>
        ///     Подключение карточки к объектам
        /// </summary>
        /// <param name="displayedObject">Объект подключения</param>
        protected override void Connect(IDocumentViewDocument displayedObject)
        {
            log.InfoFormat("Connect");
            // A null card is reported to the user but still passed on. AttachCard then stores null
            // and returns false without connecting the base view.
            IFlexibleCard flexibleCard = CreateCard();
            if (flexibleCard == null)
            {
                MessageBoxProxy.ShowError(this, "errorCardVersionNotFound");
            }

            AttachCard(flexibleCard, displayedObject);
            log.InfoFormat("Connect,return");
        }

        internal void DetachCard(IDocumentViewDocument displayedObject)
        {
            // The delay blocker is disposed and replaced with NoBlocker first, so any Delayed call
            // made during teardown goes to NoBlocker.
            _delayControlBlocker.Dispose();
            _delayControlBlocker = ControlBlocker.NoBlocker;
            Control cardControl = CardControl;
            if (cardControl != null)
            {
                // The card is told about the detach while it is still parented and referenced.
                var flexibleCardInternal = cardRef as IFlexibleCardInternal;
                if (flexibleCardInternal != null)
                {
                    flexibleCardInternal.BeforeDetach();
                }
                // AttachCard wraps the card in an XtraScrollableControl, so its parent is that
                // wrapper. Both are removed from this container, and the wrapper is disposed after
                // the card.
                Control scrollContainer = cardControl.Parent;
                Controls.Remove(cardControl);
                if (scrollContainer != null && scrollContainer != this)
                {
                    Controls.Remove(scrollContainer);
                }
                // The back reference and cardRef are cleared before disposal, so the guards in
                // other members see no card from this point on.
                cardRef.CardContainer = null;
                cardRef = null;
                cardControl.Dispose();
                if (scrollContainer != null && scrollContainer != this)
                {
                    scrollContainer.Dispose();
                }
            }
            // The async service is dropped before the base disconnect. Any queued events from it
            // no longer match _asyncService and are skipped when the queue drains.
            DetachAsyncService();
            base.Disconnect(displayedObject);
            // Cleared so that the next attach resolves a fresh logger and the current session
            // context.
            _cardLogger = null;
            _businessLayerContext = null;
        }

        internal bool AttachCard(IFlexibleCard flexibleCard, IDocumentViewDocument displayedObject)
        {
            // cardRef is assigned even when it is null, so a failed load leaves the container with
            // no card.
            cardRef = flexibleCard;
            if (cardRef == null)
            {
                return false;
            }
            // A new card starts with no async service. Async creates one on demand, and events
            // from the old service no longer match.
            DetachAsyncService();
            _delayControlBlocker.Dispose();
            // The new blocker is also added to ToDispose, so it is released with the container
            // even if no detach happens.
            _delayControlBlocker = new ControlBlocker(false);
            ToDispose.Add(_delayControlBlocker);
            var container = new XtraScrollableControl();
            container.BackColor = WinFormsUtils.GetSkinColor(CommonColors.Control);
            Controls.Add(container);
            container.Dock = DockStyle.Fill;
            Control cardControl = CardControl;
            container.Controls.Add(cardControl);
            cardRef.CardContainer = this;
            // The card must be a UserControl. Its AutoScroll setting moves to the wrapper, which
            // uses the card size as its minimum scroll size, while the card fills the wrapper.
            container.AutoScroll = ((UserControl)cardRef).AutoScroll;
            if (container.AutoScroll)
            {
                container.AutoScrollMinSize = new System.Drawing.Size(cardControl.Width, cardControl.Height);
            }

            cardControl.Dock = DockStyle.Fill;
            // The base view is connected only after the card is in place and linked back to this
            // container.
            base.Connect(displayedObject);
            return true;
        }

        private void DetachAsyncService()
        {
            // The field is cleared before Dispose, so anything that reacts during disposal already
            // sees no service.
            if (_asyncService != null)
            {
                AsyncOperationService old = _asyncService;
                _asyncService = null;
                old.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Resources are released inside a Disposing scope of the state.
                using (State.OpenScope(FlexibleCardState.Methods.Disposing))
                {
                    ReleaseAll();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Освобождает все ресурсы WinForm элемента, особенно не генерируемые через Designer поля, которые необходимо Dispose.
        /// </summary>
        private void ReleaseAll()
        {
            // The card's controllers are deinitialized here; the card control itself is not
            // disposed by this method.
            var internalCard = CardControl as IFlexibleCardInternal;
            if (internalCard != null)
            {
                foreach (var controller in internalCard.Controllers)
                {
                    controller.Deinitialize();
                }
            }
            if (_customContext != null)
            {
                _customContext.Clear();
            }
            // Disposes the auto-search helpers. The injected services are only dropped, not
            // disposed, and their getters recreate defaults if they are used again.
            _components.Dispose();
            _businessLayerContext = null;
            _cardLoader = null;
            _messageBoxProxy = null;
        }

        #region IPlugin

        ///<summary>
        /// Выполняет метод <param name="action"></param> в отдельном потоке отображая WaitForm
        ///</summary>
        ///<param name="action">Метод выполняющий действие</param>
        ///<param name="message">Сообщение отображаемое в форме</param>
        public T InvokeAndWait<T>(Func<T> action, string message)
        {
            // A null action is rejected with a BusinessLayerException that is logged.
            if (action == null)
            {
                throw new BusinessLayerException("Не передан параметр action в метод InvokeAndWait", log);
            }
            // The waiting form is owned by the containing form if there is one, and by this
            // control otherwise. A null message falls back to the resource key msgWaitForm.
            IWin32Window findForm = FindForm();

            return WaitingForm.CallMethodAndShow(action, findForm ?? (IWin32Window)this,
                message ?? "msgWaitForm", true);
        }

        public IRepositoryManager RepositoryManager
        {
            get { return (SessionContext).RepositoryManager; }
        }

        public Common.Client.ApiInterfaces.IApplication Application
        {
            get
            {
                // Created once and kept for the lifetime of the container; DetachCard does not
                // reset it.
                if (_runtimeApplication == null)
                {
                    _runtimeApplication = new ApplicationWrapper(this, SessionContext.Application);
                }
                return _runtimeApplication;
            }
        }

        public IAsyncOperationService Async
        {
            get
            {
                // Created on demand. Only AttachCard and DetachCard discard it, so after a card
                // switch the next access builds a service for the new card.
                if (_asyncService == null)
                {
                    _asyncService = new AsyncOperationService(SessionContext, this);
                }
                return _asyncService;
            }
        }
        public ILoadOptions LoadAsync
        {
            get { return ListLoadOptions.Async; }
        }

        public ILoadOptions LoadSync
        {
            get { return ListLoadOptions.Sync; }
        }

        /// <summary>
        /// Hidden from the designer and cleared in OnSaved.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool ForceSaving { get; set; }

        public ICustomContext CustomContext
        {
            get
            {
                EnsureCustomContext();
                return _customContext;
            }
        }

        public IWorkflowConnect Workflow
        {
            get
            {
                // The choice is made once. If no plugin is present at the first access, this
                // container keeps the NoWorkflowProxy, and the owner form is the one FindForm
                // returns at that moment.
                if (_workflow == null)
                {
                    if (PluginsHost.Instance.WorkflowConnect != null)
                    {
                        _workflow =
                            new WorkflowProxy(PluginsHost.Instance.WorkflowConnect, FindForm(),
                                TalbeVia.BusinessObjects.ObjectManager.Instance);
                    }
                    else
                    {
                        _workflow = new NoWorkflowProxy();
                    }
                }
                return _workflow;
            }
        }

        #endregion

        #region FlexibleCardContainer
        protected IBusinessLayerContext SessionContext
        {
            get
            {
                // Falls back to the global BusinessLayerContextProvider context. DetachCard clears
                // the field, so after a detach the next access picks up the current global
                // context.
                if (_businessLayerContext == null)
                {
                    _businessLayerContext = BusinessLayerContextProvider.BusinessContext;
                }
                return _businessLayerContext;
            }
        }

        public ICardLoader CardLoader
        {
            get
            {
                if (_cardLoader == null)
                {
                    _cardLoader = new DefaultCardLoader(SessionContext);
                }
                return _cardLoader;
            }

            // Null values are ignored. The field is nulled only internally, in ReleaseAll, after
            // which the getter creates a DefaultCardLoader again.
            set
            {
                if (value != null)
                {
                    _cardLoader = value;
                }
            }
        }

        /// <summary>
        /// Сервис <see cref="IResourceMessageBox"/>, как использующий RM.
        /// Значение этого свойство по умолчанию устанавливается в качестве конкретного класса реализов
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ComponentModel.Browsable(false)]
        public IResourceMessageBox MessageBoxProxy
        {
            get
            {
                // Falls back to ResourceMessageBox.Default whenever no box was set or the field
                // was cleared in ReleaseAll.
                if (_messageBoxProxy == null)
                {
                    _messageBoxProxy = ResourceMessageBox.Default;
                }
                return _messageBoxProxy;
            }
            set { _messageBoxProxy = value; }
        }

        /// <summary>
        /// Показывает ошибку, локализует по ключу resources за ключем resourcesmessage
        /// </summary>
        /// <param name="message"></param>
        public void ShowError(string message)
        {
            MessageBoxProxy.ShowError(this, message);
        }

        /// <summary>
        /// Runs the action through the delay blocker under the given key and timeout. Before a card
        /// is attached and after a detach, the blocker is NoBlocker.
        /// </summary>
        public void Delayed(TimeSpan timeout, string key, Action action)
        {
            _delayControlBlocker.KeyedAction(key, timeout, action);
        }

        public ISelectObjectsForm GetSelectObjectsForm(string[] objectTypes, bool multiSelect)
        {
            // Both overloads pass an empty quick filter, custom filter and title, no extra caption
            // columns and an empty workgroup UID, so only the types and the multi-select choice
            // vary.
            return FormProvider.GetSelectObjectsForm(objectTypes, String.Empty, String.Empty, String.Empty, new Dictionary<System.Data.DataRow, string>(), multiSelect, Guid.Empty);
        }

        public ISelectObjectsForm GetSelectObjectsForm(IDictionary<string, IConstraint> objectTypes, bool multiSelect)
        {
            return FormProvider.GetSelectObjectsForm(objectTypes, String.Empty, String.Empty, String.Empty, new Dictionary<System.Data.DataRow, string>(), multiSelect, Guid.Empty);
        }

        public ICustomFilterEditForm GetCustomFilterEditForm(ICustomFilter customFilter, IEntity entity)
        {
            return FormProvider.GetCustomFilterEditForm(customFilter, entity);
        }

        [System.ObsoleteAttribute("поддерживалось в 3.1.0")]
        public ICustomFilterEditForm GetCustomFilterEditForm(string customFilter, IEntity entity)
        {
            throw new NotSupportedException("поддерживалось в 3.1.0");
        }

        public ILoadOptions CreateLoadOptions(bool isSync, IConstraint constraint, params string[] additionalMembers)
        {
            return new ListLoadOptions(isSync, constraint, additionalMembers);
        }

        public DateTime GetServerTime()
        {
            return SessionContext.DataSource.GetServerTime().DateTime;
        }

        public ISelectionForm GetSelectionForm(string objectType)
        {
            return FormProvider.GetSelectionForm(objectType);
        }

        public virtual IAutoSearch CreateAutoSearch(Control control, IList<string> entityNames, int maxItemsCount)
        {
            // Controls with no search adapter get null. Every search created is owned by
            // _components and disposed with the container.
            IPopupContainer container = new PopupContainer();
            ISearchableControl adapter = SearchAdapterFactory.GetAdapter(control);
            if (adapter == null)
            {
                return null;
            }
            var result = new EntityAutoSearch(entityNames, adapter, container, maxItemsCount, null);
            _components.Add(result);
            return result;
        }
        #endregion

        #region ICard

        public bool NeedStoring()
        {
            return HasChanges();
        }

        public void Save()
        {
            // Save, SaveAndClose and Close only invoke handlers assigned from outside. Without a
            // handler they do nothing, and exceptions thrown by a handler are logged, not
            // rethrown.
            if (SaveHandler != null)
            {
                try
                {
                    SaveHandler();
                }
                catch (Exception ex)
                {
                    log.Error("SaveHandler: ", ex);
                }
            }
        }

        public void SaveAndClose()
        {
            if (SaveAndCloseHandler != null)
            {
                try
                {
                    SaveAndCloseHandler();
                }
                catch (Exception ex)
                {
                    log.Error("SaveAndCloseHandler: ", ex);
                }
            }
        }


        public void OnSaved()
        {
            log.InfoFormat("OnSaved. id={0}",
                TalbeVia.CommonTypes.Utils.Delayed.ToString(new Delayed.Function(
                    () => (DisplayedObject == null ? Guid.Empty : DisplayedObject.UID))));
            try
            {
                // Saving is left in the finally block, so an exception from the card's OnSaved
                // cannot leave the state stuck in the Saving method that OnSaving entered.
                ForceSaving = false;
                if (cardRef != null)
                {
                    cardRef.Cast<IFlexibleCardInternal>().OnSaved();
                }
            }
            finally
            {
                State.LeaveMethod(FlexibleCardState.Methods.Saving);
            }

            // Initialization deferred by DisplayData runs now, after Saving has been left. The
            // flag is cleared only when a card exists.
            if (State.InitializePending && cardRef != null)
            {
                ccardRef.Initialize(InEditMode);
                State.InitializePending = false;
            }
            if (Saved != null)
            {
                Saved(this, new SavedEventArgs(SavedResult.Success));
            }
        }

        /// <summary>
        /// Lets the card cancel first. Only when the save is not cancelled is pending
        /// initialization forgotten and Saving entered, and OnSaved or OnSaveFailed must then leave
        /// it.
        /// </summary>
        public void OnSaving(System.ComponentModel.CancelEventArgs args)
        {
            log.InfoFormat("OnSaving. id={0}",
                TalbeVia.CommonTypes.Utils.Delayed.ToString(new Delayed.Function(
                    () => (DisplayedObject == null ? Guid.Empty : DisplayedObject.UID))));
            if (cardRef != null)
            {
                cardRef.Cast<IFlexibleCardInternal>().OnSaving(args);
            }
            if (!args.Cancel)
            {
                State.InitializePending = false;
                State.EnterMethod(FlexibleCardState.Methods.Saving, true);
            }
        }

        public void OnSaveFailed()
        {
            // Counterpart of a non-cancelled OnSaving when the save does not succeed. Subscribers
            // get SavedResult.Failed.
            State.LeaveMethod(FlexibleCardState.Methods.Saving);
            // Unlike OnSaved, this method leaves any deferred initialization pending.
            if (Saved != null)
            {
                Saved(this, new SavedEventArgs(SavedResult.Failed));
            }
        }

        public void Close()
        {
            if (CloseHandler != null)
            {
                try
                {
                    CloseHandler();
                }
                catch (Exception ex)
                {
                    log.Error("CloseHandler: ", ex);
                }
            }
        }

        /// <summary>
        /// Public fields assigned by the host; the OK and Cancel buttons reach them through
        /// SaveAndClose and Close.
        /// </summary>
        public Action SaveHandler;
        public Action SaveAndCloseHandler;
        public Action CloseHandler;

        #endregion

        #region IAsyncEventSink implementation
        /// <summary>
        /// Backing field of Workflow, set on first access.
        /// </summary>
        private IWorkflowConnect _workflow;

        /// <summary>
        /// Events from any service other than the current one are dropped; accepted events reach
        /// the card through DispatchAsyncEvent.
        /// </summary>
        public void FireMethodEvent(IAsyncOperationService sender, CallMethodEventArgs args)
        {
            if (sender == _asyncService)
            {
                DispatchAsyncEvent(sender, () => PushMethodEvent(args));
            }
        }

        public void FireListEvent(IAsyncOperationService sender, ListOperationEventArgs args)
        {
            if (sender == _asyncService)
            {
                DispatchAsyncEvent(sender, () => PushListEvent(args));
            }
        }

        /// <summary>
        ///     Генерация по запросу сервиса асинхронных сообщений (требуется заходить в специальную
        ///     блокировку, чтобы избежать одновременность нескольких событий).
        ///     никакой реакции на закрытие не поддерживается.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="callback"></param>
        public void PostPrivateEvent(IAsyncOperationService sender, System.Action callback)
        {
            // The sender is not checked here, but DispatchAsyncEvent never runs a callback whose
            // sender differs from the current service, whether immediately or after queueing.
            DispatchAsyncEvent(sender, callback);
        }

        /// <summary>
        /// The blocker scope is opened only on the first transition out of idle; the null check
        /// prevents a second scope from being opened.
        /// </summary>
        private void State_LeavingIdle(object sender, EventArgs e)
        {
            if (_delayBlocker == null)
            {
                var scope = _delayControlBlocker.Scope();
                _delayBlocker = scope;
            }
        }

        /// <summary>
        /// The scope is closed before draining. Queued callbacks then run in arrival order while
        /// the state stays idle; if a callback leaves the state busy, the loop stops and the rest
        /// wait for the next EnterIdle.
        /// </summary>
        private void State_EnterIdle(object sender, EventArgs e)
        {
            if (_delayBlocker != null)
            {
                var scope = _delayBlocker;
                _delayBlocker = null;
                scope.Dispose();
            }
            while (_pendingEvents.First != null && State.IsIdle)
            {
                LinkedListNode<Tuple<IAsyncOperationService, Action>> head = _pendingEvents.First;
                // The node is removed before its callback runs, so a failing or re-entrant
                // callback never runs it a second time.
                _pendingEvents.RemoveFirst();
                // Queued callbacks run here without a Callback scope, unlike the immediate path in
                // DispatchAsyncEvent.
                if (head.Value.Item1 == _asyncService)
                {
                    try
                    {
                        head.Value.Item2();
                    }
                    catch (Exception ex)
                    {
                        log.Warn("State_EnterIdle. Callback failed", ex);
                    }
                }
            }
        }

        /// <summary>
        /// There are three cases. When the state is idle and the queue is empty, the action runs at
        /// once inside a Callback scope, and only for the current service. When the state is idle
        /// but items are queued, the action is appended to keep arrival order. When the state is
        /// busy, the action is appended too. For example, a list event that arrives during a save
        /// is queued and delivered on the next EnterIdle.
        /// </summary>
        private void DispatchAsyncEvent(IAsyncOperationService sender, Action action)
        {
            if (State.IsIdle)
            {
                if (_pendingEvents.First != null)
                {
                    _pendingEvents.AddLast(new Tuple<IAsyncOperationService, Action>(sender, action));
                }
                else if (sender == _asyncService)
                {
                    try
                    {
                        using (var scope = State.OpenScope(
                            FlexibleCardState.Methods.Callback))
                        {
                            // Exceptions from the action are logged as warnings and swallowed.
                            action();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn("DispatchAsyncEvent. Action failed", ex);
                    }
                }
            }
            else
            {
                _pendingEvents.AddLast(new Tuple<IAsyncOperationService, Action>(sender, action));
            }
        }

        /// <summary>
        /// Delivered only while a card is attached; the card receives completion events through its
        /// IFlexibleCardInternal side.
        /// </summary>
        private void PushMethodEvent(CallMethodEventArgs args)
        {
            if (cardRef == null)
            {
                log.Error("PushMethodEvent: cardRef==null");
                return;
            }
            var card = cardRef.Cast<IFlexibleCardInternal>();
            card.FireCompleteCallMethodEvent(args);
        }

        private void PushListEvent(ListOperationEventArgs args)
        {
            if (cardRef == null)
            {
                log.Error("PushListEvent: cardRef==null");
                return;
            }
            var card = cardRef.Cast<IFlexibleCardInternal>();
            card.FireCompleteListOperationEvent(args);
        }
        #endregion

        #region IFlexibleCardContainerInternal
        /// <summary>
        /// Null contexts are ignored. The context is stored under its owner form and the card, if
        /// any, is notified. ReleaseCustomContexts later removes everything stored for that owner.
        /// </summary>
        public void AddCustomContext(object customContext, System.Windows.Forms.Form owner)
        {
            if (customContext == null)
            {
                return;
            }
            EnsureCustomContext();
            _customContext.Add(customContext, owner);
            var card = this.cardRef.Cast<IFlexibleCardInternal>(true);
            if (card != null)
            {
                card.FireContextAddedEvent(customContext);
            }
        }

        public void ReleaseCustomContexts(System.Windows.Forms.Form owner)
        {
            if (_customContext != null)
            {
                _customContext.RemoveAll(owner);
            }
        }
        #endregion

        #region helper-Section
        /// <summary>
        /// Shared lazy creation used by both CustomContext and AddCustomContext.
        /// </summary>
        private void EnsureCustomContext()
        {
            if (_customContext != null)
            {
                return;
            }
            _customContext = new CustomContext();
        }
        #endregion

        #region VisualControls.Interfaces.IFlexibleCardContainerInternal Members

        /// <summary>
        /// Raised by OnSaved with SavedResult.Success and by OnSaveFailed with SavedResult.Failed.
        /// </summary>
        public event EventHandler<SavedEventArgs> Saved;

        #endregion

        #region NoWorkflowProxy

        /// <summary>
        /// Used when no workflow plugin is registered. It reports Enabled as false, and every
        /// operation throws a GuiException that is logged.
        /// </summary>
        private sealed class NoWorkflowProxy : IWorkflowConnect
        {
            public bool Enabled
            {
                get { return false; }
            }

            public bool CreateJob(ITask task, IRegularBusinessObject workflow, JobCreateOptions options, IDictionary<string, object> arguments)
            {
                throw new GuiException("CreateJob. Workflow plugin is not installed", log);
            }

            public bool StartJob(ITask task, JobStartOptions options, IDictionary<string, object> arguments)
            {
                throw new GuiException("StartJob. Workflow plugin is not installed", log);
            }

            public JobStates GetJobState(Guid jobID)
            {
                throw new GuiException("GetJobState. Workflow plugin is not installed", log);
            }

            public IForm ShowJobForm(Guid jobID)
            {
                throw new GuiException("ShowJobForm. Workflow plugin is not installed", log);
            }

            public IRegularBusinessObject SelectWorkflow(IRegularBusinessObject currentWorkflow)
            {
                throw new GuiException("SelectWorkflow. Workflow plugin is not installed", log);
            }

            public bool CancelJob(ITask task, string reason, bool displayWaitForm)
            {
                throw new GuiException("SelectWorkflow. Workflow plugin is not installed", log);
            }
        }
        #endregion

        #region IFormContainer implementation
        /// <summary>
        /// The container acts as its own form container.
        /// </summary>
        public IFormContainer FormContainer
        {
            get { return this; }
        }

        /// <summary>
        /// Always returns null, and this class never raises SubDisplayedObjectChanged.
        /// </summary>
        public IDocumentViewDocument SubDisplayedObject
        {
            get { return null; }
        }

        public event EventHandler SubDisplayedObjectChanged;
        #endregion
    }
}
