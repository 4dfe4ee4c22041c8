using System.Collections.Generic;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.History
{
    /// <summary>
    /// Groups several records into one step and holds no image of its own.
    /// </summary>
    internal class HistoryItemList : HistoryItem
    {
        private readonly List<HistoryItem> _items = new List<HistoryItem>();

        internal HistoryItemList(int page) : base(page, null)
        {
        }

        internal void AddItem(HistoryItem item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Undoes members in the reverse of the order they were added; pages may repeat, and an empty group
        /// returns none.
        /// </summary>
        internal override int[] Undo(IImageProcessing processing)
        {
            List<int> temp = new List<int>();
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                temp.AddRange(_items[i].Undo(processing));
            }
            return temp.ToArray();
        }

        internal override int[] Redo(IImageProcessing processing)
        {
            List<int> temp = new List<int>();
            foreach (HistoryItem item in _items)
            {
                temp.AddRange(item.Redo(processing));
            }
            return temp.ToArray();
        }
    }
}
