/*
 * Event argument types for a multiple-values text box: new text; new text with a position; an
 * auto-search selection that may carry the box; and the box alone. InsertDelimiterEventArgs and
 * MvTextBoxEventArgs override Equals and GetHashCode so that instances compare by their contents
 * instead of by identity.
 */
using System;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string newValue)
        {
            NewValue = newValue;
        }

        public string NewValue { get; private set; }
    }

    public class InsertDelimiterEventArgs : TextChangedEventArgs
    {
        public int CurrentPosition { get; private set; }
        /// <summary>
        /// The text goes to the base constructor, which stores it in NewValue, and then only the
        /// position is set here.
        /// </summary>
        public InsertDelimiterEventArgs(string newValue, int currentPosition)
            : base(newValue)
        {
            CurrentPosition = currentPosition;
        }

        public override bool Equals(object obj)
        {
            var e = obj as InsertDelimiterEventArgs;
            if (e == null)
            {
                return false;
            }
            // Both the position and the text have to match, and the strings are compared
            // ordinally. The as-cast also accepts derived instances.
            return CurrentPosition == e.CurrentPosition && NewValue == e.NewValue;
        }

        public override int GetHashCode()
        {
            // Equal instances give equal sums, for example hash 10 plus position 3 gives 13.
            // NewValue must be non-null because its GetHashCode is called directly.
            return NewValue.GetHashCode() + CurrentPosition;
        }
    }

    public class MvTextBoxAutoSearchSelectionEventArgs : AutoSearchSelectionEventArgs
    {
        public IMultipleValuesTextBox Box { get; private set; }

        /// <summary>
        /// Box stays null here; the two-argument constructor chains to this one and then sets it.
        /// </summary>
        public MvTextBoxAutoSearchSelectionEventArgs(IAutoSearchItem selectedValues)
            : base(selectedValues)
        { }

        public MvTextBoxAutoSearchSelectionEventArgs(IAutoSearchItem selectedValues, IMultipleValuesTextBox box)
            : this(selectedValues)
        {
            Box = box;
        }
    }

    public class MvTextBoxEventArgs : EventArgs
    {
        public MvTextBoxEventArgs(IMultipleValuesTextBox box)
        {
            Box = box;
        }

        public IMultipleValuesTextBox Box { get; private set; }

        public override bool Equals(object obj)
        {
            var e = obj as MvTextBoxEventArgs;
            if (e == null)
            {
                return false;
            }
            // Box is typed as an interface, so == compares references: two args are equal only
            // when they wrap the same box instance.
            return Box == e.Box;
        }

        public override int GetHashCode()
        {
            return Box.GetHashCode();
        }
    }
}
