/*
 * Keeps two stacks of history items. Pushing a new item clears the redo stack. Undo reverts the
 * top undo item and moves it onto the redo stack, and Redo does the reverse. Both return the array
 * the item reports, or an empty array when their stack is empty.
 */
using System.Collections.Generic;

namespace GarroTor.Logic.History
{
    internal class HistoryManager
    {
        private readonly Stack<HistoryItem> _historyUndo = new Stack<HistoryItem>();
        private readonly Stack<HistoryItem> _historyRedo = new Stack<HistoryItem>();

        internal void Push(HistoryItem item)
        {
            _historyUndo.Push(item);
            _historyRedo.Clear();
        }

        /// <summary>
        /// Moves the top undo item onto the redo stack without calling its Undo. Peek throws
        /// InvalidOperationException on an empty undo stack, so check IsEmptyUndo first.
        /// </summary>
        internal HistoryItem Pop()
        {
            _historyRedo.Push(_historyUndo.Peek());
            return _historyUndo.Pop();
        }

        internal bool IsEmptyUndo
        {
            get { return _historyUndo.Count == 0; }
        }

        internal bool IsEmptyRedo
        {
            get { return _historyRedo.Count == 0; }
        }

        internal int[] Undo(Interface.IImageProcessing processing)
        {
            if (!IsEmptyUndo)
            {
                HistoryItem item = _historyUndo.Pop();
                int[] updatePgNums = item.Undo(processing);
                _historyRedo.Push(item);
                return updatePgNums;
            }
            return new int[0];
        }

        internal int[] Redo(Interface.IImageProcessing processing)
        {
            if (!IsEmptyRedo)
            {
                HistoryItem item = _historyRedo.Pop();
                int[] updatePgNums = item.Redo(processing);
                _historyUndo.Push(item);
                return updatePgNums;
            }
            return new int[0];
        }
    }
}
