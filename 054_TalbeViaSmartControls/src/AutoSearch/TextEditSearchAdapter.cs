/*
 * Adapts a Windows Forms text control, used as a DevExpress TextEdit, to the auto-search
 * interfaces by re-raising its focus, key and text events and exposing its text, selection and
 * screen position. Assigning SearchingControl wires ordered key-press and key-down handlers plus
 * key-up, focus and text-changed subscriptions, all kept for disposal. A typed character sets a
 * flag so that the following key-up raises TextChanged again, while Enter is swallowed and clears
 * the flag. In multi-select mode TextChanged reports the query that TextHelper extracts at the
 * caret, and SelectItem writes a chosen item back through TextHelper.BuildText.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.CommonTypes.Utils;
using DevExpress.XtraEditors;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.SmartControls.InstructionSmartControls;
using TalbeVia.SmartControls.OrderedSubscription;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls.Interfaces;
using TextChangedEventArgs = TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch.TextChangedEventArgs;


namespace TalbeVia.SmartControls.AutoSearch
{
    public class TextEditSearchAdapter : Component, ISearchableControl, ISelectableControl, ISearchAdapterSettings
    {
        private Control _searchingControl;
        /// <summary>
        /// Set by any key press other than Enter and cleared by Enter or by the next key-up, which
        /// then raises TextChanged.
        /// </summary>
        private bool _searchChar;
        /// <summary>
        /// Replaced by the control-and-factory constructor before SearchingControl is assigned,
        /// because the setter takes its subscriptions from this factory.
        /// </summary>
        private IOrderedSubscriptionFactory _subscriptionFactory = OrderedSubscriptionFactory.Instance;
        private IOrderedSubscription _keyPressSubs;
        private IOrderedSubscription _keyDownSubs;
        /// <summary>
        /// Collects every subscription the SearchingControl setter creates; they are released only
        /// in Dispose.
        /// </summary>
        private readonly DisposableList _toDispose = new DisposableList();

        [Description("Контрол, используемый для автоподбора")]
        public Control SearchingControl
        {
            get { return _searchingControl; }
            set
            {
                _searchingControl = value;
                var controlSubs = _subscriptionFactory.GetControlSubscriptions(_searchingControl);
                // Both ordered handlers use priority 100 among the control's other ordered
                // subscribers; the key-down handle is kept so KeyDown can mark it handled.
                _keyPressSubs = controlSubs.KeyPress(100, SearchingControl_KeyPress);
                _keyDownSubs = controlSubs.KeyDown(100, SearchingControl_KeyDown);
                _toDispose.Add(_keyPressSubs);
                _toDispose.Add(_keyDownSubs);
                _toDispose.Add(new ControlKeyUpSubscription(_searchingControl, SearchingControl_KeyUp));
                _toDispose.Add(new ControlGotFocusSubscription(_searchingControl, SearchingControl_GotFocus));
                _toDispose.Add(new ControlLostFocusSubscription(_searchingControl, SearchingControl_LostFocus));
                _toDispose.Add(new ControlTextChangedSubscription(_searchingControl, SearchingControl_TextChanged));
            }
        }

        #region Construction

        public TextEditSearchAdapter()
        {
            InitializeComponent();
            Init();
        }

        public TextEditSearchAdapter(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Chaining to this() applies the Init defaults first, and the factory is stored before the
        /// SearchingControl setter uses it.
        /// </summary>
        public TextEditSearchAdapter(Control control, IOrderedSubscriptionFactory orderedSubscriptionFactory)
            : this()
        {
            _subscriptionFactory = orderedSubscriptionFactory;
            SearchingControl = control;
        }

        #endregion

        private void SearchingControl_LostFocus(object sender, EventArgs e)
        {
            var handler = LostFocus;
            if (handler != null)
                handler(this, e);
        }

        private void SearchingControl_GotFocus(object sender, EventArgs e)
        {
            var handler = GotFocus;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// The original control is passed as sender, not the adapter; when a listener sets Handled,
        /// the ordered subscription is marked handled as well.
        /// </summary>
        private void SearchingControl_KeyDown(object sender, KeyEventArgs e)
        {
            var handler = KeyDown;
            if (handler != null)
            {
                handler(sender, e);
                if (e.Handled)
                {
                    _keyDownSubs.Handled = true;
                }
            }
        }

        /// <summary>
        /// Raises TextChanged only after a character key press, so typed input is reported again
        /// once the key is released.
        /// </summary>
        private void SearchingControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (_searchChar)
            {
                _searchChar = false;
                RaiseTextChanged();
            }
        }

        private void SearchingControl_TextChanged(object sender, EventArgs e)
        {
            RaiseTextChanged();
        }

        private void SearchingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Char 13 is consumed so Enter is not treated as search input and does not trigger the
            // key-up TextChanged.
            if (e.KeyChar == 13) // Enter
            {
                e.Handled = true;
                _searchChar = false;
                return;
            }

            var handler = CharEntered;
            if (handler != null)
                handler(this, EventArgs.Empty);
            _searchChar = true;
        }

        /// <summary>
        /// Defaults are single selection, ';' as separator and display text rather than
        /// AdvancedText for chosen items.
        /// </summary>
        private void Init()
        {
            MultiSelect = false;
            Separator = ';';
            UseAutoSearchAttributes = false;
        }

        public bool IsFocused
        {
            get
            {
                return _searchingControl.Focused;
            }
        }

        public event EventHandler GotFocus;
        public event EventHandler LostFocus;

        public char Separator
        {
            get;
            set;
        }

        public bool MultiSelect
        {
            get;
            set;
        }

        public bool   UseAutoSearchAttributes
        {
            get;
            set;
        }

        protected void RaiseTextChanged()
        {
            // The query is only computed when someone is subscribed.
            if (TextChanged != null)
            {
                string curText = MultiSelect
                                     ? TextHelper.GetCurrentQuery(Text, SelectionStart, Separator)
                                     : Text;
                var args = new TextChangedEventArgs(curText);
                TextChanged(this, args);
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// Событие, возникающее при вводе любого 
        /// символа в поисковой строке.
        /// </summary>
        public event EventHandler CharEntered;


        public event KeyEventHandler KeyDown;

        public bool NeedToShowPopup
        {
            get { return _searchingControl.ContainsFocus; }
        }

        [Browsable(false)]
        public string Text
        {
            // Returns an empty string while no control is assigned.
            get { return _searchingControl == null ? string.Empty : _searchingControl.Text; }
            set
            {
                if (_searchingControl != null)
                {
                    // In multi-select mode an assignment equal to the current text is skipped.
                    if (MultiSelect)
                    {
                        if (_searchingControl.Text != value)
                            _searchingControl.Text = value;
                    }
                    else
                    {
                        _searchingControl.Text = value;
                    }
                }
            }
        }

        [Browsable(false)]
        public int SelectionLength
        {
            get
            {
                // Returns -1 without a control; otherwise the cast requires a TextEdit and throws
                // InvalidCastException for any other control type.
                if (_searchingControl == null)
                {
                    return -1;
                }
                return ((TextEdit) _searchingControl).SelectionLength;
            }
        }

        [Browsable(false)]
        public int SelectionStart
        {
            get
            {
                if (_searchingControl == null)
                {
                    return -1;
                }
                return ((TextEdit) _searchingControl).SelectionStart;
            }
        }


        [Browsable(false)]
        public System.Drawing.Point EditorTopLeftPoint 
        {
            get
            {
                // Location is in the parent's client coordinates, so the parent converts it to
                // screen coordinates; a control without a parent cannot be measured this way.
                var p = _searchingControl.Parent.PointToScreen(_searchingControl.Location);
                return p;
            }
        }

        public System.Drawing.Size EditorSize
        {
            get { return _searchingControl.Size; }
        }

        /// <summary>
        /// Scrolls to the caret, then places an empty selection at the given position.
        /// </summary>
        public void SetCaret(int position)
        {
            ((TextEdit) _searchingControl).ScrollToCaret();
            ((TextEdit) _searchingControl).Select(position, 0);
        }

        public void SelectItem(IAutoSearchItem item)
        {
            int caret;
            // AdvancedText is inserted when UseAutoSearchAttributes is set, otherwise DisplayText.
            string innerText = UseAutoSearchAttributes ? item.AdvancedText : item.DisplayText;
            // BuildText returns the merged text and the caret position that belongs after the
            // inserted item.
            Text = TextHelper.BuildText(Text, Separator, innerText, SelectionStart, MultiSelect, out caret);
            // When the control sits inside an LDAdvancedInputBox, the item's Id is stored as its
            // RightValue.
            var inputBox = SearchingControl.Parent as LDAdvancedInputBox;
            if (inputBox != null)
                inputBox.RightValue = item.Id;
            SetCaret(caret);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // Releases all control subscriptions created by the SearchingControl setter.
                _toDispose.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
