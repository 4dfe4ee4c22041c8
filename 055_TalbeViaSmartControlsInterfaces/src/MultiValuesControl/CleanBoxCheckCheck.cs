/*
 * Delegate type: a bool-returning predicate called with one IMultipleValuesTextBox.
 */
namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    public delegate bool CleanBoxCheckCheck(IMultipleValuesTextBox control);
}
