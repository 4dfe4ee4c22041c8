/*
 * Keeps a normalized copy of a multiple-values text box's text, tracks whether the box holds a
 * recognized business object, and relays the box's keyboard, mouse and focus events outward
 * through its On… methods. The constructor registers an ordered key-down handler with priority 200
 * and ten event subscriptions, all held in one DisposableList that Dispose releases. Text edits
 * flow from TextChanged through ProccessTextChanged into SetTextUpdateStartSelection. That method
 * cleans the text, writes it back to the control, stores it and raises the emptied or
 * delimiter-inserted notification. Recognize and ResetRecognized switch between recognized mode
 * (underlined, delimiter-terminated, no notifications) and editable mode. Nested sealed classes
 * each pair one event's add and remove for the DisposableList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs;
using log4net;

namespace TalbeVia.SmartControls.MultiValuesControl
{
	/// <summary>
	/// Presenter holding the state and reacting to events of one IMultipleValuesTextBoxInternal;
	/// the box calls back through the same interface to raise its public events.
	/// </summary>
	public class MultipleValuesTextBoxPresenter : IMultipleValuesTextBoxPresenter
	{
		/// <summary>
		/// Separates values; used when normalizing text, when trimming Value, and as the suffix
		/// Recognize appends.
		/// </summary>
		private const char _delimiter = ';';
        private IMultipleValuesTextBoxInternal _multipleValuesTextBox;

        /// <summary>
        /// Fore color for recognized mode, initially the control's color; changed by the
        /// RecognizedForeColor setter and set to black by ResetRecognized.
        /// </summary>
        private Color _recognizedForeColor;
		/// <summary>
		/// Captured once at construction and applied whenever the box is neither highlighted nor
		/// recognized.
		/// </summary>
		private readonly Color _notRecognizedForeColor;
        /// <summary>
        /// Set after the got-focus event is raised and cleared on Leave or LostFocus, so the event
        /// fires once per focus period.
        /// </summary>
        private bool _focused;
		/// <summary>
		/// Normalized text; comparing new text against it suppresses repeated change notifications.
		/// </summary>
		private string _value = "";
		private readonly DisposableList _disposableList = new DisposableList();

		private readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Per-box key/value store read and written by Get/SetCustomVariable and emptied by
		/// ClearBox.
		/// </summary>
		private readonly Dictionary<string, object> _customVariables = new Dictionary<string, object>();

		public MultipleValuesTextBoxPresenter(IMultipleValuesTextBoxInternal multipleValuesTextBox)
		{
			_multipleValuesTextBox = multipleValuesTextBox;

			// Priority-200 ordered subscription on the edit control; its handler checks the
			// Handled flag before joining the normal key-down path, and the result may be null,
			// hence the check below.
			_textEditOrderedSubscriptionKeyDown = _multipleValuesTextBox.GetEditControlKeyDownSubscription(200, (sender, keyEventArgs) => EditControlOnKeyDown(sender, keyEventArgs));
			
			if (_textEditOrderedSubscriptionKeyDown != null)
			{
				_disposableList.Add(_textEditOrderedSubscriptionKeyDown);
			}

			SubscribeEvents();
			_notRecognizedForeColor = _multipleValuesTextBox.ControlForeColor;
			_recognizedForeColor = _multipleValuesTextBox.ControlForeColor;
		}

		#region Implementation of IMultipleValuesTextBoxPresenter

		/// <summary>
		/// A recognized box goes through ResetRecognized so appearance and the unrecognized event
		/// are restored before the text is emptied; otherwise only the text is cleared, which can
		/// raise the emptied notification.
		/// </summary>
		public void ClearBox()
		{
			TagObject = null;
			RecognizedObject = null;
			if (Recognized)
			{
				ResetRecognized("");
			}
			else
			{
				Text = "";
			}
			_customVariables.Clear();
		}

		public bool Highlighted { get; set; }
		public object TagObject { get; set; }

		public void SelectAll()
		{
			_multipleValuesTextBox.SelectAllInEditControl();
		}

		/// <summary>
		/// Compares the caret with the length of the normalized text held in _value, not with the
		/// control's own text.
		/// </summary>
		public bool IsSelectionStartsAtEnding()
		{
			return _multipleValuesTextBox.SelectionStartForEditControl == Text.Length;
		}

		/// <summary>
		/// Also true when the caret sits just before a trailing delimiter, e.g. text "abc;" with
		/// caret at 3; on empty text the first test succeeds, so Last() is not reached.
		/// </summary>
		public bool IsSelectionStartsInEndPositionOrBeforeDelimiter()
		{
			return IsSelectionStartsAtEnding()
				|| (_multipleValuesTextBox.SelectionStartForEditControl == Text.Length - 1 
				&& _multipleValuesTextBox.Text.Last() == _delimiter);
		}

        /// <summary>
        /// Selection end is start plus length, e.g. start 2 and length 3 on "abcde" gives 5, equal
        /// to the length.
        /// </summary>
        public bool IsSelectionEndsInEndPosition()
        {
            int selectionEnd = _multipleValuesTextBox.SelectionStartForEditControl + _multipleValuesTextBox.SelectionLenghtForEditControl;
            return selectionEnd == Text.Length;
        }

		public bool IsSelectionStartsInBeginPosition()
		{
			return _multipleValuesTextBox.SelectionStartForEditControl == 0;
		}

		public void FocusOnElement()
		{
			_multipleValuesTextBox.FocusOnControl();
		}

	    public IBusinessObject RecognizedObject { get; set; }

	    /// <summary>
	    /// Moves the caret to the start only in editable mode; recognized text keeps its selection.
	    /// </summary>
	    public void ResetSelection()
		{
			if (!Recognized)
			{
				_multipleValuesTextBox.StartSelection = 0;
			}
		}

	    /// <summary>
	    /// The getter reads the control's current fore color, which can differ from the stored
	    /// field, for example white while highlighted; the setter stores the color and reapplies
	    /// it.
	    /// </summary>
	    public Color RecognizedForeColor
		{
		    get { return _multipleValuesTextBox.ControlForeColor; }
			set
			{
				_recognizedForeColor = value;
                UpdateHightLight();
			}
		}

	    public bool Recognized { get; set; }

	    /// <summary>
	    /// Subclasses can return false so Enter on unrecognized text is passed on without
	    /// validation.
	    /// </summary>
	    public virtual bool ValidateOnEnter
	    {
			get { return true; }
	    }

	    /// <summary>
	    /// Highlighting wins over recognition: white on MenuHighlight and Recognized visibility
	    /// mode, even when the text is not recognized.
	    /// </summary>
	    public void UpdateHightLight()
	    {
	        if (Highlighted)
	        {
	            _multipleValuesTextBox.BackColor = SystemColors.MenuHighlight;
	            _multipleValuesTextBox.ControlForeColor = Color.White;
	            SetVisibilityMode(MVTextBoxVisibilityMode.Recognized);
	        }
	        else
	        {
	            _multipleValuesTextBox.BackColor = Color.Transparent;
	            _multipleValuesTextBox.ControlForeColor = Recognized ? _recognizedForeColor : _notRecognizedForeColor;
	            SetVisibilityMode(Recognized ? MVTextBoxVisibilityMode.Recognized : MVTextBoxVisibilityMode.Editable);
	        }
	    }

		/// <summary>
		/// XOR is reached only when the current bold state differs from the requested one, so it
		/// sets bold to the requested value rather than blindly flipping it.
		/// </summary>
		public void SetBoldFont(bool value)
		{
			if (_multipleValuesTextBox.Font.Bold == value)
				return;
			_multipleValuesTextBox.Font = new Font(
				_multipleValuesTextBox.Font.Name,
				_multipleValuesTextBox.Font.Size,
				_multipleValuesTextBox.Font.Style ^ FontStyle.Bold);
		}

		public string Text
		{
			get { return _value; }
			set { SetTextUpdateStartSelection(value, null); }
		}

		/// <summary>
		/// Strips CR/LF, trims leading whitespace, collapses "; " runs and drops leading
		/// delimiters; e.g. " ;a; ; b" becomes ";a; ; b", then ";a;;b", then "a;;b".
		/// </summary>
		public void SetTextUpdateStartSelection(string value, int? startSelectionPosition)
		{
			string newVal = (value ?? "").Replace("\r", string.Empty).Replace("\n", string.Empty)
				.TrimStart();
			newVal = TrimAfterDelimiters(newVal);
			newVal = TrimStartDelimiters(newVal);
			
			// Writes to the control only when its text differs, and then puts the caret at the end
			// of the new text.
			if (_multipleValuesTextBox.ControlText != newVal)
			{
				_multipleValuesTextBox.ControlText = newVal;
				_multipleValuesTextBox.StartSelection = newVal.Length;
			}	
			
            // Unchanged text ends here: no notification is raised and startSelectionPosition is
            // ignored.
            if (_value == newVal)
                return;

            _value = newVal;
		    // An explicit caret position overrides the end-of-text position set above, but only
		    // when the stored value actually changed.
		    if (startSelectionPosition.HasValue && _multipleValuesTextBox.StartSelection != startSelectionPosition.Value)
		    {
                _multipleValuesTextBox.StartSelection = startSelectionPosition.Value;
            }
		    RaiseEventForUpdateValue(_value);
        }

		/// <summary>
		/// Removes delimiters and spaces at both ends, e.g. "a;b; " yields "a;b", while inner
		/// delimiters stay.
		/// </summary>
		public string Value
		{
            get { return Text.Trim(_delimiter, ' '); }
		}

		public virtual void SetFont(Font newFont)
		{
			_multipleValuesTextBox.Font = newFont;
		}

		/// <summary>
		/// Recognized is set before Text so RaiseEventForUpdateValue skips notifications for the
		/// new text; "abc" is stored as "abc;".
		/// </summary>
		public void Recognize(string newText, IBusinessObject recognizedObject)
		{
		    RecognizedObject = recognizedObject;
			Recognized = true;
            Text = newText + _delimiter;
            RefreshAppearance();
		}

		/// <summary>
		/// The Handled flag is set by ProccessEnterOnUnrecognized when Enter starts validation, so
		/// the edit control's key-down for that key is not processed a second time.
		/// </summary>
		public bool CanProccessTextEditControlKeyDown()
		{
			if(_textEditOrderedSubscriptionKeyDown.Handled)
			{
				_log.DebugFormat("TextEdit1OnKeyDown. Name={0}. Ordered subscrpition has been handled before it. Skipped", _multipleValuesTextBox.Name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Font first, then colors and visibility mode, so the underline matches the mode being
		/// shown.
		/// </summary>
		public void RefreshAppearance()
		{
			UpdateFont();
			UpdateHightLight();
		}

		public object GetCustomVariable(string key)
		{
			return _customVariables.ContainsKey(key) ? _customVariables[key] : null;
		}

		/// <summary>
		/// Adds a new key or overwrites an existing one; values may be null, and GetCustomVariable
		/// also returns null for missing keys.
		/// </summary>
		public void SetCustomVariable(string key, object value)
		{
			if(_customVariables.ContainsKey(key))
			{
				_customVariables[key] = value;
		    }
			else
				_customVariables.Add(key, value);
		}

		/// <summary>
		/// Whitespace-only text counts as empty; virtual so subclasses can redefine emptiness.
		/// </summary>
		public virtual bool IsEmptyBox()
		{
			return string.IsNullOrWhiteSpace(Text);
		}

		/// <summary>
		/// Releases every subscription in the list and drops the box reference; presenter members
		/// that use the box need it afterwards.
		/// </summary>
		public void Dispose()
		{
			_disposableList.Dispose();

			_multipleValuesTextBox = null;
		}

		#endregion

		/// <summary>
		/// Clears the flag first so the following Text assignment raises notifications again,
		/// resets the recognized color to black, restores editable appearance and raises the
		/// unrecognized event before the text changes.
		/// </summary>
		private void ResetRecognized(string newValue)
		{
			_log.DebugFormat("ResetRecognized(). Name={0}", _multipleValuesTextBox.Name );
			Recognized = false;
			_recognizedForeColor = Color.Black;
			RefreshAppearance();
			_multipleValuesTextBox.OnMVTextBoxUnrecognized(new EventArgs());
			Text = newValue;

			// Places the caret after the new text only if the box reference is still set.
			if (_multipleValuesTextBox!=null)
				ResetSelectionPutPositionAfterTextInEditControl(_multipleValuesTextBox);
		}

		private void ResetSelectionPutPositionAfterTextInEditControl(IMultipleValuesTextBox box)
		{
			box.StartSelection = Text.Length;
		}

		/// <summary>
		/// Every subscription goes into _disposableList so Dispose detaches them together.
		/// </summary>
		private void SubscribeEvents()
		{
			_disposableList.Add(new MVTextBoxInternalKeyPressSubscription(_multipleValuesTextBox, DoControlKeyPress));
			_disposableList.Add(new MVTextBoxInternalKeyDownSubscription(_multipleValuesTextBox, DoControlKeyDown));
			_disposableList.Add(new MVTextBoxInternalKeyUpSubscription(_multipleValuesTextBox, DoControlKeyUp));
			_disposableList.Add(new MVTextBoxInternalGotFocusSubscription(_multipleValuesTextBox, DoControlGotFocus));
			_disposableList.Add(new MVTextBoxInternalLostFocusSubscription(_multipleValuesTextBox, DoControlLostFocus));
			_disposableList.Add(new MVTextBoxInternalTextChangedSubscription(_multipleValuesTextBox, DoControlTextChanged));
			_disposableList.Add(new MVTextBoxInternalLeaveSubscription(_multipleValuesTextBox, DoControlLeave));
			_disposableList.Add(new MVTextBoxInternalMouseDownSubscription(_multipleValuesTextBox, DoControlMouseDown));
			_disposableList.Add(new MVTextBoxInternalMouseUpSubscription(_multipleValuesTextBox, DoControlMouseUp));
			_disposableList.Add(new MVTextBoxInternalMouseMoveSubscription(_multipleValuesTextBox, DoControlMouseMove));
		}

		private void SetVisibilityMode(MVTextBoxVisibilityMode mode)
		{
            _multipleValuesTextBox.SetVisibilityMode(mode);
		}

		/// <summary>
		/// Repeats until no delimiter-space pair remains, so ";   x" collapses step by step to
		/// ";x".
		/// </summary>
		private string TrimAfterDelimiters(string str)
		{
			var doubleDelim = _delimiter + " ";
			while (str.Contains(doubleDelim))
			{
				str = str.Replace(doubleDelim, _delimiter.ToString(CultureInfo.InvariantCulture));
			} 

			return str;
		}

		/// <summary>
		/// Removes every leading delimiter, e.g. ";;a" becomes "a"; empty input returns unchanged.
		/// </summary>
		private string TrimStartDelimiters(string str)
		{
			while (str.Length > 0 && str[0] == _delimiter)
				str = str.Remove(0, 1);
			return str;
		}

		/// <summary>
		/// Recognized mode adds underline and keeps other styles; editable mode removes both
		/// underline and bold.
		/// </summary>
		private void UpdateFont()
		{
			var oldFont = _multipleValuesTextBox.Font;
			_multipleValuesTextBox.Font = Recognized ?
				new Font(oldFont.Name, oldFont.Size, oldFont.Style | FontStyle.Underline) :
				new Font(oldFont.Name, oldFont.Size, oldFont.Style & (~FontStyle.Underline) & (~FontStyle.Bold));
		}

	    private void RaiseEventForUpdateValue(string newValue)
	    {
            //no notifications for a recognized value (pressed Enter for example) or while the auto search popup is open
            if (Recognized || (_multipleValuesTextBox.AutoSearchData != null
                && _multipleValuesTextBox.AutoSearchData.EntityAutoSearch != null
                && _multipleValuesTextBox.AutoSearchData.EntityAutoSearch.PopupIsOpen))
            {
                return;
            }

            // Empty text raises the emptied event; otherwise an event is raised only when a
            // delimiter appears before the last position.
            if (IsEmptyBox())
            {
                RaiseBoxEmpted();
            }
            else if (IsContainsDelimitersNotInLastPosition(newValue))
            {
                RaiseInsertDelimitersInText();
            }
        }

	    /// <summary>
	    /// IndexOf finds the first delimiter: "a;" gives 1, equal to length−1, so false; "a;b;"
	    /// gives 1, not 3, so true.
	    /// </summary>
	    private bool IsContainsDelimitersNotInLastPosition(string val)
	    {
	        return val.Contains(_delimiter) && !val.IndexOf(_delimiter).Equals(val.Length - 1);
	    }

	    /// <summary>
	    /// Forwards the control's text to the Text setter only when it differs from the stored
	    /// value.
	    /// </summary>
	    private void ProccessTextChanged(string newText)
	    {
	        if (Text != null && Text != newText)
	            Text = newText;
	    }

	    /// <summary>
	    /// Key presses are not relayed while Alt or Control was down on the last key-down, nor for
	    /// the Enter character.
	    /// </summary>
	    private void ProccessMultipleValuesControlKeyPress(KeyPressEventArgs keyPressEventArgs)
		{
			if (_serviceButtonClick || keyPressEventArgs.KeyChar == '\r') return;
			_multipleValuesTextBox.OnMVTextBoxTextKeyPress(keyPressEventArgs);
		}

	    /// <summary>
	    /// Raises the gotting-focus event only on the first GotFocus since the last Leave or
	    /// LostFocus.
	    /// </summary>
	    private void ProccessMultipleValuesControlGotFocus()
		{
			if (_focused) return;
			RaiseControlGottingFocusEvent();
			_focused = true;
		}

	    /// <summary>
	    /// Set on every key-down from the Alt/Control modifiers and read by the next key press.
	    /// </summary>
	    private bool _serviceButtonClick;
		private readonly IOrderedSubscription _textEditOrderedSubscriptionKeyDown;

		/// <summary>
		/// In editable mode, Enter handling runs before the key-down is relayed outward.
		/// </summary>
		private void ProccessMultipleValuesControlKeyDown(KeyEventArgs keyEventArgs)
		{
            _serviceButtonClick = keyEventArgs.Alt || keyEventArgs.Control;
            if (!Recognized)
				ProccessEnterOnUnrecognized(keyEventArgs, _textEditOrderedSubscriptionKeyDown);
			_multipleValuesTextBox.OnMVTextBoxKeyDown(keyEventArgs);
		}

		private void ProccessControlLeaveAndLostFocus()
		{
			_focused = false;
		}

		/// <summary>
		/// Throws when called in recognized mode. Enter on non-blank text with ValidateOnEnter
		/// marks the key handled and flags an active ordered subscription, then raises the
		/// enter-on-unresolved event.
		/// </summary>
		private void ProccessEnterOnUnrecognized(KeyEventArgs keyEventArgs, IOrderedSubscription textEditOrderedSubscription )
		{
			if (Recognized)
				throw new ArgumentException("Recognized", "Can't work in Recognized mode");
			if (keyEventArgs.KeyCode == Keys.Enter && ValidateOnEnter && !string.IsNullOrWhiteSpace(Text))
			{
				_log.DebugFormat("On_KeyDown. Name={0}, Enter detected. Start validation",  _multipleValuesTextBox.Name);
				keyEventArgs.Handled = true;
				
				if (textEditOrderedSubscription != null && textEditOrderedSubscription.IsActive)
					textEditOrderedSubscription.Handled = true;

				RaiseEnterOnUnresolvedEvent();
			}
			_log.DebugFormat("On_KeyDown. Name={0}, Enter detected. ", _multipleValuesTextBox.Name);
		}

		private void RaiseBoxEmpted()
		{
			_multipleValuesTextBox.OnMVTextBoxEmpted(new EventArgs());
		}

		/// <summary>
		/// Passes the current text and caret position so receivers can act on the inserted
		/// delimiter.
		/// </summary>
		private void RaiseInsertDelimitersInText()
		{
			_multipleValuesTextBox.OnMVTextBoxInsertDelimitersInText(new InsertDelimiterEventArgs(Text, _multipleValuesTextBox.StartSelection));
		}

		/// <summary>
		/// Raises the enter-on-unresolved event with a fresh CancelEventArgs.
		/// </summary>
		private void RaiseEnterOnUnresolvedEvent()
		{
			CancelEventArgs args = new CancelEventArgs();
			_multipleValuesTextBox.OnMVTextBoxEnterOnUnresolved(args);
		}

		private void RaiseControlGottingFocusEvent()
		{
			var args = new EventArgs();
			_multipleValuesTextBox.OnMVTextBoxGottingFocus(args);
		}

        #region Event handling

		private void DoControlKeyDown(object sender, KeyEventArgs keyEventArgs)
		{
			_log.DebugFormat("On_KeyDown. Name={0}, code={1}, string={3}, modifiers={2}",_multipleValuesTextBox.Name, keyEventArgs.KeyCode, keyEventArgs.Modifiers, keyEventArgs.KeyCode.ToString());
			ProccessMultipleValuesControlKeyDown(keyEventArgs);
		}

	    private void DoControlKeyPress(object sender, KeyPressEventArgs keyPressEventArgs)
		{
		    _log.DebugFormat("On_KeyPress Name = {0}; RecognizedMode = {1}; Char = {2} ", _multipleValuesTextBox.Name, Recognized, keyPressEventArgs.KeyChar);
			ProccessMultipleValuesControlKeyPress(keyPressEventArgs);
		}

	    /// <summary>
	    /// Reads the control's text directly rather than the sender, then runs the normalization
	    /// path.
	    /// </summary>
	    private void DoControlTextChanged(object sender, EventArgs e)
		{
			ProccessTextChanged(_multipleValuesTextBox.ControlText);
		}

	    private void DoControlLeave(object sender, EventArgs e)
		{
			ProccessControlLeaveAndLostFocus();
		}

		private void DoControlKeyUp(object sender, KeyEventArgs e)
		{
			_multipleValuesTextBox.OnMVTextBoxKeyUp(e);
		}

		private void DoControlMouseMove(object sender, MouseEventArgs e)
		{
			_multipleValuesTextBox.OnMVTextBoxMouseMove(e);
		}

		private void DoControlMouseUp(object sender, MouseEventArgs e)
		{
			_multipleValuesTextBox.OnMVTextBoxMouseUp(e);
		}

		/// <summary>
		/// Mouse-down is not relayed once the box reports it is disposed.
		/// </summary>
		private void DoControlMouseDown(object sender, MouseEventArgs e)
		{
			if (_multipleValuesTextBox.Disposed)
				return;
			_multipleValuesTextBox.OnMVBoxMouseDown(e);
		}

		private void DoControlLostFocus(object sender, EventArgs eventArgs)
		{
			ProccessControlLeaveAndLostFocus();
		}

		private void DoControlGotFocus(object sender, EventArgs e)
		{
			ProccessMultipleValuesControlGotFocus();
		}

	    /// <summary>
	    /// Handler for the ordered edit-control subscription; it joins the normal key-down path
	    /// unless Enter validation already marked the subscription handled.
	    /// </summary>
	    private void EditControlOnKeyDown(object sender, KeyEventArgs keyEventArgs)
	    {
	        _log.DebugFormat("TextEdit1OnKeyDown. Name={0}, code={1}, modifiers={2}", _multipleValuesTextBox.Name, keyEventArgs.KeyCode, keyEventArgs.Modifiers);
            if (CanProccessTextEditControlKeyDown())
                DoControlKeyDown(sender, keyEventArgs);
        }


        #endregion


		/// <summary>
		/// Each nested subscription class passes the control and handler to DisposableSubscription
		/// and overrides Subscribe and Unsubscribe to add and remove that handler on one event.
		/// </summary>
		public sealed class MVTextBoxInternalKeyPressSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, KeyPressEventHandler>
		{
			public MVTextBoxInternalKeyPressSubscription(IMultipleValuesTextBoxInternal control, KeyPressEventHandler handler) : base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, KeyPressEventHandler handler)
			{
				control.KeyPress += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, KeyPressEventHandler handler)
			{
				control.KeyPress -= handler;
			}
		}

		public sealed class MVTextBoxInternalKeyDownSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, KeyEventHandler>
		{
			public MVTextBoxInternalKeyDownSubscription(IMultipleValuesTextBoxInternal control, KeyEventHandler handler)
				: base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, KeyEventHandler handler)
			{
				control.KeyDown += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, KeyEventHandler handler)
			{
				control.KeyDown -= handler;
			}
		}

		public sealed class MVTextBoxInternalKeyUpSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, KeyEventHandler>
		{
			public MVTextBoxInternalKeyUpSubscription(IMultipleValuesTextBoxInternal control, KeyEventHandler handler) : base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, KeyEventHandler handler)
			{
				control.KeyUp += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, KeyEventHandler handler)
			{
				control.KeyUp -= handler;
			}
		}

		public sealed class MVTextBoxInternalGotFocusSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, EventHandler>
		{
			public MVTextBoxInternalGotFocusSubscription(IMultipleValuesTextBoxInternal control, EventHandler handler)
				: base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, EventHandler handler)
			{
				control.GotFocus += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, EventHandler handler)
			{
				control.GotFocus -= handler;
			}
		}

		public sealed class MVTextBoxInternalLostFocusSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, EventHandler>
		{
			public MVTextBoxInternalLostFocusSubscription(IMultipleValuesTextBoxInternal control, EventHandler handler) : base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, EventHandler handler)
			{
				control.LostFocus += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, EventHandler handler)
			{
				control.LostFocus -= handler;
			}
		}

		/// <summary>
		/// Drives the text pipeline: each TextChanged reaches DoControlTextChanged and then
		/// SetTextUpdateStartSelection.
		/// </summary>
		public sealed class MVTextBoxInternalTextChangedSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, EventHandler>
		{
			public MVTextBoxInternalTextChangedSubscription(IMultipleValuesTextBoxInternal control, EventHandler handler) : base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, EventHandler handler)
			{
				control.TextChanged += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, EventHandler handler)
			{
				control.TextChanged -= handler;
			}
		}

		public sealed class MVTextBoxInternalLeaveSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, EventHandler>
		{
			public MVTextBoxInternalLeaveSubscription(IMultipleValuesTextBoxInternal control, EventHandler handler) : base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, EventHandler handler)
			{
				control.Leave += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, EventHandler handler)
			{
				control.Leave -= handler;
			}
		}

		public sealed class MVTextBoxInternalMouseDownSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, MouseEventHandler>
		{
			public MVTextBoxInternalMouseDownSubscription(IMultipleValuesTextBoxInternal control, MouseEventHandler handler) : base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, MouseEventHandler handler)
			{
				control.MouseDown += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, MouseEventHandler handler)
			{
				control.MouseDown -= handler;
			}
		}

		public sealed class MVTextBoxInternalMouseUpSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, MouseEventHandler>
		{
			public MVTextBoxInternalMouseUpSubscription(IMultipleValuesTextBoxInternal control, MouseEventHandler handler) : base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, MouseEventHandler handler)
			{
				control.MouseUp += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, MouseEventHandler handler)
			{
				control.MouseUp -= handler;
			}
		}

		/// <summary>
		/// Mouse moves are relayed unchanged through OnMVTextBoxMouseMove.
		/// </summary>
		public sealed class MVTextBoxInternalMouseMoveSubscription : DisposableSubscription<IMultipleValuesTextBoxInternal, MouseEventHandler>
		{
			public MVTextBoxInternalMouseMoveSubscription(IMultipleValuesTextBoxInternal control, MouseEventHandler handler) : base(control, handler)
			{
			}

			protected override void Subscribe(IMultipleValuesTextBoxInternal control, MouseEventHandler handler)
			{
				control.MouseMove += handler;
			}

			protected override void Unsubscribe(IMultipleValuesTextBoxInternal control, MouseEventHandler handler)
			{
				control.MouseMove -= handler;
			}
		}
	}
}
