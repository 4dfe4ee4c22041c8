/*
 * Adapts a RichEditControl to ISearchableControl so an auto-search popup can work with it.
 * Assigning SearchingControl hooks the control's key and focus events through ordered
 * subscriptions and disposable wrappers, all released on Dispose. A character typed in KeyPress
 * sets a flag, and the following KeyUp turns it into TextChanged carrying a query built around the
 * caret, so keys that type nothing do not start a search. KeyDown is passed on to subscribers such
 * as the popup, and SelectItem writes the chosen item back into the text and moves the caret.
 */
namespace TalbeVia.SmartControls.AutoSearch {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraRichEdit;
    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
    using TalbeVia.SmartControls.Interfaces;
    using TalbeVia.GuiBase.Subscribers;
    using TalbeVia.SmartControls.OrderedSubscription;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.VisualControls.Interfaces;

    public partial class RichTextEditSearchAdapter : Component, ISearchableControl, ISearchAdapterSettings {
        /// <summary>
        /// The constructor that takes a factory replaces this before setting SearchingControl,
        /// since the setter reads it.
        /// </summary>
        private IOrderedSubscriptionFactory _subscriptionFactory = OrderedSubscriptionFactory.Instance;
        private readonly DisposableList _toDispose = new DisposableList();
        /// <summary>
        /// Set by a KeyPress that types a character and cleared by the next KeyUp or by Enter.
        /// </summary>
        private bool _searchChar;
        private Control _searchingControl;
        /// <summary>
        /// Kept so the KeyDown handler can mark its subscription as handled.
        /// </summary>
        private IOrderedSubscription _keyPressSubs;
        private IOrderedSubscription _keyDownSubs;
        /// <summary>
        /// Контрол, используемый для автоподбора
        /// </summary>
        [Description(@"Контрол, используемый для автоподбора")]
        public Control SearchingControl {
            get { return _searchingControl; }

            // Each assignment adds new subscriptions; earlier ones stay in _toDispose and are
            // released only on Dispose.
            set {
                _searchingControl = value;

                var subscriber = _subscriptionFactory.GetControlSubscriptions(_searchingControl);
                _keyPressSubs = subscriber.KeyPress(100, SearchingControl_KeyPress);
                _keyDownSubs = subscriber.KeyDown(100, SearchingControl_KeyDown);

                _toDispose.Add(_keyPressSubs);
                _toDispose.Add(_keyDownSubs);
                _toDispose.Add(new ControlKeyUpSubscription(_searchingControl, SearchingControl_KeyUp));
                _toDispose.Add(new ControlGotFocusSubscription(_searchingControl, SearchingControl_GotFocus));
                _toDispose.Add(new ControlLostFocusSubscription(_searchingControl, SearchingControl_LostFocus));
            }
        }

        /// <summary>
        /// The focus events are re-raised with the adapter as sender, whereas KeyDown and
        /// CharEntered pass the control on.
        /// </summary>
        private void SearchingControl_LostFocus(object sender, EventArgs e) {
            if (LostFocus != null) {
                LostFocus(this, e);
            }
        }
        private void SearchingControl_GotFocus(object sender, EventArgs e) {
            if (GotFocus != null) {
                GotFocus(this, e);
            }
        }

        /// <summary>
        /// If a subscriber such as the popup handles the key, the ordered subscription is marked
        /// handled as well.
        /// </summary>
        private void SearchingControl_KeyDown(object sender, KeyEventArgs e) {
            if (KeyDown != null)
            {
                KeyDown(sender, e);
                if (e.Handled)
                {
                    _keyDownSubs.Handled = true;
                }
            }
        }

        /// <summary>
        /// Raises TextChanged only after a key that typed a character, so arrows or Shift alone,
        /// which raise no KeyPress, leave the query untouched.
        /// </summary>
        private void SearchingControl_KeyUp(object sender, KeyEventArgs e) {

            if (_searchChar) {
                _searchChar = false;

                if (TextChanged != null) {
                    RaiseTextChanged();
                }
            }
        }

        private void SearchingControl_KeyPress(object sender, KeyPressEventArgs e) {
            // Enter is swallowed so no line break enters the rich text, and the flag is cleared so
            // its KeyUp does not search.
            if (e.KeyChar == '\r') {
                e.Handled = true;
                _searchChar = false;
                return;
            }

            if (CharEntered != null) {
                CharEntered(sender, e);
            }
            // KeyPress comes before the character is in the text, so the query is read later, in
            // KeyUp.
            _searchChar = true;
        }


        /// <summary>
        /// Вызывается, когда происходит изменение текста
        /// </summary>
        protected void RaiseTextChanged() {
            if (TextChanged != null) {
                // TextHelper derives the query from the whole text, the selection start as caret
                // and Separator.
                string query = TextHelper.GetCurrentQuery(Text, SelectionStart, Separator);
                var eventArgs = new TextChangedEventArgs(query);
                TextChanged(this, eventArgs);
            }
        }

        #region Constructors

        public RichTextEditSearchAdapter() {
            InitializeComponent();
            Init();
        }

