/*
 * Shows one value as either an editable DevExpress TextEdit or a read-only Label, switched by
 * SetVisibilityMode, inside a user control that auto-sizes to them. Key, mouse and focus events
 * from both inner controls are re-raised as this control's own events through subscription objects
 * kept in a DisposableList. Text, recognition, highlighting and most selection logic go to a
 * presenter built in the constructor with this control as its view. The public OnMV methods raise
 * the MVTextBox events. Each edit-text change is copied into the label and resizes the edit
 * control, and a Disposed flag set by Dispose or Detach stops later mouse-down and got-focus
 * forwarding.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Interfaces.AutoSearch;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs;
using TalbeVia.SmartControls.OrderedSubscription;

namespace TalbeVia.SmartControls.MultiValuesControl
{
    /// <summary>
    /// Several IMultipleValuesTextBoxInternal events are implemented explicitly and routed straight
    /// to the inherited Control events of the same name.
    /// </summary>
    public class MultipleValuesTextBox : UserControl, IMultipleValuesTextBoxInternal
    {
        #region fields

        /// <summary>
        /// Backs the BackColor getter instead of base.BackColor, and is the brush color OnPaint
        /// uses for the text while the control is disabled.
        /// </summary>
        private Color _backColor;

        /// <summary>
        /// Set to true by Dispose and by Detach; mouse-down and got-focus forwarding check it and
        /// do nothing once it is set.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// True only while the ControlText setter writes text, so EditControlOnTextChanged still
        /// mirrors and resizes but does not raise this control's TextChanged.
        /// </summary>
        private bool _notRaiseTextChanged;
        /// <summary>
        /// True while this control's TextChanged handlers run; the ControlText and StartSelection
        /// setters then queue their writes with BeginInvoke instead of changing the edit control
        /// inside its own TextChanged.
        /// </summary>
        private bool _proccessTextChangedEvent;
        /// <summary>
        /// Created in the constructor with this control as its view; owned through _disposableList.
        /// </summary>
        private readonly IMultipleValuesTextBoxPresenter _presenter;
        /// <summary>
        /// Holds the event subscriptions, the presenter and each assigned auto-search struct;
        /// disposed in DoDispose only when disposing is true.
        /// </summary>
        private readonly DisposableList _disposableList = new DisposableList();

        /// <summary>
        /// Builds the ordered KeyDown subscriptions that GetEditControlKeyDownSubscription hands
        /// out for the edit control.
        /// </summary>
        private readonly IOrderedSubscriptionFactory _subscriptionFactory =
            OrderedSubscriptionFactory.Instance;

        /// <summary>
        /// Designer container; Dispose disposes it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private RepositoryItemTextEdit fProperties;

        /// <summary>
        /// Visible in Editable mode; supplies the caret, selection and best size.
        /// </summary>
        private TextEdit textEditControl;

        /// <summary>
        /// Visible in Recognized mode; its text copies the edit text, and its MinimumSize is the
        /// size the edit control takes when its text is empty.
        /// </summary>
        private Label labelControl;
        #endregion

        /// <summary>
        /// Order matters: the inner controls must exist before SubscribeEvents attaches to them,
        /// and SetSkinColors runs last because it writes RecognizedForeColor into the presenter.
        /// </summary>
        public MultipleValuesTextBox()
        {
            InitializeComponent();
            SubscribeEvents();
            _presenter = new MultipleValuesTextBoxPresenter(this);
            _disposableList.Add(_presenter);
            SetSkinColors(WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.Window));
        }

        /// <summary>
        /// When enabled the default painting runs; when disabled base painting is skipped and the
        /// presenter's Text is drawn over the client rectangle in the _backColor brush.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (Enabled)
            {
                base.OnPaint(e);
                return;
            }
            using (Brush gray_brush = new SolidBrush(_backColor))
            {
                e.Graphics.DrawString(Text, Font, gray_brush, ClientRectangle);
            }
        }
        protected bool ValidateOnEnter
        {
            get { return _presenter.ValidateOnEnter; }
        }

        /// <summary>
        /// Left, Right, Backspace and Delete reach OnKeyDown before normal command handling, and a
        /// handler that sets Handled stops the key there. Left and Right are tested as bit masks,
        /// so Shift+Left (Keys.Shift | Keys.Left) masks down to Keys.Left and is routed, while Back
        /// and Delete must match exactly, so Shift+Back is not.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (((keyData & Keys.Left) == Keys.Left)
                || ((keyData & Keys.Right) == Keys.Right)
                || (keyData == Keys.Back)
                || (keyData == Keys.Delete))
            {
                var keyEventArgs = new KeyEventArgs(keyData);
                OnKeyDown(keyEventArgs);
                if (keyEventArgs.Handled)
                {
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public int SelectionLenghtForEditControl
        {
            get { return textEditControl.SelectionLength; }
        }

        /// <summary>
        /// The setter writes both inner controls directly, not through the presenter. Called from a
        /// TextChanged handler, the write is queued with BeginInvoke, so the getter keeps returning
        /// the old text until the queued write runs.
        /// </summary>
        public string ControlText
        {
            get { return textEditControl.Text; }
            set
            {
                Action setter = () =>
                {
                    _notRaiseTextChanged = true;
                    textEditControl.Text = value;
                    labelControl.Text = value;
                    _notRaiseTextChanged = false;
                };
                if (_proccessTextChangedEvent)
                {
                    BeginInvoke(setter);
                }
                else
                {
                    setter();
                }
            }
        }

        public void RefreshAppearance()
        {
            _presenter.RefreshAppearance();
        }

        /// <summary>
        /// Editable shows only the edit control, Recognized shows only the label, and any other
        /// mode hides both. Focus moves to the edit control only if the composite or a child
        /// already had it.
        /// </summary>
        public void SetVisibilityMode(MVTextBoxVisibilityMode mode)
        {
            textEditControl.Visible = mode == MVTextBoxVisibilityMode.Editable;
            labelControl.Visible = mode == MVTextBoxVisibilityMode.Recognized;
            if(textEditControl.Visible && IsFocused)
                textEditControl.Focus();
        }

        void IMultipleValuesTextBoxInternal.SelectAllInEditControl()
        {
            textEditControl.SelectAll();
        }

        int IMultipleValuesTextBoxInternal.SelectionStartForEditControl
        {
            get { return textEditControl.SelectionStart; }
        }

        /// <summary>
        /// The edit control gets focus only when visible; otherwise the user control itself is
        /// focused.
        /// </summary>
        public void FocusOnControl()
        {
            if (textEditControl.Visible)
            {
                textEditControl.Focus();
            }
            else
            {
                this.Focus();
            }
        }

        /// <summary>
        /// Pushing the font into both children keeps the label and the edit control the same size
        /// for the same text.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                textEditControl.Font = value;
                labelControl.Font = value;
            }
        }

        /// <summary>
        /// Each OnMV method raises its event with this control as sender, and only when it has
        /// subscribers.
        /// </summary>
        public void OnMVTextBoxTextKeyPress(KeyPressEventArgs key)
        {
            if (MVTextBoxTextKeyPress != null)
                MVTextBoxTextKeyPress(this,key);
        }

        public void OnMVTextBoxKeyDown(KeyEventArgs key)
        {
            if (MVTextBoxKeyDown != null)
                MVTextBoxKeyDown(this,key);
        }

        public void OnMVTextBoxKeyUp(KeyEventArgs key)
        {
            if (MVTextBoxKeyUp != null)
                MVTextBoxKeyUp(this,key);
        }

        public void OnMVTextBoxMouseUp(MouseEventArgs key)
        {
            if (MVTextBoxMouseUp != null)
                MVTextBoxMouseUp(this,key);
        }

        /// <summary>
        /// Unlike the other raisers, this one also stays silent once Disposed is set.
        /// </summary>
        public void OnMVBoxMouseDown(MouseEventArgs key)
        {
            if (!Disposed && MVTextBoxMouseDown != null)
            {
                MVTextBoxMouseDown(this,key);
            }
        }

        public void OnMVTextBoxGottingFocus(EventArgs e)
        {
            if (MVTextBoxGottingFocus != null)
                MVTextBoxGottingFocus(this,e);
        }

        public void OnMVTextBoxMouseMove(MouseEventArgs key)
        {
            if (MVTextBoxMouseMove != null)
                MVTextBoxMouseMove(this,key);
        }

        public void OnMVTextBoxEmpted(EventArgs e)
        {
            if (MVTextBoxEmpted != null)
                MVTextBoxEmpted(this,e);
        }

        public void OnMVTextBoxInsertDelimitersInText(InsertDelimiterEventArgs e)
        {
            if (MVTextBoxInsertDelimitersInText != null)
                MVTextBoxInsertDelimitersInText(this,e);
        }

        public void OnMVTextBoxUnrecognized(EventArgs e)
        {
            if (MVTextBoxUnrecognized != null)
                MVTextBoxUnrecognized(this,e);
        }

        public void OnMVTextBoxAutoSearchItemSelected(AutoSearchSelectionEventArgs e)
        {
            if (MVTextBoxAutoSearchItemSelected != null)
                MVTextBoxAutoSearchItemSelected(this,e);
        }

        public void OnMVTextBoxEnterOnUnresolved(EventArgs e)
        {
            if (MVTextBoxEnterOnUnresolved != null)
                MVTextBoxEnterOnUnresolved(this,e);
        }

        /// <summary>
        /// Attaches the handler to the inner edit control's KeyDown, not this control's, at the
        /// given order among other subscriptions from the same factory. The result is not added to
        /// _disposableList, so disposing it is left to the caller.
        /// </summary>
        public IOrderedSubscription GetEditControlKeyDownSubscription
            (int order, KeyEventHandler editControlOnKeyDown)
        {
            IControlOrderedSubscriptions subscriptions =
                                _subscriptionFactory.GetControlSubscriptions(textEditControl);

            IOrderedSubscription subscription = subscriptions.KeyDown(order, editControlOnKeyDown);

            return subscription;
        }

        /// <summary>
        /// Collapses any selection to a caret at the current SelectionStart.
        /// </summary>
        public void ResetSelectionLeaveCurrentPositionInEditControl()
        {
            textEditControl.SelectionLength = 0;
        }

        /// <summary>
        /// Affects this control and the label only; the edit control's fore color comes from
        /// RecognizedForeColor.
        /// </summary>
        public Color ControlForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                labelControl.ForeColor = value;
            }
        }

        public event IMultipleValuesTextBoxInternalEventHandler<KeyPressEventArgs> MVTextBoxTextKeyPress;

        public event IMultipleValuesTextBoxInternalEventHandler<KeyEventArgs> MVTextBoxKeyDown;

        public event IMultipleValuesTextBoxInternalEventHandler<KeyEventArgs> MVTextBoxKeyUp;

        public event IMultipleValuesTextBoxInternalEventHandler<MouseEventArgs> MVTextBoxMouseDown;

        public event IMultipleValuesTextBoxInternalEventHandler<MouseEventArgs> MVTextBoxMouseUp;

        public event IMultipleValuesTextBoxInternalEventHandler<MouseEventArgs> MVTextBoxMouseMove;

        public event IMultipleValuesTextBoxInternalEventHandler<InsertDelimiterEventArgs> MVTextBoxInsertDelimitersInText;

        public event IMultipleValuesTextBoxInternalEventHandler MVTextBoxEmpted;

        public event IMultipleValuesTextBoxInternalEventHandler MVTextBoxGottingFocus;

        public event IMultipleValuesTextBoxInternalEventHandler MVTextBoxUnrecognized;

        public event IMultipleValuesTextBoxInternalEventHandler<AutoSearchSelectionEventArgs> MVTextBoxAutoSearchItemSelected;

        public event IMultipleValuesTextBoxInternalEventHandler MVTextBoxEnterOnUnresolved;

        public object GetCustomVariable(string key)
        {
            return _presenter.GetCustomVariable(key);
        }

        public void SetCustomVariable(string key, object value)
        {
            _presenter.SetCustomVariable(key, value);
        }

        public void SetTextUpdateStartSelection(string value, int? startSelectionPosition)
        {
            _presenter.SetTextUpdateStartSelection(value, startSelectionPosition);
        }

        public void ClearBox()
        {
            _presenter.ClearBox();
        }

        public void UpdateHighLight()
        {
            _presenter.UpdateHightLight();
        }

        /// <summary>
        /// Puts a caret with no selection at the character nearest p. p goes unchanged to the inner
        /// TextBoxBase, so it is in that box's coordinates; with no inner box the caret goes to 0.
        /// </summary>
        public void ChangeCharIndexFromPosition(Point p)
        {
            int i = GetCharIndexFromPosition(p);
            textEditControl.SelectionStart = i;
            textEditControl.SelectionLength = 0;
        }

        public bool Highlighted
        {
            get { return _presenter.Highlighted; }
            set { _presenter.Highlighted = value; }
        }

        public bool IsEmptyBox()
        {
            return _presenter.IsEmptyBox();
        }

        /// <summary>
        /// Applied to both children as well, so the pointer looks the same whichever of them is
        /// visible.
        /// </summary>
        public override Cursor Cursor
        {
            get
            {
                return base.Cursor;
            }
            set
            {
                labelControl.Cursor = value;
                textEditControl.Cursor = value;
                base.Cursor = value;
            }
        }

        /// <summary>
        /// The adapter wraps the inner edit control, where the typed text lives.
        /// </summary>
        public ISearchableControl GetSearchAdapter(ISearchAdapterFactory factory)
        {
            return factory.GetAdapter(textEditControl);
        }

        public IBusinessObject RecognizedObject
        {
            get { return _presenter.RecognizedObject; }
            set { _presenter.RecognizedObject = value; }
        }

        public bool Recognized
        {
            get
            {
                return _presenter.Recognized;
            }
        }

        public bool FontBold
        {
            get
            {
                return textEditControl.Font.Bold;
            }
            set
            {
                _presenter.SetBoldFont(value);
            }
        }

        public void UpdateHightLight()
        {
            _presenter.UpdateHightLight();
        }

        /// <summary>
        /// Disposes the previously assigned struct, stores the new one, adds it to _disposableList
        /// for teardown with the control, and routes its popup item selection to
        /// MVTextBoxAutoSearchItemSelected.
        /// </summary>
        public IAutoSearchStruct AutoSearchData
        {
            get
            {
                return _autoSearchStruct;
            }
            set
            {
                if (_autoSearchStruct != null)
                {
                    _autoSearchStruct.Dispose();
                }

                _autoSearchStruct = value;
                _disposableList.Add(_autoSearchStruct);
                _autoSearchStruct.DisposableSubscribePopupContainerItemSelected
                    (PopupContainerItemSelected);
            }
        }

        /// <summary>
        /// With no auto-search entity the getter returns a fresh empty list on each call, so items
        /// added to it are lost, and the setter does nothing.
        /// </summary>
        public List<KeyValuePair<Guid, string>> ExceptItems
        {
            get
            {
                if (AutoSearchData != null && AutoSearchData.EntityAutoSearch != null)
                {
                    return AutoSearchData.EntityAutoSearch.ExceptItems;
                }
                return new List<KeyValuePair<Guid, string>>();
            }
            set
            {
                if (AutoSearchData != null && AutoSearchData.EntityAutoSearch != null)
                {
                    AutoSearchData.EntityAutoSearch.ExceptItems = value;
                }
            }
        }

        public object TagObject
        {
            get { return _presenter.TagObject; }
            set { _presenter.TagObject = value; }
        }

        /// <summary>
        /// Reads and writes go to the presenter, not the base Text; ControlText reads the edit
        /// control's text instead.
        /// </summary>
        public override string Text
        {
            get
            {
                return _presenter.Text;
            }
            set
            {
                _presenter.Text = value;
            }
        }

        /// <summary>
        /// True when the user control or either child has focus.
        /// </summary>
        public bool IsFocused
        {
            get
            {
                return Focused | textEditControl.Focused | labelControl.Focused;
            }
        }

        public string Value
        {
            get
            {
                return _presenter.Value;
            }
        }

        public void Recognize(string newText, IBusinessObject recognizedObject)
        {
            _presenter.Recognize(newText, recognizedObject);
        }

        /// <summary>
        /// Applied to this control and the label; the edit control's background is set separately
        /// by SetSkinColors.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
                base.BackColor = value;
                labelControl.BackColor = value;
            }
        }

        /// <summary>
        /// Stored in the presenter and also applied as the edit control's fore color.
        /// </summary>
        public Color RecognizedForeColor
        {
            get
            {
                return _presenter.RecognizedForeColor;
            }
            set
            {
                _presenter.RecognizedForeColor = value;
                textEditControl.ForeColor = value;
            }
        }

        /// <summary>
        /// The argument sets only the edit background; the fore color always comes from the skin's
        /// WindowText color. The constructor passes the skin's Window color.
        /// </summary>
        public void SetSkinColors(Color backColor)
        {
            textEditControl.BackColor = backColor;
            RecognizedForeColor = WinFormsUtils.GetSkinColor(DevExpress.Skins.CommonColors.WindowText);
        }

        public void FocusOnElement()
        {
            _presenter.FocusOnElement();
        }

        public void ResetSelection()
        {
            _presenter.ResetSelection();
        }

        public bool IsSelectionStartsFromBegining()
        {
            return _presenter.IsSelectionStartsInBeginPosition();
        }

        public bool IsSelectionEndsAtEnding()
        {
            return _presenter.IsSelectionEndsInEndPosition();
        }

        public bool IsSelectionStartsAtEnding()
        {
            return _presenter.IsSelectionStartsAtEnding();
        }

        public bool IsSelectionStartsAtEndingOrBeforeDelimiter()
        {
            return _presenter.IsSelectionStartsInEndPositionOrBeforeDelimiter();
        }

        public void SelectAll()
        {
            _presenter.SelectAll();
        }

        /// <summary>
        /// The setter does nothing when the caret is already at value with no selection; for
        /// example, caret 4 with length 0 and value 4 returns early, while start 4 with length 3
        /// runs Reset and then sets the start. It is queued with BeginInvoke during TextChanged,
        /// like ControlText.
        /// </summary>
        public int StartSelection
        {
            get
            {
                return textEditControl.SelectionStart;
            }
            set
            {
                Action setter = () =>
                {
                    if (textEditControl.SelectionStart == value && textEditControl.SelectionLength == 0)
                    {
                        return;
                    }
                    textEditControl.Reset();
                    textEditControl.SelectionStart = value;
                };
                if (_proccessTextChangedEvent)
                {
                    BeginInvoke(setter);
                }
                else
                {
                    setter();
                }
            }
        }

        /// <summary>
        /// The child handlers re-raise each child event as this control's own, so subscribers to
        /// the composite see input from whichever child is visible. The edit control's KeyDown is
        /// not forwarded this way; it goes through ProcessCmdKey or
        /// GetEditControlKeyDownSubscription.
        /// </summary>
        private void EditControlOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            OnKeyUp(keyEventArgs);
        }

        private void RecognizedControlOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            OnMouseMove(mouseEventArgs);
        }

        private void RecognizedControlOnMouseUp(object sender, MouseEventArgs mouseEventArgs)
        {
            OnMouseUp(mouseEventArgs);
        }

        /// <summary>
        /// When the parent is a MultipleValuesEditor whose ForcedValidationAndUpdateState returns
        /// false, the click is dropped; otherwise it is forwarded unless Disposed is set by then.
        /// </summary>
        private void RecognizedControlOnMouseDown(object sender, MouseEventArgs mouseEventArgs)
        {
            var parent = Parent as MultipleValuesEditor;

            if (parent != null && !parent.ForcedValidationAndUpdateState())
            {
                return;
            }

            DoAfterIsDisposedCheck(() =>
            {
                OnMouseDown(mouseEventArgs);
            }
            );
        }

        private void RecognizedControlOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            OnKeyUp(keyEventArgs);
        }

        private void RecognizedControlOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            OnKeyDown(keyEventArgs);
        }

        private void EditControlOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            OnMouseMove(mouseEventArgs);
        }

        private void EditControlOnGotFocus(object sender, EventArgs eventArgs)
        {
            DoAfterIsDisposedCheck(() => { OnGotFocus(eventArgs); });
        }

        private void EditControlOnKeyPress(object sender, KeyPressEventArgs eventArgs)
        {
            OnKeyPress(eventArgs);
        }

        private void EditControlOnMouseUp(object sender, MouseEventArgs mouseEventArgs)
        {
            OnMouseUp(mouseEventArgs);
        }

        /// <summary>
        /// Runs the action only while Disposed is false.
        /// </summary>
        private void DoAfterIsDisposedCheck(Action action)
        {
            if (Disposed)
            {
                return;
            }
            action();
        }

        private void EditControlOnMouseDown(object sender, MouseEventArgs mouseEventArgs)
        {
            DoAfterIsDisposedCheck(() => { OnMouseDown(mouseEventArgs); });
        }

        /// <summary>
        /// Sets the edit control to CalcEditControlBestSize; with AutoSize and GrowAndShrink the
        /// user control then follows its children.
        /// </summary>
        private void UpdateControlSize()
        {
            Size bestSize = CalcEditControlBestSize();

            textEditControl.Size = bestSize;
        }

        /// <summary>
        /// Saves the caret, moves it to 0 and back, so after a resize the caret ends where it
        /// started.
        /// </summary>
        private void UpdateSelectionForFitControl()
        {
            int saveSelectionStart = textEditControl.SelectionStart;
            textEditControl.SelectionStart = 0;
            textEditControl.SelectionStart = saveSelectionStart;
        }

        private void FitBox()
        {
            UpdateControlSize();
            UpdateSelectionForFitControl();
        }

        /// <summary>
        /// Mirroring and resizing run on every change, including writes from ControlText; only
        /// raising TextChanged is suppressed by _notRaiseTextChanged. The flag around OnTextChanged
        /// is what makes ControlText and StartSelection defer their writes.
        /// </summary>
        private void EditControlOnTextChanged(object sender, EventArgs e)
        {
            labelControl.Text = textEditControl.Text;
            FitBox();
            if (_notRaiseTextChanged)
            {
                return;
            }
            _proccessTextChangedEvent = true;
            OnTextChanged(e);
            _proccessTextChangedEvent = false;
        }

        private void RecognizedControlOnLeave(object sender, EventArgs e)
        {
            OnLeave(e);
        }

        /// <summary>
        /// Looks only at the direct children of c and returns the first TextBoxBase, or null when
        /// there is none.
        /// </summary>
        private TextBoxBase GetInnerTextBox(Control c)
        {
            for (int i = 0; i < c.Controls.Count; i++)
            {
                if (c.Controls[i] is TextBoxBase)
                {
                    return c.Controls[i] as TextBoxBase;
                }
            }

            return null;
        }

        private int GetCharIndexFromPosition(Point p)
        {
            TextBoxBase tb = GetInnerTextBox(textEditControl);
            if (tb != null)
            {
                return tb.GetCharIndexFromPosition(p);
            }
            return 0;
        }

        /// <summary>
        /// Edit control: text change, key up, mouse down, up and move, got focus and key press.
        /// Label: key down and up, mouse down, up and move, and leave. Every subscription goes into
        /// _disposableList and is disposed with the control.
        /// </summary>
        private void SubscribeEvents()
        {
            _disposableList.Add(new ControlTextChangedSubscription(textEditControl, EditControlOnTextChanged));

            _disposableList.Add(new ControlKeyUpSubscription
                (textEditControl, EditControlOnKeyUp));
            _disposableList.Add(new ControlMouseDownSubscription
                (textEditControl, EditControlOnMouseDown));
            _disposableList.Add(new ControlMouseUpSubscription
                (textEditControl, EditControlOnMouseUp));
            _disposableList.Add(new ControlMouseMoveSubscription
                (textEditControl, EditControlOnMouseMove));
            _disposableList.Add(new ControlGotFocusSubscription
                (textEditControl, EditControlOnGotFocus));
            _disposableList.Add(new ControlKeyPressSubscription
                (textEditControl, EditControlOnKeyPress));

            _disposableList.Add(new ControlKeyDownSubscription
                (labelControl, RecognizedControlOnKeyDown));
            _disposableList.Add(new ControlKeyUpSubscription
                (labelControl, RecognizedControlOnKeyUp));
            _disposableList.Add(new ControlMouseDownSubscription
                (labelControl, RecognizedControlOnMouseDown));
            _disposableList.Add(new ControlMouseUpSubscription
                (labelControl, RecognizedControlOnMouseUp));
            _disposableList.Add(new ControlMouseMoveSubscription
                (labelControl, RecognizedControlOnMouseMove));
            _disposableList.Add(new ControlLeaveSubscription
                (labelControl, RecognizedControlOnLeave));
        }

        /// <summary>
        /// Empty text yields the label's MinimumSize (7x18 as set in InitializeComponent);
        /// otherwise the best size is widened by 3 pixels, so a best size of 40x18 becomes 43x18.
        /// </summary>
        private Size CalcEditControlBestSize()
        {
            Size result = textEditControl.CalcBestSize();
            if (textEditControl.Text == "")
            {
                return labelControl.MinimumSize;
            }
            return new Size(result.Width + 3, result.Height);
        }

        /// <summary>
        /// Re-raises the auto-search popup selection as this control's event, with this control as
        /// sender.
        /// </summary>
        private void PopupContainerItemSelected(object sender, AutoSearchSelectionEventArgs e)
        {
            if (MVTextBoxAutoSearchItemSelected != null)
                MVTextBoxAutoSearchItemSelected(this,e);
        }

        /// <summary>
        /// Backs AutoSearchData; null until the first assignment.
        /// </summary>
        private IAutoSearchStruct _autoSearchStruct;
        /// <summary>
        /// The disposable list is released only when disposing is true, but Disposed is set in both
        /// cases.
        /// </summary>
        private void DoDispose(bool disposing)
        {
            if (disposing)
            {
                _disposableList.Dispose();
            }
            Disposed = true;
        }

        /// <summary>
        /// Sets Disposed without releasing anything, so the control and its subscriptions stay
        /// alive while mouse-down and got-focus forwarding stop.
        /// </summary>
        public void Detach()
        {
            Disposed = true;
        }

        /// <summary>
        /// Disposes the designer container, then this control's own resources, then the base
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            DoDispose(disposing);
            base.Dispose(disposing);

        }

        /// <summary>
        /// Both children sit at the origin, the label 2 pixels lower and hidden at first; neither
        /// takes tab stops, and the user control grows and shrinks to fit them.
        /// </summary>
        private void InitializeComponent()
        {
            fProperties = new RepositoryItemTextEdit();
            textEditControl = new TextEdit();
            labelControl = new Label();
            ((System.ComponentModel.ISupportInitialize)fProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)textEditControl.Properties).BeginInit();
            this.SuspendLayout();
            // 
            // fProperties
            // 
            this.fProperties.Name = "fProperties";
            // 
            // textEdit1
            // 
            textEditControl.Cursor = Cursors.IBeam;
            textEditControl.Location = new Point(0, 0);
            textEditControl.Margin = new Padding(0);
            textEditControl.Name = "textEdit1";
            textEditControl.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            textEditControl.Size = new Size(7, 18);
            textEditControl.MinimumSize = new Size(7, 18);
            textEditControl.TabIndex = 1;
            textEditControl.Visible = true;
            textEditControl.TabStop = false;
            // 
            // label1
            // 
            labelControl.AutoSize = true;
            labelControl.FlatStyle = FlatStyle.Flat;
            labelControl.Location = new Point(0, 2);
            labelControl.Margin = new Padding(0);
            labelControl.Name = "label1";
            labelControl.MinimumSize = new Size(7, 18);
            labelControl.TabIndex = 2;
            labelControl.TabStop = false;
            labelControl.Visible = false;
            labelControl.Font = textEditControl.Font;
            SizeChanged += MultipleValuesTextBox_SizeChanged;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(labelControl);
            Controls.Add(textEditControl);
            Margin = new Padding(0);
            Name = "MultipleValuesTextBox";
            TabStop = false;
            Size = new Size(7, 18);

            ((System.ComponentModel.ISupportInitialize)fProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)textEditControl.Properties).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void MultipleValuesTextBox_SizeChanged(object sender, EventArgs e)
        {
        }

        #region Реализация интерфейса IMultipleValuesTextBoxInternal

        /// <summary>
        /// Each explicit interface event adds or removes the handler on the inherited Control
        /// event, so interface subscribers also receive the events forwarded from the children.
        /// </summary>
        event KeyPressEventHandler IMultipleValuesTextBoxInternal.KeyPress
        {
            add
            {
                KeyPress += value;
            }
            remove
            {
                KeyPress -= value;
            }
        }

        event EventHandler IMultipleValuesTextBoxInternal.GotFocus
        {
            add
            {
                GotFocus += value;
            }
            remove
            {
                GotFocus -= value;
            }
        }

        event EventHandler IMultipleValuesTextBoxInternal.LostFocus
        {
            add
            {
                LostFocus += value;
            }
            remove
            {
                LostFocus -= value;
            }

        }

        event MouseEventHandler IMultipleValuesTextBoxInternal.MouseDown
        {
            add
            {
                MouseDown += value;
            }
            remove
            {
                MouseDown -= value;
            }
        }

        event MouseEventHandler IMultipleValuesTextBoxInternal.MouseUp
        {
            add
            {
                MouseUp += value;
            }
            remove
            {
                MouseUp -= value;
            }
        }

        event MouseEventHandler IMultipleValuesTextBoxInternal.MouseMove
        {
            add
            {
                MouseMove += value;
            }
            remove
            {
                MouseMove -= value;
            }
        }

        event KeyEventHandler IMultipleValuesTextBoxInternal.KeyDown
        {
            add
            {
                KeyDown += value;
            }
            remove
            {
                KeyDown -= value;
            }
        }

        event KeyEventHandler IMultipleValuesTextBoxInternal.KeyUp
        {
            add
            {
                KeyUp += value;
            }
            remove
            {
                KeyUp -= value;
            }
        }

        event EventHandler IMultipleValuesTextBoxInternal.TextChanged
        {
            add
            {
                TextChanged += value;
            }
            remove
            {
                TextChanged -= value;
            }
        }

        event EventHandler IMultipleValuesTextBoxInternal.Leave
        {
            add
            {
                Leave += value;
            }
            remove
            {
                Leave -= value;
            }
        }

        #endregion

        #region Реализация интерфейса IMultipleValuesTextBox

        /// <summary>
        /// Reads and writes the control's own Name.
        /// </summary>
        string IMultipleValuesTextBox.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        #endregion
    }
}
