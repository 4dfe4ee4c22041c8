/*
 * Adapts a WinForms text box to the auto-search contract. It subscribes to the control's key and
 * focus events, re-raises them as its own events, and exposes the control's text, selection and
 * screen position. Typing a character raises CharEntered on KeyPress and sets a flag; the next
 * KeyUp clears the flag and raises TextChanged with the separator-delimited segment around the
 * caret, taken from TextHelper. SelectItem writes a chosen item back into that segment and moves
 * the caret after it. Every subscription is collected in one disposable list and released in
 * Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls.AutoSearch
{
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
    using TalbeVia.GuiBase.Subscribers;
    using TalbeVia.SmartControls.OrderedSubscription;
    using TalbeVia.VisualControls.Interfaces;

    /// <summary>
    /// Адаптер для TextBoxEdit для поиска по словарям
    /// </summary>
    public class TextBoxSearchAdapter : System.ComponentModel.Component, ISearchableControl, ISearchAdapterSettings
    {
        /// <summary>
        /// Defaults to the shared factory. The constructor that takes a factory replaces it before
        /// assigning SearchingControl, because the setter uses it to build the ordered
        /// subscriptions.
        /// </summary>
        private IOrderedSubscriptionFactory _subscriptionFactory = OrderedSubscriptionFactory.Instance;
        /// <summary>
        /// Set by KeyPress for any character except Enter and consumed by the next KeyUp. As a
        /// result TextChanged fires once per typed character, after the control's text already
        /// holds that character.
        /// </summary>
        private bool searchChar;
        private System.Windows.Forms.Control _searchingControl;
        private readonly DisposableList _toDispose = new DisposableList();
        /// <summary>
        /// Both ordered subscriptions are kept in fields as well as in _toDispose; the KeyDown one
        /// is marked Handled when an outside KeyDown handler handles the key.
        /// </summary>
        private IOrderedSubscription _keyPressSubs;
        private IOrderedSubscription _keyDownSubs;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// контрол, используемый для автоподбора.
        /// </summary>
        [System.ComponentModel.Description("Контрол, используемый для автоподбора")]
        public System.Windows.Forms.Control SearchingControl
        {
            get { return _searchingControl; }
            set
            {
                _searchingControl = value;
                // Key press and key down go through ordered subscriptions at order 100, while key
                // up and the focus events use plain subscriptions; each one is added to _toDispose
                // so that Dispose detaches it.
                var subs = _subscriptionFactory.GetControlSubscriptions(_searchingControl);
                _keyPressSubs = subs.KeyPress(100, SearchingControl_KeyPress);
                _keyDownSubs = subs.KeyDown(100, SearchingControl_KeyDown);

                _toDispose.Add(_keyPressSubs);
                _toDispose.Add(_keyDownSubs);

                _toDispose.Add(new ControlKeyUpSubscription(_searchingControl, SearchingControl_KeyUp));
                _toDispose.Add(new ControlGotFocusSubscription(_searchingControl, SearchingControl_GotFocus));
                _toDispose.Add(new ControlLostFocusSubscription(_searchingControl, SearchingControl_LostFocus));
            }
        }

        private void SearchingControl_LostFocus(object sender, EventArgs e)
        {
            if (LostFocus != null)
                LostFocus(this, e);
        }

        private void SearchingControl_GotFocus(object sender, EventArgs e)
        {
            if (GotFocus != null)
                GotFocus(this, e);
        }

        /// <summary>
        /// KeyDown is forwarded with the original sender and event args, so a handler can set
        /// Handled; that state is then copied to the ordered subscription.
        /// </summary>
        private void SearchingControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(sender, e);
                if (e.Handled)
                {
                    _keyDownSubs.Handled = true;
                }
            }
        }

        private void SearchingControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (searchChar)
            {
                searchChar = false;
                if (TextChanged != null)
                    RaiseTextChanged();
            }
        }

        private void SearchingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter is marked handled so the text box does not receive it, and the flag is cleared
            // so the next KeyUp raises no TextChanged.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                searchChar = false;
                return;
            }
            if (CharEntered != null)
                CharEntered(this, EventArgs.Empty);
            searchChar = true;
        }

        protected void RaiseTextChanged()
        {
            if (TextChanged != null)
            {
                // The query is the segment around the caret, split by Separator; e.g. text "ab;
                // cd" with the caret at 6 gives "cd".
                var val = TextHelper.GetCurrentQuery(this.Text, SelectionStart, this.Separator);
                var args = new TextChangedEventArgs(val);
                TextChanged(this, args);
            }
        }

        public TextBoxSearchAdapter()
        {
            InitializeComponent();
            Init();
        }

        public TextBoxSearchAdapter(System.ComponentModel.IContainer container)
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the defaults are set before the factory and
        /// the control are assigned; a null factory falls back to the shared instance.
        /// </summary>
        public TextBoxSearchAdapter(Control control, IOrderedSubscriptionFactory subscriptionFactory)
            : this()
        {
            _subscriptionFactory = subscriptionFactory ?? OrderedSubscriptionFactory.Instance;
            SearchingControl = control;
        }

        private void Init()
        {
            // Defaults: single selection, ';' as the separator, and DisplayText rather than
            // AdvancedText for inserted items.
            MultiSelect = false;
            Separator = ';';
            UseAutoSearchAttributes = false;
        }

        #region ISearchableControl Members

        public bool IsFocused
        {
            get { return _searchingControl.Focused; }
        }

        /// <summary>
        /// Возникает при получении фокуса
        /// </summary>
        public event EventHandler GotFocus;

        /// <summary>
        /// Возникает при потере фокуса
        /// </summary>
        public event EventHandler LostFocus;

        public bool NeedToShowPopup
        {
            get { return true; } // для TextBoxEdit
        }

        #endregion ISearchableControl Members

        #region ISelectableControl Members

        /// <summary>
        /// Определяет разделитель, с помощью которого осуществляется множественный выбор
        /// </summary>
        public char Separator { get; set; }

        /// <summary>
        /// Определяет разрешен ли множественный выбор значений
        /// </summary>
        public bool MultiSelect { get; set; }

        /// <summary>
        /// устанавливается в true, если выбирать нужно по расширенному представлению элемента
        /// </summary>
        public bool UseAutoSearchAttributes { get; set; }

        #endregion ISelectableControl Members

        #region ISearchable members
        /// <summary>
        /// Возникает при изменении строки поиска
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// Возникает при вводе символа
        /// </summary>
        public event EventHandler CharEntered;

        /// <summary>
        /// Возникает при нажатии клавиши
        /// </summary>
        public event KeyEventHandler KeyDown;

        #endregion ISearchable mambers

        #region ISearchAdapterSettings Members

        /// <summary>
        /// Текст редактора.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Text
        {
            // Returns an empty string, and ignores writes, while no control is assigned.
            get { return _searchingControl == null ? string.Empty : _searchingControl.Text; }
            set
            {
                if (_searchingControl != null)
                {
                    _searchingControl.Text = value;
                }
            }
        }

        /// <summary>
        /// Длина выделения.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int SelectionLength
        {
            // Both selection properties return -1 without a control, and they require the control
            // to be a TextBox because they cast to it.
            get { return _searchingControl == null ? -1 : ((TextBox)_searchingControl).SelectionLength; }
        }

        /// <summary>
        /// Начало выделения.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int SelectionStart
        {
            get { return _searchingControl == null ? -1 : ((TextBox)_searchingControl).SelectionStart; }
        }

        /// <summary>
        /// Верхний левый угол редактора.
        /// Отсчитывается в экранных координатах
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Point EditorTopLeftPoint
        {
            get
            {
                if (_searchingControl == null)
                    return new Point(0, 0);
                // Location is relative to the parent's client area, so converting it through the
                // parent gives screen coordinates; this needs the control to have a parent.
                return _searchingControl.Parent.PointToScreen(_searchingControl.Location);
            }
        }

        /// <summary>
        /// Размер редактора
        /// </summary>
        public Size EditorSize
        {
            get { return _searchingControl.Size; }
        }

        /// <summary>
        /// Перемещение курсора по позиции
        /// </summary>
        /// <param name="position"></param>
        public void SetCaret(int position)
        {
            ((TextBox)_searchingControl).ScrollToCaret();
            ((TextBox)_searchingControl).Select(position, 0);
        }

        /// <summary>
        /// Выполняет необходимые действия при выборе элемента из списка
        /// </summary>
        /// <param name="item"></param>
        public void SelectItem(IAutoSearchItem item)
        {
            int position;
            // With UseAutoSearchAttributes the item's AdvancedText is inserted, otherwise its
            // DisplayText.
            string edited = UseAutoSearchAttributes ? item.AdvancedText : item.DisplayText;
            // BuildText replaces the segment at the caret and returns the caret position after the
            // insertion. E.g. text "ab; cd", caret 6, multiselect, value "xyz" gives "ab; xyz;"
            // and position 8, which SetCaret then applies.
            this.Text = TextHelper.BuildText(this.Text, Separator, edited, SelectionStart, MultiSelect, out position);
            SetCaret(position);
        }

        #endregion ISearchAdapterSettings Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Releases every event subscription made by the SearchingControl setter.
                _toDispose.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
