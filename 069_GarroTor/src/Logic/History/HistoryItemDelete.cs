using GarroTor.Logic.Interface;

namespace GarroTor.Logic.History
{
    /// <summary>
    /// Adds no members; its undo and redo behaviour comes from HistoryItem.
    /// </summary>
    internal class HistoryItemDelete : HistoryItem
    {
        public HistoryItemDelete(int page, IImageHandle handle) : base(page, handle)
        {
        }
    }
}