        public RichTextEditSearchAdapter(IContainer container) {
            container.Add(this);
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Chains to this() so Init sets the defaults before the factory and the control are
        /// applied.
        /// </summary>
        public RichTextEditSearchAdapter(Control control, IOrderedSubscriptionFactory orderedSubscriptionFactory)
            : this() {
            _subscriptionFactory = orderedSubscriptionFactory;
            SearchingControl = control;
        }

        /// <summary>
        /// Defaults: single selection, ';' as separator and DisplayText inserted on selection.
        /// </summary>
        private void Init() {
            MultiSelect = false;
            Separator = ';';
            UseAutoSearchAttributes = false;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }

                // Releases every subscription made by SearchingControl, detaching the handlers
                // from the control.
                _toDispose.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region ISearchableControl Members

        public bool IsFocused
        {
            get
            {
                // Reads the control directly, so unlike Text and the selection properties it has
                // no fallback when no control is set.
                return _searchingControl.Focused;
            }
        }

        /// <summary>
        /// Происходит при приобретении фокуса ввода
        /// </summary>
        public event EventHandler GotFocus;

        /// <summary>
        /// Происходит при потере фокуса ввода
        /// </summary>
        public event EventHandler LostFocus;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler CharEntered;

        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Текст, с которым идет работа
        /// </summary>
        [Browsable(false)]
        public string Text {
            get {
                // With no control the text is empty and a set is ignored.
                if (_searchingControl == null) {
                    return string.Empty;
                }

                return _searchingControl.Text;
            }
            set {
                if (_searchingControl != null) {
                    _searchingControl.Text = value;
                }
            }
        }

        /// <summary>
        /// Длина выделенного фрагмента
        /// </summary>
        [Browsable(false)]
        public int SelectionLength {
            get {
                if (_searchingControl == null) {
                    // -1 means no control; otherwise the control must be a RichEditControl or the
                    // cast throws.
                    return -1;
                }

                return ((RichEditControl)_searchingControl).Document.Selection.Length;
            }
        }

        /// <summary>
        /// Индекс начала выделенного фрагмента текста
        /// </summary>
        [Browsable(false)]
        public int SelectionStart {
            get {
                if (_searchingControl == null) {
                    return -1;
                }

                return ((RichEditControl)_searchingControl).Document.Selection.Start.ToInt();
            }
        }

        /// <summary>
        /// Координаты области контрола, так, чтобы всплывающее окно можно было отобразить под ним
        /// </summary>
        [Browsable(false)]
        public Point EditorTopLeftPoint {
            get {
                // Location is relative to the parent, so the parent's PointToScreen gives screen
                // coordinates; the control needs a parent. PopupContainer.ShowPopup places the
                // popup from this point.
                var point = _searchingControl.Parent.PointToScreen(_searchingControl.Location);
                return point;
            }
        }

        /// <summary>
        /// Размеры контрола по ширине и высоте
        /// </summary>
        public Size EditorSize {
            get { return _searchingControl.Size; }
        }

        /// <summary>
        /// Устанавливает курсор на заданный индекс
        /// </summary>
        /// <param name="position">Индекс курсора</param>
        public void SetCaret(int position) {
            // The as cast gives null for other control types, so this needs a RichEditControl.
            var richEdit = _searchingControl as RichEditControl;
            richEdit.Document.CaretPosition = richEdit.Document.CreatePosition(position);
        }

        /// <summary>
        /// Вызывается, когда необходимо "выбрать" элемент из списка автоподбора;
        /// Предоставляет элементу автоподбора возможность - каким образом будет представлен выбранный элемент 
        /// в тексте (посредством свойства AdvancedText или DisplayText - в зависимости от настроек объектов класса)
        /// </summary>
        /// <param name="item">Выбранный элемент</param>
        public void SelectItem(IAutoSearchItem item) {
            int caretPosition;
            string textToInsert = UseAutoSearchAttributes ? item.AdvancedText : item.DisplayText;
            // Text and SelectionStart are read as arguments before Text is assigned, so BuildText
            // sees the old text and the caret where typing stopped, and returns the new caret
            // through caretPosition.
            Text = TextHelper.BuildText(Text, Separator, textToInsert, SelectionStart, MultiSelect, out caretPosition);

            // Set after Text is replaced so the caret lands at the position BuildText computed for
            // the new text.
            SetCaret(caretPosition);
        }

        public bool NeedToShowPopup
        {
            get
            {
                // Always true: this adapter never stops the popup from showing.
                return true;
            }
        }

        #endregion

        #region ISearchAdapterSettings Members

        /// <summary>
        /// Если true - то вместо свойства IAutoSearchItem.DisplayText при вставке будет использоваться IAutoSearchItem.AdvancedText
        /// Это свойство может пригодиться при выборе файла в Плане работ
        /// </summary>
        public bool UseAutoSearchAttributes {
            get;
            set;
        }

        /// <summary>
        /// Символ-разделитель для множественного выбора
        /// </summary>
        [Description(@"Символ-разделитель для множественного выбора")]
        public char Separator { get; set; }

        /// <summary>
        /// Возможность множественного выбора в редакторе
        /// </summary>
        [Description(@"Возможность множественного выбора в редакторе")]
        public bool MultiSelect { get; set; }

        #endregion
    }
}
