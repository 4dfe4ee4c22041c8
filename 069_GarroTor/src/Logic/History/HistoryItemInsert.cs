using GarroTor.Logic.Interface;

namespace GarroTor.Logic.History
{
    /// <summary>
    /// An inserted page: Undo removes it, Redo inserts the stored image again.
    /// </summary>
    internal class HistoryItemInsert : HistoryItem
    {
        internal HistoryItemInsert(int page, IImageHandle handle) : base(page, handle)
        {
        }

        internal override int[] Undo(IImageProcessing processing)
        {
            processing.DeletePage(Page);
            return new[] { Page };
        }

        internal override int[] Redo(IImageProcessing processing)
        {
            processing.InsertPage(Page, ImageHandle);
            return new[] { Page };
        }
    }
}
