using GarroTor.Logic.Interface;

namespace GarroTor.Logic.History
{
    /// <summary>
    /// A deleted page: Undo puts the stored image back, Redo deletes it again.
    /// </summary>
    internal class HistoryItemDelete : HistoryItem
    {
        public HistoryItemDelete(int page, IImageHandle handle) : base(page, handle)
        {
        }

        internal override int[] Undo(IImageProcessing processing)
        {
            processing.InsertPage(Page, ImageHandle);
            return new[] { Page };
        }

        internal override int[] Redo(IImageProcessing processing)
        {
            processing.DeletePage(Page);
            return new[] { Page };
        }
    }
}
