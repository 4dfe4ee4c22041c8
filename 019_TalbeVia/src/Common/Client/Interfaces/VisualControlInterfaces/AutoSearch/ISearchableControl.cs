/*
 * Text editor surface for auto-search: raises text, character and key events, exposes text,
 * selection and the editor's on-screen position and size, and accepts caret moves and item
 * selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch
{
    public interface ISearchableControl : ISelectableControl, IDisposable
    {
        event EventHandler<TextChangedEventArgs> TextChanged;
        event EventHandler CharEntered;
        event KeyEventHandler KeyDown;

        string Text { get; set; }

        int SelectionLength { get; }

        int SelectionStart { get; }

        Point EditorTopLeftPoint { get; }

        Size EditorSize { get; }

        void SetCaret(int position);

        void SelectItem(IAutoSearchItem item);
    }
}
